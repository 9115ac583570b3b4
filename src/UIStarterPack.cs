/*
 * Shows what the starter pack contains and starts its purchase. BuySuccessful grants the rewards
 * and marks the pack as bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStarterPack : PanelSingleton<UIStarterPack> {
    public Text text50X;
    public Text text10X;
    public Text textCash;
    public Text textCoin;

    public override void OnEnter()
    {
        base.OnEnter();
        text50X.text = "50x " + MultiLanguage.GetLanguageStringById(58) + " " + MultiLanguage.GetLanguageStringById(307) + " 1h";
        text10X.text = "10x " + MultiLanguage.GetLanguageStringById(58) + " " + MultiLanguage.GetLanguageStringById(307) + " 1h";
        // Ten days of idle cash (idleCash times 864000), the same formula BuySuccessful uses when
        // it grants the cash.
        BigNum cash = IdleCash.idleCash * 3600f * 24f * 10f;
        textCash.text = cash.GetStringForShow() + " " + MultiLanguage.GetLanguageStringById(61);
        textCoin.text = "2400 " + MultiLanguage.GetLanguageStringById(19);
    }
    public void OnButtonBuyTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Only starts purchase 9; the rewards are granted by BuySuccessful.
        SystemPorting.BuyItem(9);
    }

    /// <summary>
    /// Static, so it needs no panel instance. It adds 2400 coins, one 1-hour 50x booster, one
    /// 1-hour 10x booster and ten days of idle cash to cash slot 0, then opens the success panel
    /// with string 306.
    /// </summary>
    public static void BuySuccessful()
    {
        DataManager.Instance.ChangeCoinsCount(2400);
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_50X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
        BigNum cash = IdleCash.idleCash * 3600f * 24f * 10f;
        DataManager.Instance.ChangeCash(0, cash);
        UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
        UISuccessful.content = MultiLanguage.GetLanguageStringById(306);
        UISuccessful.type = UISuccessfullType.StarterPack;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        // Records the pack as bought and refreshes StarterPackIcon.
        StarterPackIcon.SetStaterPackBought();
        MonoSingleton<StarterPackIcon>.Instance.RefreshContent();
    }


    void Start () {
		
	}

    void Update () {
		
	}
}
