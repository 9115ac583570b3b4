/*
 * Sends integer message codes and statistics strings to the Android class
 * idle.panda.cash.tycoon.Game through static AndroidJavaClass calls. A code is either a named
 * constant or an offset plus a number. SendProgress records each progress key in PlayerPrefs so
 * that it is reported only once.
 */
using UnityEngine;
using System;

public class SystemPorting
{
	public const int ANDROID_MSG_GOOD = 0;
	public const int ANDROID_MSG_SHARE = 1;
	public const int ANDROID_MSG_SHOW_AD = 3;
	public const int ANDROID_MSG_SHOW_RATE = 6;
	public const int ANDROID_MSG_SHOW_MORE = 7;
	public const int ANDROID_MSG_SHOW_DIALOG = 2;
	public const int ANDROID_MSG_SHOW_VIDEO_AD = 8;
	public const int ANDROID_MSG_SHOW_TAP_AD = 9;
	public const int ANDROID_MSG_SHOW_OFFERWALL = 10;
	public const int ANDROID_MSG_QUIT = 11;

	public const int ANDROID_MSG_SHOW_NATIVE_AD_MID = 20;
	public const int ANDROID_MSG_HIDE_NATIVE_AD_MID = 21;
	public const int ANDROID_MSG_SHOW_NATIVE_AD_LEFT = 22;
	public const int ANDROID_MSG_HIDE_NATIVE_AD_LEFT = 23;

	public const int ANDROID_MSG_GOTO_RATE = 30;
	public const int ANDROID_MSG_SHOW_NATIVE_AD_SMALL = 31;
	public const int ANDROID_MSG_HIDE_NATIVE_AD_SMALL = 32;

	public const int ANDROID_MSG_BUY_ITEM1 = 51;

	public enum porting_progress_index
	{
		button_upgrade = 8,
		button_boost = 11,
	}

	public static Action onOpenMore;

	public static void OpenMoreGames()
	{
		SendMesseageToAndroid (ANDROID_MSG_SHOW_MORE);

		if (onOpenMore != null) {
			onOpenMore ();
		}
	}

	/// <summary>
	/// The id is stored before the request so that SystemNotify.NotifyVideoWatched knows which
	/// reward to give. When DataManager.isTest is set, the callback is invoked directly instead of
	/// waiting for the native side.
	/// </summary>
	public static void OpenVideoAd(int requestId)
	{
		SystemNotify.videoBonusType = requestId;
		SendMesseageToAndroid (ANDROID_MSG_SHOW_VIDEO_AD);

		if (DataManager.isTest) { 
			GameObject.Find ("SystemNotify").GetComponent<SystemNotify> ().NotifyVideoWatched (string.Empty);
		} 
	}

	public static void OpenFullScreenAd()
	{
	}

	/// <summary>
	/// Stage events use offset ranges: stage 5 sends 20005 on enter, 30005 on win and 40005 on
	/// lose. Exceptions from the native call are swallowed.
	/// </summary>
	public static void EnterStage(int stage)
	{
		try{
			SendMesseageToAndroid (20000 + stage);
		}catch{
		}
	}

	public static void WinStage(int stage)
	{
		try{
			SendMesseageToAndroid (30000 + stage);
		}catch{
		}
	}

	public static void LoseStage(int stage)
	{
		try{
			SendMesseageToAndroid (40000 + stage);
		}catch{
		}
	}

	public static void Open5Star()
	{
		SendMesseageToAndroid (ANDROID_MSG_GOTO_RATE);
	}

	public static void BuyItem(int itemIndex)
	{
		// Item 1 yields 51, which equals ANDROID_MSG_BUY_ITEM1.
		SendMesseageToAndroid (50 + itemIndex);
	}

	/// <summary>
	/// Unlike the stage and statistics helpers, this method catches nothing, so callers receive any
	/// exception from the Java call.
	/// </summary>
	public static void SendMesseageToAndroid(int msg)
	{
		AndroidJavaClass jcToast = new AndroidJavaClass ("idle.panda.cash.tycoon.Game");
		jcToast.CallStatic ("saveParam", msg);
    }

	public static void SendStatisticsToAndroid(string msg)
	{
		try{
			AndroidJavaClass jcToast = new AndroidJavaClass ("idle.panda.cash.tycoon.Game");
			jcToast.CallStatic ("sendStatistics", msg);
		}catch{
		}
	}

	public static void SendProgress(int progress)
	{
		// The key "p" plus the value doubles as a sent-once flag. Both overloads share these keys,
		// so SendProgress(8) and SendProgress("8") both use "p8".
		if (PlayerPrefs.GetInt ("p" + progress, 0) == 0) {
			PlayerPrefs.SetInt ("p" + progress, 1);
			SystemPorting.SendStatisticsToAndroid ("p" + progress);
		}
	}

	public static void SendProgress(string progress)
	{
		if (PlayerPrefs.GetInt ("p" + progress, 0) == 0) {
			PlayerPrefs.SetInt ("p" + progress, 1);
			SystemPorting.SendStatisticsToAndroid ("p" + progress);
		}
	}
}
