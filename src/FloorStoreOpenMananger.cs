/*
 * Builds and keeps current the per-floor store screen. Awake instantiates a Store prefab under
 * each of the 30 floors and caches the button labels and barrier widgets, then RefreshContent
 * redraws everything from DataManager and DataMangagerStore state, and Start repeats that redraw
 * every second. The tap handlers spend cash or coins through DataManager and, on success, either
 * start the OpenFloor coroutine or change a barrier's status, then redraw. OpenFloor raises
 * doNotRefresh while the block shrinks, so the timed redraw cannot re-show the buttons it has just
 * hidden. The static openLayerCount is rebuilt by each redraw and read by the coin-price loop and
 * GetCurrentExtraction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class FloorStoreOpenMananger : MonoSingleton<FloorStoreOpenMananger>
{
    /// <summary>
    /// Awake and RefreshContent index floors, blocksArray, buttonByCashArray and buttonByCoinArray
    /// from 0 to floorCount - 1, so each needs at least 30 entries.
    /// </summary>
    public GameObject[] floors;
    public GameObject[] blocksArray;
    public Button[] buttonByCashArray;
    [Tooltip("打开通过金币数组")]
    public Button[] buttonByCoinArray;
    /// <summary>
    /// OnButtonOpenByCoinTaped parses this label with int.Parse to get the amount it charges, so
    /// whatever RefreshContent writes here is the price.
    /// </summary>
    Text[] textOpenByCoins;
    /// <summary>
    /// One panel per barrier, indexed the same way as barrierRemoveCashes, barrierWaitTimeString
    /// and timeCoins; the helper arrays built from it in Awake have 5 slots.
    /// </summary>
    public GameObject[] removeBarriers;//barrier 刷新
    GameObject[] buttonRemoves; //刷新状态
    GameObject[] buttonCanNotRemoves;
    Text[] textCashs;//超过现金开启
    Text[] textTimes;
    Text[] textGrayCashs;
    Text[] textGrayTimes;
    /// <summary>
    /// Countdown panels, one per barrier, shown only while that barrier's status is 2.
    /// </summary>
    public GameObject[] unblockByVideos;
    Text[] textLeftTime;
    Text[] textUnBlockCoins;
    /// <summary>
    /// Each value is the countdown's progress from 0 to 1, and GetUnblockCoins also reads it to
    /// price skipping the rest of the wait.
    /// </summary>
    Slider[] countDownSliders;
    GameObject[] sliders;

    /// <summary>
    /// Filled in Awake so that the index always equals the store's layer.
    /// </summary>
    public StoreController[] storeControllers;
    readonly int floorCount = 30;
    /// <summary>
    /// Recounted from scratch on every RefreshContent, so any value set elsewhere lasts only until
    /// the next redraw.
    /// </summary>
    public static int openLayerCount = 0;

    readonly string[] barrierRemoveCashes = new string[] { "240M", "15.3aa", "36.8ad", "17.6ah", "147am" };
    readonly string[] barrierWaitTimeString = new string[] { "1h", "6h", "1d", "3d", "5d" };
    /// <summary>
    /// Full coin cost to skip each barrier's countdown; GetUnblockCoins scales it by the fraction
    /// of time still left.
    /// </summary>
    readonly int[] timeCoins = new int[] { 59, 239, 719, 1699, 2599 };
    /// <summary>
    /// True only during OpenFloor's half-second shrink, and RefreshContent returns at once while it
    /// is set.
    /// </summary>
    bool doNotRefresh = false;


    /// <summary>
    /// 超过当前现金开启几率
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private BigNum GetBarrierRemoveBigNum(int index)
    {
        // The price cut comes from research item (1, 2) at its current level: a percentage of 20
        // becomes 0.2, so the barrier costs 0.8 times its base price.
        int researchLevel = ResearchModel.Instance.GetUpgradeItemLevel(1, 2);
        float percentage = ResearchModel.Instance.GetUpgradePercentage(1, 2, researchLevel) / 100f;
        return new BigNum(barrierRemoveCashes[index]) * (1f - percentage);
    }

    public void RefreshWorkers()
    {
        for (int i = 0; i < storeControllers.Length; i++)
        {
            storeControllers[i].RefreshWorkers();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // These arrays must exist before the loop below fills them slot by slot.
        textOpenByCoins = new Text[floorCount];
        sliders = new GameObject[floorCount];
        storeControllers = new StoreController[floorCount];

        for (int i = 0; i < floorCount; i++)
        {
            GameObject store = Instantiate(Resources.Load("UIPanel/Store")) as GameObject;
            StoreController storeController = store.GetComponent<StoreController>();
            // The layer is set before parenting, so the controller knows its floor from the start.
            storeController.layer = i;
            store.transform.localPosition = new Vector3(670, 0f, 0f);
            // Passing false keeps the local position already set, so (670, 0, 0) becomes an offset
            // inside the floor.
            store.transform.SetParent(floors[i].transform, false);
            // The lookup two lines down finds the slider by the path "Store/StoreStatus/Slider",
            // which works only because the clone is renamed first.
            store.name = "Store";
            store.transform.SetSiblingIndex(1);
            sliders[i] = floors[i].transform.Find("Store/StoreStatus/Slider").gameObject;
            storeControllers[i] = storeController;

            //金币开启
            buttonByCoinArray[i].onClick.AddListener(delegate { return; });
            textOpenByCoins[i] = buttonByCoinArray[i].gameObject.transform.Find("TextPrice").gameObject.GetComponent<Text>();

        }


        //barrier separate
        buttonRemoves = new GameObject[5];
        buttonCanNotRemoves = new GameObject[5];
        textCashs = new Text[5];
        textTimes = new Text[5];
        textGrayCashs = new Text[5];
        textGrayTimes = new Text[5];

        // Each barrier panel must contain ButtonRemove and ButtonCanNotRemove, each with TextCash
        // and TextTime children, or Find returns null and Awake throws.
        for (int i = 0; i < removeBarriers.Length; i++)
        {
            buttonRemoves[i] = removeBarriers[i].transform.Find("ButtonRemove").gameObject;
            buttonCanNotRemoves[i] = removeBarriers[i].transform.Find("ButtonCanNotRemove").gameObject;
            textCashs[i] = buttonRemoves[i].transform.Find("TextCash").GetComponent<Text>();
            textTimes[i] = buttonRemoves[i].transform.Find("TextTime").GetComponent<Text>();
            textGrayCashs[i] = buttonCanNotRemoves[i].transform.Find("TextCash").GetComponent<Text>();
            textGrayTimes[i] = buttonCanNotRemoves[i].transform.Find("TextTime").GetComponent<Text>();
        }


        textLeftTime = new Text[5];
        textUnBlockCoins = new Text[5];
        countDownSliders = new Slider[5];
        for (int i = 0; i < unblockByVideos.Length; i++)
        {
            textLeftTime[i] = unblockByVideos[i].transform.Find("Slider/Text").GetComponent<Text>();
            textUnBlockCoins[i] = unblockByVideos[i].transform.Find("ButtonCoin/TextPrice").GetComponent<Text>();
            countDownSliders[i] = unblockByVideos[i].transform.Find("Slider").GetComponent<Slider>();
        }

        // Drawing once here means the screen is correct before the repeating redraw first runs a
        // second later.
        RefreshContent();
    }

    private void Start()
    {
        // Runs RefreshContent after 1 second and then every second; the method name string must
        // match exactly.
        InvokeRepeating("RefreshContent", 1, 1);
    }

    string GetUnblockCoins(int index)
    {
        float value = countDownSliders[index].value;
        // Truncates toward zero: with timeCoins 59 and a slider value of 0.5 this gives 29.5,
        // shown as 29; a full slider gives 0.
        return ((int)(timeCoins[index] * (1f - value))).ToString();
    }

    void RefreshContent()
    {
        if (doNotRefresh)
        {
            return;
        }
        //初始化计数
        openLayerCount = 0;

        // Read once per redraw, so every comparison in this pass uses the same cash value.
        BigNum currentCashBigNum = DataManager.Instance.GetCurrentCash();

        //初始化加载
        for (int i = 0; i < floorCount; i++)
        {
            BigNum barrierCash = new BigNum(DataManager.Instance.openCashes[i]);

            bool isOpen = DataMangagerStore.Instance.IsStoreOpen(i);
            if (isOpen)
            {
                blocksArray[i].SetActive(false);
                // Counts every open store, wherever it is, rather than only an unbroken run from
                // floor 0.
                openLayerCount++;
            }
            else
            {
                blocksArray[i].SetActive(true);
                // Closed stores also hide their status slider.
                sliders[i].SetActive(false);
            }

            //txtPrice By现金
            Text txtPrice = buttonByCashArray[i].gameObject.transform.Find("TextPrice").gameObject.GetComponent<Text>();
            txtPrice.text = DataManager.Instance.openCashes[i];

            Text btnText = buttonByCashArray[i].gameObject.transform.Find("Text").gameObject.GetComponent<Text>();

            // Only the cash button is affected: it is enabled and animated when the player can
            // afford the floor, and shown red and gray when they cannot.
            if (currentCashBigNum >= barrierCash)
            {
                buttonByCashArray[i].interactable = true;
                txtPrice.color = new Color(1f, 1f, 1f, 1f);
                buttonByCashArray[i].GetComponent<Animator>().enabled = true;
                txtPrice.GetComponent<Outline>().effectColor = new Color(0f, 0.352941176f, 0f, 1f);
                btnText.GetComponent<Outline>().effectColor = new Color(0f, 0.352941176f, 0f, 1f);
            }
            else
            {
                buttonByCashArray[i].interactable = false;
                buttonByCashArray[i].GetComponent<Animator>().enabled = false;
                txtPrice.color = new Color(1f, 0f, 0f, 1f);
                txtPrice.GetComponent<Outline>().effectColor = new Color(0.3f, 0.3f, 0.3f, 1f);
                btnText.GetComponent<Outline>().effectColor = new Color(0.3f, 0.3f, 0.3f, 1f);
            }
        }

        //展示黄金价格按钮
        for (int i = 1; i < floorCount; i++)
        {
            // True for floors 1 to openLayerCount: with 3 stores open, floors 1, 2 and 3 get both
            // buttons and every higher floor has them hidden.
            if (i < openLayerCount + 1)
            {
                buttonByCashArray[i].gameObject.SetActive(true);
                buttonByCoinArray[i].gameObject.SetActive(true);
                BigNum storeInterval = new BigNum(DataManager.Instance.openCashes[i]);//每门店价
                Text txtCoins = buttonByCoinArray[i].transform.Find("TextPrice").gameObject.GetComponent<Text>();
                // A missing idle-cash value counts as 0.
                BigNum idleCashBigNum = IdleCash.idleCash ?? new BigNum(0);
                //加一点点保点nan
                BigNum secondsNeeded = idleCashBigNum * 140 + new BigNum(0.000001f);
                // The coin price is the floor price divided by 140 times the idle cash: a price of
                // 2800 with idle cash 1 gives about 20.
                BigNum startSeconds = storeInterval / secondsNeeded;
                txtCoins.text = startSeconds.GetNumNoUnit();
                // Below 10, or at least the BigNum parsed from "10K", the coin option is hidden,
                // but the cash button stays visible.
                if (startSeconds < new BigNum(10) || startSeconds >= new BigNum("10K"))
                {
                    buttonByCoinArray[i].gameObject.SetActive(false);
                }

            }
            else
            {
                buttonByCashArray[i].gameObject.SetActive(false);
                buttonByCoinArray[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < removeBarriers.Length; i++)
        {
            BigNum cashBigNum = GetBarrierRemoveBigNum(i);

            // Statuses 0 and 3 hide both panels, 1 shows the removal panel, and 2 shows the
            // countdown.
            int status = DataManager.Instance.GetBarrierStatus(i);
            if (status == 0)
            {
                removeBarriers[i].SetActive(false);
                unblockByVideos[i].SetActive(false);
            }
            else if (status == 1)
            {
                removeBarriers[i].SetActive(true);
                unblockByVideos[i].SetActive(false);

                // The player sees either the active button or the gray one, depending on whether
                // they can afford the discounted price.
                if (currentCashBigNum >= cashBigNum)
                {
                    buttonRemoves[i].SetActive(true);
                    buttonCanNotRemoves[i].SetActive(false);
                }
                else
                {
                    buttonRemoves[i].SetActive(false);
                    buttonCanNotRemoves[i].SetActive(true);
                }


            }
            else if (status == 2)
            {
                removeBarriers[i].SetActive(false);
                unblockByVideos[i].SetActive(true);
                // The price is set before the slider is updated below, so it reflects the previous
                // pass's progress.
                textUnBlockCoins[i].text = GetUnblockCoins(i);

                float totalTime = DataManager.Instance.GetUnblockTotalTime(i);
                float leftTime = DataManager.Instance.GetUnblockLeftTime(i);
                if (leftTime > 0)
                {
                    // With a total of 3600 and 900 left, the slider shows 0.75.
                    countDownSliders[i].value = 1f - (leftTime / totalTime);
                    textLeftTime[i].text = Utility.GetTimeSting(leftTime);
                }
                else
                {
                    // When time runs out only the status changes, so the countdown panel stays up
                    // until the next redraw hides it.
                    DataManager.Instance.SetBarrierStatus(i, 3);
                }

            }
            else if (status == 3)
            {
                removeBarriers[i].SetActive(false);
                unblockByVideos[i].SetActive(false);
            }
            // The labels are written whatever the status, so they are already correct when a panel
            // appears.
            textCashs[i].text = GetBarrierRemoveBigNum(i).GetStringForShow();
            textTimes[i].text = barrierWaitTimeString[i];
            textGrayCashs[i].text = GetBarrierRemoveBigNum(i).GetStringForShow();
            textGrayTimes[i].text = barrierWaitTimeString[i];

        }
    }

    void Update()
    {

    }

    public void OnButtonVideoTaped(int index)
    {
        AudioManager.Instance.PlayEffect("button_taped");
        // The ad id is offset by one from the barrier index, and the redraw runs as soon as the
        // call returns.
        SystemPorting.OpenVideoAd(1 + index);
        RefreshContent();
    }

    public void OnButtonUnblockByCoinTaped(int index)
    {
        // The price is recomputed from the slider at tap time, so it matches the label only if no
        // redraw has moved the slider since.
        int coins = int.Parse(GetUnblockCoins(index));
        bool isSucceed = DataManager.Instance.ChangeCoinsCount(-coins);
        if (isSucceed)
        {
            AudioManager.Instance.PlayEffect("unblock");
            // The remaining time is cleared before the status becomes 3, so nothing is left
            // counting down after the redraw.
            DataManager.Instance.SubtractAllUnblockTime(index);
            DataManager.Instance.SetBarrierStatus(index, 3);
            RefreshContent();
        }
    }

    public void RefreshStoreUpgradeButton()
    {
        for (int i = 0; i < floorCount; i++)
        {
            storeControllers[i].RefreshUpgradeArrow();
        }

    }

    public void OnButtonRemoveBarrierTaped(int index)
    {
        BigNum cashBigNum = GetBarrierRemoveBigNum(index);

        bool isSucceed = DataManager.Instance.SpendCurrentCash(cashBigNum);

        if (isSucceed)
        {
            AudioManager.Instance.PlayEffect("barrier_timeup");
            // The status changes to 2 and the timer starts before the redraw, so this same pass
            // already shows the countdown panel.
            DataManager.Instance.SetBarrierStatus(index, 2);
            DataManager.Instance.StartUnblockTime(index);
            RefreshContent();
        }
    }



    public IEnumerator OpenFloor(int layer)
    {
        // Hidden right away so the player cannot tap the floor a second time during the animation.
        buttonByCashArray[layer].gameObject.SetActive(false);
        buttonByCoinArray[layer].gameObject.SetActive(false);


        doNotRefresh = true;
        blocksArray[layer].transform.DOScaleY(0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        doNotRefresh = false;
        blocksArray[layer].SetActive(false);
        DataMangagerStore.Instance.SetStoreOpen(layer);
        // RefreshContent recounts this from the open stores a few lines down.
        openLayerCount = layer + 1;

        storeControllers[layer].OpenStore();
        AudioManager.Instance.PlayEffect("store_open");


        // Every fifth floor (layers 4, 9, 14 and so on) unlocks barrier layer / 5 by setting its
        // status to 1: layer 9 unlocks barrier 1.
        if (layer > 0 && layer % 5 == 4)
        {
            DataManager.Instance.SetBarrierStatus(layer / 5, 1);
        }

        // Redrawn after the store is marked open, so the next floor's buttons appear.
        RefreshContent();

        if (layer == 0)
        {
            DataManager.Instance.SetGuideFinish(GUIDE_TYPE.open_first_store);
            SystemPorting.SendProgress(2);
        }
        if (layer == 1)
        {
            GameUIController.Instance.SetStoreShow();
            WarehouseController.Instance.SetBoosterSlotShow();
            DataManager.Instance.SetGuideReady(GUIDE_TYPE.GUIDE_OPEN_BOOSTER_STORE, true);
            GameUIController.Instance.RefreshUpdateStepsButton();
            SystemPorting.SendProgress(12);
        }
        if (layer == 2)
        {
            GameUIController.Instance.SetAdBoostShow();
            DataManager.Instance.SetGuideReady(GUIDE_TYPE.GUIDE_OPEN_VIDIO_BOOST, true);
            StarterPackIcon.Instance.RefreshContent();
        }

        // The same actions run at three layers: a rating panel, the ad icon and a left-button
        // refresh.
        if (layer == 3 || layer == 11 || layer == 15)
        {
            UIManager.Instance.OpenPanel(UIPanelType.UIRateUs);
            GameUIController.Instance.SetIconAdShow();
            LeftButtons.Instance.RefreshContent();
        }

        if (layer == 4)
        {
            GameUIController.Instance.SetMapShow();
        }
        if (layer == 7)
        {
            UIManager.Instance.OpenPanel(UIPanelType.UIRateUs);
        }
        if (layer == 9)
        {
            ChestModel.Instance.AddChests(ChestType.Tutorial, 1);
            // The static callback runs only if something has subscribed to it.
            if (ChestTips.actionOpenFloor10 != null)
            {
                ChestTips.actionOpenFloor10();
            }
        }
        yield return 0;

    }

    /// <summary>
    /// On button open by coins taped.
    /// </summary>
    /// <param name="layer">Layer.</param>
    public void OnButtonOpenByCoinTaped(int layer)
    {
        // The coin price is the number RefreshContent last wrote to the label, not a fresh
        // calculation.
        int coins = int.Parse(textOpenByCoins[layer].text);
        bool isSucceed = DataManager.Instance.ChangeCoinsCount(-coins);
        if (isSucceed)
        {
            StartCoroutine(OpenFloor(layer));
        }
    }

    /// <summary>
    /// Ons the button open by cash taped.
    /// </summary>
    /// <param name="layer">Layer.</param>
    public void OnButtonOpenByCashTaped(int layer)
    {
        string cashPrice = DataManager.Instance.openCashes[layer];
        bool isSucceed = DataManager.Instance.SpendCurrentCash(new BigNum(cashPrice));
        if (isSucceed)
        {
            AudioManager.Instance.PlayEffect("button_taped");
            StartCoroutine(OpenFloor(layer));
        }
    }

    public BigNum GetCurrentExtraction()
    {
        BigNum extraction = new BigNum(0);
        // Only the first openLayerCount indices are summed, and among them only stores that have a
        // manager from StoreManagerModel add their extraction.
        for (int i = 0; i < openLayerCount; i++)
        {
            BoostManager boostManager = StoreManagerModel.Instance.GetStoreManager(i);
            if (boostManager != null)
            {
                extraction += storeControllers[i].GetCurrentExtraction();
            }
        }
        return extraction;
    }
}
