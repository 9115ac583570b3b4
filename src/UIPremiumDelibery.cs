/*
 * Buy button plays the tap sound and requests item 11 through SystemPorting.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPremiumDelibery : PanelSingleton<UIPremiumDelibery>
{
	public void OnButtonBuyTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		SystemPorting.BuyItem(11);
	}
}
