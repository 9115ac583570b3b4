/*
 * Receives string callbacks from the Android side and turns them into game actions for video
 * readiness, purchases, resume time, watched videos and offerwall status. The instance lives on a
 * GameObject named "SystemNotify" that persists across scenes. SystemPorting.OpenVideoAd stores a
 * request id in videoBonusType before asking for a video, and NotifyVideoWatched reads that id to
 * pick the reward. Numeric parameters go through int.Parse, so a non-numeric string throws
 * FormatException.
 */
using UnityEngine;
using System;

public class SystemNotify : MonoBehaviour
{
	private static SystemNotify _instance;
	public static bool isVideoReady = false;
	public GameObject[] gift;

	public static Action OnSetGift;



	/// <summary>
	/// Runs before the first use of any static member, including SystemPorting writing
	/// videoBonusType, so the GameObject exists before a callback arrives. GameObject.Find uses its
	/// name in test mode.
	/// </summary>
	static SystemNotify()
	{
		GameObject newGameObject = new GameObject ("SystemNotify");
		DontDestroyOnLoad (newGameObject);
		_instance = newGameObject.AddComponent<SystemNotify> ();
	}

	public static SystemNotify Instance
	{
		get{ return _instance; }
	}


	public void Init()
	{
	}

	void Start()
	{
		if(GameManager.isTestMode)
		{
			isVideoReady = true;
		}
	}

	public void NotifyVideoReady(string param)
	{
		// An empty string leaves isVideoReady unchanged. "1" sets it true, and any other integer
		// sets it false.
		if(param.Length > 0)
		{
			if(int.Parse(param) == 1)
			{
				isVideoReady = true;
			}
			else
			{
				isVideoReady = false;
			}
		}
	}

	public static int shareBonusType = 0;
	public void NotifyShareCompleted(string param)
	{
		if(shareBonusType == 0)
		{
		}
		else if(shareBonusType == 1)
		{
		}
	}

	public static Action OnBought;
	/// <summary>
	/// Results 1–6 grant coin pack itemsCoins[result-1]. Results 7–9 and 11–13 close the matching
	/// offer panel if it is showing, then apply that offer. Result 10 and unlisted values grant
	/// nothing here.
	/// </summary>
	public void NotifyItemBought(string result)
	{
		int check = int.Parse (result);

		switch (check) {
		case 1:
			DataManager.Instance.ChangeCoinsCount (UIShopCoins.itemsCoins[0]);
			break;
		case 2:
			DataManager.Instance.ChangeCoinsCount (UIShopCoins.itemsCoins[1]);
			break;
		case 3:
			DataManager.Instance.ChangeCoinsCount (UIShopCoins.itemsCoins[2]);
			break;
		case 4:
			DataManager.Instance.ChangeCoinsCount (UIShopCoins.itemsCoins[3]);
			break;
		case 5:
			DataManager.Instance.ChangeCoinsCount (UIShopCoins.itemsCoins[4]);
			break;
		case 6:
			DataManager.Instance.ChangeCoinsCount (UIShopCoins.itemsCoins[5]);
			break;
		case 7:	// income offer
			if (PanelSingleton<UIIncomeOffer>.Instance != null && PanelSingleton<UIIncomeOffer>.Instance.isActiveAndEnabled) {
				UIManager.Instance.ClosePanel ();
			}

			UIIncomeOffer.BuySuccessful ();
			break;
		case 8: // idle cash offer
			if (PanelSingleton<UIIdleCashOffer>.Instance != null && PanelSingleton<UIIdleCashOffer>.Instance.isActiveAndEnabled) {
				UIManager.Instance.ClosePanel ();
			}

			UIIdleCashOffer.BuySuccessful ();
			break;
		case 9:
			if (PanelSingleton<UIStarterPack>.Instance != null && PanelSingleton<UIStarterPack>.Instance.isActiveAndEnabled) {
				UIManager.Instance.ClosePanel ();
			}

			UIStarterPack.BuySuccessful ();
			break;
		case 10:
			break;
		case 11:
			if (PanelSingleton<UIPremiumDelibery>.Instance != null && PanelSingleton<UIPremiumDelibery>.Instance.isActiveAndEnabled) {
				UIManager.Instance.ClosePanel ();
			}
			PremiumDelibery.NotifyUserBought ();
			break;
		case 12:
			if (PanelSingleton<UIDailyDelivery>.Instance != null && PanelSingleton<UIDailyDelivery>.Instance.isActiveAndEnabled) {
				UIManager.Instance.ClosePanel ();
			}
			BaseDelibery.NotifyUserBought ();
			break;
		case 13:
			// This case closes the panel whenever the instance exists, without checking
			// isActiveAndEnabled, and also runs its close-animation handler.
			if (PanelSingleton<UIHolidayOffer>.Instance != null) {
				UIManager.Instance.ClosePanel ();
				PanelSingleton<UIHolidayOffer>.Instance.OnCloseAnimationFinshied ();
			}
			UIHolidayOffer.BuySuccessful ();
			break;
		case 14:	// first purchase，直接领取奖励
			FirstPurchase.BuySuccessful ();
			if (MonoSingleton<FirstPurchase>.Instance != null) {
				MonoSingleton<FirstPurchase>.Instance.RefreshContent ();
			}
			break;

		}

		// This runs for every result, including 10 and unmatched values, so any purchase callback
		// marks NextPurchase as bought.
		if (!NextPurchase.HasBought ()) {
			NextPurchase.SetBought ();
		}

		if (check <= 6) {
			UIManager.Instance.OpenPanel (UIPanelType.UIPurchaseSuccessful);
		}
	}

