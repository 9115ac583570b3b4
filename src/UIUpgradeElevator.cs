/*
 * Drives the elevator upgrade panel: it shows the current elevator's stats, the gain from one more
 * level, and the cost of the chosen batch of levels (1, 10, 50 or Max), then spends cash and
 * levels the controller up when the button is pressed. The selected batch index is kept in
 * ElevatorDataManager, so OnToggleValueChanged stores it and RefreshContent reads it back and
 * re-syncs the toggles. The Max choice stores its step count and cost on the controller in
 * RefreshMaxView, and OnButtonUpgradeTaped later spends exactly that stored cost, so a refresh
 * must come before a tap. A level-up that crosses bonus levels starts coroutines that fly coin
 * sprites to the gold counter and credit coins as each one lands.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class UIUpgradeElevator : BasePanel
{
    /// <summary>
    /// Step counts for batch indexes 0 to 2; index 3 (Max) is priced by RefreshMaxView instead, so
    /// only the first three entries are read.
    /// </summary>
    private readonly int[] expectedSteps = {1, 10, 50, ElevatorDataManager.MAX_LEVEL - 1};
    public Text textTitle;
    public Text textCashNeeded;
    public Text textTotal;
    public Text textLoad;
    public Text textMoveMentSpeed;
    public Text textLoadingSpeed;
    public Text textDeltaTotal;
    public Text textDeltaLoad;
    public Text textDeltaMoveMentSpeed;
    public Text textDeltaLoadingSpeed;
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
    /// Last cash value read from DataManager; RefreshUpgradeStepsTexts compares it with the
    /// displayed cost.
    /// </summary>
    private BigNum cashCount;
    private ElevatorController controller;
    /// <summary>
    /// Batch index 0 to 3 (1, 10, 50, Max); it also indexes toggles and expectedSteps.
    /// </summary>
    private int upgradeSteps;

    public SkeletonGraphic sgHead;
    /// <summary>
    /// True while OnButtonUpgradeTaped spends cash and levels up, so CashHasChange does not redraw
    /// the panel halfway through.
    /// </summary>
    private bool isUpgrading;

    public GameObject goldPrefab;
    private GameObject goldPos;
    public GameObject goldAddEffect;
    public Transform startPos;
    /// <summary>
    /// goldAddTimes and goldGoCount are set by each ShowGold(int) call and read by the coroutines
    /// it starts.
    /// </summary>
    private int goldAddTimes = 1;
    private int goldGoCount = 5;
    /// <summary>
    /// Seconds between coin flights; AddGold also derives its move and wait times from it.
    /// </summary>
    private float interval = 0.2f;

    private void Start()
    {
        DataManager.Instance.cashChangeAction += CashHasChange;
        CashHasChange();
    }

    public void CashHasChange()
    {
        // Refreshes only while the panel is shown and no upgrade is running; otherwise the cash
        // change is ignored until the next refresh.
        if (isActive && !isUpgrading)
        {
            cashCount = DataManager.Instance.GetCurrentCash();
            this.RefreshContent();
        }
    }

    void RefreshMaxView()
    {
        int level = this.controller.level;

        // Only the Max batch is priced here; the fixed batches are priced in
        // RefreshUpgradeStepsTexts.
        if (upgradeSteps == 3)
        {
            var current = DataManager.Instance.GetCurrentCash();
            // Writes the affordable step count and its total cost straight into the controller,
            // where GetNextSteps and OnButtonUpgradeTaped read them.
            ElevatorDataManager.Instance.GetMaxSpendCash(controller.level, current, out this.controller.maxStepForUI, out this.controller.maxSpendCash);
            // When not one level is affordable and the elevator is not capped, Max falls back to
            // one level at its boosted price, so the label shows 1 and the cost check then turns
            // the button off.
            if (level < (ElevatorDataManager.MAX_LEVEL - 1) && this.controller.maxStepForUI == 0)
            {
                this.controller.maxStepForUI = 1;
                this.controller.maxSpendCash = GetStepsCash(1) * ElevatorManagerModel.Instance.GetCostBoostEffect(0);
            }

            textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28) + " " + this.controller.maxStepForUI;
            textCashNeeded.text = this.controller.maxSpendCash.GetString();
        }
    }

    private void Update()
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        this.controller = ElevatorDataManager.Instance.currentController;
        this.RefreshContent();
    }

    public void OnToggleValueChanged(bool value)
    {
        // The first toggle found that is on decides the batch; a toggle whose name matches no case
        // leaves upgradeSteps unchanged.
        var activeToggles = toggleGroup.ActiveToggles();
        MonoSingleton<AudioManager>.Instance.PlayEffect("toggle_change");
        foreach (var toggle in activeToggles)
        {
            if (toggle.isOn)
            {
                switch (toggle.name)
                {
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

        // Stored before the refresh, because RefreshContent reloads upgradeSteps from
        // ElevatorDataManager.
        ElevatorDataManager.Instance.SetUpgradeSteps(upgradeSteps);
        this.RefreshContent();
    }

    public override void RefreshContent()
    {
        int level = this.controller.level;
        int prestige = DataManager.Instance.GetCurrentPrestige();
        // The bonus label reads +15 before the first prestige and +5 after it.
        if (prestige == 0)
        {
            textBonus.text = "+15";
        }
        else
        {
            textBonus.text = "+5";
        }

        // Levels are zero-based and MAX_LEVEL - 1 is the cap, so the title shows level + 1.
        if (level < ElevatorDataManager.MAX_LEVEL - 1)
        {
            textTitle.text = MultiLanguage.GetLanguageStringById(20) + " " + (level + 1);
            float walkingBoost = ElevatorManagerModel.Instance.GetWalkingBoostEffect(0);
            float loadingSpeedBoost = ElevatorManagerModel.Instance.GetLoadingSpeedBoostEffect(0);
            float loadingExpansionBoostValue = ElevatorManagerModel.Instance.GetLoadingExpansionBoostEffect(0);
            ElevatorLevelData data = this.controller.LevelData;
            textTotal.text = data.totalExtraction.GetString() + "/s";
            // The total turns yellow when any of the three boosts is above 1, while each stat
            // below is tinted only by its own boost.
            if (walkingBoost > 1f || loadingSpeedBoost > 1f || loadingExpansionBoostValue > 1f)
            {
                textTotal.color = new Color(1f, 246f / 255f, 0f);
            }
            else
            {
                textTotal.color = new Color(1f, 1f, 1f);
            }
            textLoad.text = (data.load * loadingExpansionBoostValue).GetString();
            if (loadingExpansionBoostValue > 1f)
            {
                textLoad.color = new Color(1f, 246f / 255f, 0f);
            }
            else
            {
                textLoad.color = new Color(1f, 1f, 1f);
            }
            textMoveMentSpeed.text = (data.movementSpeed * walkingBoost).GetString();
            if (walkingBoost > 1f)
            {
                textMoveMentSpeed.color = new Color(1f, 246f / 255f, 0f);
            }
            else
            {
                textMoveMentSpeed.color = new Color(1f, 1f, 1f);
            }
            textLoadingSpeed.text = (data.loadingSpeed * loadingSpeedBoost).GetString() + "/s";
            if (loadingSpeedBoost > 1f)
            {
                textLoadingSpeed.color = new Color(1f, 246f / 255f, 0f);
            }
            else
            {
                textLoadingSpeed.color = new Color(1f, 1f, 1f);
            }
            textCashNeeded.text = (data.upgradeCash).GetString();


            // Deltas compare against exactly one level up, whatever batch is chosen.
            ElevatorLevelData nextData = this.controller.GetNextStepUpgradeData(1);
            textDeltaTotal.text =
                "+" + (nextData.totalExtraction - data.totalExtraction).GetString();
            textDeltaLoad.text =
                "+" + (nextData.load - data.load).GetString();
            textDeltaMoveMentSpeed.text =
                "+" + (nextData.movementSpeed - data.movementSpeed).GetString();
            BigNum deltaLoadingSpeed = new BigNum(nextData.loadingSpeed.GetNumText) -
                                       new BigNum(data.loadingSpeed.GetNumText);
            textDeltaLoadingSpeed.text = "+" + deltaLoadingSpeed.GetString();


            upgradeSteps = ElevatorDataManager.Instance.GetUpgradeSteps();
            // Setting isOn only when it is off avoids raising the toggle's value-changed event
            // again when nothing changed.
            if (!toggles[upgradeSteps].isOn)
                toggles[upgradeSteps].isOn = true;
            RefreshUpgradeStepsTexts();

            float bonusStartLevel = ElevatorDataManager.Instance.getThisBonusStartLevel(level);
            float nextBonus = ElevatorDataManager.Instance.getNextBonusLevel(level);
            // Fill is progress through the current bonus span. Example: bonus span 25 to 50 at
            // level 29 gives (30 - 25) / 25 = 0.2, and with the 10 batch the preview bar gives (40
            // - 25) / 25 = 0.6.
            slider.value = (level + 1 - bonusStartLevel) / (nextBonus - bonusStartLevel);
            sliderNextMove.value = (level + 1 + GetNextSteps() - bonusStartLevel) / (nextBonus - bonusStartLevel);

            textSlider.text = MultiLanguage.GetLanguageStringById(21) + " " + nextBonus;
            // A full bar means the displayed level has reached the next bonus level, so
            // BonusCoroutine moves the bar on to the following span.
            if (slider.value == 1f)
            {
                StartCoroutine(BonusCoroutine());
            }

            // Shown again after a capped elevator hid them.
            textDeltaTotal.gameObject.SetActive(true);
            textDeltaLoad.gameObject.SetActive(true);
            textDeltaMoveMentSpeed.gameObject.SetActive(true);
            textDeltaLoadingSpeed.gameObject.SetActive(true);
            textCashNeeded.transform.parent.gameObject.SetActive(true);
            textSliderMax.gameObject.SetActive(false);
            textSlider.gameObject.SetActive(true);
            bonusGameObject.SetActive(true);
        }
        else
        {
            // At the cap the title uses the controller's own level label, and stats are shown
            // without boosts or deltas.
            textTitle.text = MultiLanguage.GetLanguageStringById(20) + " " + controller.levelText.text;
            textDeltaTotal.gameObject.SetActive(false);
            textDeltaLoad.gameObject.SetActive(false);
            textDeltaMoveMentSpeed.gameObject.SetActive(false);
            textDeltaLoadingSpeed.gameObject.SetActive(false);
            textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28) + " " + 0;
            textCashNeeded.transform.parent.gameObject.SetActive(false);
            textSliderMax.gameObject.SetActive(true);
            textSlider.gameObject.SetActive(false);
            slider.value = 1f;
            sliderNextMove.value = 1f;
            bonusGameObject.SetActive(false);
            // Kept off here because RefreshUpgradeStepsTexts, which would otherwise set it, is not
            // called for a capped elevator.
            buttonUpgrade.interactable = false;

            ElevatorLevelData data = this.controller.LevelData;
            textTotal.text = data.totalExtraction.GetString() + "/s";
            textLoad.text = data.load.GetString();
            textMoveMentSpeed.text = data.movementSpeed.GetString();
            textLoadingSpeed.text = data.loadingSpeed.GetString() + "/s";
            textCashNeeded.text = data.upgradeCash.GetString();
        }

        // GetActive(0) is shifted by one to pick the matching "standy_" idle animation for the
        // head.
        int workerIndex = CollectibleModel.Instance.GetActive(0) + 1;
        sgHead.AnimationState.SetAnimation(0, "standy_" + workerIndex, true);
    }

    /// <summary>
    /// Sums the next steps' costs one by one, starting at offset 0 from the current level; steps of
    /// 0 returns 0. The callers multiply the sum by the cost boost.
    /// </summary>
    private BigNum GetStepsCash(int steps)
    {
        BigNum cash = new BigNum(0f);
        for (var i = 0; i < steps; i++)
        {
            cash += controller.GetNextStepUpgradeCash(i);
        }

        return cash;
    }

    void RefreshUpgradeStepsTexts()
    {
        int finalLevel = ElevatorDataManager.MAX_LEVEL - 1;
        int currentLevel = controller.level;
        // Levels left before the cap, which limits every fixed batch: with 7 left, choosing 50
        // prices and shows 7.
        int steps = finalLevel - currentLevel;

        switch (upgradeSteps)
        {
            case 0:
            case 1:
            case 2:
                int needSteps = Mathf.Min(steps, expectedSteps[upgradeSteps]);
                textUpgrdeStepText.text = MultiLanguage.GetLanguageStringById(28) + " " + needSteps;
                float costBoost = ElevatorManagerModel.Instance.GetCostBoostEffect(0);
                textCashNeeded.text = (GetStepsCash(needSteps) * costBoost).GetString();
                break;
            case 3:
                RefreshMaxView();
                break;
        }

        cashCount = DataManager.Instance.GetCurrentCash();
        int level = controller.level;
        // Affordability is judged against the value parsed back from the cost label that was just
        // written, and a capped level always disables the button.
        if (new BigNum(textCashNeeded.text) > cashCount || level >= (ElevatorDataManager.MAX_LEVEL - 1))
        {
            textCashNeeded.color = new Color(1, 0, 0, 1);
            buttonUpgrade.interactable = false;
        }
        else
        {
            textCashNeeded.color = new Color(1, 1, 1, 1);
            buttonUpgrade.interactable = true;
        }
    }

    public void OnButtonUpgradeTaped()
    {
        // Uses the same cap and step rules as RefreshUpgradeStepsTexts, so the cash spent matches
        // the displayed cost for the fixed batches.
        int steps = ElevatorDataManager.MAX_LEVEL - 1 - controller.level;
        int level = controller.level;
        MonoSingleton<AudioManager>.Instance.PlayEffect("level_up");
        float costBoost = ElevatorManagerModel.Instance.GetCostBoostEffect(0);
        isUpgrading = true;
        switch (upgradeSteps)
        {
            case 0:
            case 1:
            case 2:
                int needSteps = Mathf.Min(steps, expectedSteps[upgradeSteps]);
                DataManager.Instance.SpendCurrentCash(GetStepsCash(needSteps) * costBoost);
                controller.LevelUp(needSteps);
                break;
            case 3:
                int toSteps = 0;
                // Max with no stored step count still buys one level.
                if (this.controller.maxStepForUI == 0)
                {
                    toSteps = 1;
                }
                else
                {
                    toSteps = this.controller.maxStepForUI;
                }
                // The Max cost is the one RefreshMaxView computed, not its rounded label.
                DataManager.Instance.SpendCurrentCash(this.controller.maxSpendCash);
                controller.LevelUp(toSteps);
                break;
        }

        // Reset before the refresh so that the RefreshContent call below and later cash events
        // redraw normally.
        isUpgrading = false;
        int newlevel = controller.level;
        this.RefreshContent();
        // Levels are passed as displayed (one-based); a positive result means at least one bonus
        // level was crossed and starts the coin animation.
        int reward = ElevatorDataManager.Instance.GetBonusCoinsCount(level + 1, newlevel + 1);
        if (reward > 0)
        {
            MonoSingleton<AudioManager>.Instance.PlayEffect("level_up_huge");
            StartCoroutine(ShowGold(reward));
        }
    }

    /// <summary>
    /// Mirrors expectedSteps for the bonus bar preview, without the cap on levels left.
    /// </summary>
    int GetNextSteps()
    {
        switch (upgradeSteps)
        {
            case 0:
                return 1;
            case 1:
                return 10;
            case 2:
                return 50;
            case 3:
                return this.controller.maxStepForUI;
        }

        return 1;
    }

    IEnumerator BonusCoroutine()
    {
        int level = controller.level;
        // Records the new bonus phase once per level and waits briefly so the full bar is visible
        // before it resets.
        if (ElevatorDataManager.Instance.GetBonusLevelPhase() < level)
        {
            ElevatorDataManager.Instance.SetBonusLevelPhase(level);
            yield return new WaitForSeconds(0.2f);
        }

        slider.value = 0f;
        // Reads the span after the current level, since the reached bonus level closes the old
        // span.
        float bonusStartLevel = ElevatorDataManager.Instance.getThisBonusStartLevel(level + 1);
        float bonusLevel = ElevatorDataManager.Instance.getNextBonusLevel(level + 1);
        sliderNextMove.value = (level + 1 + GetNextSteps() - bonusStartLevel) / (bonusLevel - bonusStartLevel);
        textSlider.text = MultiLanguage.GetLanguageStringById(21) + " " + bonusLevel;
    }

    public IEnumerator ShowGold(int coins)
    {
        yield return new WaitForSeconds(0.25f);
        // Coin target is the gold counter of the current GameUIController.
        goldPos = GameUIController.currentInstance.goldPos;
        // At most 5 coins fly, and each one adds coins / 5; the first to land adds the rest too.
        // Example: 12 coins gives 5 flights of 2, the first worth 4. At 5 or fewer, each adds 1.
        if (coins > 5)
        {
            goldGoCount = 5;
            goldAddTimes = coins / 5;
        }
        else
        {
            goldGoCount = coins;
            goldAddTimes = 1;
        }

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");
        var golds = new GameObject[goldGoCount];
        for (int i = 0; i < goldGoCount; i++)
        {
            // Each coin spawns near startPos with a random offset, then moves under the gold
            // counter's parent so later world-space moves head toward that counter.
            golds[i] = Instantiate(goldPrefab);
            golds[i].transform.SetParent(startPos.parent);
            golds[i].transform.localPosition =
                startPos.transform.localPosition + new Vector3(
                    UnityEngine.Random.Range(-50, 50),
                    UnityEngine.Random.Range(-50, 50),
                    -30);
            golds[i].transform.localScale = Vector3.one;
            golds[i].transform.SetParent(goldPos.transform.parent);
            var upPos = golds[i].transform.localPosition.y + UnityEngine.Random.Range(10, 30);
            // Idle bobbing and spinning loop forever until AddGold kills the tweens.
            golds[i].transform.DOLocalMoveY(upPos, 0.3f).Play()
                .SetLoops(-1, LoopType.Yoyo);
            golds[i].transform.DOLocalRotate(new Vector3(360f, 0, 0), UnityEngine.Random.Range(0.4f, 0.3f), RotateMode.LocalAxisAdd)
                .Play().SetLoops(-1, LoopType.Incremental);
        }

        // These coroutines run on GameUIController, so they keep running if this panel is
        // deactivated before the coins land.
        GameUIController.currentInstance.StartCoroutine(ShowGold(golds));
        for (int i = golds.Length - 1; i >= 0; i--)
        {
            // Started from last to first, but each waits index * interval, so coin 0 still flies
            // first.
            GameUIController.currentInstance.StartCoroutine(AddGold(golds[i], i, i == 0 ? goldAddTimes + coins % goldGoCount : goldAddTimes));
        }

        // Covers every flight: with 5 coins, 1 + 5 * 0.2 = 2 seconds.
        yield return new WaitForSeconds(1f + goldGoCount * interval);
    }

    private IEnumerator AddGold(GameObject goldTemp, int index, int coins)
    {
        yield return new WaitForSeconds(index * interval);

        // Stops the idle bob so the flight tweens control the position.
        goldTemp.transform.DOKill();
        // A short step of about one unit away from the counter, then an accelerating move to it
        // after a delay of one interval.
        Vector3 offset = (goldPos.transform.position - goldTemp.transform.position).normalized * (1f + 0.02f);
        goldTemp.transform.DOMove(goldTemp.transform.position - offset, interval).Play();
        goldTemp.transform.DOMove(goldPos.transform.position + new Vector3(0, 0, -5), interval * 5f)
            .SetEase(Ease.InQuad).Play().SetDelay(interval);
        goldTemp.transform.DOLocalRotate(new Vector3(360f, 0, 0), UnityEngine.Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).Play()
            .SetLoops(-1, LoopType.Incremental);
        // Waits one interval of pull-back plus five of flight, 1.2 seconds, before the coin is
        // removed and its coins are credited.
        yield return new WaitForSeconds(interval * 6f);
        Destroy(goldTemp);
        DataManager.Instance.ChangeCoinsCount(coins);
        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");
        var effect = Instantiate(goldAddEffect);
        effect.transform.position = goldPos.transform.position;
        Destroy(effect, 0.5f);
    }

    IEnumerator ShowGold(GameObject[] golds)
    {
        for (int i = 0; i < goldGoCount; i++)
        {
            // Up to five coins appear at once; any beyond index 4 are revealed one per interval.
            golds[i].SetActive(i < 5);
        }

        for (int i = 5; i < goldGoCount; i++)
        {
            yield return new WaitForSeconds(interval);
            golds[i].SetActive(true);
        }
    }
}
