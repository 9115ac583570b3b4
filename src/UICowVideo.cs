/*
 * Panel that offers a 4x revenue boost for five minutes in return for a video ad. Tapping watch
 * plays the button sound and opens ad 18. DoVideoDuble closes this panel, adds the booster time
 * and opens the success panel with the reward text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICowVideo : PanelSingleton<UICowVideo>
{
    public Text textRevenue;
    public Text TextDuration;

    public void OnButtonWatchTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        // 18 identifies this ad request to SystemPorting.
        SystemPorting.OpenVideoAd(18);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        textRevenue.text = MultiLanguage.GetLanguageStringById(346) + " x4";
        TextDuration.text = MultiLanguage.GetLanguageStringById(347) + " 5m";
    }

    public void DoVideoDuble()
    {
        OnCloseAnimationFinshied();
        // Adds time through AddBoosterTime, which is a different call from the ChangeBooster count
        // used elsewhere.
        BoosterDataManager.Instance.AddBoosterTime(BOOSTER_TYPE.BOOSTER_4X, BOOSTER_TIME.BOOSTER_TIME_5M);
        
        // UISuccessful's static title, content and type are set before OpenPanel is called.
        UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
        UISuccessful.content = "x4 " + MultiLanguage.GetLanguageStringById(307) + " 5m";
        UISuccessful.type = UISuccessfullType.CowReward;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
