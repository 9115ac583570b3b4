/*
 * Drives the warehouse object on screen: level label, upgrade arrow, porters and the assigned
 * manager's boost and cooldown cycle. Start loads the level from WarehouseDataManager, subscribes
 * to new-manager and cash-change events, and sets visibility from PlayerPrefs flags that the Set
 * methods write as 100. Porters whose index is below the level's transporter count are started
 * through ScheduleClerks shortly after Start and set to auto-collect while a manager exists.
 * RefreshContent recomputes affordable upgrade steps on each cash change to pick the arrow, and
 * Update runs the manager's boost down into a cooldown, then shows the boost button again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;

public class WarehouseController : MonoSingleton<WarehouseController>
{
    public Text levelText;
    public SkeletonGraphic skeletonGraphic;
    public int level;
    WarehouseLevelData levelData;
    /// <summary>
    /// Each read fetches the data for the current level afresh, so it follows level even when
    /// nothing assigns it.
    /// </summary>
    public WarehouseLevelData LevelData
    {
        get
        {
            levelData = WarehouseDataManager.Instance.GetLevelData(level);
            return levelData;
        }
        set { levelData = value; }
    }

    public Porter[] porters;
    public GameObject goUpgrade;
    public GameObject goBoosterSlot;
    public SkeletonGraphic skeletonGraphicStoreManager;
    public GameObject objBoostButton;
    public Image imageBoost;
    public Sprite[] spriteBoosts;
    public Text textLeftTime;
    public GameObject objMangerSlot;
    BoostManager bm;

    /// <summary>
    /// Steps and total cost affordable with the current cash, filled by RefreshContent;
    /// maxStepForUI picks the arrow animation.
    /// </summary>
    public int maxStepForUI;
    public BigNum maxSpendCash = new BigNum(0.0f);

    public void RefreshWorkers()
    {
        for (int i = 0; i < porters.Length; i++)
        {
            porters[i].RefreshWorker();
        }
    }

    /// <summary>
    /// Order matters: level and LevelData are set first because NewManagerAdded and RefreshContent
    /// read them. When the warehouse is open, porters below the transporter count are shown, e.g. 3
    /// transporters show porters 0 to 2; when closed the object and all porters are hidden.
    /// </summary>
    protected void Start()
    {
        level = WarehouseDataManager.Instance.GetLevel();
        LevelData = WarehouseDataManager.Instance.GetLevelData(level);

        UIWarehouseManagers.actionNewManager += NewManagerAdded;
        NewManagerAdded();

        RefreshContent();

        // Porters are scheduled 0.3 s later rather than here.
        StartCoroutine(WaitOtherDataReady());

        if (IsLevelUpShow())
        {
            goUpgrade.SetActive(true);
        }
        else
        {
            goUpgrade.SetActive(false);
        }

        if (IsBoosterSlotShow())
        {
            goBoosterSlot.SetActive(true);
        }
        else
        {
            goBoosterSlot.SetActive(false);
        }


        if (IsWarehouseOpen())
        {
            gameObject.SetActive(true);
            skeletonGraphicStoreManager.gameObject.SetActive(true);
            for (int i = 0; i < porters.Length; i++)
            {
                if (i < LevelData.transporters.bigNumValue)
                {
                    porters[i].gameObject.SetActive(true);
                }
                else
                {
                    porters[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
            skeletonGraphicStoreManager.gameObject.SetActive(false);
            for (int i = 0; i < porters.Length; i++)
            {
                porters[i].gameObject.SetActive(false);
            }
        }

        // Removed again in OnDestroy.
        DataManager.Instance.cashChangeAction += HandleCashChangeAction;
    }

    /// <summary>
    /// With a manager assigned, swaps the placeholder graphic for prefab sgManager number Gender ×
    /// 3 + Rank + 1 (gender 1, rank 2 gives 6), placed at the old one's parent and local position
    /// before the old one is destroyed. The animation follows the manager's state: boosting first,
    /// then cooling down, else idle. Without a manager nothing changes.
    /// </summary>
    public void NewManagerAdded()
    {
        bm = WarehouseManagerModel.Instance.GetManager(0);
        if (bm != null)
        {
            GameObject obj = Instantiate(Resources.Load("UIPanel/sgManager" + (bm.Gender * 3 + bm.Rank + 1))) as GameObject;
            obj.transform.SetParent(skeletonGraphicStoreManager.gameObject.transform.parent, false);
            obj.name = "sgManager";
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.transform.localPosition = skeletonGraphicStoreManager.gameObject.transform.localPosition;

            Destroy(skeletonGraphicStoreManager.gameObject);
            skeletonGraphicStoreManager = obj.GetComponent<SkeletonGraphic>();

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
    /// Clears the static new-manager event entirely, not only this handler, and unsubscribes from
    /// cash changes.
    /// </summary>
    public void OnDestroy()
    {
        UIWarehouseManagers.actionNewManager = null;
        DataManager.Instance.cashChangeAction -= HandleCashChangeAction;
    }

    void HandleCashChangeAction()
    {
        RefreshContent();
    }

    IEnumerator WaitOtherDataReady()
    {
        yield return new WaitForSeconds(0.3f);
        ScheduleClerks();
    }

    #region warehouse open
    /// <summary>
    /// A flag counts as set only when stored as 100, the value its Set method writes; the other two
    /// flags work the same way.
    /// </summary>
    public bool IsWarehouseOpen()
    {
        return PlayerPrefs.GetInt("warehouse_open", 0) == 100;
    }

    /// <summary>
    /// Persists the flag, shows the warehouse and the porters within the transporter count, and
    /// schedules them, like the open branch of Start.
    /// </summary>
    public void SetWarehousOpen()
    {
        PlayerPrefs.SetInt("warehouse_open", 100);
        gameObject.SetActive(true);
        skeletonGraphicStoreManager.gameObject.SetActive(true);
        for (int i = 0; i < porters.Length; i++)
        {
            if (i < LevelData.transporters.bigNumValue)
            {
                porters[i].gameObject.SetActive(true);
            }
        }
        ScheduleClerks();
    }
    #endregion


    #region levelup arrow show
    public bool IsLevelUpShow()
    {
        return PlayerPrefs.GetInt("warehouse_level_up_show", 0) == 100;
    }

    public void SetLevelUpShow()
    {
        PlayerPrefs.SetInt("warehouse_level_up_show", 100);
        goUpgrade.SetActive(true);
    }
    #endregion

    #region booster slot show
    public bool IsBoosterSlotShow()
    {
        return PlayerPrefs.GetInt("warehouse_booster_slot_show", 0) == 100;
    }

    public void SetBoosterSlotShow()
    {
        PlayerPrefs.SetInt("warehouse_booster_slot_show", 100);
        goBoosterSlot.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Starts each porter within the transporter count that is not yet working; IsWorking is set
    /// before StartWorking.
    /// </summary>
    public void FirstPorterBeginWorkingRound()
    {
        for (int i = 0; i < 6; i++)
        {
            if (i < LevelData.transporters.bigNumValue)
            {
                if (!porters[i].IsWorking)
                {
                    porters[i].IsWorking = true;
                    porters[i].StartWorking();
                }
            }
        }
    }

    /// <summary>
    /// Runs only once the data manager reports the first porter start; among the first five porters
    /// those within the count are started if idle and the rest are marked not working.
    /// </summary>
    public void ScheduleClerks()
    {
        if (WarehouseDataManager.Instance.IsPorterFirstStartWork())
        {
            for (int i = 0; i < 5; i++)
            {
                if (i < LevelData.transporters.bigNumValue)
                {
                    if (!porters[i].IsWorking)
                    {
                        porters[i].IsWorking = true;
                        porters[i].StartWorking();
                    }
                }
                else
                {
                    porters[i].IsWorking = false;
                }
            }
        }
    }

    /// <summary>
    /// Shows the level 1-based, lets porters within the count collect automatically when a manager
    /// exists, and recomputes the affordable steps from the current cash before updating the arrow.
    /// </summary>
    private void RefreshContent()
    {
        levelText.text = (level + 1).ToString();

        bm = WarehouseManagerModel.Instance.GetManager(0);
        if (bm != null)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i < LevelData.transporters.bigNumValue)
                {
                    porters[i].IsAutoCollect = true;
                }
            }
        }
        if (level >= 2399)
        {
            skeletonGraphic.gameObject.SetActive(false);

        }

        BigNum cashLeft = DataManager.Instance.GetCurrentCash();
        WarehouseDataManager.Instance.GetMaxSpendCash(level, cashLeft, out maxStepForUI, out maxSpendCash);
        RefreshUpgradeArrow();
    }

    /// <summary>
    /// Data and display are refreshed and outputChangeAction raised before the new level is saved.
    /// </summary>
    public void LevelUp(int steps)
    {
        level += steps;
        LevelData = WarehouseDataManager.Instance.GetLevelData(level);
        RefreshContent();
        if (DataManager.Instance.outputChangeAction != null)
        {
            DataManager.Instance.outputChangeAction();
        }

        WarehouseDataManager.Instance.SetLevel(level);
    }

    public WarehouseLevelData GetNextStepUpgradeData(int steps)
    {
        return WarehouseDataManager.Instance.GetLevelData(level + steps);
    }

    public void OnButtonUpgradeTaped()
    {
        SystemPorting.SendProgress((int)SystemPorting.porting_progress_index.button_upgrade);
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Set before the panel opens so the upgrade panel can reach this controller.
        WarehouseDataManager.Instance.currentController = this;
        UIManager.Instance.OpenPanel(UIPanelType.UIUpgradeWarehouse);
    }

    public BigNum GetNextStepUpgradeCash(int steps)
    {
        return WarehouseDataManager.Instance.GetUpgradeCash(level + steps);
    }
    /// <summary>
    /// Arrow strength follows affordable steps: 50 or more shows arrow 3, 10 to 49 arrow 2, 1 to 9
    /// arrow 1, and none hides it; from level 2399 it is always hidden.
    /// </summary>
    private void RefreshUpgradeArrow()
    {
        if (level >= 2399)
        {
            skeletonGraphic.gameObject.SetActive(false);
        }
        else
        {
            skeletonGraphic.gameObject.SetActive(true);
            if (maxStepForUI >= 50)
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "up_arrow_3", true);
            }
            else if (maxStepForUI >= 10)
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "up_arrow_2", true);
            }
            else if (maxStepForUI >= 1)
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "up_arrow_1", true);
            }
            else
            {
                skeletonGraphic.gameObject.SetActive(false);
            }
        }
    }

    public BigNum GetCurrentExtraction()
    {
        return LevelData.totalExtraction;
    }

    public void OnButtonManagerTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIWarehouseManagers.layer = 0;
        UIManager.Instance.OpenPanel(UIPanelType.UIWarehouseManagers);
    }

    public void OnButtonBoostTaped()
    {

        SystemPorting.SendProgress((int)SystemPorting.porting_progress_index.button_boost);
        MonoSingleton<AudioManager>.Instance.PlayEffect("manager_speed_up");
        bm = WarehouseManagerModel.Instance.GetManager(0);


        // 效率提升
        int study_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(2, 5);
        float ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(2, 5, study_lvl) / 100;

        // Boost lasts BoostTime stretched by research, e.g. 30 s with 20% gives 36 s; Update
        // counts it down.
        bm.LeftBoostTime = bm.BoostTime * (1.0f + ratio);
        skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "animation_accelerate", true);
        objBoostButton.SetActive(false);
        textLeftTime.gameObject.SetActive(true);
    }

    public void OnButtonCollectTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("clerk_taped");

        // Marks the warehouse guide finished before the porters collect.
        GuideWareHouse.Instance.SetFinish();
        SystemPorting.SendProgress("2_2");
        for (int i = 0; i < porters.Length; i++)
        {
            porters[i].onCollectTaped();
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Nothing runs while the elevator room object is inactive, so boost and cooldown timers
        // stop counting then.
        if (!MonoSingleton<ElevatorRoom>.Instance.gameObject.activeSelf) { return; }

        // Keeps the slot and manager graphic in step with whether a manager exists; losing the
        // manager also turns auto-collect off for porters within the count.
        if (bm != null)
        {
            if (objMangerSlot.activeSelf)
            {
                skeletonGraphicStoreManager.gameObject.SetActive(true);
                objMangerSlot.SetActive(false);

                imageBoost.sprite = spriteBoosts[bm.Type];
                objBoostButton.SetActive(true);
            }
        }
        else
        {
            if (skeletonGraphicStoreManager.gameObject.activeSelf)
            {
                skeletonGraphicStoreManager.gameObject.SetActive(false);
                objMangerSlot.SetActive(true);

                objBoostButton.SetActive(false);
                textLeftTime.gameObject.SetActive(false);
                for (int i = 0; i < 5; i++)
                {
                    if (i < LevelData.transporters.bigNumValue)
                    {
                        porters[i].IsAutoCollect = false;
                    }
                }
            }
        }

        // Cycle: boost counts down; on reaching 0 it is clamped, the cooldown starts at FreezTime
        // with the gray idle animation, and when the cooldown ends the button returns. Example:
        // 0.2 s of boost left and a 0.5 s frame set boost to 0 and start the full cooldown.
        if (bm != null)
        {
            if (bm.LeftBoostTime > 0)
            {
                //加速
                bm.LeftBoostTime -= Time.deltaTime;
                textLeftTime.gameObject.SetActive(true);
                objBoostButton.SetActive(false);

                if (bm.LeftBoostTime <= 0)
                {
                    bm.LeftBoostTime = 0;
                    bm.LeftFreezTime = bm.FreezTime;
                    skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy_gray", true);
                }

                textLeftTime.text = Utility.GetTimeSting(bm.LeftBoostTime);
            }
            else if (bm.LeftFreezTime > 0)
            {
                //冻结
                bm.LeftFreezTime -= Time.deltaTime * 1;
                textLeftTime.gameObject.SetActive(true);
                objBoostButton.SetActive(false);

                if (bm.LeftFreezTime <= 0)
                {
                    bm.LeftFreezTime = 0;
                    textLeftTime.gameObject.SetActive(false);
                    objBoostButton.SetActive(true);
                    skeletonGraphicStoreManager.AnimationState.SetAnimation(0, "standy", true);
                }

                textLeftTime.text = Utility.GetTimeSting(bm.LeftFreezTime);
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
}
