/*
 * Booster store and inventory panel. RefreshContent redraws prices, owned boosters, cash-item
 * values and running boosters from BoosterDataManager. Each buy or use handler changes that data
 * first and then calls RefreshContent again. Multiplier boosters are addressed as a flat grid of
 * eight types by seven durations, and cash items separately. OnEnter must run before the handlers,
 * because it fetches the data manager and fills oneDayCash and sixDayCash, which the cash-item
 * handlers need. The static actionBoosterChanged lets other code react when a booster is used, and
 * two guide steps are advanced from here.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
/// <summary>
/// 道具UI
/// </summary>
public class UIBooster : BasePanel {
   

    /// <summary>
    /// Indexed 0-7, in the same order as dataManager.boosterCosts and as the buy slots handled in
    /// OnButtonBoosterBuyTaped.
    /// </summary>
    public Text[] textCost;//道具价格

    /// <summary>
    /// One per price slot. RefreshContent gives a slot whose boosterStatus is 1 an endless spin of
    /// one full turn every 3 seconds.
    /// </summary>
    public GameObject[] gameObjectsRotateLight;

    public GameObject gameObjectInventory;//道具库存框

    /// <summary>
    /// 56 slots with the flat index group * 7 + duration, where the group order is that of the
    /// boosterTypes array below.
    /// </summary>
    public GameObject[] inventoryBoosterItems; //每个分项道具库存框

    /// <summary>
    /// Uses the same indexing as inventoryBoosterItems. If it is left empty in the inspector,
    /// OnEnter fills it from each item's child Text.
    /// </summary>
    public Text[] textInventoryLeft;//每个道具剩余

    /// <summary>
    /// Four slots for the booster types numbered 8 to 11, each shown only while its count is above
    /// zero.
    /// </summary>
    public GameObject[] inventoryCashItems;//现金道具框

    public Text[] textInventoryCashLeft;//现金道具剩余

    /// <summary>
    /// Six labels: 0 and 2 show one day of cash, 1 and 3 show six days, 4 shows a 48th of a day and
    /// 5 shows a 24th.
    /// </summary>
    public Text[] textCashItemValues;//现金剩余值

    public GameObject gameObjectNoActive;//无激活道具时显示的内容

    public Transform activeGridViewTransform;//激活了的道具的父节点

    /// <summary>
    /// Its grandparent object is shown or hidden together with the active-booster grid.
    /// </summary>
    public Text totolTimes;//总加成

    /// <summary>
    /// Registered with UIGuide as the highlight target for the free-buy guide step; the next field
    /// serves the use-booster step.
    /// </summary>
    public Transform guideBuyBoosterTransform;
    public Transform guideUseBoosterTransform;


    private BoosterDataManager dataManager;//数据管理

    /// <summary>
    /// Null until RefreshContent has run. The cash-item branches of OnButtonUseTaped check for null
    /// before paying out.
    /// </summary>
    private BigNum oneDayCash;//一天离线金钱
    private BigNum sixDayCash;


    public GameObject obj2xForever;

    /// <summary>
    /// Static, so one handler list is shared by all instances. It is invoked after a multiplier
    /// booster is used and cleared in OnDestroy.
    /// </summary>
    public static UnityAction actionBoosterChanged;

    /// <summary>
    /// Holds at most one item per booster type. RefreshContent adds or destroys entries as each
    /// type's remaining time starts or runs out.
    /// </summary>
    private List<ActiveBoosterItem> activeBoosters = new List<ActiveBoosterItem>();

    //检测道具使用情况的变量
    private BOOSTER_TYPE[] boosterTypes = new BOOSTER_TYPE[]
    {
      BOOSTER_TYPE.BOOSTER_2X,
      BOOSTER_TYPE.BOOSTER_4X,
      BOOSTER_TYPE.BOOSTER_5X,
      BOOSTER_TYPE.BOOSTER_10X,
      BOOSTER_TYPE.BOOSTER_20X,
      BOOSTER_TYPE.BOOSTER_50X,
      BOOSTER_TYPE.BOOSTER_100X,
      BOOSTER_TYPE.BOOSTER_500X
    };

    //初始化
    public override void OnEnter()
    {

        base.OnEnter();

        // Cached here and used by every other method, so they all depend on OnEnter having run
        // first.
        dataManager = BoosterDataManager.Instance;

        if (textInventoryLeft == null || textInventoryLeft.Length == 0)
        {
            textInventoryLeft = new Text[inventoryBoosterItems.Length];

            for (int i = 0; i < inventoryBoosterItems.Length; i++)
            {
                // Relies on each inventory item having the child path
                // Board/ButtonUse/Horizontal/Text.
                textInventoryLeft[i] = inventoryBoosterItems[i].transform.Find("Board/ButtonUse/Horizontal/Text").GetComponent<Text>();
            }
        }

        // The first refresh also computes the cash-item values that OnButtonUseTaped pays out.
        RefreshContent();
    }

    /// <summary>
    /// 打开动画播放结束时，判断是否启动了道具获取引导
    /// </summary>
    public override void OnOpenAnimationFinshied()
    {
        base.OnOpenAnimationFinshied();

        var guideType = GUIDE_TYPE.GUIDE_BUY_FREE_BOOSTER;
        // The free-buy guide step is only driven once the open-store step is ready.
        if (DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_OPEN_BOOSTER_STORE))
        {

            if (!DataManager.Instance.IsGuideFinish(guideType))
            {
                // Points UIGuide's slot for this step at the buy button before invoking
                // DataManager's guideFinishAction.
                MonoSingleton<UIGuide>.Instance.guideTransforms[(int)guideType] = (RectTransform)guideBuyBoosterTransform;
                DataManager.Instance.guideFinishAction.Invoke();
            }

            // Marks the step ready only when it is neither ready nor finished, so a finished step
            // is not set back to ready.
            if (!DataManager.Instance.IsGuideReady(guideType) && !DataManager.Instance.IsGuideFinish(guideType))
            {
                DataManager.Instance.SetGuideReady(guideType, true);
            }
        }
    }

    /// <summary>
    /// 刷新 道具商店 和 库存 界面的道具剩余状况
    /// </summary>
    public override void RefreshContent()
    {
        //显示总加成倍数
        totolTimes.text = "x"+WareHouseBoosters.totalTimes;

   
            //显示倍数道具的价格
            for (int i = 0; i < 8; i++)
            {
                // Prices come straight from boosterCosts. Slot 0 may be overwritten with 0 just
                // below.
                textCost[i].text = dataManager.boosterCosts[i] + "";

                if (dataManager.boosterStatus[i]==1)
                {
                    // Each refresh while the status is 1 replaces the endless rotation tween with a
                    // new one, so they don't stack on the same object.
                    gameObjectsRotateLight[i].transform.DOKill();
                    gameObjectsRotateLight[i].transform.DORotate(new Vector3(0f, 0f, -360), 3f, RotateMode.LocalAxisAdd).
                        SetEase(Ease.Linear).
                        SetLoops(-1).Play();
                }
            }

            //判断是否有免费道具可以使用
            if (PlayerPrefs.GetInt("buy_free_boost", 0) == 0)
            {
                // The buy_free_boost flag stays 0 until the first slot-0 purchase, so until then
                // the 2x 1h booster shows as free. OnButtonBoosterBuyTaped applies the same rule
                // to the charge.
                textCost[0].text = "0";
            }

            // Counts visible slots across both inventory loops. If it stays zero, the whole
            // inventory box is hidden.
            int sum = 0;

            //刷新道具库存信息
            for (int i = 0; i < boosterTypes.Length; i++)
            {
                for (int durationIndex = 0; durationIndex < 7; durationIndex++)
                {
                    // Example: boosterTypes[3] with duration 2 lands in slot 3 * 7 + 2 = 23, the
                    // same index that OnButtonUseTaped decodes.
                    int count = dataManager.GetBoosterCount(boosterTypes[i], (BOOSTER_TIME)durationIndex);

                    if (count > 0)
                    {
                        sum++;
                        textInventoryLeft[i * 7 + durationIndex].text = count + " ";
                        inventoryBoosterItems[i * 7 + durationIndex].SetActive(true);
                    }
                    else
                    {
                        inventoryBoosterItems[i * 7 + durationIndex].SetActive(false);
                    }
                }
            }

            //刷新现金道具信息
            for (int i = 0; i < 4; i++)
            {
                // Cash items are the booster types numbered 8 to 11, and they have no duration.
                int count = dataManager.GetBoosterCount((BOOSTER_TYPE)(8 + i), BOOSTER_TIME.BOOSTER_TIME_NONE);

                if (count > 0)
                {
                    sum++;
                    textInventoryCashLeft[i].text = count + " ";
                    inventoryCashItems[i].SetActive(true);
                }
                else
                {
                    inventoryCashItems[i].SetActive(false);
                }
            }

            if (sum == 0)
            {
                gameObjectInventory.SetActive(false);
            }
            else
            {
                gameObjectInventory.SetActive(true);

                //当开启了看广告免费获取双倍收入道具的引导时，并且已经开始了游戏（GUIDE_TYPE.GUIDE_BUY_FREE_FREE  Ready or OK） ，检测是否开启引导 2x boost使用道具
                var guideType = GUIDE_TYPE.GUIDE_USE_BOOSTER;
                // The use-booster guide step only starts once the free-buy step is ready or
                // finished, and only when the inventory holds something to use.
                if (DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_BUY_FREE_BOOSTER) || DataManager.Instance.IsGuideFinish(GUIDE_TYPE.GUIDE_BUY_FREE_BOOSTER))
                {

                    if (!DataManager.Instance.IsGuideFinish(guideType))
                    {
                        MonoSingleton<UIGuide>.Instance.guideTransforms[(int)guideType] = (RectTransform)guideUseBoosterTransform;
                        DataManager.Instance.guideFinishAction.Invoke();
                    }

                    if (!DataManager.Instance.IsGuideReady(guideType) && !DataManager.Instance.IsGuideFinish(guideType))
                    {
                        DataManager.Instance.SetGuideReady(guideType, true);
                    }
                }

            }



            // Both passes compute the same values; they fill label pairs 0-1 and 2-3.
            for (int i = 0; i < 2; i++)
            {
                //计算价值
                BigNum perSecond = IdleCash.idleCash;
                // Ten times the per-second idle cash over 86,400 seconds. Example: an idleCash of
                // 5 gives 5 * 10 * 86,400 = 4,320,000 for one day and 25,920,000 for six, and the
                // labels below then show 90,000 and 180,000.
                oneDayCash = (perSecond * 10f) * 3600f * 24f;
                sixDayCash = oneDayCash * 6f;


                textCashItemValues[i * 2].text = oneDayCash.GetString();
                textCashItemValues[i * 2 + 1].text = sixDayCash.GetString();

            }

            // The 30-minute item is one day divided by 48 and the 1-hour item one day divided by 24;
            // OnButtonUseTaped pays out with the same divisors, so keep both in step.
            textCashItemValues[4].text = (oneDayCash / 48f).GetString();
            textCashItemValues[5].text = (oneDayCash / 24f).GetString();


            //道具生效时间刷新
            bool bShowActiveItems = false;
            // Walks the first eight booster types by enum number and keeps activeBoosters in step
            // with their remaining time.
            for (int i = 0; i < 8; i++)
            {
                BOOSTER_TYPE boosterType = (BOOSTER_TYPE)i;
                double leftTime = dataManager.GetBoosterLeftTime(boosterType);

                // Finds this type's existing item, if any, so that a running booster is not added
                // twice.
                int activeItemIndex = -1;
                for (int j = 0; j < activeBoosters.Count; j++)
                {
                    if (activeBoosters[j].boosterType == boosterType)
                    {
                        activeItemIndex = j;
                        break;
                    }
                }

                if (leftTime > 0)
                {
                    bShowActiveItems = true;
                    //生成激活的道具
                    if (activeItemIndex == -1)
                    {
                        AddActiveItemToGridLayout(boosterType);
                    }
                }
                else
                {
                    //销毁掉时间结束的道具
                    if (activeItemIndex != -1)
                    {
                        // Destroys the scene object and removes the list entry together, so the
                        // list never keeps a destroyed item.
                        UnityEngine.Object.Destroy(activeBoosters[activeItemIndex].gameObject);
                        activeBoosters.RemoveAt(activeItemIndex);
                    }
                   
                }
            }

            // The active area also shows for the permanent 2x income offer, even when no timed
            // booster is running.
            if (bShowActiveItems || UIIncomeOffer.Is2xIncome())
            {
                gameObjectNoActive.SetActive(false);
                activeGridViewTransform.gameObject.SetActive(true);
                totolTimes.transform.parent.parent.gameObject.SetActive(true);
            }
            else
            {
                gameObjectNoActive.SetActive(true);
                activeGridViewTransform.gameObject.SetActive(false);
                totolTimes.transform.parent.parent.gameObject.SetActive(false);
            }

            if (UIIncomeOffer.Is2xIncome())
            {
                obj2xForever.SetActive(true);
            }
            else
            {
                obj2xForever.SetActive(false);
            }
    }

    //如果没有实例化，销毁之后就删除actionBoosterChanged这个引用，
    public void OnDestroy()
    {
        // Drops every handler attached to the static action when this panel is destroyed.
        actionBoosterChanged = null;
    }

    /// <summary>
    /// 道具购买处理
    /// </summary>
    /// <param name="index">分0-7</param>
    public void OnButtonBoosterBuyTaped(int index)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // The index 0-7 picks the price slot, and the switch below maps each slot to the booster
        // and duration granted.
        int cost = dataManager.boosterCosts[index];

        if (index == 0 && PlayerPrefs.GetInt("buy_free_boost", 0) == 0)
        {
            cost = 0;
        }

        // ChangeCoinsCount returns false when the charge fails. In that case nothing is granted
        // and the panel is not refreshed.
        if (DataManager.Instance.ChangeCoinsCount(-cost))
        {

            switch (index)
            {
                case 0:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_2X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
                    DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_BUY_FREE_BOOSTER);
                    // After a free purchase the flag is set, so later slot-0 buys charge
                    // boosterCosts[0]. The label is reset at once.
                    if (cost==0)
                    {
                        textCost[0].text = string.Empty + dataManager.boosterCosts[0];
                        PlayerPrefs.SetInt("buy_free_boost", 1);
                    }
                    
                    // The success panel reads these static fields, so they must be set before
                    // OpenPanel.
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = "2x " + MultiLanguage.GetLanguageStringById(258) + " 1h";
                    UISuccessful.type = UISuccessfullType.Boost2x;
                    break;
                case 1:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_2X, 1, BOOSTER_TIME.BOOSTER_TIME_12H);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = "2x " + MultiLanguage.GetLanguageStringById(258) + " 12h";
                    UISuccessful.type = UISuccessfullType.Boost2x;
                    break;
                case 2:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_4X, 1, BOOSTER_TIME.BOOSTER_TIME_7D);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = "4x " + MultiLanguage.GetLanguageStringById(258) + " 7d";
                    UISuccessful.type = UISuccessfullType.Boost4x;
                    break;
                case 3:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = "10x " + MultiLanguage.GetLanguageStringById(258) + " 1h";
                    UISuccessful.type = UISuccessfullType.Boost10x;
                    break;
                case 4:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_12H);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = "10x " + MultiLanguage.GetLanguageStringById(258) + " 12h";
                    UISuccessful.type = UISuccessfullType.Boost10x;
                    break;
                case 5:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_50X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = "50x " + MultiLanguage.GetLanguageStringById(258) + " 1h";
                    UISuccessful.type = UISuccessfullType.Boost50x;
                    break;
                case 6:
                    // Slots 6 and 7 grant cash items instead of timed multipliers.
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH1, 1, BOOSTER_TIME.BOOSTER_TIME_NONE);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = MultiLanguage.GetLanguageStringById(308);
                    UISuccessful.type = UISuccessfullType.Cash;
                    break;
                case 7:
                    dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH2, 1, BOOSTER_TIME.BOOSTER_TIME_NONE);
                    UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
                    UISuccessful.content = MultiLanguage.GetLanguageStringById(308);
                    UISuccessful.type = UISuccessfullType.Cash;
                    break;
                default:
                    break;
            }

            UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);

            // Refreshes after spending so that prices, inventory and the free label match the new
            // state.
            RefreshContent();
        }
    }

    /// <summary>
    /// 库存按钮的使用 （倍数道具传入0-55，现金道具传入101-104）
    /// </summary>
    /// <param name="index">倍数道具为 0-55，现金道具为 101-104</param>
    public void OnButtonUseTaped(int index)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // Indices below 8 * 7 = 56 are multiplier slots: index / 7 picks the group in boosterTypes
        // order and index % 7 picks the duration. Example: 23 gives group 3, BOOSTER_10X, with
        // duration 2.
        if (index < boosterTypes.Length * 7)
        {
            BOOSTER_TYPE boosterType = BOOSTER_TYPE.BOOSTER_2X;
            BOOSTER_TIME duration = (BOOSTER_TIME)(index % 7);
            switch (index / 7)
            {
                case 0:
                    boosterType = BOOSTER_TYPE.BOOSTER_2X;

                    // Using any 2x booster completes both the open-store and the use-booster guide
                    // steps.
                    DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_OPEN_BOOSTER_STORE);
                    DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_USE_BOOSTER);

                    break;
                case 1:
                    boosterType = BOOSTER_TYPE.BOOSTER_4X;
                    break;
                case 2:
                    boosterType = BOOSTER_TYPE.BOOSTER_5X;
                    break;
                case 3:
                    boosterType = BOOSTER_TYPE.BOOSTER_10X;
                    break;
                case 4:
                    boosterType = BOOSTER_TYPE.BOOSTER_20X;
                    break;
                case 5:
                    boosterType = BOOSTER_TYPE.BOOSTER_50X;
                    break;
                case 6:
                    boosterType = BOOSTER_TYPE.BOOSTER_100X;
                    break;
                case 7:
                    boosterType = BOOSTER_TYPE.BOOSTER_500X;
                    break;
                default:
                    break;
            }
            // Starts or extends the booster's running time before removing one from stock.
            dataManager.AddBoosterTime(boosterType, duration);
            dataManager.ChangeBooster(boosterType, -1, duration);

            //刷新道具显示
            if (actionBoosterChanged != null)
            {
                // Listeners are notified only after the booster data has changed.
                actionBoosterChanged();
            }

            RefreshContent();
        }

        // Cash items need oneDayCash from an earlier RefreshContent. The payout goes into the
        // currently selected cash type, and then one item is removed from stock.
        if (index == 101 && oneDayCash != null)
        {
            DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), oneDayCash);
            dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH1, -1, BOOSTER_TIME.BOOSTER_TIME_NONE);
            RefreshContent();
        }

        if (index == 102 && sixDayCash != null)
        {
            DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), sixDayCash);
            dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH2, -1, BOOSTER_TIME.BOOSTER_TIME_NONE);
            RefreshContent();
        }

        if (index == 103 && oneDayCash != null)
        {
            // Uses the same divisors as the labels in RefreshContent: a 48th of a day here, and a
            // 24th for index 104.
            DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), oneDayCash / 48f);
            dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH30M, -1, BOOSTER_TIME.BOOSTER_TIME_NONE);
            RefreshContent();
        }

        if (index == 104 && oneDayCash != null)
        {
            DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), oneDayCash / 24f);
            dataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH1H, -1, BOOSTER_TIME.BOOSTER_TIME_NONE);
            RefreshContent();
        }
    }

    /// <summary>
    /// 添加被激活的道具到 显示 框中
    /// </summary>
    /// <param name="type"></param>
    private void AddActiveItemToGridLayout(BOOSTER_TYPE type)
    {
        // Loaded from Resources on each call. Passing false to SetParent keeps the prefab's local
        // layout under the grid.
        GameObject newObj = UnityEngine.Object.Instantiate(Resources.Load("UIPanel/ActiveBoosterItem")) as GameObject;
        newObj.transform.SetParent(activeGridViewTransform, false);
        newObj.name = "ActiveBoosterItem";
        ActiveBoosterItem item = newObj.GetComponent<ActiveBoosterItem>();
        // Registers the new item so that RefreshContent can find it by type and later destroy it.
        item.SetType(type);
        activeBoosters.Add(item);
    }
}
