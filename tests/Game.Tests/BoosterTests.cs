/*
 * Drives the booster shop, the ad-video rewards, free coins and the disco meter through their UI
 * handlers on a started scene. It then checks counts, timers, balances and the global multiplier
 * WareHouseBoosters.totalTimes. Each test starts from TestScene.StartGame or OpenFirstFloor and
 * taps a handler directly. TestGame.Run advances the game clock so tweens and delayed rewards
 * finish, and the result is read back from BoosterDataManager, DataManager or TimeManager. The
 * tests share the xUnit collection "game", so they run one at a time against the same singletons.
 */
using UnityEngine;
using DG.Tweening;
using Xunit;

/// <summary>Jobs 17 to 23: boosters, ad videos, free coins and the disco boost.</summary>
[Collection("game")]
public class BoosterTests
{
    static BoosterDataManager Boosters
    {
        get { return BoosterDataManager.Instance; }
    }

    /// <summary>
    /// Opens the booster panel through the main UI button and runs 0.2 s so the panel exists before
    /// TestScene.Panel looks it up; callers get that live panel.
    /// </summary>
    static UIBooster OpenBoosters()
    {
        GameUIController.Instance.OnButtonBoosterTaped();
        TestGame.Run(0.2f);
        return TestScene.Panel<UIBooster>();
    }

    [Fact]
    public void BuyABoosterWithCoinsTheFirstFree()
    {
        TestScene.StartGame();
        // Status entry 1 is set before the panel opens; with it, the first item's price text reads
        // 0.
        Boosters.boosterStatus[1] = 1;
        UIBooster panel = OpenBoosters();
        Assert.Equal("0", panel.textCost[0].text);
        panel.OnButtonBoosterBuyTaped(0);
        Assert.Equal(1, Boosters.GetBoosterCount(BOOSTER_TYPE.BOOSTER_2X, BOOSTER_TIME.BOOSTER_TIME_1H));
        // After the free buy the same item's price reads 70, and the second tap leaves the count
        // at 1, so that buy does not go through at the starting balance.
        Assert.Equal("70", panel.textCost[0].text);
        panel.OnButtonBoosterBuyTaped(0);
        Assert.Equal(1, Boosters.GetBoosterCount(BOOSTER_TYPE.BOOSTER_2X, BOOSTER_TIME.BOOSTER_TIME_1H));
        // With 500 coins added, buying item 1 leaves a balance of 100 and stores one 2x 12-hour
        // booster.
        DataManager.Instance.ChangeCoinsCount(500);
        panel.OnButtonBoosterBuyTaped(1);
        Assert.Equal(100, DataManager.Instance.GetCoinsCount());
        Assert.Equal(1, Boosters.GetBoosterCount(BOOSTER_TYPE.BOOSTER_2X, BOOSTER_TIME.BOOSTER_TIME_12H));
        // The marked item's light keeps one spin however often the panel refreshed.
        Assert.Equal(1, panel.gameObjectsRotateLight[1].transform.DOKill());
    }

    [Fact]
    public void UseABoosterAndTheInstantCashItems()
    {
        TestScene.OpenFirstFloor();
        TestScene.HireManagers();
        Boosters.ChangeBooster(BOOSTER_TYPE.BOOSTER_5X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
        Boosters.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH30M, 1);
        Boosters.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH1H, 1);
        UIBooster panel = OpenBoosters();
        // The index passed is 2 * 7 plus the enum value of BOOSTER_TIME_1H; using it consumes the
        // one stored 5x one-hour booster and starts its timer.
        panel.OnButtonUseTaped(2 * 7 + (int)BOOSTER_TIME.BOOSTER_TIME_1H);
        Assert.Equal(0, Boosters.GetBoosterCount(BOOSTER_TYPE.BOOSTER_5X, BOOSTER_TIME.BOOSTER_TIME_1H));
        // The range 3599 to 3600 leaves one second for time that passes between the start and the
        // check.
        Assert.InRange(Boosters.GetBoosterLeftTime(BOOSTER_TYPE.BOOSTER_5X), 3599, 3600);
        Assert.Equal(5f, WareHouseBoosters.totalTimes);