	public void NotifyOnResume(string timeString)
	{
		int add = int.Parse (timeString);
		// Resumes of 60 seconds or less are ignored. A longer one, such as 3600, moves
		// TimeManager.dateTime an hour ahead and opens the idle cash panel.
		if(add > 60)
		{
			TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddSeconds (add);
			UIManager.Instance.OpenPanel (UIPanelType.UIIdleCash);
		}
	}

	public static int videoBonusType = 0;
	public void NotifyVideoWatched(string param)
	{
		// The statistic is sent before the dispatch below, so a type with no branch, such as 6–8
		// or 19, is still reported but grants nothing.
		SystemPorting.SendStatisticsToAndroid ("video_watched_type_" + videoBonusType);
		if(videoBonusType == 0)
		{
			TimeManager.Instance.AddVideoBoosterTime(DataManager.Instance.GetCurrentCashType(), DataManager.Instance.GetCurrentBuilding());
		}
		else if(videoBonusType >= 1 && videoBonusType < 6)	// 0 for cash, 1 - 5 for buildings
		{
			DataManager.Instance.SubtractUnblockTime30m(videoBonusType - 1);
		}
		else if(videoBonusType >= 12 && videoBonusType <= 14)	// 0 - 2 for videos
		{
			PanelSingleton<UICollectMenu>.Instance.DoVideoDuble(videoBonusType - 12);
		}
		else if(videoBonusType >= 15 && videoBonusType <= 17)
		{
			// Boosts every building index 0–4 for cash type 0–2. For example, type 16 boosts all
			// five buildings of cash type 1.
			for(int i = 0; i < 5; ++ i)
			{
				TimeManager.Instance.AddVideoBoosterTime(videoBonusType - 15, i);
			}
		}
		else if(videoBonusType == 9)
		{
			UIIdleCash.Instance.DoVideoDuble ();
		}
		else if(videoBonusType == 10)
		{
			PanelSingleton<UIStoreManagerSell>.Instance.SellFor100 ();
		}
		else if(videoBonusType == 11)
		{
			MonoSingleton<WatchAd>.Instance.VideoWatched ();
		}
		else if(videoBonusType == 18)
		{
			PanelSingleton<UICowVideo>.Instance.DoVideoDuble ();
		}
	}

	public static bool isOfferwallsReady = false;
	public static Action OnOfferWall;
	public void NotifyOfferwallStatus(string value)
	{
		// Only the exact string "1" marks offerwalls as ready. OnOfferWall subscribers are
		// notified in both cases.
		if (value == "1") {
			isOfferwallsReady = true;
		} else {
			isOfferwallsReady = false;
		}

		if (OnOfferWall != null) {
			OnOfferWall ();
		}
	}

	public void NotifyOfferwallCoinsGot(string value) {
	}
}
