/*
 * Shows which of the eight boosters are active and the combined income multiplier, refreshing
 * every second and on each booster change, and offers a static estimate of idle cash over a span
 * of time. The static event subscription made in Start is removed in OnDestroy so it stops calling
 * this instance.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class WareHouseBoosters : MonoBehaviour {

	public RectTransform rectTransform;
	public GameObject[] boosterItems;
	/// <summary>
	/// Reset to 1 on every refresh and set to the displayed multiple only when that exceeds 1.
	/// </summary>
	public static float totalTimes = 1f;
	public Text textTotalTimes;

	static readonly int[] boosterTimes = {2,4,5,10,20,50,100,500};
	
	void Start() {
		RefreshContent();
		InvokeRepeating("RefreshContent",1f,1f);
		UIBooster.actionBoosterChanged += RefreshContent;	
	}

	void OnDestroy() {
		UIBooster.actionBoosterChanged -= RefreshContent;
		
	}

	public static BigNum GetIdleCashByTime(float timePassed,int cashType,int building) {
		BigNum totalCash = new BigNum(0f);
		BigNum cash = DataManager.Instance.GetIdleCash(cashType,building);
		for (int i = 0; i < 8; i++) {
			BOOSTER_TYPE type = (BOOSTER_TYPE)i;
			float boostedTime = 0f;
			
			float boosterLeft = (float)BoosterDataManager.Instance.GetBoosterLeftTime(type);//加速道具时间
			
			float lowerTime = Mathf.Min(boosterLeft, timePassed);
			
			float videoLeft = (float)TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(cashType, building);//线下加速buff时间
			
			if (lowerTime > 0) {
				// For example, a booster with 100 s left, timePassed 300 and a video buff of 40 s
				// gives boostedTime = 100 + 40 = 140.
				boostedTime = lowerTime + Mathf.Min(lowerTime,videoLeft);
			}

			// Only booster-covered seconds are paid, each at the booster's multiplier; uncovered
			// time adds nothing here.
			if (boostedTime > 0) {
				totalCash += cash*(float)boosterTimes[i]*boostedTime;
			}
		}
		// When boosted earnings come to less than 1, the whole span is paid at the base rate
		// instead.
		if (totalCash < new BigNum(1f)) {
			totalCash = cash * timePassed;
		}
		if (UIIdleCashOffer.Is2xIncome()) {
			totalCash *= 2f;
		}
		return totalCash;
	}

	void RefreshContent() {
		int count = 0;
		float multiple = 0f;
		totalTimes = 1f;
		for (int i = 0; i < 8; i++) {
			BOOSTER_TYPE type = (BOOSTER_TYPE)i;
			double leftTime = BoosterDataManager.Instance.GetBoosterLeftTime(type);
			if (leftTime > 0d) {
				boosterItems[i].SetActive(true);
				multiple += boosterTimes[i];
				count++;
			}
			else {
				boosterItems[i].SetActive(false);
			}
		}
		
		int cashType = DataManager.Instance.GetCurrentCashType();
		int building = DataManager.Instance.GetCurrentBuilding();
		if (UIIncomeOffer.Is2xIncome()) {
			multiple+=2f;
		}
		//计算倍数
		double videoBoosterTimeLeft = TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(cashType, building);
		if (videoBoosterTimeLeft > 0d) {
			
			int researchLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(1, 5);
			float nextExtraPercent = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(1, 5, researchLevel)/100f;

			// Boosters x2 and x4 give 6; with the video buff and a 10% research bonus that becomes
			// 6*2*1.1 = 13.2, or 2.2 when no booster is active.
			if (multiple > 0f) {
				multiple = multiple*2f*(1f+nextExtraPercent);
			}
			else {
				multiple = 2f*(1f+nextExtraPercent);
			}
		}

		if (multiple > 1f) {
			textTotalTimes.gameObject.SetActive(true);
			totalTimes = multiple;
			textTotalTimes.text = "x" + totalTimes;
		}
		else {
			textTotalTimes.gameObject.SetActive(false);
		}

		// The holder grows 12.45 per active booster from 72: three active give 109.35.
		rectTransform.sizeDelta = new Vector2(72f + 12.45f * (float)count,72f);
	}
	void Update() {
		
	}

}
