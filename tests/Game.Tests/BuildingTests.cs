/*
 * Plays the building loop end to end on the host-built scene: opening floors by cash and coins,
 * clerks producing cash, the elevator and warehouse carrying it up, upgrades through the panels
 * and the quick button, barriers, idle income on return and the ice lock. Cash moves from a clerk
 * into store.leftCash, then into ElevatorController.leftCash, then through the warehouse into the
 * player's cash in DataManager. FloorWithCash prepares the first stage for the later ones. Tests
 * advance time with TestGame.Run or RunUntil, and they require each RunUntil condition to be met
 * within its seconds. BigNum results are compared as display strings.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 2 to 12: the building loop on a scene that the host built.</summary>
[Collection("game")]
public class BuildingTests
{
    static DataManager Data
    {
        get { return DataManager.Instance; }
    }

    static FloorStoreOpenMananger Floors
    {
        get { return FloorStoreOpenMananger.Instance; }
    }

    /// <summary>
    /// Returns the player's current cash from DataManager.
    /// </summary>
    static BigNum Cash()
    {
        return Data.GetCurrentCash();
    }

    /// <summary>The first clerk's cash is tapped and carried to the counter: floor 0 holds it.</summary>
    static StoreController FloorWithCash()
    {
        // Waits up to 20 s for the first clerk's cash to appear, taps it, then waits up to 20 s
        // more for the floor's leftCash to be set and positive; leftCash is tested for null before
        // it is compared.
        StoreController store = TestScene.OpenFirstFloor();
        Assert.True(TestGame.RunUntil(() => store.clerkManagers[0].cash.activeSelf, 20f));
        store.clerkManagers[0].onCollectTaped();
        Assert.True(TestGame.RunUntil(() => store.leftCash != null && store.leftCash > new BigNum(0), 20f));
        return store;
    }

    [Fact]
    public void OpenNextFloorWithCash()
    {
        TestScene.StartGame();
        // Opening floor 0 with cash and running 3.5 s opens it in both the data and the
        // controller, spends the cash to 0 and raises the static openLayerCount to 1.
        Floors.OnButtonOpenByCashTaped(0);
        TestGame.Run(3.5f);
        Assert.True(DataMangagerStore.Instance.IsStoreOpen(0));
        Assert.True(Floors.storeControllers[0].isOpen);
        Assert.Equal("0", Cash().GetString());
        Assert.Equal(1, FloorStoreOpenMananger.openLayerCount);

        // With the cash gone, floor 1 stays closed after a cash tap.
        Floors.OnButtonOpenByCashTaped(1);
        TestGame.Run(1f);
        Assert.False(DataMangagerStore.Instance.IsStoreOpen(1));
    }

    [Fact]
    public void OpenNextFloorWithCoins()
    {
        TestScene.OpenFirstFloor();
        Data.ChangeCoinsCount(100);
        TestScene.HireManagers();
        Assert.True(IdleCash.idleCash > new BigNum(0));
        // After 1.1 s of run, the coin price label of floor 1 must read 1 to 100, so the 100 coins
        // given cover it; the coins spent must equal that label.
        TestGame.Run(1.1f);
        Transform price = Floors.buttonByCoinArray[1].transform.Find("TextPrice");
        int coins = int.Parse(price.GetComponent<UnityEngine.UI.Text>().text);
        Assert.InRange(coins, 1, 100);

        Floors.OnButtonOpenByCoinTaped(1);
        TestGame.Run(1f);
        Assert.True(DataMangagerStore.Instance.IsStoreOpen(1));
        Assert.Equal(100 - coins, Data.GetCoinsCount());
        Assert.Equal(2, FloorStoreOpenMananger.openLayerCount);
    }

    [Fact]
    public void ClerksProduceCashCollectedByTapThenByManager()
    {
        StoreController store = FloorWithCash();
        // The first collection puts 20 on the floor, and the elevator room must be open.
        Assert.Equal("20", store.leftCash.GetString());
        Assert.True(ElevatorRoom.Instance.IsRoomOpen());

        // The manager is added in the model, and then the panel's actionNewManager callback is
        // invoked so the clerk switches to auto-collect. leftCash must then pass 20 within 40 s
        // without taps.
        StoreManagerModel.Instance.NewStoreManager(0, "0");
        UIStoreManagers.actionNewManager();
        Assert.True(store.clerkManagers[0].IsAutoCollect);
        Assert.True(TestGame.RunUntil(() => store.leftCash > new BigNum(20), 40f));
    }

    [Fact]
    public void UpgradeFloorBySteps()
    {
        StoreController store = TestScene.OpenFirstFloor();
        TestScene.GiveCash("1M");
        store.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        UIUpgradeFloor panel = TestScene.Panel<UIUpgradeFloor>();
        BigNum before = Cash();
        // tenLevels is priced before the upgrade, and toggle 1 must buy exactly ten levels for
        // that sum; 3 s later the balance holds 2 coins.
        BigNum tenLevels = store.GetStepsCash(10);
        panel.toggles[1].isOn = true;
        panel.onToggleValueChanged(true);
        panel.OnButtonUpgradeTaped();
        Assert.Equal(10, store.level);
        Assert.Equal((before - tenLevels).GetString(), Cash().GetString());
        TestGame.Run(3f);
        Assert.Equal(2, Data.GetCoinsCount());

        // With toggle 3 on, maxStepForUI must exceed 10 after 1.5 s; the upgrade then adds exactly
        // that many levels without taking cash below zero.
        panel.toggles[3].isOn = true;
        panel.onToggleValueChanged(true);
        TestGame.Run(1.5f);
        int max = store.maxStepForUI;
        Assert.True(max > 10);
        panel.OnButtonUpgradeTaped();
        Assert.Equal(10 + max, store.level);
        Assert.True(Cash() >= new BigNum(0));
    }

    [Fact]
    public void QuickUpgradeFollowsTheStepSizeButton()
    {
        StoreController store = TestScene.OpenFirstFloor();
        TestScene.GiveCash("1M");
        Assert.Equal(0, DataMangagerStore.Instance.GetUpgradeSteps(0));
        // The step button cycles floor 0's step setting. One tap gives 1 and the label " x10", and
        // three more bring it back to 0, so the setting has four values.
        GameUIController.Instance.OnButtonUpgradeStepTaped();
        Assert.Equal(1, DataMangagerStore.Instance.GetUpgradeSteps(0));
        Assert.Equal(" x10", GameUIController.Instance.textUpgradeSteps.text);
        BigNum cost = store.GetStepsCash(10);
        BigNum before = Cash();
        // The quick upgrade buys ten levels at GetStepsCash(10).
        store.OnButtonUpgradeRightNowTaped();
        Assert.Equal(10, store.level);
        Assert.Equal((before - cost).GetString(), Cash().GetString());
        GameUIController.Instance.OnButtonUpgradeStepTaped();
        GameUIController.Instance.OnButtonUpgradeStepTaped();
        GameUIController.Instance.OnButtonUpgradeStepTaped();
        Assert.Equal(0, DataMangagerStore.Instance.GetUpgradeSteps(0));

        // Max: every milestone's coins are paid, past the 15 that fly.
        for (int i = 0; i < 3; i++)
        {
            GameUIController.Instance.OnButtonUpgradeStepTaped();
        }
        // 1ad of cash and 1.5 s of run come before the quick upgrade at step setting 3.
        TestScene.GiveCash("1ad");
        TestGame.Run(1.5f);
        store.OnButtonUpgradeRightNowTaped();
        // coins is the bonus between 11 and the new level plus one, and it must be above 15 and
        // not a multiple of 15. After 5 s the balance must equal the 2 coins from the first ten
        // levels plus all of these coins.
        int coins = DataMangagerStore.Instance.GetBonusCoinsCount(11, store.level + 1);
        Assert.True(coins > 15 && coins % 15 != 0);
        TestGame.Run(5f);
        Assert.Equal(2 + coins, Data.GetCoinsCount());
    }

    [Fact]
    public void RemoveBarrierByCashWaitCoinsAndVideo()
    {
        TestScene.StartGame();
        // Removing barrier 0 in status 1 by cash costs 240M of the 300M and moves it to status 2,
        // with one hour, less up to a second, to wait.
        Data.SetBarrierStatus(0, 1);
        TestScene.GiveCash("300M");
        Floors.OnButtonRemoveBarrierTaped(0);
        Assert.Equal(2, Data.GetBarrierStatus(0));
        Assert.Equal("60M", Cash().GetString());
        float left = Data.GetUnblockLeftTime(0);
        Assert.InRange(left, 3599f, 3600f);

        // A video halves the wait to 1800 s.
        Floors.OnButtonVideoTaped(0);
        TestGame.Run(0.2f);
        Assert.InRange(Data.GetUnblockLeftTime(0), 1799f, 1800f);

        // With 100 coins and 1.2 s of run, paying coins ends the barrier at status 3 and costs
        // between 29 and 59 coins.
        Data.ChangeCoinsCount(100);
        TestGame.Run(1.2f);
        Floors.OnButtonUnblockByCoinTaped(0);
        Assert.Equal(3, Data.GetBarrierStatus(0));
        Assert.InRange(Data.GetCoinsCount(), 100 - 59, 100 - 29);
    }

    [Fact]
    public void ElevatorCarriesFloorCashToItsStock()
    {
        StoreController store = FloorWithCash();
        // The elevator must pick up the floor's 20 and leave the floor at 0, and the warehouse
        // must be open.
        ElevatorRoom.Instance.OnButtonDoCollectTaped();
        Assert.True(TestGame.RunUntil(() => ElevatorController.Instance.leftCash > new BigNum(0), 20f));
        Assert.Equal("20", ElevatorController.Instance.leftCash.GetString());
        Assert.Equal("0", store.leftCash.GetString());
        Assert.True(WarehouseController.Instance.IsWarehouseOpen());
    }

    [Fact]
    public void UpgradeElevatorByTenAfterAnotherPanelClosed()
    {
        TestScene.StartGame();
        TestScene.GiveCash("1M");
        // The warehouse panel is opened and closed first, and its object must be gone before the
        // elevator panel opens.
        WarehouseController.Instance.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        TestScene.Panel<UIUpgradeWarehouse>().OnCloseButtonTaped();
        TestGame.Run(0.5f);
        Assert.Null(GameObject.Find("UIUpgradeWarehouse"));
        ElevatorController.Instance.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        UIUpgradeElevator panel = TestScene.Panel<UIUpgradeElevator>();
        // cost sums the first ten elevator table prices, which toggle 1's ten levels must take.
        // The check uses GetStringForShow, and the data manager must agree on level 10.
        BigNum cost = new BigNum(0);
        for (int i = 0; i < 10; i++)
        {
            cost += new BigNum(DataUtil.elevatorData[i, 0]);
        }
        BigNum before = Cash();
        panel.toggles[1].isOn = true;
        panel.OnToggleValueChanged(true);
        panel.OnButtonUpgradeTaped();
        Assert.Equal(10, ElevatorController.Instance.level);
        Assert.Equal((before - cost).GetStringForShow(), Cash().GetStringForShow());
        Assert.Equal(10, ElevatorDataManager.Instance.GetLevel());

        // After closing, the elevator panel cannot be found by name, and reopening must make the
        // same panel instance active again.
        panel.OnCloseButtonTaped();
        TestGame.Run(0.5f);
        Assert.Null(GameObject.Find("UIUpgradeElevator"));
        ElevatorController.Instance.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        Assert.True(panel.isActiveAndEnabled);
    }

    [Fact]
    public void PortersBringElevatorCashTimesTheBoosters()
    {
        FloorWithCash();
        ElevatorRoom.Instance.OnButtonDoCollectTaped();
        Assert.True(TestGame.RunUntil(() => ElevatorController.Instance.leftCash > new BigNum(0), 20f));
        // A 5x booster and 1.5 s of run set the multiplier to 5; the warehouse then turns the
        // elevator's 20 into 100 cash and empties the elevator.
        BoosterDataManager.Instance.AddBoosterTime(BOOSTER_TYPE.BOOSTER_5X, BOOSTER_TIME.BOOSTER_TIME_1H);
        TestGame.Run(1.5f);
        Assert.Equal(5f, WareHouseBoosters.totalTimes);
        WarehouseController.Instance.OnButtonCollectTaped();
        Assert.True(TestGame.RunUntil(() => Cash() > new BigNum(0), 30f));
        Assert.Equal("100", Cash().GetString());
        Assert.Equal("0", ElevatorController.Instance.leftCash.GetString());
    }

    [Fact]
    public void UpgradeWarehouse()
    {
        TestScene.StartGame();
        TestScene.GiveCash("1M");
        WarehouseController.Instance.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        UIUpgradeWarehouse panel = TestScene.Panel<UIUpgradeWarehouse>();
        // One upgrade costs the first warehouse table price and raises the level to 1.
        BigNum cost = new BigNum(DataUtil.warehouseData[0, 0]);
        BigNum before = Cash();
        panel.OnButtonUpgradeTaped();
        Assert.Equal(1, WarehouseController.Instance.level);
        Assert.Equal((before - cost).GetString(), Cash().GetString());

        // The last level: the panel stays open and pays the 2400 milestone's coins.
        WarehouseController.Instance.LevelUp(2397);
        TestScene.GiveCash("1ag");
        int coins = Data.GetCoinsCount();
        panel.OnButtonUpgradeTaped();
        Assert.Equal(2399, WarehouseController.Instance.level);
        Assert.True(panel.isActiveAndEnabled);
        TestGame.Run(3f);
        Assert.Equal(coins + 15, Data.GetCoinsCount());
    }

    [Fact]
    public void IdleIncomeIsRecordedThenPaidOnReturnAndDoubledByVideo()
    {
        // As in a new process, the object that takes the Android side's reports comes after its first call.
        SystemNotify.Instance.gameObject.SetActive(false);
        TestScene.OpenFirstFloor();
        SystemNotify.Instance.gameObject.SetActive(true);
        TestScene.HireManagers();
        // perSecond is the idle rate stored for floor (0, 0) once managers are hired.
        BigNum perSecond = Data.GetIdleCash(0, 0);
        Assert.True(perSecond > new BigNum(0));

        // Pausing, moving the clock an hour and resuming makes the idle panel show, after 0.5 s,
        // 3590 to 3610 seconds' worth of that rate.
        Engine.ApplicationPause(true);
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(1);
        Engine.ApplicationPause(false);
        TestGame.Run(0.5f);
        UIIdleCash panel = UIIdleCash.Instance;
        Assert.True(panel.isActiveAndEnabled);
        BigNum shown = new BigNum(panel.textIdleCash.text);
        Assert.True(shown >= perSecond * 3590f && shown <= perSecond * 3610f);
        Assert.True(panel.buttonVideo.interactable);
        BigNum before = Cash();
        // The video button pays twice the shown amount within 8 s, after which the panel object is
        // gone.
        panel.OnButtonVideoTaped();
        TestGame.Run(8f);
        Assert.Equal((before + shown * 2f).GetStringForShow(), Cash().GetStringForShow());
        Assert.Null(GameObject.Find("UIIdleCash"));
    }

    [Fact]
    public void UnlockTheIceLock()
    {
        TestScene.StartGame();
        GameUIController.Instance.OnButtonMapTaped();
        TestGame.Run(0.5f);
        // Before building (0, 4, 0) can be entered, the unlock does nothing: big_locked_ice stays
        // 0 and the cash stays 10ah.
        IceLock ice = GameObject.Find("IceLock").GetComponent<IceLock>();
        TestScene.GiveCash("10ah");
        ice.OnButtonUnlockIceTapde();
        Assert.Equal(0, PlayerPrefs.GetInt("big_locked_ice", 0));
        Assert.Equal("10ah", Cash().GetString());

        // Once that building can be entered, the unlock sets big_locked_ice to 1 and costs 7.3ah,
        // leaving 2.7ah; after 1.5 s the lock object is hidden.
        DuildingDataManager.SetDuildingStatus(0, 4, 0, BuildingStatus.can_enter);
        ice.OnButtonUnlockIceTapde();
        Assert.Equal(1, PlayerPrefs.GetInt("big_locked_ice", 0));
        Assert.Equal("2.7ah", Cash().GetString());
        TestGame.Run(1.5f);
        Assert.False(ice.gameObject.activeSelf);
    }
}
