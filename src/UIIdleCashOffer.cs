/*
 * Sells a permanent idle income doubler. OnButtonBuy requests store item 8, BuySuccessful sets the
 * "2x_idle" PlayerPrefs flag to 1 and opens the success panel, and Is2xIncome reads that flag.
 */
using UnityEngine;

public class UIIdleCashOffer : PanelSingleton<UIIdleCashOffer>
{
	public void OnButtonBuy()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		SystemPorting.BuyItem(8);
        
	}

	public static void BuySuccessful()
	{
		PlayerPrefs.SetInt("2x_idle", 1);
        UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
		UISuccessful.content = MultiLanguage.GetLanguageStringById(106);
		UISuccessful.type = UISuccessfullType.Idle2xForever;
		UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
	}

    public static bool Is2xIncome()
    {
		return PlayerPrefs.GetInt("2x_idle", 0) == 1;
    }
}
