/*
 * Drives the elevator's UI panel. It reads the current level and stored cash from
 * ElevatorDataManager, shows them, and picks an up-arrow animation from how many levels the
 * player's cash could buy. Start loads the level, subscribes to cash changes and new-manager
 * events, then refreshes, and every cash change, deposit and level-up ends in RefreshContent. When
 * a manager exists, NewManagerAdded swaps in a Spine prefab chosen from its gender and rank.
 * Update then runs that manager's boost-then-freeze cycle each frame, counting LeftBoostTime and
 * then LeftFreezTime down to zero. ElevatorRoom deposits collected cash through PutCash, and the
 * first successful deposit schedules the warehouse clerks.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.Events;
using System;

public class ElevatorController : MonoSingleton<ElevatorController>
{
	public Text levelText;
    public Text textCashLeft;
    public BigNum leftCash;
    public SkeletonGraphic skeletonGraphic;
    public WarehouseController warehouseController;

    public int level;
    private ElevatorLevelData levelData;

    /// <summary>
    /// The getter rebuilds the data from the current level on every read, so a value given to the
    /// setter lasts only until the next read. Each read also picks up the research and collectible
    /// bonuses in effect at that moment.
    /// </summary>
    public ElevatorLevelData LevelData {
        get {
            levelData = ElevatorDataManager.Instance.GetLevelData(level);
            return levelData;
        }
        set {
            levelData = value;
        }
    }

    public SkeletonGraphic skeletonGraphicStoreManager;
    public GameObject objBoostButton;
    public Image imageBoost;
    public Sprite[] spriteBoosts;
    public Text textLeftTime;
    public GameObject objMangerSlot;

    private BoostManager bm;
    public BigNum maxSpendCash;
    public int maxStepForUI;

    private void Start()
    {
        // The level is loaded first because NewManagerAdded and RefreshContent both display it.
        level = ElevatorDataManager.Instance.GetLevel();

        LevelData = ElevatorDataManager.Instance.GetLevelData(level);

        DataManager.Instance.cashChangeAction += HandleCashChangeAction;

        UIElevatorManagers.actionNewManager += NewManagerAdded;

        // Called once directly so that a manager saved earlier is shown without waiting for the
        // event.
        NewManagerAdded();

        RefreshContent();
    }

    public void NewManagerAdded()
    {
        bm = ElevatorManagerModel.Instance.GetManager(0);
        if (bm != null) {
            // The prefab index is Gender * 3 + Rank + 1; for example, gender 1 and rank 2 load
            // UIPanel/sgManager6. The new object takes the old skeleton's parent and local
            // position, the old one is destroyed, and the field is pointed at the new
            // SkeletonGraphic.
            GameObject obj = Instantiate(Resources.Load("UIPanel/sgManager" + (bm.Gender * 3 + bm.Rank + 1))) as GameObject;
            obj.transform.SetParent(skeletonGraphicStoreManager.gameObject.transform.parent, false);
            obj.name = "sgManager";
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.transform.localPosition = skeletonGraphicStoreManager.gameObject.transform.localPosition;
            Destroy(skeletonGraphicStoreManager.gameObject);
            skeletonGraphicStoreManager = obj.GetComponent<SkeletonGraphic>();

            // spriteBoosts is indexed by the manager's Type, so it needs an entry for every Type
            // value.
            imageBoost.sprite = spriteBoosts[bm.Type];

            // The starting animation matches the manager's current phase: boosting, cooling down
            // (gray), or idle.
            if (bm.LeftBoostTime > 0) {
                skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "animation_accelerate", true);
            } else if (bm.LeftFreezTime > 0) {
                skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy_gray", true);
            } else {
                skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy", true);
            }

            RefreshContent();
        }
    }

    public void OnDestroy()
    {
        UIElevatorManagers.actionNewManager = null;
        DataManager.Instance.cashChangeAction -= HandleCashChangeAction;
    }

    private void HandleCashChangeAction()
    {
        RefreshContent();
    }

    public void RefreshContent()
    {
        bm = ElevatorManagerModel.Instance.GetManager(0);
        if (bm != null) {
            // A manager switches auto-collection on here. It is switched off only in Update, when
            // the manager is gone.
            MonoSingleton<ElevatorRoom>.Instance.IsAutoCollect = true;
        }
        // level is zero-based, so level 0 is displayed as 1.
        levelText.text = (level + 1).ToString();
        leftCash = ElevatorDataManager.Instance.GetLeftCash();
        textCashLeft.text = leftCash.GetString();

        // At level MAX_LEVEL - 1 there is nothing left to buy, so the arrow is hidden instead of
        // recomputed.
        if (level < ElevatorDataManager.MAX_LEVEL - 1) {
            RefreshUpgradeArrow();
        } else {
            skeletonGraphic.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// steps is added as given and no cash is taken here. outputChangeAction listeners are notified
    /// before the new level is saved and the panel is redrawn.
    /// </summary>
    public void LevelUp(int steps)
    {
        level += steps;
        LevelData = ElevatorDataManager.Instance.GetLevelData(level);
        if (DataManager.Instance.outputChangeAction != null) {
            DataManager.Instance.outputChangeAction();
        }
        ElevatorDataManager.Instance.SetLevel(level);

        RefreshContent();
    }

    /// <summary>
    /// ChangeCash refuses only when the result would be negative. The first accepted deposit also
    /// sets the porter flag and starts the clerks, and later deposits skip that.
    /// </summary>
    public bool PutCash(BigNum amount)
    {
        bool res = ElevatorDataManager.Instance.ChangeCash(amount);
        if (res) {
            RefreshContent();

            if (!WarehouseDataManager.Instance.IsPorterFirstStartWork()) {
                WarehouseDataManager.Instance.SetPorterFirstStartWork();
                warehouseController.ScheduleClerks();
            }
        }
        return res;
    }

    public void OnButtonBoostTaped()
    {
        SystemPorting.SendProgress(10);
        MonoSingleton<AudioManager>.Instance.PlayEffect("manager_speed_up");

        bm = ElevatorManagerModel.Instance.GetManager(0);
        // A boost always restarts at the full BoostTime. Update counts it down and then starts the
        // freeze.
        bm.LeftBoostTime = bm.BoostTime;
        skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "animation_accelerate", true);
        objBoostButton.SetActive(false);
        textLeftTime.gameObject.SetActive(true);
    }

    private void Update()
    {
        // Nothing ticks while the elevator room is inactive, so the boost and freeze timers pause
        // along with it.
        if (!MonoSingleton<ElevatorRoom>.Instance.gameObject.activeSelf)
            return;

        // These branches act only when the visible state disagrees with whether a manager exists,
        // using the active flags of the slot and the manager skeleton as markers. bm itself is
        // refreshed in RefreshContent, NewManagerAdded and the boost handler.
        if (bm != null) {
            if (objMangerSlot.activeSelf) {
                skeletonGraphicStoreManager.gameObject.SetActive(true);
                objMangerSlot.SetActive(false);
                imageBoost.sprite = spriteBoosts[bm.Type];
                objBoostButton.SetActive(true);
            }
        } else {
            if (skeletonGraphicStoreManager.gameObject.activeSelf) {
                skeletonGraphicStoreManager.gameObject.SetActive(false);
                objMangerSlot.SetActive(true);
                objBoostButton.SetActive(false);
                textLeftTime.gameObject.SetActive(false);
                MonoSingleton<ElevatorRoom>.Instance.IsAutoCollect = false;
            }
        }

        // A positive LeftBoostTime counts down first. When it reaches zero it is clamped, and
        // LeftFreezTime is set to FreezTime and counts down the same way. When both are zero, the
        // boost button is offered again. For example, BoostTime 30 and FreezTime 60 give 30 s
        // boosted, 60 s gray, then idle.
        if (bm != null) {
            if (bm.LeftBoostTime > 0) {
                bm.LeftBoostTime -= Time.deltaTime;

                textLeftTime.gameObject.SetActive(true);
                objBoostButton.SetActive(false);

                if (bm.LeftBoostTime <= 0) {
                    bm.LeftBoostTime = 0;
                    bm.LeftFreezTime = bm.FreezTime;
                    skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy_gray", true);
                }
                // Written after the clamp, so the last boosted frame shows zero rather than a
                // negative time.
                textLeftTime.text = Utility.GetTimeSting(bm.LeftBoostTime, false);
            } else if (bm.LeftFreezTime > 0) {
                bm.LeftFreezTime -= Time.deltaTime;

                textLeftTime.gameObject.SetActive(true);
                objBoostButton.SetActive(false);

                if (bm.LeftFreezTime <= 0) {
                    bm.LeftFreezTime = 0;

                    textLeftTime.gameObject.SetActive(false);
                    objBoostButton.SetActive(true);
                    skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy", true);
                }
                textLeftTime.text = Utility.GetTimeSting(bm.LeftFreezTime, false);
            } else {
                if (textLeftTime.gameObject.activeSelf) {
                    textLeftTime.gameObject.SetActive(false);
                }
                objBoostButton.SetActive(true);
            }
        }
    }

    public bool TakeCash(BigNum amount)
    {
        // The amount is negated and passed to ChangeCash, so when amount exceeds the stored cash
        // nothing changes and false is returned. Unlike PutCash, this does not redraw the panel.
        bool res = ElevatorDataManager.Instance.ChangeCash(new BigNum("0") - amount);
        if (res) {
            leftCash = ElevatorDataManager.Instance.GetLeftCash();
        }
        return res;
    }

    /// <summary>
    /// Reads stats for level + steps without changing the current level.
    /// </summary>
    public ElevatorLevelData GetNextStepUpgradeData(int steps)
    {
        return ElevatorDataManager.Instance.GetLevelData(level + steps);
    }

    public void OnButtonUpgradeTaped()
    {
        SystemPorting.SendProgress(7);
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // The upgrade panel finds this controller through currentController, so it is set before
        // the panel opens.
        ElevatorDataManager.Instance.currentController = this;
        UIManager.Instance.OpenPanel(UIPanelType.UIUpgradeElevator);
    }

    public BigNum GetNextStepUpgradeCash(int steps)
    {
        return ElevatorDataManager.Instance.GetUpgradeCash(level + steps);
    }

    private void RefreshUpgradeArrow()
    {
        BigNum cashLeft = DataManager.Instance.GetCurrentCash();
        // Fills maxStepForUI with the number of consecutive levels the player's current cash can
        // buy, and maxSpendCash with their total cost.
        ElevatorDataManager.Instance.GetMaxSpendCash(level, cashLeft, out maxStepForUI, out maxSpendCash);

        if (level < ElevatorDataManager.MAX_LEVEL - 1) {
            skeletonGraphic.gameObject.SetActive(true);
            // Arrow tiers: 50 or more affordable levels show up_arrow_3, 10–49 show up_arrow_2,
            // 1–9 show up_arrow_1, and zero hides the arrow.
            if (maxStepForUI >= 50) {
                skeletonGraphic.AnimationState.SetAnimation(0, "up_arrow_3", true);
            } else if (maxStepForUI >= 10) {
                skeletonGraphic.AnimationState.SetAnimation(0, "up_arrow_2", true);
            } else if (maxStepForUI >= 1) {
                skeletonGraphic.AnimationState.SetAnimation(0, "up_arrow_1", true);
            } else {
                skeletonGraphic.gameObject.SetActive(false);
            }
        } else {
            skeletonGraphic.gameObject.SetActive(false);
        }
    }

    public BigNum GetCurrentExtraction()
    {
        // Goes through the recomputing getter, so the result reflects the current level and
        // bonuses.
        return LevelData.totalExtraction;
    }

    public void OnButtonManagerTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        UIElevatorManagers.layer = 0;
        UIManager.Instance.OpenPanel(UIPanelType.UIElevatorManagers);
    }

    /// <summary>
    /// Show turns all three on whatever the boost phase is. While a manager exists and the room is
    /// active, Update's phase branch then sets the button and timer back to match.
    /// </summary>
    public void Hide()
    {
        skeletonGraphicStoreManager.gameObject.SetActive(false);
        objBoostButton.SetActive(false);
        textLeftTime.gameObject.SetActive(false);
    }

    public void Show()
    {
        skeletonGraphicStoreManager.gameObject.SetActive(true);
        objBoostButton.SetActive(true);
        textLeftTime.gameObject.SetActive(true);
    }
}
