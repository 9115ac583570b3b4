using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Spine.Unity;

public class UIUpgradeFloor : BasePanel
{
	public Text textTitle;
	public Text textCashNeeded;
	public Text textTotal;
	public Text textClerks;
	public Text textwalkingSpeed;
	public Text textSellingSpeed;
	public Text textCapacity;
	public Text textDeltaTotal;
	public Text textDeltaClerks;
	public Text textDeltaWalkingSpeed;
	public Text textDeltaSellingSpeed;
	public Text textDeltaCapacity;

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

	public SkeletonGraphic sgHead;

	/// <summary>
	/// Option values indexed by upgradeSteps (0 to 3). The first three are clamped to the levels
	/// left with Mathf.Min before use; for example, 6 levels below the top with the 10 option gives
	/// Min(5, 10) = 5. Max mode uses controller.maxStepForUI instead of the last entry.
	/// </summary>
	public static readonly int[] expectedSteps = { 1, 10, 50, DataMangagerStore.MAX_LEVEL-1 };

	/// <summary>
	/// Cash snapshot refreshed by CashHasChange and RefreshUpgradeStepsTexts; the cost label is
	/// compared against it to enable the upgrade button.
	/// </summary>
	BigNum cashCount;
	/// <summary>
	/// Assigned in OnEnter, and every refresh reads it, so refresh methods depend on OnEnter having
	/// run first.
	/// </summary>
	StoreController controller;
	/// <summary>
	/// Index of the selected step option, stored per layer in DataMangagerStore; RefreshContent
	/// reloads it from there rather than trusting this field.
	/// </summary>
	int upgradeSteps;
	/// <summary>
	/// True while OnButtonUpgradeTaped spends cash and levels up, so CashHasChange skips refreshing
	/// mid-upgrade; the button handler refreshes once itself at the end.
	/// </summary>
	bool isUpgrading = false;

	void Start()
	{
		// Subscribes for later cash changes, and the immediate call fills the panel if it is
		// already active.
		DataManager.Instance.cashChangeAction += CashHasChange;
		CashHasChange();
	}

	public void CashHasChange()
	{
		if (isActive && !isUpgrading) {
			cashCount = DataManager.Instance.GetCurrentCash();
			RefreshContent();
		}
	}

