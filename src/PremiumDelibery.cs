/*
 * Runs a 30-day coin subscription kept in PlayerPrefs under keys starting with dataPrefix.
 * NotifyUserBought sets the bought flag, stamps the collect time and grants firstCoins. After
 * that, a collect unlocks once 24 hours have passed since the last stamp. Each collect restamps
 * the time, counts up and grants dailyCoins. RefreshContent runs every frame while the object is
 * active and shows the remaining coins and the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumDelibery : MonoSingleton<PremiumDelibery> {

	public static int firstCoins = 1000;
	public static int dailyCoins = 300;
	public static string dataPrefix = "p_delibery_";
	public static UIPanelType uiPanel = UIPanelType.UIPremiumDelibery;
	
	public GameObject objNotBuy;
	public GameObject objHaveBuy;

	public Text textLeftCoins;
	public Text textLeftTime;

	public Button buttonCollect;
	public Text textCollect;

	// Use this for initialization
	void Start () {
		RefreshContent ();
	}
	
	// Update is called once per frame
	void Update () {

		if (gameObject.activeSelf) {
			RefreshContent();
		}
	}

	public void RefreshContent()
	{
		if (HasBought ()) {
			objNotBuy.SetActive (false);
			objHaveBuy.SetActive (true);

			// Remaining coins use the collect count, e.g. after 4 collects: 300 * 30 - 4 * 300 =
			// 7800.
			textLeftCoins.text = (dailyCoins * 30 - GetCollectTimes () * dailyCoins) + MultiLanguage.GetLanguageStringById (13);

			// 24 * 3600 = 86400 seconds must pass since the last stamp before the button is
			// enabled.
			if (GetCollectPassedTime () >= 24f * 3600.0f) {
				textCollect.gameObject.SetActive (true);
				textLeftTime.gameObject.SetActive (false);
				buttonCollect.interactable = true;
			} else {
				textCollect.gameObject.SetActive (false);
				textLeftTime.gameObject.SetActive (true);
				buttonCollect.interactable = false;

				// Countdown to unlock, e.g. 3600 seconds passed leaves 86400 - 3600 = 82800.
				textLeftTime.text = Utility.GetFullTimeSting(24f * 3600.0f - GetCollectPassedTime());
			}
		} else {
			objNotBuy.SetActive (true);
			objHaveBuy.SetActive (false);
		}
	}

	public bool HasBought()
	{
		return PlayerPrefs.GetInt (dataPrefix + "collect_bought", 0) == 1;
	}

	public static void SetBought()
	{
		PlayerPrefs.SetInt (dataPrefix + "collect_bought", 1);
	}

	public void OnButtonCollectTaped()
	{
		// Read before the counter is incremented, so on the 30th collect this is 29 and the block
		// below clears both the flag and the count, returning the panel to its not-bought state.
		int collectTimes = GetCollectTimes ();

		AudioManager.Instance.PlayEffect ("button_taped");
		SetCollectTime ();
		PlayerPrefs.SetInt (dataPrefix + "collect_times", GetCollectTimes () + 1);
		UISuccessful.title = MultiLanguage.GetLanguageStringById (316);
		UISuccessful.content = dailyCoins +" "+MultiLanguage.GetLanguageStringById (19);
		UISuccessful.type = UISuccessfullType.Coin;
		UIManager.Instance.OpenPanel (UIPanelType.UISuccessful);
		DataManager.Instance.ChangeCoinsCount (dailyCoins);

		if (collectTimes >= 29) {
			PlayerPrefs.SetInt (dataPrefix + "collect_bought", 0);
			PlayerPrefs.SetInt (dataPrefix + "collect_times", 0);
		}
	}

	public void OnButtonDetailTaped()
	{
		if (!HasBought ()) {
			AudioManager.Instance.PlayEffect ("button_taped");
			UIManager.Instance.OpenPanel (uiPanel);
		}
	}

	public int GetCollectTimes()
	{
		return PlayerPrefs.GetInt (dataPrefix + "collect_times", 0);
	}

	public static void SetCollectTime()
	{
		// Ticks are stored as a string because PlayerPrefs has no long setter.
		PlayerPrefs.SetString (dataPrefix + "collect_time", TimeManager.Instance.dateTime.Ticks.ToString());
	}

	public float GetCollectPassedTime()
	{
		float passedSeconds = 0;
		// A missing key parses as 0, so passedSeconds stays 0 and collecting stays locked.
		long lastTime = long.Parse(PlayerPrefs.GetString(dataPrefix + "collect_time","0"));
		if (lastTime > 0) {
			System.TimeSpan oldTimeSpan = new System.TimeSpan (lastTime);

			System.TimeSpan currentTimeSpan = new System.TimeSpan (TimeManager.Instance.dateTime.Ticks);
			// If the current time is earlier than the stamp, the result stays 0 rather than going
			// negative.
			if (currentTimeSpan > oldTimeSpan) {
				passedSeconds = (float)currentTimeSpan.Subtract (oldTimeSpan).TotalSeconds;
			}
		}

		return passedSeconds;
	}

	public static void NotifyUserBought()
	{
		SetBought();
		SetCollectTime();

		UISuccessful.title = MultiLanguage.GetLanguageStringById (316);
		UISuccessful.content = firstCoins +" "+MultiLanguage.GetLanguageStringById (19);
		UISuccessful.type = UISuccessfullType.Coin;
		UIManager.Instance.OpenPanel (UIPanelType.UISuccessful);
		DataManager.Instance.ChangeCoinsCount (firstCoins);
	}
}
