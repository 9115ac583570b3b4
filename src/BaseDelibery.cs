/*
 * Drives a daily-delivery panel: after purchase the player may collect dailyCoins once every 24
 * hours, 30 times in all, and then the offer returns to not-bought. State lives in PlayerPrefs
 * under keys starting with dataPrefix: a bought flag, a collect count, and the last collect time
 * as TimeManager DateTime ticks. NotifyUserBought grants firstCoins and starts the first 24-hour
 * wait.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseDelibery : MonoSingleton<BaseDelibery> {
	public static int firstCoins = 300;
	public static int dailyCoins = 100;
	public GameObject objNotBuy;
	public GameObject objHaveBuy;		
	public Text textLeftCoins;
	public Text textLeftTime;
	public Button buttonCollect;
	public Text textCollect;
	public static string dataPrefix = "d_delibery_";
	public static UIPanelType uiPanel = UIPanelType.UIDailyDelivery;

	void Start ()
	{	
		RefreshContent();
	}

	void Update ()
	{
		// Refreshing every frame keeps the countdown text current.
		if (gameObject.activeSelf)
		{
			RefreshContent();
		}
	}

	public void RefreshContent()
	{
		if(HasBought()){
			objNotBuy.SetActive(false);
			objHaveBuy.SetActive(true);
			// Remaining coins: after 12 collections, 100*30 - 12*100 = 1800.
			textLeftCoins.text = (dailyCoins * 30 - GetCollectTimes()*dailyCoins)+ MultiLanguage.GetLanguageStringById(13);
			// 24*3600 = 86400 seconds must pass since the stored collect time.
			if(GetCollectPassedTime() >= 24*3600){
				textCollect.gameObject.SetActive(true);
				textLeftTime.gameObject.SetActive(false);
				buttonCollect.interactable = true;
			}else{
				textCollect.gameObject.SetActive(false);
				textLeftTime.gameObject.SetActive(true);
				buttonCollect.interactable = false;
				textLeftTime.text = Utility.GetFullTimeSting(24*3600-GetCollectPassedTime());
			}
			

		}else{
			objNotBuy.SetActive(true);
			objHaveBuy.SetActive(false);
		}
	}

	public bool HasBought()
	{
		return PlayerPrefs.GetInt(dataPrefix + "collect_bought", 0) == 1;
	}

	
	public static void SetBought()
	{
		PlayerPrefs.SetInt(dataPrefix + "collect_bought", 1);
	}

	public void OnButtonCollectTaped()
	{
		// Read before the increment, so the 30th collection sees 29.
		int times = GetCollectTimes();

		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");


		SetCollectTime();
		PlayerPrefs.SetInt(dataPrefix+"collect_times",GetCollectTimes() + 1);

		UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
		
		
		UISuccessful.content = dailyCoins+ " "+MultiLanguage.GetLanguageStringById(19);

		UISuccessful.type = UISuccessfullType.Coin;
		
		UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);

		DataManager.Instance.ChangeCoinsCount(dailyCoins);

		// After the 30th collection, flag and count are cleared, so the panel shows the not-bought
		// view again.
		if(times >=29){
			PlayerPrefs.SetInt(dataPrefix + "collect_bought", 0);
			PlayerPrefs.SetInt(dataPrefix+"collect_times",0);
		}
	}

	public void OnButtonDetailTaped()
	{
		if(!HasBought()){
			MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
			UIManager.Instance.OpenPanel(uiPanel);
		}

	}

	public int GetCollectTimes()
	{
		return PlayerPrefs.GetInt(dataPrefix+"collect_times",0);
	}

	public static void SetCollectTime()
	{
		PlayerPrefs.SetString(dataPrefix + "collect_time", TimeManager.Instance.dateTime.Ticks.ToString());
	}

	
	public float GetCollectPassedTime()
	{
		float passTime = 0f;
		// A missing key parses as 0 and yields 0 seconds passed, as does a clock earlier than the
		// stored time.
		long oldTime = long.Parse(PlayerPrefs.GetString(dataPrefix + "collect_time", "0"));
		if (oldTime > 0)
		{
			System.TimeSpan oldSeconds = new System.TimeSpan(oldTime);
			
			System.TimeSpan nowSeconds = new System.TimeSpan(TimeManager.Instance.dateTime.Ticks);
			if (nowSeconds > oldSeconds)
			{
				passTime = (float)nowSeconds.Subtract(oldSeconds).TotalSeconds;
			}
		}
		return passTime;
	}

	public static void NotifyUserBought()
	{
		SetBought();

		// Stamping the time at purchase makes the first daily collect unlock 24 hours later.
		SetCollectTime();

		UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
		
	
		UISuccessful.content = firstCoins + " "+MultiLanguage.GetLanguageStringById(19);
		UISuccessful.type = UISuccessfullType.Coin;
		
		UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
		
		DataManager.Instance.ChangeCoinsCount(firstCoins);
	
	}
}
