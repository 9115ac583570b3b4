/*
 * Checks the number rules under the building loop: milestone coin counts, how many levels a budget
 * buys, the price shown in max mode, barrier timers and their coin price, and idle income with
 * multipliers. The data-manager tests start from TestGame.Fresh and call the managers directly.
 * The rest start a scene and read results through panels, PlayerPrefs and TimeManager, moving
 * TimeManager's dateTime forward to pass time.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the building loop rests on.</summary>
[Collection("game")]
public class BuildingRulesTests
{
    [Fact]
    public void BonusLevelsPayTheirCoinsOnTheFirstRun()
    {
        TestGame.Fresh();
        // Fixed pairs of level arguments must give 4, 0 and 15 bonus coins across the store,
        // elevator and warehouse tables.
        Assert.Equal(4, DataMangagerStore.Instance.GetBonusCoinsCount(5, 30));
        Assert.Equal(0, DataMangagerStore.Instance.GetBonusCoinsCount(10, 24));
        Assert.Equal(15, ElevatorDataManager.Instance.GetBonusCoinsCount(2101, 2151));
        Assert.Equal(15, ElevatorDataManager.Instance.GetBonusCoinsCount(2151, 2251));
        Assert.Equal(15, WarehouseDataManager.Instance.GetBonusCoinsCount(2001, 2101));
    }

    [Fact]
    public void MaxPurchaseBuysChunksThenSinglesBelowTheCash()
    {
        TestGame.Fresh();
        TestTables.Give();
        // fifteen sums the upgrade prices of floor 0 for indexes 0 through 14.
        BigNum fifteen = new BigNum(0);
        for (int i = 0; i < 15; i++)
        {
            fifteen += DataMangagerStore.Instance.GetUpgradeCash(0, i);
        }
        int steps;
        BigNum spend;
        // A budget 0.1% above that sum buys all 15 levels and spends less than the budget. A
        // budget equal to the sum buys only 14, so the spend must stay below the cash and not
        // reach it.
        DataMangagerStore.Instance.GetMaxSpendCash(0, 0, fifteen * 1.001f, out steps, out spend);
        Assert.Equal(15, steps);
        Assert.True(spend < fifteen * 1.001f);
        DataMangagerStore.Instance.GetMaxSpendCash(0, 0, fifteen, out steps, out spend);
        Assert.Equal(14, steps);

        // A budget of 1bz from level 2395 buys only 4 levels for both the warehouse and the
        // elevator.
        WarehouseDataManager.Instance.GetMaxSpendCash(2395, new BigNum("1bz"), out steps, out spend);
        Assert.Equal(4, steps);
        ElevatorDataManager.Instance.GetMaxSpendCash(2395, new BigNum("1bz"), out steps, out spend);
        Assert.Equal(4, steps);
    }

    [Fact]
    public void MaxModeShowsOneLevelAtTheBoostedPriceWhenNothingIsAffordable()
    {
        TestScene.StartGame();
        // The new elevator manager, with type 3, effect 20 and 100 s of boost left, is set before
        // the panel opens.
        BoostManager lift = ElevatorManagerModel.Instance.NewManager(0, "0");
        lift.Type = 3;
        lift.BoostEffect = 20;
        lift.LeftBoostTime = 100;
        ElevatorController.Instance.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        UIUpgradeElevator panel = TestScene.Panel<UIUpgradeElevator>();
        // With toggle 3 on and no cash, the shown price must be 0.2 times the first elevator table
        // price.
        panel.toggles[3].isOn = true;
        panel.OnToggleValueChanged(true);
        Assert.Equal((new BigNum(DataUtil.elevatorData[0, 0]) * 0.2f).GetString(), panel.textCashNeeded.text);
    }

    [Fact]
    public void BarrierCountdownEndsInRemovedAndItsCoinPriceFalls()
    {
        TestScene.StartGame();
        DataManager data = DataManager.Instance;
        // Barrier 1, set to status 2 with its countdown started, has six hours, less up to one
        // second, left.
        data.SetBarrierStatus(1, 2);
        data.StartUnblockTime(1);
        Assert.InRange(data.GetUnblockLeftTime(1), 6 * 3600 - 1, 6 * 3600);
        // After 3 hours and 2.2 s of run, the coin price on barrier 1's button reads 118 to 120;
        // after 3 more hours the status is 3.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(3);
        TestGame.Run(2.2f);
        Text price = FloorStoreOpenMananger.Instance.unblockByVideos[1].transform.Find("ButtonCoin/TextPrice").GetComponent<Text>();
        Assert.InRange(int.Parse(price.text), 118, 120);
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(3);
        TestGame.Run(1.2f);
        Assert.Equal(3, data.GetBarrierStatus(1));
    }

    [Fact]
    public void IdleIncomeIsRateTimesTimeOrTheBoostedTimes()
    {
        TestScene.StartGame();
        // At a rate of 10 per second, 3600 s gives 36K. With a 2x booster, 1800 s gives the same
        // 36K (10 × 1800 × 2), and the video boost on top doubles it to 72K.
        DataManager.Instance.SetIdleCash(0, 0, new BigNum(10));
        Assert.Equal("36K", WareHouseBoosters.GetIdleCashByTime(3600f, 0, 0).GetString());
        BoosterDataManager.Instance.AddBoosterTime(BOOSTER_TYPE.BOOSTER_2X, BOOSTER_TIME.BOOSTER_TIME_1H);
        Assert.Equal("36K", WareHouseBoosters.GetIdleCashByTime(1800f, 0, 0).GetString());
        TimeManager.Instance.AddVideoBoosterTime(0, 0);
        Assert.Equal("72K", WareHouseBoosters.GetIdleCashByTime(1800f, 0, 0).GetString());

        // Before the network time is read, the clock only counts up from zero: the leave time stays.
        IdleCash idle = GameObject.Find("IdleCash").GetComponent<IdleCash>();
        // The first update saves the leave time under left_buiding_time_0_0. The second runs with
        // the network flag off and the clock 5 s past zero, and the saved value must not change.
        idle.UpdateIdleDataAndTime(new BigNum(10));
        string left = PlayerPrefs.GetString("left_buiding_time_0_0");
        TimeManager time = TimeManager.Instance;
        System.DateTime now = time.dateTime;
        time.isNetworkTimeReady = false;
        time.dateTime = new System.DateTime(0).AddSeconds(5);
        idle.UpdateIdleDataAndTime(new BigNum(10));
        // The flag and clock are put back so the assert and later tests see the real time.
        time.isNetworkTimeReady = true;
        time.dateTime = now;
        Assert.Equal(left, PlayerPrefs.GetString("left_buiding_time_0_0"));
    }

    [Fact]
    public void TheUpgradeArrowHidesInMaxModeWhenNothingIsAffordable()
    {
        TestScene.OpenFirstFloor();
        StoreController store = FloorStoreOpenMananger.Instance.storeControllers[0];
        for (int i = 0; i < 3; i++)
        {
            // Three taps of the step button set floor 0's step setting to 3.
            GameUIController.Instance.OnButtonUpgradeStepTaped();
        }
        Assert.Equal(3, DataMangagerStore.Instance.GetUpgradeSteps(0));
        // With no cash the arrow is hidden and maxStepForUI is 1; after 1K of cash, a fresh
        // RefreshUpgradeArrow shows the arrow.
        store.RefreshUpgradeArrow();
        Assert.False(store.skeletonGraphicArrow.gameObject.activeSelf);
        Assert.Equal(1, store.maxStepForUI);
        TestScene.GiveCash("1K");
        store.RefreshUpgradeArrow();
        Assert.True(store.skeletonGraphicArrow.gameObject.activeSelf);
    }
}
