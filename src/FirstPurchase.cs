/*
 * Shows the first-purchase entry and hides it once the purchase is recorded. Two PlayerPrefs flags
 * are used: one for whether the buy button was tapped, which controls the tips, and one for
 * whether BuySuccessful ran, which controls the parent object.
 */
using UnityEngine;

/// <summary>
/// 首次购物领取
/// </summary>
public class FirstPurchase : MonoSingleton<FirstPurchase>
{
    /// <summary>
    /// 保存点击提示信息
    /// </summary>
    public GameObject objTips;

    // Use this for initialization
    void Start()
    {
        RefreshContent();
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// 首次购买是否点击
    /// </summary>
    /// <returns><c>true</c>, if buy taped was ised, <c>false</c> otherwise.</returns>
    public static bool IsBuyTaped()
    {
        // The key spelling must match the SetInt in OnButtonBuyTaped, or the tips would never
        // hide.
        return PlayerPrefs.GetInt("firsrt_buy_taped", 0) == 1;
    }

    /// <summary>
    /// 购买成功
    /// </summary>
    public static void BuySuccessful()
    {
        // Grants coins, then two boosters, then sets the bought flag. A RefreshContent call after
        // this hides the entry.
        int value = UIShopCoins.itemsCoins[8];
        UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
        UISuccessful.content = MultiLanguage.GetLanguageStringById(322);
        UISuccessful.type = UISuccessfullType.FirstPurchase;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        DataManager.Instance.ChangeCoinsCount(value);
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_2X, 1, BOOSTER_TIME.BOOSTER_TIME_10M);
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_20X, 1, BOOSTER_TIME.BOOSTER_TIME_10M);

        // 完成购买
        PlayerPrefs.SetInt("firsrt_buy_bought", 1);
    }

    /// <summary>
    /// 刷新首次购买内容
    /// </summary>
    public void RefreshContent()
    {
        if (IsBuyTaped())
        {
            objTips.SetActive(false);
        }
        else
        {
            objTips.SetActive(true);
        }

        if (PlayerPrefs.GetInt("firsrt_buy_bought", 0) == 1)
        {
            // 已完成购买,隐藏入口
            transform.parent.gameObject.SetActive(false);
        }
        else
        {
            transform.parent.gameObject.SetActive(true);
        }
    }

    #region Messages
    public void OnButtonBuyTaped()
    {
        // 按钮音效
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // 购买首次购买礼包
        SystemPorting.BuyItem(14);
        // The tap flag is set at once, whatever the purchase result; only BuySuccessful sets the
        // bought flag.
        PlayerPrefs.SetInt("firsrt_buy_taped", 1);

        RefreshContent();
    }

    #endregion
}
