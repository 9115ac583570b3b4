/*
 * Drives the main screen's HUD: cash text, prestige badge, boost timers, unlock-gated buttons,
 * scroll shortcuts and touch particles. Start reads the current cash type, building and prestige
 * into fields that RefreshBoost and OnApplicationPause reuse later. It also restores which buttons
 * were unlocked from PlayerPrefs flags, and it may open the prestige or idle-cash panel. After
 * that, RefreshBoost runs every second and RefreshContent every minute, while cash changes push
 * new text through the DataManager event. Button handlers open panels through UIManager. In test
 * mode, keys reset data or grant currency.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// Besides the MonoSingleton instance, Start also stores this object in the static currentInstance,
/// which IconAd uses to run its coroutines.
/// </summary>
public class GameUIController : MonoSingleton<GameUIController> {

    public Text textTotalCash;
    public Text textTotalCoin;

    //buff显示
    public Text textVideoBoost;
    public Text textVideoBoostTime;

    public GameObject[] uiItems;

    public ScrollRect scrollRect;
    public GameObject buttonToTop;
    public GameObject buttonToBottom;

    public GameObject goldPos;
    public GameObject cashPos;

    public GameObject prestigeGameObject;
    public Text textPrestige;
    public Text textPrestigeTitle;
    /// <summary>
    /// These three are captured once in Start. RefreshContent reads fresh values into locals
    /// instead of using them.
    /// </summary>
    public int cashType;
    public int building;
    public int prestige;

    public GameObject goCoinStore;
    public GameObject goBoosterStore;
    public GameObject goAdBoost;
    public GameObject goIconAd;
    public GameObject goMainMenu;
    public GameObject goDailyLogin;

    public Text textIdleTimes;
    public Text textCashTimes;


    public Transform transformFireworksParent;
    public GameObject objTouchePartical;

    public GameObject objStoreTips;
    public GameObject objGoodButton;
    public GameObject objShareButton;
    public static GameUIController currentInstance;

    public Text textDebug;

    public GameObject objUpgradeSteps;
    public Text textUpgradeSteps;
    //解锁状态
    public bool IsStoreShow()
    {
        // Each unlock flag is a PlayerPrefs int that stays 0 until its Set method writes 1. Only
        // the test-mode DeleteAll in Update clears it again.
        return (PlayerPrefs.GetInt("ui_store_show", 0) == 1);
    }

    public void SetStoreShow()
    {
        // The flag is saved first, and then both store buttons are shown right away, so the unlock
        // appears without waiting for the next Start.
        PlayerPrefs.SetInt("ui_store_show", 1);
        goCoinStore.SetActive(true);
        goBoosterStore.SetActive(true);
    }

    public bool IsAdBoostShow()
    {
        return (PlayerPrefs.GetInt("ui_ad_boost_show", 0) == 1);
    }

    public void SetAdBoostShow()
    {
        PlayerPrefs.SetInt("ui_ad_boost_show", 1);
        goAdBoost.SetActive(true);
    }

    public bool IsIconAdShow()
    {
        return (PlayerPrefs.GetInt("ui_icon_ad_show", 0) == 1);
    }

    public void SetIconAdShow()
    {
        PlayerPrefs.SetInt("ui_icon_ad_show", 1);
        goIconAd.SetActive(true);
    }

    public bool IsMapShow()
    {
        return (PlayerPrefs.GetInt("ui_map_show", 0) == 1);
    }

    public void SetMapShow()
    {
        PlayerPrefs.SetInt("ui_map_show", 1);
        goMainMenu.SetActive(true);
    }

    void Start ()
    {
        
        // The text is filled now, so it is correct even before the first cash change event fires.
        RenewCashText();

        DataManager.Instance.cashChangeAction += RenewCashText;

        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);   

        buttonToBottom.SetActive(false);
        buttonToTop.SetActive(false);
        currentInstance = this;

        cashType = DataManager.Instance.GetCurrentCashType();
        building = DataManager.Instance.GetCurrentBuilding();
        prestige = DataManager.Instance.GetCurrentPrestige();

        // The prestige panel opens once per combination of cash type, building and prestige. The
        // added flag is set right after opening, so a later Start at the same prestige skips it.
        if(prestige > 0 && !DataManager.Instance.IsPrestigeCoinsAdded(cashType, building, prestige))
        {
            UIManager.Instance.OpenPanel(UIPanelType.UIPrestigeSuccessful);
            DataManager.Instance.SetPrestigeCoinsAdded(cashType, building, prestige);
        }
        
        // The idle-cash panel needs more than 10 seconds away and a positive idle amount.
        // OnApplicationPause repeats the same test on resume.
        float awayTime = TimeManager.Instance.GetLeftBuidingDeltaTime(cashType, building);
        BigNum idleCash = DataManager.Instance.GetIdleCash(cashType, building);

        if (awayTime > 10 && idleCash > new BigNum(0f))
        {
            
            //弹出离线游戏
            UIManager.Instance.OpenPanel(UIPanelType.UIIdleCash);
        }

        // Each unlockable group is set explicitly either way, so the prefab's starting active
        // state never decides what is shown.
        if (IsStoreShow())
        {
            goCoinStore.SetActive(true);
            goBoosterStore.SetActive(true);
        }
        else
        {
            goCoinStore.SetActive(false);
            goBoosterStore.SetActive(false);
        }

        if (IsAdBoostShow())
        {
            goAdBoost.SetActive(true);
        }
        else
        {
            goAdBoost.SetActive(false);
        }

        if (IsIconAdShow())
        {
            goIconAd.SetActive(true);
        }
        else
        {
            goIconAd.SetActive(false);
        }

        if (IsMapShow())
        {
            goMainMenu.SetActive(true);
        }
        else
        {
            goMainMenu.SetActive(false);
        }


        // RefreshBoost repeats every second and RefreshContent every 60 seconds after a one-second
        // delay. RefreshContent itself also calls RefreshBoost.
        InvokeRepeating("RefreshBoost", 0, 1);

        InvokeRepeating("RefreshContent", 1, 60);

        // Both are called directly so the HUD is filled during Start, which means RefreshBoost
        // runs twice here.
        RefreshContent();
        RefreshBoost();

        SystemPorting.SendProgress(1);
    }

    void RefreshStoreTips()
    {
        if (FreeCoins.CanCollect())
        {
            objStoreTips.SetActive(true);
        }
        else
        {
            objStoreTips.SetActive(false);
        }

        textDebug.text = TimeManager.Instance.dateTime.ToString();
    }

    void RefreshBoost()
    {
        RefreshStoreTips();

        // Uses the cash type and building captured in Start, not values read fresh.
        double secondsLeft = TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(cashType, building);

        if (secondsLeft > 0)
        {
            // Hours and minutes are split out of the seconds, and the leftover seconds are
            // dropped. For example, 5430 s gives hour 1 and minute 30, shown as "1h 30m".
            int hour = (int)(secondsLeft / 60.0f / 60.0f);
            int minute = (int)((secondsLeft - hour * 60 * 60) / 60.0);
            textVideoBoostTime.text = hour + "h " + minute + "m";
            textVideoBoostTime.gameObject.SetActive(true);
            textVideoBoost.gameObject.SetActive(false);
        }
        else
        {
            textVideoBoostTime.gameObject.SetActive(false);
            textVideoBoost.gameObject.SetActive(true);
        }


        // The idle multiplier is the warehouse booster total, doubled while the 2x idle income
        // offer is active. For example, a total of 3 with the offer shows "x6". The cash label
        // below uses the undoubled total, and each label shows only above 1.
        float idleTimes = WareHouseBoosters.totalTimes;
        if(UIIdleCashOffer.Is2xIncome())
        {
            idleTimes *= 2;
        }
        
        if (idleTimes > 1.0f)
        {
            textIdleTimes.gameObject.SetActive(true);
            textIdleTimes.text = "x" + idleTimes;
        }
        else
        {
            textIdleTimes.gameObject.SetActive(false);
        }

        if (WareHouseBoosters.totalTimes > 1.0f)
        {
            textCashTimes.gameObject.SetActive(true);
            textCashTimes.text = "x" + WareHouseBoosters.totalTimes;
        }
        else
        {
            textCashTimes.gameObject.SetActive(false);
        }

        float dailyTime = TimeManager.Instance.GetDailyTime();
        // The daily login button shows only when GetDailyTime returns 0 or -1 and more than 3
        // floors are open.
        if(dailyTime == 0 || dailyTime == -1) {
            if(FloorStoreOpenMananger.openLayerCount > 3)
            {
                goDailyLogin.gameObject.SetActive(true);
            }
            else 
            {
                goDailyLogin.gameObject.SetActive(false);
            }
        }
        else 
        {
            goDailyLogin.gameObject.SetActive(false);
        }
    }
    
    void OnScrollValueChanged(Vector2 vec)
    {
        // vec.y is the normalized vertical scroll position: 1 at the top, 0 at the bottom. The
        // to-bottom button hides within the bottom fifth.
        if(vec.y < 0.2)
        {
            buttonToBottom.SetActive(false);
        }
        else
        {
            buttonToBottom.SetActive(true);
        }
        
        // The to-top threshold scales with open floors out of 30. With 15 floors open it hides
        // above 0.4, and below that it is shown only when more than 2 floors are open; otherwise
        // its state is left as it was.
        if(vec.y >  0.8*(FloorStoreOpenMananger.openLayerCount/30f))
        {
            buttonToTop.SetActive(false);
        }
        else if(FloorStoreOpenMananger.openLayerCount > 2)
        {
            buttonToTop.SetActive(true);

        }
    }

    void RefreshContent()
    {
        RefreshBoost();
        int cashType = DataManager.Instance.GetCurrentCashType();
        int prestige = DataManager.Instance.GetCurrentPrestige();
        // The prestige badge hides only for cash type 0 at prestige 0.
        if(prestige == 0 && cashType == 0)
        {
            prestigeGameObject.SetActive(false);
        }
        else
        {
            prestigeGameObject.SetActive(true);
            textPrestige.text = string.Empty+prestige;
            textPrestigeTitle.text = UIPrestige.GetTitleString(DataManager.Instance.GetCurrentCashType(), DataManager.Instance.GetCurrentBuilding());
        }
               
        // With fewer than 3 open floors the to-top button is forced off, which matches the scroll
        // handler turning it on only above 2.
        if(FloorStoreOpenMananger.openLayerCount < 3){
            buttonToTop.SetActive(false);
        }

        RefreshUpdateStepsButton();

        // Odd start counts show the rate button and even counts the share button. Tapping either
        // one swaps them only until the next minute's RefreshContent sets them back by start
        // count.
        if(DataManager.Instance.GetStartTimes()%2 == 1){
            objGoodButton.SetActive(true);
            objShareButton.SetActive(false);
        }
        else{
            objGoodButton.SetActive(false);
            objShareButton.SetActive(true);
        }

    }

    // Update is called once per frame
    void Update ()
    {
        // Test-mode key D wipes all PlayerPrefs, including the unlock flags above, and clears the
        // listed data tables.
        if (GameManager.isTestMode && Input.GetKeyDown(KeyCode.D))
        {
            PlayerPrefs.DeleteAll();

            StoreManagerModel.ClearData();
            ElevatorManagerModel.ClearData(); //重置升降机的所有数据
            WarehouseManagerModel.ClearData(); //重置仓库的所有数据
            ExpeditionModel.ClearData(); //重置远征数据表
           
        }

        if (GameManager.isTestMode && Input.GetKeyDown(KeyCode.Keypad1))
        {
            SystemNotify.Instance.NotifyVideoReady("1");
        }

        // Test-mode key A sets 10000 gold and the three cash keys to toAdd, then multiplies toAdd
        // by 1K, so each press stores a value 1K times the previous one. Invoking cashChangeAction
        // afterwards makes the cash labels redraw.
        if (GameManager.isTestMode && Input.GetKeyDown(KeyCode.A))
        {
            PlayerPrefs.SetInt("gold_count", 10000);
            PlayerPrefs.SetString("cash_count", toAdd.GetStringForShow()); 
            PlayerPrefs.SetString("cash_count_" + 1, toAdd.GetStringForShow());
            PlayerPrefs.SetString("cash_count_" + 2, toAdd.GetStringForShow());
            toAdd = toAdd*(new BigNum("1K"));
            if (DataManager.Instance.cashChangeAction != null)
            {
                DataManager.Instance.cashChangeAction();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // The tap is mapped from screen to world space and then into this transform's local
            // space, so the particle lands under the finger. z is zeroed to keep it on the UI
            // plane.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 toPos = transform.InverseTransformPoint(worldPos);

            StartCoroutine(AddTouchEffect(new Vector3(toPos.x, toPos.y, 0)));
        }
    }

    //生成一个特效
    private IEnumerator AddTouchEffect(Vector3 pos)
    {
        // Each tap spawns its own particle loaded from Resources and destroys it one second later,
        // so overlapping taps don't share an instance.
        GameObject go = Instantiate(Resources.Load("UIPanel/ParticleTouch")) as GameObject;
        go.transform.SetParent(transform, false);
        go.transform.localPosition = pos;
        go.name = "ParticleTouch";

        yield return new WaitForSeconds(1);
        Destroy(go);
    }

    void RenewCashText()
    {
        textTotalCash.text = DataManager.Instance.GetCurrentCash().GetStringForShow();
    }

    /// <summary>
    /// The test-mode cash amount for key A. It starts at 1K and grows with each press.
    /// </summary>
    BigNum toAdd = new BigNum("1K");
    public void OnButtonShopTaped()
    {
        UIManager.Instance.OpenPanel(UIPanelType.UIShopCoins);
    }

    public void OnButtonAdBoostTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIAdBoost);
    }

    public void OnButtonShareTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        SystemPorting.SendMesseageToAndroid(SystemPorting.ANDROID_MSG_SHARE);
        objGoodButton.SetActive(true);
        objShareButton.SetActive(false);
    }

    public void OnButtonBoosterTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIBooster);
    }

    public void OnButtonSettingTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UISetting);
    }

    public void OnButtonMapTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIMenu);
    }

    public void OnButtonToTopTaped()
    {
        Transform content = scrollRect.transform.Find("Viewport/Content");
        // Content jumps 200 units past the target and eases back over 0.3 s. The target Y is (30 -
        // open floors) * 314, so 10 open floors give 6280, starting from 6480.
        content.localPosition = new Vector3(0, 200 + (30 - FloorStoreOpenMananger.openLayerCount) * 314, 0);
        content.DOLocalMoveY((30-FloorStoreOpenMananger.openLayerCount)*314, 0.3f).SetEase(Ease.OutCubic);
        AudioManager.Instance.PlayEffect("button_taped");
    }

    public void OnButtonToBottomTaped()
    {
        Transform content = scrollRect.transform.Find("Viewport/Content");
        // The bottom target is 10630 minus the screen height, with a start 200 units below it. A
        // 1920-pixel screen gives 8710, starting from 8510.
        content.localPosition = new Vector3(0, 10630 - Screen.height - 200, 0);
        content.DOLocalMoveY((10630 - Screen.height), 0.3f).SetEase(Ease.OutCubic);
        AudioManager.Instance.PlayEffect("button_taped");
    }

    public void OnButtonPrestigeTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        // UIPrestige reads its cash type and building from static fields, so they must be set
        // before the panel opens.
        UIPrestige.cashType = DataManager.Instance.GetCurrentCashType();
        UIPrestige.building = DataManager.Instance.GetCurrentBuilding();
        UIManager.Instance.OpenPanel(UIPanelType.UIPrestige);
    }

    public void OnButtonDailyTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIDailyLogin);
    }

    void OnApplicationPause(bool pause)
    {
        // Uses the cash type and building captured in Start. Only resuming (pause false) can open
        // the idle-cash panel, using the same 10-second and positive-cash test as Start.
        float awayTime = TimeManager.Instance.GetLeftBuidingDeltaTime(cashType, building);
        if (!pause)
        {
            BigNum idleCash = DataManager.Instance.GetIdleCash(cashType, building);
            if (awayTime > 10 && idleCash > new BigNum(0f))
            {

                //弹出离线游戏
                UIManager.Instance.OpenPanel(UIPanelType.UIIdleCash);
            }
        }
    }

    public void OnButtonStarterPackTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIStartPack);
    }

    void OnApplicationFocus(bool focus)
    {
    }

    public void OnButtonGoodTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");

        UIManager.Instance.OpenPanel(UIPanelType.UIRateUs);
        objGoodButton.SetActive(false);
        objShareButton.SetActive(true);
    }

    public void RefreshUpdateStepsButton()
    {
        if(FloorStoreOpenMananger.openLayerCount > 1) {
            objUpgradeSteps.SetActive(true);
        }
        else 
        {
            objUpgradeSteps.SetActive(false);
        }
        // The upgrade step mode for slot 0 runs from 0 to 3. Values 0 to 2 show the multiplier
        // from UIUpgradeFloor.expectedSteps, and 3 shows language string 26. The array is indexed
        // before the check, so it needs at least 4 entries.
        int steps = DataMangagerStore.Instance.GetUpgradeSteps(0);
        int expectedSteps = UIUpgradeFloor.expectedSteps[steps];
        if(steps < 3)
        {
            textUpgradeSteps.text = " x" + expectedSteps;
        }
        else 
        {
            textUpgradeSteps.text = MultiLanguage.GetLanguageStringById(26);
        }
    }

    public void OnButtonUpgradeStepTaped() {
        AudioManager.Instance.PlayEffect("button_taped");
        int steps = DataMangagerStore.Instance.GetUpgradeSteps(0);
        // Each tap moves the mode through 0, 1, 2, 3 and back to 0, saves it, and then refreshes
        // this button and the store upgrade buttons so both read the new value.
        steps = (steps + 1)%4;
        DataMangagerStore.Instance.SetUpgradeSteps(0, steps);
        RefreshUpdateStepsButton();
        FloorStoreOpenMananger.Instance.RefreshStoreUpgradeButton();
    }
}
