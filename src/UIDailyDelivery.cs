/*
 * Daily upgrade panel whose buy button plays the tap sound and requests item 12 through
 * SystemPorting.
 */
using UnityEngine;

/// <summary>
/// Daily升级面板
/// </summary>
public class UIDailyDelivery : PanelSingleton<UIDailyDelivery>
{


    public void OnButtonBuyTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        SystemPorting.BuyItem(12);
    }
}
