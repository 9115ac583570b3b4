/*
 * Runs a coin-shop panel. On entry it writes fixed coin amounts to the item labels. RefreshContent
 * then lays out gear prices, balances and affordability colours for each research type. The buy
 * handlers spend cash or coins through DataManager and credit gears in ResearchModel or chests in
 * ChestModel. They read prices back from the label text, so RefreshContent must have filled those
 * labels first; it runs again after each gear purchase that succeeds. A failed payment opens
 * UITips and a chest purchase opens UISuccessful, each after that panel's static text fields are
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIShopCoins : BasePanel {
    public GameObject obj2xIncome;
    public GameObject obj2xIdle;
    public GameObject objSkillPoints;
    public Text[] textSkillPointsCashes;
    public Text[] textSkillPointsCoins;
    public Text[] textSkillPointsPointCounts;
    public Text[] textSkillPointsCashCounts;
    public Text[] textChestItemCoins;
    public Text[] textItemCoins;

    /// <summary>
    /// Amounts for the item labels, in the same order as textItemCoins.
    /// </summary>
    public static int[] itemsCoins = new int[20] {
        200, 1000, 2000, 5000, 10000, 20000, 20, 60, 
            200, 399, 799, 2299, 4799, 10, 10, 10,
            10, 10, 10, 10};

    public override void OnEnter()
    {
        base.OnEnter();
        name = "UIShopCoins";
        // The loop count is fixed at 20, so textItemCoins needs at least 20 slots; null slots are
        // skipped.
        for (int i = 0; i < 20; i++)
        {
            if (textItemCoins[i] != null)
            {
                textItemCoins[i].text = itemsCoins[i] + "";
            }
            
        }
        RefreshContent();
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        // These offer entries are only hidden here, and nothing in this class shows them again.
        if (UIIncomeOffer.Is2xIncome())
        {
            obj2xIncome.SetActive(false);
        }

        if (UIIdleCashOffer.Is2xIncome())
        {
            obj2xIdle.SetActive(false);
        }

        if (DataMangagerStore.Instance.IsStoreOpen(3))
        {
            objSkillPoints.SetActive(true);
        }
        else {
            objSkillPoints.SetActive(false);
        }

        // Slot i buys one gear and slot i + 3 buys ten of research type i (0 to 2), so every row
        // array needs six entries. The coin prices come from gearBuyPrices[0] and [1] and are the
        // same for all three types.
        for (int i = 0; i < 3; i++) {
            BigNum cash = DataManager.Instance.GetCash(i);
            int count= BaseSingleton<ResearchModel>.Instance.GetResearchGearCount((ResearchType)i);
            textSkillPointsCoins[i].text = "" + BaseSingleton<ResearchModel>.Instance.gearBuyPrices[0];
            // The leading space does not affect int.Parse in OnButtonBuySkillPointsByCoin, which
            // accepts surrounding whitespace by default.
            textSkillPointsCoins[i+3].text = " " + BaseSingleton<ResearchModel>.Instance.gearBuyPrices[1];

	        int gearIndex=	BaseSingleton<ResearchModel>.Instance.GetCurrentGearIndex((ResearchType)i);
	        textSkillPointsCashes[i].text = "" + BaseSingleton<ResearchModel>.Instance.Get1GearPrice((ResearchType)i, gearIndex);
            textSkillPointsCashes[i+3].text = " " + BaseSingleton<ResearchModel>.Instance.Get10GearPrice((ResearchType)i, gearIndex);
            // The label is parsed back into a BigNum. It shows white when the price is at most the
            // cash held of this type, and red otherwise.
            if (new BigNum(textSkillPointsCashes[i].text) <= cash)
            {
                textSkillPointsCashes[i].color = new Color(1, 1, 1);
            } else {
                textSkillPointsCashes[i].color = new Color(1, 0, 0);
            }

            if (new BigNum(textSkillPointsCashes[i + 3].text) <= cash)
            {
                textSkillPointsCashes[i + 3].color = new Color(1, 1, 1);
            }
            else
            {
                textSkillPointsCashes[i + 3].color = new Color(1, 0, 0);
            }

            textSkillPointsCashCounts[i].text = cash.GetStringForShow();
            textSkillPointsCashCounts[i + 3].text = cash.GetStringForShow();
            textSkillPointsPointCounts[i].text = "" + count;
            textSkillPointsPointCounts[i + 3].text = "" + count;
        }
    }

    public override void OnResume()
    {
        RefreshContent();
    }

    int closeTapeCount=0;


    /// <summary>
    /// E and F reorder the panel among its siblings; in Unity UI the last sibling draws on top and
    /// the first draws underneath.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            transform.SetAsLastSibling();
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            transform.SetAsFirstSibling();
        }
    }

    public void OnButtonCloseTapedUI()
    {
        OnCloseButtonTaped();

        // The counter is checked before it is incremented, so the message is sent on the 3rd, 6th,
        // 9th close tap and so on: the third tap sees 2, and 2 % 3 == 2. The count belongs to this
        // instance and is not reset on entry.
        if (closeTapeCount % 3 == 2)
        {
            SystemPorting.SendMesseageToAndroid(10);
        }
        closeTapeCount++;
    }

   

    public void OnButtonBuyCoinsTaped(int index)
    {
        AudioManager.Instance.PlayEffect("button_taped");
        SystemPorting.BuyItem(index);
    }

    public void OnButtonIncomeOfferTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIIncomeOffer);
    }

    public void OnButtonIdeCashOfferTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIIdleCashOffer);
    }

    public void OnButtonPremiumDeliberyTaped() {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIPremiumDelibery);
    }

    public void OnButtonDailyDeliveryTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIDailyDelivery);
    }

    /// <summary>
    /// Indices 0 to 2 buy one gear and 3 to 5 buy ten, with type = index % 3, so index 4 buys ten
    /// gears of type 1. The price is charged as 0 minus the label value. Gears are credited only
    /// when ChangeCash returns true; otherwise tip 100 opens. Both branches move the gear index by
    /// one.
    /// </summary>
    public void OnButtonBuySkillPointsByCash(int index) {
        AudioManager.Instance.PlayEffect("button_taped");

        int type = index % 3;

        BigNum cash = new BigNum(textSkillPointsCashes[index].text);
        if (DataManager.Instance.ChangeCash(type, new BigNum(0f) - cash))
        {
            if (index < 3)
            {
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear((ResearchType)type, 1);
                BaseSingleton<ResearchModel>.Instance.GearIndexMove((ResearchType)type, 1);
            }
            else
            {
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear((ResearchType)type, 10);
                BaseSingleton<ResearchModel>.Instance.GearIndexMove((ResearchType)type, 1);
            }
            
            RefreshContent();
        }
        else
        {
            UITips.contentString = MultiLanguage.GetLanguageStringById(100);
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }
    }

    public void OnButtonBuySkillPointsByCoin(int index)
    {
        AudioManager.Instance.PlayEffect("button_taped");

        int type = index % 3;
        int coins = int.Parse(textSkillPointsCoins[index].text);
        if (DataManager.Instance.ChangeCoinsCount(-coins))
        {
            if (index < 3)
            {
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear((ResearchType)type, 1);
                BaseSingleton<ResearchModel>.Instance.GearIndexMove((ResearchType)type, 1);
            }
            else
            {
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear((ResearchType)type, 10);
                BaseSingleton<ResearchModel>.Instance.GearIndexMove((ResearchType)type, 1);
            }

            RefreshContent();
        }
        else
        {
            UITips.contentString = MultiLanguage.GetLanguageStringById(206);      
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }
    }

    /// <summary>
    /// The chest index is 0-based while ChestType starts at 1: index 1 adds one ChestType 2, shows
    /// text 285 and uses CommonChest + 1. The price labels are not written by this class. The
    /// UISuccessful statics are set before OpenPanel because that panel reads them when it enters.
    /// </summary>
    public void OnButtonBuyChestTaped(int index) {
        AudioManager.Instance.PlayEffect("button_taped");
        int coins = int.Parse(textChestItemCoins[index].text);
        if (DataManager.Instance.ChangeCoinsCount(-coins)) {
            BaseSingleton<ChestModel>.Instance.AddChests((ChestType)(index+1), 1);
            UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
            UISuccessful.content = MultiLanguage.GetLanguageStringById(284 + index);
            UISuccessful.type = UISuccessfullType.CommonChest + index;
            UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        }
        else {
            UITips.contentString = MultiLanguage.GetLanguageStringById(206);
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }
    }

    public void OnButtonChestInfoTaped(int index) {
        AudioManager.Instance.PlayEffect("button_taped");
        // Panel types are offset from UIChestCommon, so their enum order must follow the chest
        // order.
        UIManager.Instance.OpenPanel(UIPanelType.UIChestCommon + index);
    }
}
