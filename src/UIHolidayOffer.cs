/*
 * Shows what the holiday offer contains and starts its purchase. BuySuccessful later grants the
 * rewards, shows the success panel and marks the pack as bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHolidayOffer : PanelSingleton<UIHolidayOffer> {
    public Text text4X;
    public Text text10X;
    public Text textCash;
    public Text textCoin;

    public override void OnEnter()
    {
        base.OnEnter();
        text4X.text = "4x " + MultiLanguage.GetLanguageStringById(58) + " " + MultiLanguage.GetLanguageStringById(307) +" 7d";
        text10X.text = "10x "  + MultiLanguage.GetLanguageStringById(58) + " " + MultiLanguage.GetLanguageStringById(307) + " 1h";
        // Ten days of idle cash: idleCash times 3600*24*10 = 864000, so an idleCash of 5 gives
        // 4,320,000.
        BigNum cash = IdleCash.idleCash * 3600f * 24f * 10f;
        textCash.text = cash.GetStringForShow() + " " + MultiLanguage.GetLanguageStringById(61);
        textCoin.text = "2400 " + MultiLanguage.GetLanguageStringById(19);
    }
    public void OnButtonBuyTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Only starts purchase 13; no reward is given here.
        SystemPorting.BuyItem(13);
    }

    /// <summary>
    /// Static so it can run once the purchase succeeds even without this panel instance; it gives
    /// 2400 coins, one 7-day 4x booster, one 1-hour 10x booster and ten days of idle cash.
    /// </summary>
    public static void BuySuccessful()
    {
        DataManager.Instance.ChangeCoinsCount(2400);
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_4X, 1, BOOSTER_TIME.BOOSTER_TIME_7D);
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
        // Recomputed from idleCash when the reward is granted, so it can differ from the amount
        // shown when the panel opened.
        BigNum cash = IdleCash.idleCash * 3600f * 24f * 10f;
        DataManager.Instance.ChangeCash(0, cash);
        UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
        UISuccessful.content = MultiLanguage.GetLanguageStringById(320);
        UISuccessful.type = UISuccessfullType.HolidayOffer;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        // Records the pack as bought, then refreshes LeftButtons to reflect it.
        LeftButtons.SetHolidayPackBought();
        MonoSingleton<LeftButtons>.Instance.RefreshContent();

    }


    void Start () {
		
	}

    void Update () {
		
	}
}