        // day is the idle rate times 10 over 86400 s, so day / 48 equals rate × 10 × 1800 and day
        // / 24 equals rate × 10 × 3600; each ratio below must land within 0.1% of 1.
        BigNum day = IdleCash.idleCash * 10f * 86400f;
        BigNum before = DataManager.Instance.GetCurrentCash();
        // Index 103 is expected to pay day / 48 and index 104 day / 24, each measured as the cash
        // difference across its tap.
        panel.OnButtonUseTaped(103);
        Assert.InRange(((DataManager.Instance.GetCurrentCash() - before) / (day / 48f)).bigNumValue, 0.999f, 1.001f);
        before = DataManager.Instance.GetCurrentCash();
        panel.OnButtonUseTaped(104);
        Assert.InRange(((DataManager.Instance.GetCurrentCash() - before) / (day / 24f)).bigNumValue, 0.999f, 1.001f);
        // The label of cash item 4, parsed back into a BigNum, must show the same day / 48 amount
        // within 1%.
        Assert.InRange((new BigNum(panel.textCashItemValues[4].text) / (day / 48f)).bigNumValue, 0.99f, 1.01f);
    }

    [Fact]
    public void AdBoostDoublesIncomeForFourHours()
    {
        TestScene.StartGame();
        // After watching, 1.2 s of run grants the reward: slot (0, 0) has four hours less at most
        // 2 s left, and the multiplier is 2.
        GameUIController.Instance.OnButtonAdBoostTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIAdBoost>().OnButtonWatchTaped();
        TestGame.Run(1.2f);
        Assert.InRange(TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(0, 0), 4 * 3600 - 2, 4 * 3600);
        Assert.Equal(2f, WareHouseBoosters.totalTimes);
    }

    [Fact]
    public void CowVideoGivesFourTimesForFiveMinutes()
    {
        TestScene.StartGame();
        // The cow icon is found by scene object name, and its panel is reached through
        // PanelSingleton instead of TestScene.Panel.
        GameObject.Find("CowVideoIcon").GetComponent<CowVideoIcon>().OnButtonCowTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UICowVideo>.Instance.OnButtonWatchTaped();
        TestGame.Run(1.2f);
        // A 4x booster must have 298 to 300 s left, five minutes less the time run.
        Assert.InRange(Boosters.GetBoosterLeftTime(BOOSTER_TYPE.BOOSTER_4X), 298, 300);
        Assert.Equal(4f, WareHouseBoosters.totalTimes);
    }

    [Fact]
    public void DailyWatchAdPaysCoinsAndTheFifthATenTimesBooster()
    {
        TestScene.StartGame();
        // Each of the first four watches is checked on its own: the balance must rise by 6 to 59
        // coins.
        for (int i = 0; i < 4; i++)
        {
            int coins = DataManager.Instance.GetCoinsCount();
            WatchAd.Instance.OnButtonWatchTaped();
            TestGame.Run(0.2f);
            Assert.InRange(DataManager.Instance.GetCoinsCount() - coins, 6, 59);
        }
        // After four watches the progress slider reads 0.8 to three decimals; the fifth watch
        // needs 3 s of run before the 10x five-minute booster is stored and the slider is full.
        Assert.Equal(0.8f, WatchAd.Instance.slider.value, 3);
        WatchAd.Instance.OnButtonWatchTaped();
        TestGame.Run(3f);
        Assert.Equal(1, Boosters.GetBoosterCount(BOOSTER_TYPE.BOOSTER_10X, BOOSTER_TIME.BOOSTER_TIME_5M));
        Assert.Equal(1f, WatchAd.Instance.slider.value);
    }

    [Fact]
    public void FreeCoinsEveryThirtyMinutes()
    {
        TestScene.StartGame();
        // Collecting makes the balance 20, disables the button and updates the gold label at once,
        // with no run needed.
        Assert.True(FreeCoins.CanCollect());
        FreeCoins free = GameObject.Find("FreeCoins").GetComponent<FreeCoins>();
        free.OnButtonCollectTaped();
        Assert.False(free.buttonCollect.interactable);
        Assert.Equal(20, DataManager.Instance.GetCoinsCount());
        Assert.Equal("20", GameObject.Find("GoldText").GetComponent<GoldText>().text.text);
        Assert.False(FreeCoins.CanCollect());
        // Moving the shared clock 29 minutes does not reopen collecting, and 31 minutes in total
        // does, so the reopening point lies after 29 minutes and by 31.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddMinutes(29);
        Assert.False(FreeCoins.CanCollect());
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddMinutes(2);
        Assert.True(FreeCoins.CanCollect());
    }

    [Fact]
    public void ClerkGiftsFillTheDiscoMeterAndTheBoostPaysOut()
    {
        TestScene.OpenFirstFloor();
        StoreController store = FloorStoreOpenMananger.Instance.storeControllers[0];
        // The disco component is looked for on the store first, and otherwise it is taken from the
        // first clerk's gift.
        DiscoBoost disco = store.goDiscoBoost.GetComponent<DiscoBoost>() ?? store.clerkManagers[0].clerkGift.discoBoost;
        // The meter starts at 0.2, and one gift moves it to 0.27 after 4 s, so a gift adds 0.07.
        Assert.Equal(0.2f, disco.slider.value, 3);
        store.clerkManagers[0].clerkGift.OnButtonGiftTaped();
        TestGame.Run(4f);
        Assert.Equal(0.27f, disco.slider.value, 3);

        // The boost starts at once and leaves the coin balance at 0 after 50 coins were added.
        // After 12 s the cash must equal the earlier cash plus 25 times the store's lastOutPut,
        // compared as display strings.
        DataManager.Instance.ChangeCoinsCount(50);
        BigNum before = DataManager.Instance.GetCurrentCash();
        disco.OnButtonBoostTaped();
        Assert.True(disco.isDiscoing);
        Assert.Equal(0, DataManager.Instance.GetCoinsCount());
        TestGame.Run(12f);
        Assert.Equal((before + store.lastOutPut * 25f).GetString(), DataManager.Instance.GetCurrentCash().GetString());
    }
}
