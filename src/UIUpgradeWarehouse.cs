/*
 * Drives the warehouse upgrade panel for the controller current in WarehouseDataManager. It shows
 * the present level's boosted stats, the next level's gains, the price of the chosen step count
 * (1, 10, 50 or as many as cash allows) and progress towards the next bonus level. The chosen
 * mode, upgradeSteps, is saved in WarehouseDataManager and reread on each refresh. Buying spends
 * cash, levels the controller up and refreshes; bonus coins from the levels passed then fly to the
 * coin counter and are credited on landing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class UIUpgradeWarehouse : BasePanel {
	
	public Text textTitle;
	public Text textCashNeeded;
	public Text textTotal;
	public Text textTransPorters;
	public Text textTransPorterLoad;
	public Text textLoadingSpeed;
	public Text textWalkingSpeed;
	public Text textDeltaTotal;
	public Text textDeltaTransPorters;
	public Text textDeltaTransPorterLoad;
	public Text textDeltaLoadingSpeed;
	public Text textDeltaWalkingSpeed;
	public Slider slider;
	public Slider sliderNextMove;
	public Text textUpgrdeStepText;
	public ToggleGroup toggleGroup;
	public Toggle[] toggles;
	public Text textSlider;
	public Text textSliderMax;
	public GameObject bonusGameObject;
	public Text textBonus;
	public Button buttonUpgrade;

	/// <summary>
	/// Step counts for modes 0 to 2, indexed by upgradeSteps and capped by the levels left before
	/// use.
	/// </summary>
	readonly int[] expectedSteps = {1,10,50,WarehouseDataManager.MAX_LEVEL - 1};


	BigNum cashCount;

	WarehouseController controller;

	/// <summary>
	/// 0, 1, 2 or 3 for the 1, 10, 50 and max modes; indexes both expectedSteps and toggles.
	/// </summary>
	private int upgradeSteps;
	public Spine.Unity.SkeletonAnimation sgHead;

	private void Start() {
		DataManager dataManager = DataManager.Instance;
		dataManager.cashChangeAction += CashHasChange;
		CashHasChange();
	}

	public void CashHasChange() {
		// Inactive panels skip the refresh; OnEnter refreshes anyway when the panel opens.
		if (isActive) {
			cashCount = DataManager.Instance.GetCurrentCash();
			RefreshContent();

		}
		
	}

	/// <summary>
	/// Max mode only: GetMaxSpendCash writes the affordable step count and its price into the
	/// controller, which OnButtonUpgradeTaped later spends unchanged.
	/// </summary>
	void RefreshMaxView() {
		if (upgradeSteps == 3) {
			BigNum currentCash = DataManager.Instance.GetCurrentCash();
			WarehouseDataManager.Instance.GetMaxSpendCash(controller.level,currentCash,out controller.maxStepForUI,out controller.maxSpendCash);
			int step = 0;
			if (controller.level < WarehouseDataManager.MAX_LEVEL - 1) {
				// When not even one level is affordable, one step and its boosted price are shown,
				// so the player sees the red price of the next level; at the top level step stays
				// 0.
				if (controller.maxStepForUI == 0) {
					step = 1;
					controller.maxSpendCash = GetStepsCash(1)*WarehouseManagerModel.Instance.GetCostBoostEffect(0);
				}
				else {
					step = controller.maxStepForUI;
				}
			}
			textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28)+" " + step;
			textCashNeeded.text = controller.maxSpendCash.GetString() ;
		}
	}

	public override void OnEnter() {
		base.OnEnter();
		
		// The controller must be set before RefreshContent, which reads its level and data
		// throughout.
		controller = WarehouseDataManager.Instance.currentController;
		RefreshContent();
	}

	/// <summary>
	/// Takes the mode from the name of the first toggle that is on; any other name leaves
	/// upgradeSteps unchanged. The mode is saved before the refresh, which rereads it.
	/// </summary>
	public void OnToggleValueChanged(bool value) {
		var activeToggle = toggleGroup.ActiveToggles();
		MonoSingleton<AudioManager>.Instance.PlayEffect("toggle_change");
		foreach (var toggle in activeToggle) {
			if (toggle.isOn) {
				switch (toggle.name) {
				case "Toggle1":
					upgradeSteps = 0;
					break;
				case "Toggle10":
					upgradeSteps = 1;
					break;
				case "Toggle50":
					upgradeSteps = 2;
					break;
				case "ToggleMax":
					upgradeSteps = 3;
					break;
				}
				break;
			}
		}
		WarehouseDataManager.Instance.SetUpgradeSteps(upgradeSteps);
		RefreshContent();
		
	}

	/// <summary>
	/// Below the top level it shows boosted stats, next-level gains and bonus progress; at the top
	/// level it hides gains, price and bonus and disables the button. Both branches end by pricing
	/// the step mode and setting the head animation.
	/// </summary>
	public override void RefreshContent() {
		int currentLevel = controller.level;
		int currentPrestigeCount = DataManager.Instance.GetCurrentPrestige();
		// The bonus label reads +15 before the first prestige and +5 after.
		if (currentPrestigeCount == 0) {
			textBonus.text = "+15";
		}
		else {
			textBonus.text = "+5";
		}
		if (currentLevel < WarehouseDataManager.MAX_LEVEL - 1) {
			//已经购买的等级数据
			textTitle.text = MultiLanguage.GetLanguageStringById(35)+" " + controller.levelText.text;
			float walkingBoost = WarehouseManagerModel.Instance.GetWalkingBoostEffect(0);
			float loadSpeedBoost = WarehouseManagerModel.Instance.GetLoadingSpeedBoostEffect(0);
			float loadExpansionBoost = WarehouseManagerModel.Instance.GetLoadingExpansionBoostEffect(0);
			WarehouseLevelData levelData = controller.LevelData;
			textTotal.text = levelData.totalExtraction.GetString()+"/s";
			// A boost counts as active above 1; active boosts tint their stat and the total
			// yellow.
			if (walkingBoost > 1f || loadSpeedBoost > 1f || loadExpansionBoost > 1f) {
				textTotal.color = new Color(1f, 246f/255f, 0f);
			}
			else {
				textTotal.color = new Color(1f, 1f, 1f);
			}
			textTransPorters.text = levelData.transporters.GetString();
			textTransPorterLoad.text = (levelData.loadPerTansporter*loadExpansionBoost).GetString();
			if (loadExpansionBoost > 1f) {
				textTransPorterLoad.color = new Color(1f, 246f/255f, 0f);
			}
			else {
				textTransPorterLoad.color = new Color(1f, 1f, 1f);
			}
			textLoadingSpeed.text = (levelData.loadingSpeed*loadSpeedBoost).GetString()+"/s";
			if (loadSpeedBoost>1f) {
				textLoadingSpeed.color = new Color(1f, 246f/255f, 0f);
			}
			else {
				textLoadingSpeed.color = new Color(1f, 1f, 1f);
			}
			textWalkingSpeed.text = (levelData.walkingSpeed*walkingBoost).GetString()+"/s";
			if (walkingBoost > 1f) {
				textWalkingSpeed.color = new Color(1f, 246f/255f, 0f);
			}
			else {
				textWalkingSpeed.color = new Color(1f, 1f, 1f);
			}
			textCashNeeded.text = levelData.upgradeCash.GetString();


			//下一级的数据
			WarehouseLevelData nextLevelData = controller.GetNextStepUpgradeData(1);
			textDeltaTotal.text = "+"+(nextLevelData.totalExtraction-levelData.totalExtraction).GetString();
			textDeltaTransPorters.text = "+"+(nextLevelData.transporters-levelData.transporters).GetString();
			textDeltaTransPorterLoad.text = "+"+(nextLevelData.loadPerTansporter-levelData.loadPerTansporter).GetString();
			textDeltaLoadingSpeed.text = "+"+(nextLevelData.loadingSpeed-levelData.loadingSpeed).GetString();
			textDeltaWalkingSpeed.text = "+"+(nextLevelData.walkingSpeed-levelData.walkingSpeed).GetString();
			//滑动条/一次购买多个
			upgradeSteps = WarehouseDataManager.Instance.GetUpgradeSteps();
			// Keeps the toggle group in line with the saved mode.
			if (!toggles[upgradeSteps].isOn) {
				toggles[upgradeSteps].isOn = true;
			}
			RefreshUpgradeSteps();
			float bonusStartLevel = WarehouseDataManager.Instance.GetThisBonusStartLevel(currentLevel);
			float bonusLevel = WarehouseDataManager.Instance.GetNextBonusLevel(currentLevel);
			// Progress counts from level+1: for a band from 0 to 10 at level 4 the bar reads
			// (5-0)/10 = 0.5. The preview bar adds the uncapped step count, so 10 steps give 1.5,
			// which the slider clamps to its maximum.
			slider.value = (currentLevel +1 - bonusStartLevel)/(bonusLevel-bonusStartLevel);
			sliderNextMove.value = (currentLevel+1+GetNextSteps() - bonusStartLevel)/(bonusLevel-bonusStartLevel);
			textSlider.text = MultiLanguage.GetLanguageStringById(21)+ " "+bonusLevel;
			// A full bar means the band's bonus level is reached, so the coroutine moves the bars
			// to the next band.
			if (slider.value == 1f) {
				StartCoroutine(BonusCoroutine());
			}

			// Shown again after a capped warehouse hid them.
			textDeltaTotal.gameObject.SetActive(true);
			textDeltaTransPorters.gameObject.SetActive(true);
			textDeltaTransPorterLoad.gameObject.SetActive(true);
			textDeltaLoadingSpeed.gameObject.SetActive(true);
			textDeltaWalkingSpeed.gameObject.SetActive(true);
			textCashNeeded.transform.parent.gameObject.SetActive(true);
			textSliderMax.gameObject.SetActive(false);
			textSlider.gameObject.SetActive(true);
			bonusGameObject.SetActive(true);
		}
		else {
			//已经到最高级应处理的情况
			textTitle.text = MultiLanguage.GetLanguageStringById(35)+" " + controller.levelText.text;
			textDeltaTotal.gameObject.SetActive(false);
			textDeltaTransPorters.gameObject.SetActive(false);
			textDeltaTransPorterLoad.gameObject.SetActive(false);
			textDeltaLoadingSpeed.gameObject.SetActive(false);
			textDeltaWalkingSpeed.gameObject.SetActive(false);
			textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28)+ " "+0;
			textCashNeeded.transform.parent.gameObject.SetActive(false);
			textSliderMax.gameObject.SetActive(true);
			textSlider.gameObject.SetActive(false);
			slider.value = 1f;
			sliderNextMove.value = 1f;
			bonusGameObject.SetActive(false);
			buttonUpgrade.interactable = false;
			WarehouseLevelData levelData = controller.LevelData;
			textTotal.text = levelData.totalExtraction.GetString()+"/s";
			textTransPorters.text = levelData.transporters.GetString();
			textTransPorterLoad.text = levelData.loadPerTansporter.GetString();
			textLoadingSpeed.text = levelData.loadingSpeed.GetString()+"/s";
			textWalkingSpeed.text = levelData.walkingSpeed.GetString();
		}
		RefreshUpgradeSteps();
		// The value from GetActive(2), plus one, selects the looping idle animation on track 0.
		int collectibleId = BaseSingleton<CollectibleModel>.Instance.GetActive(2) + 1;
		sgHead.AnimationState.SetAnimation(0,"idle_r2_" + collectibleId,true);
	}


	/// <summary>
	/// Sums the next-step costs for offsets 0 to steps-1 without the cost boost; callers multiply
	/// by it. Zero steps give 0.
	/// </summary>
	BigNum GetStepsCash(int steps) {
		BigNum newCash = new BigNum(0f);
		for (int i = 0; i<steps; i++) {
			newCash += controller.GetNextStepUpgradeCash(i);
		}
		return newCash;
	}

	void RefreshUpgradeSteps() {
		int leftLevel = WarehouseDataManager.MAX_LEVEL - 1 - controller.level;
		// Modes 0 to 2 take the smaller of the levels left and the mode's count: with 7 levels
		// left, the 50 mode prices 7 steps, summed and then multiplied by the cost boost.
		switch (upgradeSteps) {
		case 0:
			//1级
		case 1:
			//10级
		case 2:
			//50级
			int chosenStep = Mathf.Min(leftLevel,expectedSteps[upgradeSteps]);
			textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28)+" "+chosenStep;
			float bonus = WarehouseManagerModel.Instance.GetCostBoostEffect(0);
			textCashNeeded.text = (GetStepsCash(chosenStep)*bonus).GetString();
			break;
		case 3:
			//max
			RefreshMaxView();
			break;
		}
		cashCount = DataManager.Instance.GetCurrentCash();
		int currentWarehouseLevel = controller.level;
		// Affordability is judged by parsing the displayed price back into a BigNum, so the price
		// text must stay in a form BigNum reads; at the top level the button is disabled whatever
		// the cash.
		if (new BigNum(textCashNeeded.text) > cashCount || currentWarehouseLevel >= WarehouseDataManager.MAX_LEVEL - 1) {
			textCashNeeded.color = new Color(1f,0f,0f,1f);
			buttonUpgrade.interactable = false;
		}
		else {
			textCashNeeded.color = new Color(1f,1f,1f,1f);
			buttonUpgrade.interactable = true;
		}
	}

	public void OnButtonUpgradeTaped() {
		MonoSingleton<AudioManager>.Instance.PlayEffect("level_up");
		float bonus = WarehouseManagerModel.Instance.GetCostBoostEffect(0);
		int leftLevel = WarehouseDataManager.MAX_LEVEL - 1 - controller.level;
		int oldLevel = controller.level;
		// Each mode spends what RefreshUpgradeSteps priced: modes 0 to 2 recompute the same capped
		// sum, max mode spends the stored maxSpendCash.
		switch (upgradeSteps) {
		case 0:
		case 1:
		case 2:
			int steps = Mathf.Min(leftLevel,expectedSteps[upgradeSteps]);
			DataManager.Instance.SpendCurrentCash(GetStepsCash(steps)*bonus);
			controller.LevelUp(steps);
			
			break;
		case 3:
			int chosenStep = 0;
			// Matches RefreshMaxView: zero affordable steps still buys one level at the price it
			// stored.
			if (controller.maxStepForUI == 0) {
				chosenStep = 1;
			}
			else {
				chosenStep = controller.maxStepForUI;
			}
			DataManager.Instance.SpendCurrentCash(controller.maxSpendCash);
			controller.LevelUp(chosenStep);
			
			break;
		}
		int newLevel = controller.level;
		RefreshContent();

		// The range is shifted by one, like the slider: going from level 4 to 14 asks for bonuses
		// over 5 to 15.
		int goldCount = WarehouseDataManager.Instance.GetBonusCoinsCount(oldLevel+1,newLevel+1);
		if (goldCount > 0) {
			MonoSingleton<AudioManager>.Instance.PlayEffect("level_up_huge");
			StartCoroutine(ShowGold(goldCount));
		}
	}

	/// <summary>
	/// Step count for the preview bar; max mode uses the last stored maxStepForUI, and any other
	/// upgradeSteps value falls back to 1.
	/// </summary>
	int GetNextSteps() {
		switch (upgradeSteps) {
		case 0:
			return 1;
		case 1:
			return 10;
			
		case 2:
			return 50;
		case 3:
			return controller.maxStepForUI;
		}
		return 1;
	}

	/// <summary>
	/// The first time a level is reached it is recorded as the bonus phase and the full bar stays
	/// 0.2 s; then the bar empties and both bars and the label retarget the band following level+1.
	/// </summary>
	IEnumerator BonusCoroutine() {
		int currentLevel = controller.level;
		if (WarehouseDataManager.Instance.GetBonusLevelPhase() < currentLevel) {
			WarehouseDataManager.Instance.SetBonusLevelPhase(currentLevel);
			yield return new WaitForSeconds(0.2f);
		}
		slider.value = 0f;
		float bonusStartLevel = WarehouseDataManager.Instance.GetThisBonusStartLevel(currentLevel+1);
		float bonusLevel = WarehouseDataManager.Instance.GetNextBonusLevel(currentLevel+1);
		sliderNextMove.value = (currentLevel + 1 + GetNextSteps()- bonusStartLevel)/(bonusLevel-bonusStartLevel);
		textSlider.text = MultiLanguage.GetLanguageStringById(21)+ " "+bonusLevel;
	}
	public GameObject goldPrefab;
	private GameObject goldPos;
	public GameObject goldAddEffect;
	public Transform startPos;
	/// <summary>
	/// Coins credited per flying coin and the number of flying coins; ShowGold(int) sets both
	/// before the array version reads goldGoCount.
	/// </summary>
	private int goldAddTimes = 1;
	private int goldGoCount = 5;
	private float interval = 0.2f;
	/// <summary>
	/// At most 5 coins fly. Above 5, each coin carries coins/5 and the first to land the remainder
	/// too: 12 coins gives 5 flights of 2, the first worth 4.
	/// </summary>
	public IEnumerator ShowGold(int coins) {
		// Waits 0.25 s, then spawns the coins within 50 units of startPos at z -30 and moves them
		// under the coin counter's parent, keeping their world positions.
		yield return new WaitForSeconds(0.25f);
		goldPos = GameUIController.currentInstance.goldPos;
		if (coins > 5) {
			goldGoCount = 5;
			goldAddTimes = coins/5;
		}
		else {
			goldGoCount = coins;
			goldAddTimes = 1;
		}
		MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");
		GameObject[] golds = new GameObject[goldGoCount];
		for (int i = 0; i < goldGoCount; i++) {
			golds[i] = Instantiate(goldPrefab);
			golds[i].transform.SetParent(startPos.parent);
			golds[i].transform.localPosition = startPos.localPosition + new Vector3(UnityEngine.Random.Range(-50,50),UnityEngine.Random.Range(-50,50),-30f);
			golds[i].transform.localScale = Vector3.one;
			golds[i].transform.SetParent(goldPos.transform.parent);
			float randomY = golds[i].transform.localPosition.y + UnityEngine.Random.Range(10,30);
			// Each coin bobs 10 to 30 units up and back and spins endlessly until AddGold kills
			// these tweens.
			golds[i].transform.DOLocalMoveY(randomY,0.3f).SetLoops(-1,LoopType.Yoyo).Play();
			golds[i].transform.DOLocalRotate(new Vector3(360f, 0,0),UnityEngine.Random.Range(0.4f,0.3f),RotateMode.LocalAxisAdd).
			SetLoops(-1,LoopType.Incremental).Play();
		}
		// These coroutines run on GameUIController.currentInstance, so deactivating this panel's
		// object does not stop them.
		GameUIController.currentInstance.StartCoroutine(ShowGold(golds));
		for (int i = golds.Length - 1; i >= 0; i--) {
			// Start order does not matter, since each coin waits its index times interval.
			GameUIController.currentInstance.StartCoroutine(AddGold(golds[i],i, i == 0 ? goldAddTimes + coins % goldGoCount : goldAddTimes));
		}
		// The wait equals the last coin's landing: 1 + n*interval = (n-1)*interval + 6*interval, 2
		// s for five coins.
		yield return new WaitForSeconds(1f+goldGoCount*interval);
	}
	
	/// <summary>
	/// Coins leave one by one, interval apart: a short recoil away from the target, then an eased
	/// flight, then the coin is destroyed and its coins are credited.
	/// </summary>
	private IEnumerator AddGold(GameObject goldTemp , int index, int coins) {
		yield return new WaitForSeconds(index*interval);
		// Stops the bobbing and spinning set up in ShowGold before the flight tweens start.
		goldTemp.transform.DOKill();
		// Recoils 1.02 world units away from the counter over one interval, then, after that
		// delay, flies onto the counter over five intervals with an InQuad ease.
		Vector3 offset = (goldPos.transform.position-goldTemp.transform.position).normalized*1.02f;
		goldTemp.transform.DOMove(goldTemp.transform.position - offset,interval).Play();
		goldTemp.transform.DOMove(goldPos.transform.position + new Vector3(0f,0f,-5f),interval*5f).
			SetEase(Ease.InQuad).Play().SetDelay(interval);
		goldTemp.transform.DOLocalRotate(new Vector3(360f, 0,0),UnityEngine.Random.Range(0.4f,0.8f),RotateMode.LocalAxisAdd).
			SetLoops(-1,LoopType.Incremental).Play();
		// Six intervals cover the recoil and the flight before the coin is destroyed and its coins
		// credited.
		yield return new WaitForSeconds(interval*6f);
		Destroy(goldTemp);
		DataManager.Instance.ChangeCoinsCount(coins);
		MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");
		GameObject effect = Instantiate(goldAddEffect);
		effect.transform.position = goldPos.transform.position;
		Destroy(effect, 0.50f);
	}
	
	/// <summary>
	/// Shows the first five coins at once and any beyond five one per interval.
	/// </summary>
	private IEnumerator ShowGold(GameObject[] golds) {
		for (int i = 0; i < goldGoCount; i++) {
			golds[i].SetActive(i < 5);
		}
		for (int i = 5; i < goldGoCount; i++) {
			yield return new WaitForSeconds(interval);
			golds[i].SetActive(true);
		}
	}


}
