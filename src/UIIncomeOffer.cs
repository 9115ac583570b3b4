/*
 * Sells a permanent income doubler as store item 7. BuySuccessful stores the "2x_income" flag and
 * fills the success panel's static fields before opening it, and Is2xIncome reports that flag.
 */
using UnityEngine;

public class UIIncomeOffer : PanelSingleton<UIIncomeOffer>
{
	public override void OnEnter()
	{
		base.OnEnter();
		name = "UIIncomeOffer";
	}

	public void OnButtonBuyTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		SystemPorting.BuyItem(7);
	}

	public static void BuySuccessful()
	{
        PlayerPrefs.SetInt("2x_income", 1);
		UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
		UISuccessful.content = MultiLanguage.GetLanguageStringById(101);
		UISuccessful.type = UISuccessfullType.Income2xForever;
		UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
	}

    public static bool Is2xIncome()
    {
        return PlayerPrefs.GetInt("2x_income", 0) == 1;
    }
}
