/*
 * Runs one store floor, chosen by layer. At start it loads the floor's open state and level from
 * DataMangagerStore, starts up to six clerks, and keeps the manager, cash, level and upgrade
 * widgets in step with that data. Each finished clerk walk adds cash to the floor and calls
 * RefreshContent, which leads to RefreshUpgradeArrow and then RefreshUpgradeStepsTexts;
 * DataManager cash changes also reach RefreshUpgradeArrow. Update counts down the assigned
 * manager's boost timer and then its freeze timer every frame. Buying an upgrade spends cash,
 * raises the level through LevelUp and can launch flying bonus coins through ShowGold and AddGold.
 * RefreshUpgradeArrow fills maxStepForUI and maxSpendCash, which max mode reads later.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.Events;

public class StoreController : MonoBehaviour
{
    /// <summary>
    /// Floor index used as the key for every DataMangagerStore and StoreManagerModel lookup; the
    /// player sees it as layer + 1 in the floor label and background resource name.
    /// </summary>
    public int layer;


    public Slider slider;
    public Text levelText;
    public Text textCashLeft;
    /// <summary>
    /// Reloaded from GetLeftCash on each RefreshContent of an open floor before its label is
    /// written.
    /// </summary>
    public BigNum leftCash;
    public SkeletonGraphic skeletonGraphicArrow;
    public GameObject objUpgradeButton;
    public GameObject objUpgradeButtonGray;

    /// <summary>
    /// The scheduling and refresh loops index entries 0 to 5 directly, so the array needs at least
    /// six clerks; RefreshWorkers walks its full length instead.
    /// </summary>
    public ClerkManager[] clerkManagers;

    public GameObject goLevelUp;
    public GameObject goDiscoBoost;
    public GameObject objMangerSlot;
    public GameObject objBoostButton;

    /// <summary>
    /// The level label shows level + 1, and MAX_LEVEL - 1 is the last level an upgrade can reach.
    /// </summary>
    public int level;       //0+

    /// <summary>
    /// Backing field of LevelData; RefreshUpgradeArrow reads it directly, so it holds whatever the
    /// last LevelData get or set stored.
    /// </summary>
    StoreLevelData levelData;
    public bool isOpen;
    public SkeletonGraphic skeletonGraphicStoreManager;
    public Image imageBoost;
    public Sprite[] spriteBoosts;

    public Text textLeftTime;
    public CleanSpineController cleanSpineController;

    public Slider sliderLevel;
    
    int building;//选择楼项
    /// <summary>
    /// Manager assigned to this floor, fetched again in Update, RefreshContent and the button
    /// handlers; null while none is hired.
    /// </summary>
    BoostManager bm;

    private void Start()
    {
        building = DataManager.Instance.GetCurrentBuilding();
        // The background animation is added only for the first five floors of building 0;
        // SetAsFirstSibling makes it draw behind the rest of the floor.
        if (layer < 5 && building == 0)
        {
            GameObject go = Instantiate(Resources.Load("Background/animation_floor" + (layer + 1))) as GameObject;
            go.transform.SetParent(transform, false);
            go.name = "animation_floor";
            go.transform.SetAsFirstSibling();
        }

        isOpen = DataMangagerStore.Instance.IsStoreOpen(layer);
        level = DataMangagerStore.Instance.GetStoreLevel(layer);

        // The LevelData getter reloads from DataMangagerStore on every read, so this assignment
        // only seeds the backing field.
        LevelData = DataMangagerStore.Instance.GetLevelData(layer, level);

        // Each time clerk 0 starts a working round, idle clerks below the current clerkCount are
        // started, which picks up clerks unlocked by a level-up.
        clerkManagers[0].actionFirstBeginWorkingRound += FirstClerkBeginWorkingRound;

        if (isOpen)
        {
            // Open floors start clerks 0.3 s later; closed floors start them only through
            // OpenStore.
            StartCoroutine(WaitOtherDataReady());
        }

        DataManager.Instance.cashChangeAction += CashHasChanged;
        UIStoreManagers.actionNewManager += NewManagerAdded;
        // Called once directly so a manager hired before this floor loaded is shown at once.
        NewManagerAdded();
        RefreshContent();
    }
    IEnumerator WaitOtherDataReady()
    {
        yield return new WaitForSeconds(0.3f);
        ScheduleClerks();
        RefreshWorkers();
    }

    /// <summary>
    /// Swaps the manager skeleton for the prefab chosen by gender and rank: the index is Gender * 3
    /// + Rank + 1, so Gender 1 with Rank 2 loads sgManager6. The new object takes the old one's
    /// parent and local position and is mirrored by the -1 x scale, and then the old one is
    /// destroyed. Its looping animation follows the timers: accelerate while boosting, grey while
    /// frozen, otherwise idle.
    /// </summary>
    public void NewManagerAdded()
    {
        bm = StoreManagerModel.Instance.GetStoreManager(layer);
        if (bm != null)
        {
            GameObject go = Instantiate(Resources.Load("UIPanel/sgManager" + (bm.Gender * 3 + bm.Rank + 1))) as GameObject;
            go.transform.SetParent(skeletonGraphicStoreManager.gameObject.transform.parent, false);
            go.name = "sgManager";
            go.transform.localScale = new Vector3(-1, 1, 1);
            go.transform.localPosition = skeletonGraphicStoreManager.gameObject.transform.localPosition;
            Destroy(skeletonGraphicStoreManager.gameObject);
            skeletonGraphicStoreManager = go.GetComponent<SkeletonGraphic>();
            imageBoost.sprite = spriteBoosts[bm.Type];
            if (bm.LeftBoostTime > 0)
            {
                skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "animation_accelerate", true);
            }
            else if (bm.LeftFreezTime > 0)
            {
                skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy_gray", true);
            }
            else
            {
                skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy", true);
            }
            RefreshContent();
        }
    }

    /// <summary>
    /// Sets the static UIStoreManagers.actionNewManager to null, which removes every handler on it,
    /// and unsubscribes CashHasChanged from DataManager.
    /// </summary>
    public void OnDestroy()
    {
        actionGetMaxStepsFinished = null;
        UIStoreManagers.actionNewManager = null;
        DataManager.Instance.cashChangeAction -= CashHasChanged;

    }

    public UnityAction actionGetMaxStepsFinished;

    /// <summary>
    /// On floor 0, the level-up and boost widgets appear the first time current cash reaches 20,
    /// and the saved flag keeps them shown later; every call refreshes the upgrade arrow.
    /// </summary>
    public void CashHasChanged()
    {
        if (layer == 0 && DataManager.Instance.GetCurrentCash() >= new BigNum(20) && !IsLevelUpShow())
        {
            SetLevelUpShow();
        }
        RefreshUpgradeArrow();
    }

    public bool IsLevelUpShow()
    {
        // The PlayerPrefs key has no layer in it, so every StoreController reads and writes the
        // same flag.
        return PlayerPrefs.GetInt("store_level_up_show", 0) == 1;
    }

    public void SetLevelUpShow()
    {
        PlayerPrefs.SetInt("store_level_up_show", 1);
        goLevelUp.SetActive(true);
        goDiscoBoost.SetActive(true);
    }

    /// <summary>
    /// Starts the first clerkCount clerks and stops the rest; for example, a clerkCount of 3 sets
    /// clerks 0 to 2 working and 3 to 5 idle. The walking callback is assigned rather than added,
    /// so repeated calls leave each clerk with exactly one NotifyWalkingFinished handler.
    /// </summary>
    public void ScheduleClerks()
    {
        for (int i = 0; i < 6; i++)
        {
            if (i < LevelData.clerkCount.bigNumValue)
            {
                clerkManagers[i].IsWorking = true;
                clerkManagers[i].StartWorking(this);
            }
            else
            {
                clerkManagers[i].IsWorking = false;
            }

            clerkManagers[i].actionNotifywalkingFinished = NotifyWalkingFinished;
        }
    }

    /// <summary>
    /// Only starts idle clerks below clerkCount; it never stops a clerk and never restarts one
    /// already working.
    /// </summary>
    public void FirstClerkBeginWorkingRound()
    {
        for (int i = 0; i < 6; i++)
        {
            if (i < LevelData.clerkCount.bigNumValue && !clerkManagers[i].IsWorking)
            {
                clerkManagers[i].IsWorking = true;
                clerkManagers[i].StartWorking(this);
            }
        }
    }

    public void OpenStore()
    {
        StartCoroutine(OpenStoreCoroutine());
    }

    /// <summary>
    /// Plays the cleaning animation, fires the fireworks 0.667 s later, and after another 1.9 s
    /// opens the floor, notifies output listeners and starts the clerks.
    /// </summary>
    IEnumerator OpenStoreCoroutine()
    {
        StartCoroutine(cleanSpineController.SpineAnimationCoroutine());
        yield return new WaitForSeconds(0.667f);
        StartCoroutine(cleanSpineController.FireworksCoroutine());
        yield return new WaitForSeconds(1.9f);
        // Has to be set before ScheduleClerks and RefreshContent, because RefreshContent stops all
        // six clerks while isOpen is false.
        isOpen = true;
        if (DataManager.Instance.outputChangeAction != null)
        {
            DataManager.Instance.outputChangeAction();
        }
        ScheduleClerks();
        RefreshContent();
        yield return new WaitForSeconds(3.9f);
    }
    /// <summary>
    /// Each finished clerk walk adds one clerkCapacity of the current level to this floor's cash,
    /// then refreshes the labels.
    /// </summary>
    private void NotifyWalkingFinished()
    {
        DataMangagerStore.Instance.AddCash(layer, LevelData.clerkCapacity);
        RefreshContent();
    }
    /// <summary>
    /// A closed floor hides all controls and stops all six clerks. An open floor shows its level-up
    /// widgets (floor 0 only after the saved flag), turns auto-collect on for working clerks when a
    /// manager exists and off when none does, and updates the level and cash labels. It then either
    /// refreshes the upgrade UI or, at the last level, shows the grey button with text 26 and a
    /// cost of "0".
    /// </summary>
    private void RefreshContent()
    {
        if (isOpen)
        {
            if (layer == 0)
            {
                if (!IsLevelUpShow())
                {
                    goLevelUp.SetActive(false);
                    goDiscoBoost.SetActive(false);

                }
                else
                {
                    goLevelUp.SetActive(true);
                    goDiscoBoost.SetActive(true);
                }
            }
            else
            {
                goLevelUp.SetActive(true);
                goDiscoBoost.SetActive(true);
            }
            bm = StoreManagerModel.Instance.GetStoreManager(layer);
            // Clerks at or above clerkCount keep whatever auto-collect flag they already had.
            for (int i = 0; i < 6; i++)
            {
                if (i < LevelData.clerkCount.bigNumValue)
                {
                    if (bm != null)
                    {
                        if (!clerkManagers[i].IsAutoCollect)
                        {
                            clerkManagers[i].IsAutoCollect = true;
                        }
                    }
                    else
                    {
                        clerkManagers[i].IsAutoCollect = false;
                    }
                }  
            }
            levelText.text = (level + 1).ToString();
            leftCash = DataMangagerStore.Instance.GetLeftCash(layer);
            textCashLeft.text = leftCash.GetString();

            if (level < DataMangagerStore.MAX_LEVEL-1)
            {
                RefreshUpgradeArrow();
            }
            else
            {
                objUpgradeButton.SetActive(false);
                objUpgradeButtonGray.SetActive(true);
                textUpgrades[1].text = MultiLanguage.GetLanguageStringById(26);
                textCashNeeds[1].text = "0";
                skeletonGraphicArrow.gameObject.SetActive(false);
            }
        }
        else
        {
            goLevelUp.SetActive(false);
            goDiscoBoost.SetActive(false);
            objMangerSlot.SetActive(false);
            objBoostButton.SetActive(false);
            objUpgradeButton.SetActive(false);
            objUpgradeButtonGray.SetActive(false);
            for (int i = 0; i < 6; i++)
            {
                clerkManagers[i].IsWorking = false;
            }
        }
    }

    /// <summary>
    /// Starts the boost by copying BoostTime into LeftBoostTime; Update then counts it down. bm
    /// must be non-null here, and Update shows this button only when a manager exists and neither
    /// timer is running.
    /// </summary>
    public void OnButtonBoostTaped()
    {
        SystemPorting.SendProgress(9);
        MonoSingleton<AudioManager>.Instance.PlayEffect("manager_speed_up");
        bm = StoreManagerModel.Instance.GetStoreManager(layer);
        bm.LeftBoostTime = bm.BoostTime;
        skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "animation_accelerate", true);
        objBoostButton.SetActive(false);
        textLeftTime.gameObject.SetActive(true);
        RefreshContent();
    }

    /// <summary>
    /// Runs only for an open floor. With no manager it hides the manager and shows the hire slot,
    /// except on floor 0 of building 0, where the slot appears only from level 4 (shown as 5). With
    /// a manager it shows the manager and enables the boost button. The timer block then turns the
    /// button off again while a boost or freeze is running.
    /// </summary>
    private void Update()
    {
        if (!isOpen) return;
        bm = StoreManagerModel.Instance.GetStoreManager(layer);
        if (bm == null)
        {
            skeletonGraphicStoreManager.gameObject.SetActive(false);
            if (layer == 0 && building == 0)
            {
                if(level >= 4)
                {
                    objMangerSlot.SetActive(true);
                }
                else
                {
                    objMangerSlot.SetActive(false);
                }
            }
            else
            {
                objMangerSlot.SetActive(true);
            }
            objBoostButton.SetActive(false);
            textLeftTime.gameObject.SetActive(false);
        }
        else
        {
            skeletonGraphicStoreManager.gameObject.SetActive(true);
            objMangerSlot.SetActive(false);
            imageBoost.sprite = spriteBoosts[bm.Type];
            objBoostButton.SetActive(true);
        }
        if (bm != null)
        {
            if (bm.LeftBoostTime > 0)
            {
                // For example, with a BoostTime of 30 at 60 fps about 0.0167 is subtracted per
                // frame; on the frame the value drops to zero or below, it is clamped to 0 and the
                // freeze begins from FreezTime.
                bm.LeftBoostTime -= Time.deltaTime;
                textLeftTime.gameObject.SetActive(true);
                objBoostButton.SetActive(false);
                if (bm.LeftBoostTime <= 0)
                {
                    bm.LeftBoostTime = 0;
                    bm.LeftFreezTime = bm.FreezTime;
                    skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy_gray", true);
                }
                // On the frame the boost ends, this shows the remaining boost time of 0, not the
                // freeze time.
                textLeftTime.text = Utility.GetTimeSting(bm.LeftBoostTime, false);
            }
            else if (bm.LeftFreezTime > 0)
            {
                // When the freeze reaches zero, the boost button and idle animation return, and
                // the next frame takes the else branch below.
                bm.LeftFreezTime -= Time.deltaTime;
                textLeftTime.gameObject.SetActive(true);
                objBoostButton.SetActive(false);
                if (bm.LeftFreezTime <= 0)
                {
                    bm.LeftFreezTime = 0;
                    textLeftTime.gameObject.SetActive(false);
                    objBoostButton.SetActive(true);
                    skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy", true);
                }
                textLeftTime.text = Utility.GetTimeSting(bm.LeftFreezTime, false);
            }
            else
            {
                if (textLeftTime.gameObject.activeSelf)
                {
                    textLeftTime.gameObject.SetActive(false);
                }
                objBoostButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns whether DataMangagerStore could spend amount from this floor's cash; the labels
    /// refresh only on success.
    /// </summary>
    public bool TakeCash(BigNum amount)
    {
        bool success = DataMangagerStore.Instance.TrySpendCash(layer, amount);
        if (success)
        {
            RefreshContent();
        }
        return success;
    }

    /// <summary>
    /// Adds steps to level, saves it, reloads the level data and notifies output listeners; it
    /// spends no cash itself, so callers pay first. Reaching level 9 (shown as 10) turns on the
    /// elevator and warehouse level-up widgets once each.
    /// </summary>
    public void LevelUp(int steps)
    {
        level += steps;
        DataMangagerStore.Instance.SetStoreLevel(layer, level);
        LevelData = DataMangagerStore.Instance.GetLevelData(layer, level);
       
        if (DataManager.Instance.outputChangeAction != null)
        {
            DataManager.Instance.outputChangeAction();
        }
        if (level >= 9)//升级到对应层数，开启窗口
        {
            if (!MonoSingleton<ElevatorRoom>.Instance.IsLevelUpShow())
            {
                MonoSingleton<ElevatorRoom>.Instance.SetLevelUpShow();
            }
            if (!MonoSingleton<WarehouseController>.Instance.IsLevelUpShow())
            {
                MonoSingleton<WarehouseController>.Instance.SetLevelUpShow();
            }
        }
        RefreshContent();
    }
    /// <summary>
    /// steps is an offset from the current level, not a count: 0 returns the current level's data.
    /// </summary>
    public StoreLevelData GetNextStepUpgradeData(int steps)
    {
        return DataMangagerStore.Instance.GetLevelData(layer, level + steps);
    }

    /// <summary>
    /// Single-step cost at level + steps; GetStepsCash adds these together.
    /// </summary>
    public BigNum GetNextStepUpgradeCash(int steps)
    {
        return DataMangagerStore.Instance.GetUpgradeCash(layer, level + steps);
    }

    public void OnButtonUpgradeTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Records which controller opened the UIUpgradeFloor panel before it opens.
        DataMangagerStore.Instance.currentStoreController = this;
        UIManager.Instance.OpenPanel(UIPanelType.UIUpgradeFloor);
    }

    /// <summary>
    /// Adds the single-step costs at offsets 0 to steps - 1, before the manager cost effect. For
    /// example, 3 steps adds the costs at level, level + 1 and level + 2; 0 steps returns 0.
    /// </summary>
    public BigNum GetStepsCash(int steps)
    {
        BigNum total = new BigNum(0);
        for (int i = 0; i < steps; i++)
        {
            total += GetNextStepUpgradeCash(i);
        }
        return total;
    }

    /// <summary>
    /// Modes 0 to 2 take UIUpgradeFloor.expectedSteps for that mode, capped at the levels left, and
    /// price them as GetStepsCash times the cost effect. Mode 3 shows maxStepForUI and maxSpendCash
    /// from RefreshUpgradeArrow. Both label pairs get the same text.
    /// </summary>
    void RefreshUpgradeStepsTexts()
    {
        // For example, at level 95 with a MAX_LEVEL of 100, 4 steps remain, so a mode asking for
        // 10 shows x4.
        int steps2Max = DataMangagerStore.MAX_LEVEL - 1 - level;
        int index = DataMangagerStore.Instance.GetUpgradeSteps(layer);
        float effect = StoreManagerModel.Instance.GetCostBoostEffect(layer);
        switch (index)
        {
            case 0:
            case 1:
            case 2:
                int steps = Mathf.Min(steps2Max, UIUpgradeFloor.expectedSteps[index]);
                textUpgrades[0].text = MultiLanguage.GetLanguageStringById(27) + " x" + steps;
                textUpgrades[1].text = textUpgrades[0].text;
                textCashNeeds[0].text = (GetStepsCash(steps) * effect).GetString();
                textCashNeeds[1].text = textCashNeeds[0].text;
                break;
            case 3:
                // When nothing is affordable, max mode shows one step and its price, and these
                // fields keep those values until the next RefreshUpgradeArrow.
                if (maxStepForUI == 0)
                {
                    maxStepForUI = 1;
                    maxSpendCash = GetStepsCash(1) * effect;
                }
                textUpgrades[0].text = MultiLanguage.GetLanguageStringById(27) + " x" + maxStepForUI;
                textUpgrades[1].text = textUpgrades[0].text;
                textCashNeeds[0].text = maxSpendCash.GetString();
                textCashNeeds[1].text = textCashNeeds[0].text;
                break;
            default:
                break;
        }

        BigNum currentCash = DataManager.Instance.GetCurrentCash();
        // Compares current cash with the cost read back from label 0, which was written just
        // above; at the last level the button is grey whatever the cash.
        if (new BigNum(textCashNeeds[0].text) > currentCash || level >= DataMangagerStore.MAX_LEVEL - 1)
        {
            objUpgradeButton.SetActive(false);
            objUpgradeButtonGray.SetActive(true);
        }
        else
        {
            objUpgradeButton.SetActive(true);
            objUpgradeButtonGray.SetActive(false);
        }

        slider.gameObject.SetActive(true);
        float thisBonusLevel = DataMangagerStore.Instance.getThisBonusStartLevel(level);
        float nextBonusLevel = DataMangagerStore.Instance.getNextBonusLevel(level);
        // Progress toward the next bonus level. For example, a bonus start of 10, a next bonus of
        // 25 and level 14 give (15 - 10) / (25 - 10), or about 0.33; the float operands keep the
        // division fractional.
        sliderLevel.value = (level + 1 - thisBonusLevel) / (nextBonusLevel - thisBonusLevel);

        if (level >= DataMangagerStore.MAX_LEVEL - 1)
        {
            objUpgradeButton.SetActive(false);
            objUpgradeButtonGray.SetActive(true);
            textUpgrades[1].text = MultiLanguage.GetLanguageStringById(26);
            textCashNeeds[1].text = "0";
            skeletonGraphicArrow.gameObject.SetActive(false);
        }
    }

    public Text[] textUpgrades;
    public Text[] textCashNeeds;
    public Text textTotalOutput;
    public Text textFloor;

    /// <summary>
    /// Out values of GetMaxSpendCash for this layer, level and current cash; the arrow thresholds,
    /// the mode 3 labels and the mode 3 purchase all read them.
    /// </summary>
    public int maxStepForUI;
    public BigNum maxSpendCash;

    public BigNum lastOutPut;

    /// <summary>
    /// The arrow follows maxStepForUI: 50 or more plays up_arrow_3, 10 to 49 up_arrow_2, 1 to 9
    /// up_arrow_1, and 0 hides it, so 12 gives up_arrow_2. It also writes the floor number and the
    /// output-per-second labels from the levelData field as last loaded.
    /// </summary>
    public void RefreshUpgradeArrow()
    {
        if (isOpen)
        {
            BigNum cash = DataManager.Instance.GetCurrentCash();
            DataMangagerStore.Instance.GetMaxSpendCash(layer, level, cash, out maxStepForUI, out maxSpendCash);
            textFloor.text = MultiLanguage.GetLanguageStringById(29) + " " + (layer + 1);
            lastOutPut = levelData.GetTotal(layer);
            textTotalOutput.text = levelData.GetTotal(layer).GetStringForShow() + "/s";

            if (level < DataMangagerStore.MAX_LEVEL - 1)
            {
                skeletonGraphicArrow.gameObject.SetActive(true);
                if (maxStepForUI >= 50)
                {
                    skeletonGraphicArrow.AnimationState.SetAnimation(0, "up_arrow_3", true);
                }
                else if (maxStepForUI >= 10)
                {
                    skeletonGraphicArrow.AnimationState.SetAnimation(0, "up_arrow_2", true);
                }
                else if (maxStepForUI >= 1)
                {
                    skeletonGraphicArrow.AnimationState.SetAnimation(0, "up_arrow_1", true);
                }
                else
                {
                    skeletonGraphicArrow.gameObject.SetActive(false);
                }
            }
            else
            {
                skeletonGraphicArrow.gameObject.SetActive(false);
            }

            // After the arrow test, since max mode raises an unaffordable step count to 1 for its
            // label.
            RefreshUpgradeStepsTexts();
        }
        else
        {
            // A closed floor shows neither the active nor the grey upgrade button.
            objUpgradeButton.SetActive(false);
            objUpgradeButtonGray.SetActive(false);

        }
    }

    /// <summary>
    /// Every get reloads the data for the current layer and level and stores it in levelData, so a
    /// value set earlier lasts only until the next read.
    /// </summary>
    public StoreLevelData LevelData
    {
        get
        {
            levelData = DataMangagerStore.Instance.GetLevelData(layer, level);
            return levelData;
        }
        set
        {
            levelData = value;
        }
    }

    public BigNum GetCurrentExtraction()
    {
        return LevelData.totalExtraction;
    }

    public void OnButtonManagerTaped()
    {
        SystemPorting.SendProgress(5);
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // The target floor is handed over through the static UIStoreManagers.layer before the
        // panel opens.
        UIStoreManagers.layer = layer;
        UIManager.Instance.OpenPanel(UIPanelType.UIStoreManagers);
    }

    public void OnButtonUnableUpgradeTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        StartCoroutine(ShowNoCash());
    }

    /// <summary>
    /// Buys the upgrade the button shows. Modes 0 to 2 recompute the price, and mode 3 pays
    /// maxSpendCash for at least one step. Guides are then marked done, and GetBonusCoinsCount is
    /// asked about the shown levels from preLevel + 1 to now + 1; any coins it returns fly in
    /// through ShowGold.
    /// </summary>
    public void OnButtonUpgradeRightNowTaped()
    {
        SystemPorting.SendProgress(4);
        GuideUpgrade.SetFinish();
        int steps2Max = DataMangagerStore.MAX_LEVEL - 1 - level;
        int preLevel = level;
        MonoSingleton<AudioManager>.Instance.PlayEffect("level_up");
        float effect = StoreManagerModel.Instance.GetCostBoostEffect(layer);
        int index = DataMangagerStore.Instance.GetUpgradeSteps(layer);
        switch (index)
        {
            case 0:
            case 1:
            case 2:
                int steps = Mathf.Min(steps2Max, UIUpgradeFloor.expectedSteps[index]);
                // Cash is spent before LevelUp because GetStepsCash prices from the current level;
                // after LevelUp the same call would price the following levels.
                DataManager.Instance.SpendCurrentCash(GetStepsCash(steps) * effect);
                LevelUp(steps);
                StartCoroutine(ShowStepsTips(steps));
                break;
            case 3:
                int maxSteps = 0;
                // With nothing affordable, max mode still buys one step, matching the x1 label set
                // in RefreshUpgradeStepsTexts.
                if (maxStepForUI == 0)
                {
                    maxSteps = 1;
                }
                else
                {
                    maxSteps = maxStepForUI;
                }
                // Max mode pays the price computed in the last refresh, not its rounded label.
                DataManager.Instance.SpendCurrentCash(maxSpendCash);
                LevelUp(maxSteps);
                StartCoroutine(ShowStepsTips(maxSteps));
                break;
            default:
                break;
        }
        DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_UPGRADE_STORE);
        DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON);
        // Captures the level after LevelUp so the bonus count covers only the levels just gained.
        int now = level;
        RefreshContent();
        int count = DataMangagerStore.Instance.GetBonusCoinsCount(preLevel + 1, now + 1);
        if (count > 0)
        {
            MonoSingleton<AudioManager>.Instance.PlayEffect("level_up_huge");
            StartCoroutine(ShowGold(count));
        }
    }

    public GameObject prefabLevelUp;
    public GameObject prefabNoCash;

    /// <summary>
    /// Spawns the level-up tip under this floor with text 83 and "+steps", and removes it after
    /// 1.01 s.
    /// </summary>
    public IEnumerator ShowStepsTips(int steps)
    {
        GameObject tip = GameObject.Instantiate(prefabLevelUp);
        Text tipText = tip.GetComponent<Text>();
        tipText.text = MultiLanguage.GetLanguageStringById(83) + " +" + steps;
        tip.transform.SetParent(transform);
        tip.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1.01f);
        GameObject.Destroy(tip);
    }

    public IEnumerator ShowNoCash()
    {
        // Same lifetime as the level-up tip, but the prefab keeps its own text.
        GameObject tip = GameObject.Instantiate(prefabNoCash);
        tip.transform.SetParent(transform);
        tip.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1.01f);
        GameObject.Destroy(tip);
    }

    /// <summary>
    /// Shared with AddGold and overwritten by every ShowGold run, so overlapping runs share these
    /// values.
    /// </summary>
    int goldAddTimes = 1;
    int goldGoCount = 5;
    /// <summary>
    /// Stagger between coin landings, also the time unit for each coin's flight.
    /// </summary>
    float interval = 0.2f;
    public GameObject goldPrefab;
    /// <summary>
    /// Target of the coin flights, taken from GameUIController.currentInstance each time ShowGold
    /// runs.
    /// </summary>
    GameObject goldPos;
    public GameObject goldAddEffect;

    public Transform startPos;
    /// <summary>
    /// At most 15 coins fly. Above that, each one is worth coins / 15 rounded down, and the first to
    /// land adds the remainder too. For example, 40 coins gives 15 flights worth 2, the first 12.
    /// </summary>
    public IEnumerator ShowGold(int coins)
    {
        yield return new WaitForSeconds(0.25f);
        goldPos = GameUIController.currentInstance.goldPos;
        if (coins > 15)
        {
            goldGoCount = 15;
            goldAddTimes = coins / goldGoCount;
        }
        else
        {
            goldGoCount = coins;
            goldAddTimes = 1;
        }

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");

        GameObject[] golds = new GameObject[goldGoCount];
        // Each coin starts within 50 units of startPos, is reparented under goldPos's parent, then
        // bobs 10 to 30 units up and down and spins until AddGold stops its tweens.
        for (int i = 0; i < goldGoCount; i++)
        {
            golds[i] = GameObject.Instantiate(goldPrefab);
            golds[i].transform.SetParent(startPos.parent);
            golds[i].transform.localPosition = startPos.localPosition + new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), -30);
            golds[i].transform.localScale = Vector3.one;
            golds[i].transform.SetParent(goldPos.transform.parent);
            float targetY = golds[i].transform.localPosition.y + Random.Range(10, 30);
            golds[i].transform.DOLocalMoveY(targetY, 0.3f).Play().SetLoops(-1, LoopType.Yoyo);
            golds[i].transform.DOLocalRotate(new Vector3(360, 0, 0), Random.Range(0.4f, 0.3f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        }

        // These coroutines run on GameUIController.currentInstance, so they do not stop when this
        // floor's object is disabled or destroyed.
        GameUIController.currentInstance.StartCoroutine(ShowGold(golds));
        // Started from the last coin down, but each one waits index * interval, so coin 0 lands
        // first and carries the remainder.
        for (int i = golds.Length - 1; i >= 0; i--)
        {
            GameUIController.currentInstance.StartCoroutine(AddGold(golds[i], i, i == 0 ? goldAddTimes + coins % goldGoCount : goldAddTimes));
        }
        // For example, 15 coins keep this coroutine alive for 1 + 15 * 0.2 = 4 s.
        yield return new WaitForSeconds(1 + goldGoCount * interval);
    }

    /// <summary>
    /// After its stagger delay, the coin stops bobbing, backs 1.02 units away from the target over
    /// one interval, then dives with InQuad toward goldPos, 5 units nearer on z, over five
    /// intervals. After six intervals (1.2 s with the default 0.2) it is destroyed, its coins are
    /// credited, and a burst effect lasts 0.5 s.
    /// </summary>
    IEnumerator AddGold(GameObject goldTemp, int index, int coins)
    {
        yield return new WaitForSeconds(index * interval);
        goldTemp.transform.DOKill();
        Vector3 offset = (goldPos.transform.position - goldTemp.transform.position).normalized * 1.02f;
        goldTemp.transform.DOMove(goldTemp.transform.position - offset, interval).Play();
        goldTemp.transform.DOMove(goldPos.transform.position + new Vector3(0, 0, -5), interval * 5).SetEase(Ease.InQuad).Play().SetDelay(interval);
        goldTemp.transform.DOLocalRotate(new Vector3(360, 0, 0), Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        yield return new WaitForSeconds(interval * 6);
        GameObject.Destroy(goldTemp);

        DataManager.Instance.ChangeCoinsCount(coins);

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");

        GameObject effect = GameObject.Instantiate(goldAddEffect);
        effect.transform.position = goldPos.transform.position;
        GameObject.Destroy(effect, 0.5f);
    }

    /// <summary>
    /// The first five coins appear at once and the rest are enabled one per interval; with 15 coins
    /// the last one appears after 10 intervals, or 2 s.
    /// </summary>
    IEnumerator ShowGold(GameObject[] golds)
    {
        for (int i = 0; i < golds.Length; i++)
        {
            if (i < 5)
            {
                golds[i].SetActive(true);
            }
            else
            {
                golds[i].SetActive(false);
            }
        }
        for (int i = 5; i < golds.Length; i++)
        {
            yield return new WaitForSeconds(interval);
            golds[i].SetActive(true);
        }
    }

    /// <summary>
    /// Unlike the scheduling loops, this covers every entry in the array, not just the first six.
    /// </summary>
    public void RefreshWorkers()
    {
        for (int i = 0; i < clerkManagers.Length; i++)
        {
            clerkManagers[i].RefreshWorker();
        }
    }
}
