/*
 * Runs a 30-day daily reward calendar. OnEnter loads the saved day index and the daily time, and
 * RefreshContent draws the slots. OnButtonCollectTaped then grants the day's reward through
 * ShowSuccessfull, advances the index and saves it. A claim is allowed only when the daily time is
 * 0 or -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyLogin : BasePanel {

	/// <summary>
	/// Daily time cached from TimeManager; both RefreshContent and the collect handler treat 0 or
	/// -1 as "today's reward can be claimed".
	/// </summary>
	float time;
	/// <summary>
	/// The six per-day arrays are indexed by day (0 to 29) and must each hold at least 30 entries,
	/// since RefreshContent always loops over 30 slots.
	/// </summary>
	[SerializeField]
	public Image[] dayLightYello;
	[SerializeField]
	public Image[] dayGray;
	[SerializeField]
	public Image[] dayOk;
	[SerializeField]
	public Text[] textNum;
	[SerializeField]
	public Text[] textDay;
	[SerializeField]
	public Image[] bottomYelloy;
	[SerializeField]
	public Button buttonCollect;
	/// <summary>
	/// Zero-based index of the next day to claim, 0 to 29, stored in PlayerPrefs under "curIndex"
	/// and reloaded on each OnEnter.
	/// </summary>
	private int curIndex;

	/// <summary>
	/// Each member maps to one grant and one message in ShowSuccessfull; the rewards table in
	/// OnButtonCollectTaped picks one member per day.
	/// </summary>
	public enum DailyRewardType
	{
		Coins20,
		Coins45,
		Coins70,
		Boost2x1h,
		Boost5x1h,
		BoxRare,
		BoxEpic,
		BoxLegendary,
		Booost10x10m,
		GearGreen,
		GearBlue,

	}

	public override void OnEnter() {
		base.OnEnter();

		curIndex = PlayerPrefs.GetInt("curIndex",0);

		time=TimeManager.Instance.GetDailyTime();

		RefreshContent();
	}

	public override void OnExit() {
		base.OnExit();
	}

	public override void RefreshContent(){
		// Every slot is first reset to hidden, then days before curIndex get the gray and tick
		// overlays; for example, with curIndex 3 the first three days show as claimed.
		for(int i=0;i<30;i++){
			textDay[i].text=MultiLanguage.GetLanguageStringById(263)+" "+(i+1);
			dayGray[i].gameObject.SetActive(false);
			dayOk[i].gameObject.SetActive(false);
			dayLightYello[i].gameObject.SetActive(false);
			bottomYelloy[i].gameObject.SetActive(false);
			// The current slot is re-activated on every pass, so the reset above is undone in the
			// same pass when i equals curIndex, and only the current day stays highlighted.
			if(time==0||time==-1){
				dayLightYello[curIndex].gameObject.SetActive(true);
				bottomYelloy[curIndex].gameObject.SetActive(true);
			}
			 
			if(i<curIndex){
				dayGray[i].gameObject.SetActive(true);
				dayOk[i].gameObject.SetActive(true);
			}
			 
		}
		buttonCollect.interactable=false;
		if(time==0||time==-1){
			buttonCollect.interactable=true;
		}
	}

	public void OnButtonCollectTaped(){
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		// Time is read again rather than using the value cached in OnEnter, so the claim check
		// reflects the current state.
		time = TimeManager.Instance.GetDailyTime();

		// There are exactly 30 entries, one per calendar day, and rewards[curIndex] is the reward
		// for that day. For example, day 7 (index 6) gives GearGreen.
		DailyRewardType[]  rewards=new DailyRewardType[]{
			DailyRewardType.Coins20,DailyRewardType.Coins45,DailyRewardType.Boost2x1h,DailyRewardType.Coins45,DailyRewardType.Boost2x1h,DailyRewardType.BoxRare,DailyRewardType.GearGreen,
			DailyRewardType.Coins20,DailyRewardType.Coins45,DailyRewardType.Boost5x1h,DailyRewardType.BoxRare,DailyRewardType.Booost10x10m,DailyRewardType.Coins45,DailyRewardType.BoxEpic,
			DailyRewardType.Coins20,DailyRewardType.Coins45,DailyRewardType.BoxRare,DailyRewardType.Coins20,DailyRewardType.Coins45,DailyRewardType.Coins70,DailyRewardType.GearBlue,
			DailyRewardType.Coins20,DailyRewardType.Boost2x1h,DailyRewardType.BoxRare,DailyRewardType.Coins45,DailyRewardType.Booost10x10m,DailyRewardType.Coins45,DailyRewardType.BoxRare,
			DailyRewardType.Coins70,DailyRewardType.BoxLegendary
		};

		if(time==0||time==-1){
			buttonCollect.interactable=false;
			// The claim moment is stored as DateTime ticks under "dailyStartTime".
			PlayerPrefs.SetString("dailyStartTime", TimeManager.Instance.dateTime.Ticks.ToString());
			// The claimed slot is switched to its claimed look directly; RefreshContent is not
			// called, so the other slots keep their state until the panel is entered again.
			dayLightYello[curIndex].gameObject.SetActive(false);
			bottomYelloy[curIndex].gameObject.SetActive(false);
			dayGray[curIndex].gameObject.SetActive(true);
			dayOk[curIndex].gameObject.SetActive(true);

			ShowSuccessfull(rewards[curIndex]);


			// The reward above uses the index before it advances, and the next index is read back
			// from PlayerPrefs rather than from curIndex; with a saved 29 the claim grants
			// BoxLegendary and the index wraps from 30 to 0.
			curIndex = PlayerPrefs.GetInt("curIndex", 0)+1;
			if(curIndex>=30){
				curIndex=0;
			}
			PlayerPrefs.SetInt("curIndex",curIndex);
		}


	}


	/// <summary>
	/// Applies one reward and fills the static title, content and type of UISuccessful before
	/// opening that panel, so those fields must be set before OpenPanel runs.
	/// </summary>
	public void ShowSuccessfull(DailyRewardType rewardItem)
	{
		bool showSuccess = true;
		BoosterDataManager boosterDataManager = BoosterDataManager.Instance;
		switch (rewardItem)
		{
		case DailyRewardType.Coins20:
		case DailyRewardType.Coins45:
		case DailyRewardType.Coins70:
		{
			int addMoney = 20;
			if (rewardItem == DailyRewardType.Coins45)
			{
				addMoney = 45;
			}
			else if(rewardItem == DailyRewardType.Coins70)
			{
				addMoney=70;
			}
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = addMoney + " " + MultiLanguage.GetLanguageStringById(19);
			UISuccessful.type = UISuccessfullType.Coin;
			DataManager.Instance.ChangeCoinsCount(addMoney);
			break;
		}
		case DailyRewardType.Boost2x1h:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = "2x " + MultiLanguage.GetLanguageStringById(258) + " 1h";
			UISuccessful.type = UISuccessfullType.Boost2x;
			boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_2X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
			break;
		case DailyRewardType.Boost5x1h:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = "5x "+ MultiLanguage.GetLanguageStringById(258) + " 1h";
			UISuccessful.type = UISuccessfullType.Boost5x;
			boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_5X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
			break;
		case DailyRewardType.Booost10x10m:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = "10x "+ MultiLanguage.GetLanguageStringById(258) + " 10m";
			UISuccessful.type = UISuccessfullType.Boost10x;
			boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_10M);
            break;
		case DailyRewardType.GearGreen:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = "5 " + MultiLanguage.GetLanguageStringById(117);
			UISuccessful.type = UISuccessfullType.GearGreen;
			BaseSingleton<ResearchModel>.Instance.ChangeResearchGear(ResearchType.Green, 5);
			break;
		case DailyRewardType.GearBlue:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = "5 " + MultiLanguage.GetLanguageStringById(118);
			UISuccessful.type = UISuccessfullType.GearBlue;
			BaseSingleton<ResearchModel>.Instance.ChangeResearchGear(ResearchType.Blue, 5);
			break;
		case DailyRewardType.BoxRare:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = MultiLanguage.GetLanguageStringById(285);
			UISuccessful.type = UISuccessfullType.RareChest;
			BaseSingleton<ChestModel>.Instance.AddChests(ChestType.Rare, 1);
			break;
		case DailyRewardType.BoxEpic:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = MultiLanguage.GetLanguageStringById(286);
			UISuccessful.type = UISuccessfullType.EpicChest;
			BaseSingleton<ChestModel>.Instance.AddChests(ChestType.Epic, 1);
			break;
		case DailyRewardType.BoxLegendary:
			UISuccessful.title = MultiLanguage.GetLanguageStringById(266);
			UISuccessful.content = MultiLanguage.GetLanguageStringById(287);
			UISuccessful.type = UISuccessfullType.LegendaryChest;
			BaseSingleton<ChestModel>.Instance.AddChests(ChestType.Legendary, 1);
			break;
		default:
			break;
		}
		if (showSuccess)
		{
			UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
		}
	}
	

}