	/// <summary>
	/// The bool argument is ignored; the first toggle that is on decides the option by its name,
	/// and an unknown name leaves upgradeSteps as it was.
	/// </summary>
	public void onToggleValueChanged(bool value)
	{
		var activeToggles = toggleGroup.ActiveToggles();

		MonoSingleton<AudioManager>.Instance.PlayEffect("toggle_change");

		foreach (var toggle in activeToggles) {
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
					default:
						break;
				}
				break;
			}
		}

		// Stored before RefreshContent because RefreshContent reads upgradeSteps back from the
		// store; skipping this would snap the selection back to the saved one.
		DataMangagerStore.Instance.SetUpgradeSteps(controller.layer, upgradeSteps);
		RefreshContent();
	}

	void Update()
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();
		// The controller must be set before RefreshContent, which reads its level, layer and level
		// data.
		controller = DataMangagerStore.Instance.currentStoreController;
		RefreshContent();
		// Lets the controller call RefreshMaxView when it finishes its max-step calculation.
		// OnExit clears this so a closed panel is not updated.
		controller.actionGetMaxStepsFinished = RefreshMaxView;
		// Recomputes the step cost and button state every second while open, so affordability
		// follows cash even without a cash-change event.
		InvokeRepeating("RefreshUpgradeStepsTexts", 1f, 1f);
	}

	public override void OnOpenAnimationFinshied()
	{
		base.OnOpenAnimationFinshied();
		// While the tap-upgrade guide is unfinished, registers the upgrade button as guide target
		// slot 3 and fires guideFinishAction. The guide is then marked ready unless it is already
		// ready or finished.
		if (!DataManager.Instance.IsGuideFinish(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON)) {
			MonoSingleton<UIGuide>.Instance.guideTransforms[3] = buttonUpgrade.transform as RectTransform;
			DataManager.Instance.guideFinishAction.Invoke();
		}
		if (!DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON) && 
			!DataManager.Instance.IsGuideFinish(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON)) {
			DataManager.Instance.SetGuideReady(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON, true);
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		// Undoes OnEnter and OnOpenAnimationFinshied: marks an unfinished guide as not ready,
		// stops the repeating refresh and detaches the controller callback.
		if (!DataManager.Instance.IsGuideFinish(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON)) {
			DataManager.Instance.SetGuideReady(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON, false);
		}
		CancelInvoke("RefreshUpgradeStepsTexts");
		controller.actionGetMaxStepsFinished = null;
	}

	/// <summary>
	/// Levels the selected option would add, used only for the preview slider. Unlike the cost
	/// path, it is not clamped to the levels left, and max mode uses whatever maxStepForUI holds.
	/// </summary>
	int GetNextSteps()
	{
		switch (upgradeSteps) {
		case 0:
			return 1;
		case 1:
			return 10;
		case 2:
			return 50;
		case 3:
			return controller.maxStepForUI;
		default:
			return 1;
		}
	}

	/// <summary>
	/// Only acts in max mode below the top level. GetMaxSpendCash writes the affordable step count
	/// and its cost into the controller, and OnButtonUpgradeTaped later spends exactly those
	/// values.
	/// </summary>
	void RefreshMaxView()
	{
		int level = controller.level;
		// 当前选择MAX按钮、没有满级才有第一步按钮提示的变化
		if (level < DataMangagerStore.MAX_LEVEL - 1 && upgradeSteps == 3) {
			BigNum currentCash = DataManager.Instance.GetCurrentCash();
			DataMangagerStore.Instance.GetMaxSpendCash(controller.layer, controller.level, currentCash,
				out controller.maxStepForUI, out controller.maxSpendCash);

			// When nothing is affordable, it falls back to one step priced at the one-step cost
			// times the cost boost. The label then shows a real price, and the cash comparison
			// disables the button.
			if (controller.maxStepForUI == 0) {
				controller.maxStepForUI = 1;
				controller.maxSpendCash = controller.GetStepsCash(1) * StoreManagerModel.Instance.GetCostBoostEffect(controller.layer);
			}

			textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28) + " " + controller.maxStepForUI;
			textCashNeeded.text = controller.maxSpendCash.GetString();
		}
	}

	void RefreshUpgradeStepsTexts()
	{
		int totalMaxSteps = DataMangagerStore.MAX_LEVEL - 1 - controller.level;	//金字塔可以再升多少级

		// The cost boost multiplies every step cost shown here, and the same product is spent in
		// OnButtonUpgradeTaped.
		float costBoost = StoreManagerModel.Instance.GetCostBoostEffect(controller.layer);

		switch (upgradeSteps) {
		case 0:
		case 1:
		case 2:
			int upgradeStepsReal = Mathf.Min(totalMaxSteps, expectedSteps[upgradeSteps]);
			textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28) + " " + upgradeStepsReal;
			BigNum stepsCash = controller.GetStepsCash(upgradeStepsReal);
			textCashNeeded.text = (stepsCash * costBoost).GetString();
			break;
		case 3:  // max
			RefreshMaxView();
			break;
		default:
			break;
		}

		cashCount = DataManager.Instance.GetCurrentCash();
		int level = controller.level;
		// Affordability is decided by parsing the cost label back into a BigNum, so it compares
		// against whatever the branch above wrote last. At the top level the button is disabled
		// regardless of cash.
		if (new BigNum(textCashNeeded.text) > cashCount ||
			level >= DataMangagerStore.MAX_LEVEL - 1) {
			textCashNeeded.color = new Color(1, 0, 0, 1);
			buttonUpgrade.interactable = false;
		} else {
			textCashNeeded.color = new Color(1, 1, 1, 1f);
			buttonUpgrade.interactable = true;
		}
	}

	public override void RefreshContent()
	{
		int level = controller.level;
		int prestigeLevel = DataManager.Instance.GetCurrentPrestige();
		// The bonus label is +2 only when the current prestige is 0; any other prestige shows +1.
		if (prestigeLevel == 0) {
			textBonus.text = "+2";
		} else {
			textBonus.text = "+1";
		}

		if (level < 799) {
			textTitle.text = MultiLanguage.GetLanguageStringById(29) + " " + (controller.layer + 1) + " " +
			     MultiLanguage.GetLanguageStringById(83) + " " + controller.levelText.text;

			float walkingSpeedBoost = StoreManagerModel.Instance.GetWalkingBoostEffect(controller.layer);
			float workingSpeedBoost = StoreManagerModel.Instance.GetWorkingBoostEffect(controller.layer);
			StoreLevelData thisLevelData = controller.LevelData;

			textTotal.text = (thisLevelData.GetTotal(controller.layer)).GetStringForShow() + "/s";
			// Yellow marks a stat raised by an active boost. Total is tinted if either the working
			// or the walking boost exceeds 1.
			if (workingSpeedBoost > 1f || walkingSpeedBoost > 1f)
				textTotal.color = new Color(1f, 246f / 255f, 0);
			else
				textTotal.color = new Color(1f, 1f, 1f);

			textClerks.text = thisLevelData.clerkCount.GetString();

			// The displayed walking and selling speeds include boosts, while the deltas below are
			// computed from unboosted level data.
			textwalkingSpeed.text = (thisLevelData.walkingSpeed * walkingSpeedBoost).GetString();
			if (walkingSpeedBoost > 1f)
				textwalkingSpeed.color = new Color(1f, 246f / 255f, 0);
			else
				textwalkingSpeed.color = new Color(1f, 1f, 1f);

			textSellingSpeed.text = (thisLevelData.workingSpeed * workingSpeedBoost).GetNumText + "/s";
			if (workingSpeedBoost > 1f)
				textSellingSpeed.color = new Color(1f, 246f / 255f, 0);
			else
				textSellingSpeed.color = new Color(1f, 1f, 1f);

			textCapacity.text = thisLevelData.clerkCapacity.GetNumText;
			// A provisional value, since RefreshUpgradeStepsTexts below overwrites the cost label
			// for the selected option.
			textCashNeeded.text = (thisLevelData.openCash).GetString();

			// Deltas always show a single-level upgrade, whichever step option is selected.
			StoreLevelData oneStepUpgradeData = controller.GetNextStepUpgradeData(1);

			textDeltaTotal.text = "+" + (oneStepUpgradeData.GetTotal(controller.layer) - thisLevelData.GetTotal(controller.layer)).GetString();
			textDeltaClerks.text = "+" + (oneStepUpgradeData.clerkCount - thisLevelData.clerkCount).GetString();
			textDeltaWalkingSpeed.text = "+" + (oneStepUpgradeData.walkingSpeed - thisLevelData.walkingSpeed).GetString();
			// Both working speeds are formatted and then parsed back, so the delta equals the
			// difference of the two shown numbers.
			BigNum result = new BigNum(oneStepUpgradeData.workingSpeed.GetNumText) - new BigNum(thisLevelData.workingSpeed.GetNumText);
			textDeltaSellingSpeed.text = "+" + result.GetNumText;
			textDeltaCapacity.text = "+" + (oneStepUpgradeData.clerkCapacity - thisLevelData.clerkCapacity).GetNumText;

			//UpgradeSteps
			upgradeSteps = DataMangagerStore.Instance.GetUpgradeSteps(controller.layer);
			// Only switches the toggle when it is off, so an already correct toggle is not set
			// again.
			if (!toggles[upgradeSteps].isOn)
				toggles[upgradeSteps].isOn = true;

			RefreshUpgradeStepsTexts();

			//slider at bottom
			float bonusStartLevel = DataMangagerStore.Instance.getThisBonusStartLevel(level);
			float bonusLevel = DataMangagerStore.Instance.getNextBonusLevel(level);
			// The fraction of the way from the current bonus segment's start to the next bonus
			// level, using level + 1. For example, with start 25, target 50 and level 36, this is
			// (37 − 25) / 25 = 0.48, and a 10-step preview gives (47 − 25) / 25 = 0.88.
			slider.value = (level + 1 - bonusStartLevel) / (bonusLevel - bonusStartLevel);
			sliderNextMove.value = (level + 1 + GetNextSteps() - bonusStartLevel) / (bonusLevel - bonusStartLevel);
			textSlider.text = MultiLanguage.GetLanguageStringById(21) + " " + bonusLevel;

			// A full bar starts BonusCoroutine, which moves the bar on to the next segment.
			if (slider.value == 1) {
				StartCoroutine(BonusCoroutine());
			}

			textDeltaTotal.gameObject.SetActive(true);
			textDeltaClerks.gameObject.SetActive(true);
			textDeltaWalkingSpeed.gameObject.SetActive(true);
			textDeltaSellingSpeed.gameObject.SetActive(true);
			textDeltaCapacity.gameObject.SetActive(true);
			textCashNeeded.transform.parent.gameObject.SetActive(true);
			textSliderMax.gameObject.SetActive(false);
			textSlider.gameObject.SetActive(true);
			bonusGameObject.SetActive(true);
		} else {
			// At or above level 799, only the unboosted last-level stats are shown; the step
			// options, cost and bonus bar are hidden, and the button is disabled.
			textTitle.text = MultiLanguage.GetLanguageStringById(29) + " " + (controller.layer + 1) + " " +
			MultiLanguage.GetLanguageStringById(83) + " " + controller.levelText.text;
			textDeltaTotal.gameObject.SetActive(false);
			textDeltaClerks.gameObject.SetActive(false);
			textDeltaWalkingSpeed.gameObject.SetActive(false);
			textDeltaSellingSpeed.gameObject.SetActive(false);
			textDeltaCapacity.gameObject.SetActive(false);
			textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28) + " " + 0;

			textCashNeeded.transform.parent.gameObject.SetActive(false);
			textSliderMax.gameObject.SetActive(true);
			textSlider.gameObject.SetActive(false);
			slider.value = 1f;
			sliderNextMove.value = 1f;
			bonusGameObject.SetActive(false);
			buttonUpgrade.interactable = false;
			//Last lv data
			StoreLevelData thisLevelData = controller.LevelData;
			textTotal.text = thisLevelData.totalExtraction.GetString() + "/s";
			textClerks.text = thisLevelData.clerkCount.GetString();
			textwalkingSpeed.text = thisLevelData.walkingSpeed.GetString();
			textSellingSpeed.text = thisLevelData.workingSpeed.GetNumText + "/s";
			textCapacity.text = thisLevelData.clerkCapacity.GetNumText;
		}

		// The active collectible index plus one selects the head animation named cash_ready_N,
		// looping on track 0.
		int curCollectibleId = CollectibleModel.Instance.GetActive(1) + 1;

		sgHead.AnimationState.SetAnimation(0, "cash_ready_" + curCollectibleId, true);
	}

	IEnumerator BonusCoroutine()
	{
		int level = controller.level;
		// The bonus phase records the highest level whose full bar was already shown for this
		// layer. Only a newer level gets the 0.2 s pause on the full bar before it resets.
		if (DataMangagerStore.Instance.GetBonusLevelPhase(controller.layer) < level) {
			DataMangagerStore.Instance.SetBonusLevelPhase(controller.layer, level);
			yield return new WaitForSeconds(0.2f);
		}

		slider.value = 0f;
		// The next segment is computed from level + 1, matching the level + 1 offset in
		// RefreshContent.
		float bonusStartLevel = DataMangagerStore.Instance.getThisBonusStartLevel(level + 1);
		float bonusLevel = DataMangagerStore.Instance.getNextBonusLevel(level + 1);
		sliderNextMove.value = (level + 1 + GetNextSteps() - bonusStartLevel) / (bonusLevel - bonusStartLevel);
		textSlider.text = MultiLanguage.GetLanguageStringById(21) + " " + bonusLevel;
	}

	public void OnButtonUpgradeTaped()
	{
		int totalMaxSteps = DataMangagerStore.MAX_LEVEL - 1 - controller.level;	//金字塔可以再升多少级
		isUpgrading = true;

		MonoSingleton<AudioManager>.Instance.PlayEffect("level_up");

		// Levels before and after the upgrade bracket the bonus-coin count below.
		int startLevel = controller.level;
		float costBoost= StoreManagerModel.Instance.GetCostBoostEffect(controller.layer);
		switch (upgradeSteps) {
		case 0:
		case 1:
		case 2:
			int upgradeStepsReal = Mathf.Min(totalMaxSteps, expectedSteps[upgradeSteps]);
			// The cost is recomputed with the same formula the label used, rather than read from
			// the label.
			DataManager.Instance.SpendCurrentCash(controller.GetStepsCash(upgradeStepsReal) * costBoost);
			controller.LevelUp(upgradeStepsReal);
			break;
		case 3:  // max
			int addLevelUpNumber = 0;
			// RefreshMaxView already raises 0 to 1, so this branch covers a tap before
			// RefreshMaxView has run in max mode.
			if (controller.maxStepForUI == 0) {
				addLevelUpNumber = 1;  // 如果提示次数为0, 就仍然升级1次
			} else {
				addLevelUpNumber = controller.maxStepForUI;
			}
			// Max mode spends the amount RefreshMaxView computed for the current cash, not its
			// rounded label.
			DataManager.Instance.SpendCurrentCash(controller.maxSpendCash);
			controller.LevelUp(addLevelUpNumber);
			break;
		default:
			break;
		}

		// 不可以在控制器的升级方法里调用SetGuideFinish，比在UIManager的panelDict.Value.StayEnd()会跳出
		DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_UPGRADE_STORE);
		DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON);

		// Cleared before RefreshContent so later cash changes refresh the panel again.
		isUpgrading = false;
		int endLevel = controller.level;

		RefreshContent();

		// Both bounds are shifted by one, matching the level + 1 convention used for the bonus
		// bar.
		int goldenCoins = DataMangagerStore.Instance.GetBonusCoinsCount(startLevel + 1, endLevel + 1);
		if (goldenCoins > 0) {
			MonoSingleton<AudioManager>.Instance.PlayEffect("level_up_huge");
			StartCoroutine(ShowGold(goldenCoins));
		}
	}

	public IEnumerator ShowGold(int coins) 
	{
	    yield return new WaitForSeconds(0.25f);
	    // Coins fly toward this target, and AddGold reads the field when each coin lands.
	    goldPos = GameUIController.currentInstance.goldPos;
        // At most five coins fly; each one carries coins / 5 of the reward and the first to land
        // the rest too, so with 12 coins five fly worth 2 each, the first worth 4.
        if (coins > 5) {
            goldGoCount = 5;
            goldAddTimes = coins / 5;
        } else {
            goldGoCount = coins;
            goldAddTimes = 1;
        }

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");
        // Each coin is handed its own worth, so a second reward started before this one finishes
        // doesn't change what these coins credit.
        GameObject[] golds = new GameObject[goldGoCount];
        for (int i = 0; i < goldGoCount; i++) {
            golds[i] = Instantiate(goldPrefab);
            golds[i].transform.SetParent(startPos.parent);
            // Each coin spawns within ±50 local units of startPos, then is reparented under the
            // target's parent so its flight uses that space. Each coin bobs and spins until
            // AddGold kills its tweens.
            golds[i].transform.localPosition = startPos.localPosition + new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), -30);
            golds[i].transform.localScale = Vector3.one * 1;
            golds[i].transform.SetParent(goldPos.transform.parent);
            float newY = golds[i].transform.localPosition.y + Random.Range(10, 30);
            golds[i].transform.DOLocalMoveY(newY, 0.3f).Play().SetLoops(-1, LoopType.Yoyo);
            golds[i].transform.DOLocalRotate(new Vector3(360, 0, 0), Random.Range(0.4f, 0.3f),
	            RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        }
        // Both coroutines run on GameUIController.currentInstance, so the flight does not depend
        // on this panel staying active.
        GameUIController.currentInstance.StartCoroutine(ShowGold(golds));
        // Coin i waits i × interval before flying, so coin 0, which carries the remainder, lands
        // first even though it is started last.
        for (int i = golds.Length - 1; i >= 0 ; i--) {
            GameUIController.currentInstance.StartCoroutine(AddGold(golds[i], i, i == 0 ? goldAddTimes + coins % goldGoCount : goldAddTimes));
        }
        // Waits long enough to cover the staggered start of every coin plus a second.
        yield return new WaitForSeconds(1f + goldGoCount * interval);
	}

    public GameObject goldPrefab;

    private GameObject goldPos;
    public GameObject goldAddEffect;
    public Transform startPos;

    /// <summary>
    /// Per-coin value and coin count, set by ShowGold for each reward.
    /// </summary>
    private int goldAddTimes = 1;
    private int goldGoCount = 5;

    /// <summary>
    /// Base time unit: the stagger between coins, the length of the pull-back, and one fifth of the
    /// flight.
    /// </summary>
    private float interval = .2f;

    private IEnumerator AddGold(GameObject goldTemp, int index, int coins)
    {
        yield return new WaitForSeconds(index * interval);
        // Stops the bobbing and spinning, then the coin backs off 1.02 units from the target for
        // one interval. After a delay of one interval, it eases in to 5 units in front of the
        // target over five intervals.
        goldTemp.transform.DOKill();
        Vector3 offset = (goldPos.transform.position - goldTemp.transform.position).normalized * 1.02f;
        goldTemp.transform.DOMove(goldTemp.transform.position - offset, interval).Play();
        goldTemp.transform.DOMove(goldPos.transform.position + new Vector3(0, 0, -5), interval * 5).
	        SetEase(Ease.InQuad).Play().SetDelay(interval);
        goldTemp.transform.DOLocalRotate(new Vector3(360, 0, 0), Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).Play().
            SetLoops(-1, LoopType.Incremental);
        // Six intervals cover the pull-back plus the flight, so the coin is destroyed on arrival
        // before its value is credited.
        yield return new WaitForSeconds(interval * 6);
        Destroy(goldTemp);
        DataManager.Instance.ChangeCoinsCount(coins);
        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");
        GameObject effect = Instantiate(goldAddEffect);
        effect.transform.position = goldPos.transform.position;
        Destroy(effect, .5f);
    }

    private IEnumerator ShowGold(GameObject[] golds)
    {
        // The first five coins show immediately; any beyond five would appear one per interval,
        // and with five or fewer the second loop does nothing.
        for (int i = 0; i < goldGoCount; i++) {
            golds[i].SetActive(i < 5);
        }
        for (int i = 5; i < goldGoCount; i++) {
            yield return new WaitForSeconds(interval);
            golds[i].SetActive(true);
        }
    }
}
