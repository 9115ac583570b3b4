/*
 * Rating prompt with two buttons that both play the tap sound and close the panel. OnButton35Taedp
 * first sends the go-to-rate message to the Android side through SystemPorting.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRateUs : BasePanel
{
	public override void OnEnter()
	{
		base.OnEnter();
	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void OnButton12Taped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		OnCloseButtonTaped();
	}

	public void OnButton35Taedp()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		SystemPorting.SendMesseageToAndroid(SystemPorting.ANDROID_MSG_GOTO_RATE);
		OnCloseButtonTaped();
	}
}
