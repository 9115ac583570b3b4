/*
 * Plays progress flows end to end through the UI: prestiging a building, unlocking and entering
 * buildings on the map, collecting offline earnings, claiming the daily login, paid offers and
 * daily deliveries. Actions that change building reload the game scene, so ReachGame waits for it
 * before checks go on. Time is moved by setting TimeManager.dateTime, and purchases only pay out
 * once AndroidSide.billingPays is true. Each test starts with TestScene.StartGame and its cash and
 * coin checks build on the amounts granted earlier in the same test.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 30 to 35: prestige, the map, offline collect, daily login, purchases and deliveries.</summary>
[Collection("game")]
public class ProgressTests
{
    static DataManager Data
    {
        get { return DataManager.Instance; }
    }

    static UIMenu OpenMap()
    {
        GameUIController.Instance.OnButtonMapTaped();
        TestGame.Run(0.2f);
        return TestScene.Panel<UIMenu>();
    }

    static void ReachGame()
    {
        TestGame.Run(0.1f);
        // Waits up to 30 seconds for the GameManager object, which shows the reloaded scene is
        // running, then lets it settle.
        Assert.True(TestGame.RunUntil(() => GameObject.Find("GameManager") != null, 30f));
        TestGame.Run(0.5f);
    }

    [Fact]
    public void PrestigeABuilding()
    {
        TestScene.StartGame();
        TestScene.GiveCash("30ac");
        OpenMap().OnButtonPrestigeTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIPrestigeMenu>().OnButtonPrestigeTaped(0);
        TestGame.Run(0.2f);
        UIPrestige panel = TestScene.Panel<UIPrestige>();
        // With 30ac of cash, the first prestige is offered as a 4X step.
        Assert.Equal("4X", panel.textToTimes.text);
        panel.OnButtonPrestigeTaped();
        Assert.Equal(1, Data.GetBuidingPrestige(0, 0));
        ReachGame();
        // After the reload the building must hold 4 as its prestige times and have its coins for
        // prestige 1 marked as added.
        Assert.Equal(4, Data.GetBuidingPrestigeTimes(0, 0));
        Assert.True(Data.IsPrestigeCoinsAdded(0, 0, 1));
        // The prestige coins reach the balance after some seconds of play, so the clock runs 8
        // seconds first.
        TestGame.Run(8f);
        Assert.True(Data.GetCoinsCount() > 0);

        // At the last prestige the button is hidden, and the left buttons offer the next building.
        Data.SetBuidingPrestige(0, 0, 5);
        TestScene.GiveCash("200ad");
        // A second of play lets the left buttons notice the new cash and show the prestige button.
        TestGame.Run(1.1f);
        Assert.True(LeftButtons.Instance.objPrestigeButton.activeSelf);
        OpenMap().OnButtonPrestigeTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIPrestigeMenu>().OnButtonPrestigeTaped(0);
        TestGame.Run(0.2f);
        // At prestige 5 the panel opens but its prestige button is not active.
        Assert.False(TestScene.Panel<UIPrestige>().buttonPrestige.isActiveAndEnabled);
    }

    [Fact]
    public void UnlockABuildingOnTheMapAndSwitchToIt()
    {
        TestScene.StartGame();
        BigNum price = DuildingDataManager.GetDuildingOpenCash(0, 1, 0);
        // Gives 1 percent over the unlock price so the building counts as affordable.
        TestScene.GiveCash((price * 1.01f).GetRealString());
        UIMenu map = OpenMap();
        Assert.Equal(BuildingStatus.can_unlock, DuildingDataManager.GetDuildingStatus(0, 1, 0));
        // Tapping a can_unlock building makes it unlocked; unlocking makes it can_enter and
        // switches to it, and building 2 becomes no_enough_cash.
        map.OnButtonBuildingTaped(1);
        Assert.Equal(BuildingStatus.unlocked, DuildingDataManager.GetDuildingStatus(0, 1, 0));
        map.OnButtonUnlockTaped(1);
        Assert.Equal(BuildingStatus.can_enter, DuildingDataManager.GetDuildingStatus(0, 1, 0));
        Assert.Equal(BuildingStatus.no_enough_cash, DuildingDataManager.GetDuildingStatus(0, 2, 0));
        Assert.Equal(1, Data.GetCurrentBuilding());
        ReachGame();
        Assert.Equal(1, GameUIController.Instance.building);

        map = OpenMap();
        map.OnButtonBuildingTaped(0);
        // Tapping the building already owned on the map makes it enter, and entering switches back
        // to it.
        Assert.Equal(BuildingStatus.enter, DuildingDataManager.GetDuildingStatus(0, 0, 0));
        map.OnButtonEnterTaped(0);
        ReachGame();
        Assert.Equal(0, Data.GetCurrentBuilding());
    }

    [Fact]
    public void CollectOfflineEarningsTwiceByVideoAndBoostAll()
    {
        TestScene.StartGame();
        Data.SetIdleCash(0, 0, new BigNum(10));
        TimeManager.Instance.SetLeftBuidingDeltaTime(0, 0);
        // 10 per second for one hour shows 36K; collecting pays 72K, twice the shown total, and
        // resets the building's offline time.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(1);
        DuildingDataManager.SetDuildingStatus(0, 0, 0, BuildingStatus.enter);
        UIMenu map = OpenMap();
        map.OnButtonCollectTaped();
        TestGame.Run(0.2f);
        UICollectMenu collect = PanelSingleton<UICollectMenu>.Instance;
        Assert.Equal("36K", collect.textNormalTotals[0].text);
        BigNum before = Data.GetCash(0);
        collect.OnButtonCollectTaped(0);
        TestGame.Run(6f);
        Assert.Equal((before + new BigNum("72K")).GetString(), Data.GetCash(0).GetString());
        Assert.True(TimeManager.Instance.GetLeftBuidingDeltaTime(0, 0) < 10f);

        // With only building 0 open, the boost tap leaves its video booster at 0 seconds.
        collect.OnButtonBoostTaped(0);
        TestGame.Run(0.2f);
        Assert.Equal(0, TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(0, 0));
        DuildingDataManager.SetDuildingStatus(0, 4, 0, BuildingStatus.can_enter);
        // Once building 4 is can_enter, the same tap gives each of buildings 0 to 4 close to four
        // hours.
        collect.OnButtonBoostTaped(0);
        TestGame.Run(0.2f);
        for (int building = 0; building < 5; building++)
        {
            Assert.True(TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(0, building) > 4 * 3600 - 5);
        }
    }

    [Fact]
    public void ClaimTheDailyLoginReward()
    {
        TestScene.StartGame();
        GameUIController.Instance.OnButtonDailyTaped();
        TestGame.Run(0.2f);
        UIDailyLogin daily = TestScene.Panel<UIDailyLogin>();
        daily.OnButtonCollectTaped();
        // The first claim gives 20 coins and moves the day index to 1.
        Assert.Equal(20, Data.GetCoinsCount());
        Assert.Equal(1, PlayerPrefs.GetInt("curIndex"));
        // A second tap on the same day must give nothing.
        daily.OnButtonCollectTaped();
        Assert.Equal(20, Data.GetCoinsCount());
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(24);
        daily.OnButtonCollectTaped();
        // 24 hours later the next day's claim adds 45 coins, giving 65.
        Assert.Equal(65, Data.GetCoinsCount());
    }

    [Fact]
    public void PurchasesGrantNothingUnpaidAndTheirItemsWhenPaid()
    {
        TestScene.StartGame();
        GameUIController.Instance.OnButtonShopTaped();
        TestGame.Run(0.2f);
        UIShopCoins shop = TestScene.Panel<UIShopCoins>();
        shop.OnButtonBuyCoinsTaped(1);
        shop.OnButtonIncomeOfferTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIIncomeOffer>.Instance.OnButtonBuyTaped();
        TestGame.Run(0.5f);
        // While billing does not pay, neither coins nor the income 2x offer are granted.
        Assert.Equal(0, Data.GetCoinsCount());
        Assert.False(UIIncomeOffer.Is2xIncome());

        AndroidSide.billingPays = true;
        PanelSingleton<UIIncomeOffer>.Instance.OnButtonBuyTaped();
        TestGame.Run(0.5f);
        Assert.True(UIIncomeOffer.Is2xIncome());
        shop.OnButtonBuyCoinsTaped(1);
        TestGame.Run(0.5f);
        // Pack 1 gives 200 coins and counts as a first paid purchase for NextPurchase.
        Assert.Equal(200, Data.GetCoinsCount());
        Assert.True(NextPurchase.HasBought());

        GameObject.Find("FirstPurchase").GetComponent<FirstPurchase>().OnButtonBuyTaped();
        TestGame.Run(0.5f);
        Assert.True(FirstPurchase.IsBuyTaped());
        // The first purchase offer adds 200 coins and one 20x booster lasting 10 minutes.
        Assert.Equal(200 + 200, Data.GetCoinsCount());
        Assert.Equal(1, BoosterDataManager.Instance.GetBoosterCount(BOOSTER_TYPE.BOOSTER_20X, BOOSTER_TIME.BOOSTER_TIME_10M));

        GameUIController.Instance.OnButtonStarterPackTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIStarterPack>.Instance.OnButtonBuyTaped();
        TestGame.Run(0.5f);
        Assert.Equal(1, BoosterDataManager.Instance.GetBoosterCount(BOOSTER_TYPE.BOOSTER_50X, BOOSTER_TIME.BOOSTER_TIME_1H));
        // The starter pack adds one 50x one-hour booster and brings coins to 2800.
        Assert.Equal(2800, Data.GetCoinsCount());

        GameObject.Find("LeftButtons").GetComponent<LeftButtons>().OnButtonHolidayOfferTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIHolidayOffer>.Instance.OnButtonBuyTaped();
        TestGame.Run(0.5f);
        // After the holiday offer, the 10x one-hour count must be 2, with one 4x seven-day booster
        // and 5200 coins.
        Assert.Equal(1, BoosterDataManager.Instance.GetBoosterCount(BOOSTER_TYPE.BOOSTER_10X, BOOSTER_TIME.BOOSTER_TIME_1H) - 1);
        Assert.Equal(1, BoosterDataManager.Instance.GetBoosterCount(BOOSTER_TYPE.BOOSTER_4X, BOOSTER_TIME.BOOSTER_TIME_7D));
        Assert.Equal(5200, Data.GetCoinsCount());
    }

    [Fact]
    public void CollectABoughtDeliveryEveryDay()
    {
        TestScene.StartGame();
        AndroidSide.billingPays = true;
        DailyDelivery delivery = GameObject.Find("DailyDelivery").GetComponent<DailyDelivery>();
        delivery.OnButtonDetailTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIDailyDelivery>.Instance.OnButtonBuyTaped();
        TestGame.Run(0.5f);
        Assert.True(delivery.HasBought());
        // Buying the delivery gives 300 coins at once, but its collect button stays off until a
        // day has passed.
        Assert.Equal(300, Data.GetCoinsCount());
        Assert.False(delivery.buttonCollect.interactable);
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(24);
        TestGame.Run(0.1f);
        Assert.True(delivery.buttonCollect.interactable);
        delivery.OnButtonCollectTaped();
        // Collecting adds 100 coins and turns the button off again until the next day.
        Assert.Equal(400, Data.GetCoinsCount());
        TestGame.Run(0.1f);
        Assert.False(delivery.buttonCollect.interactable);

        PremiumDelibery premium = GameObject.Find("PremiumDelibery").GetComponent<PremiumDelibery>();
        premium.OnButtonDetailTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIPremiumDelibery>.Instance.OnButtonBuyTaped();
        TestGame.Run(0.5f);
        // The premium delivery gives 1000 coins at purchase and 300 on each daily collect.
        Assert.Equal(1400, Data.GetCoinsCount());
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(24);
        premium.OnButtonCollectTaped();
        Assert.Equal(1700, Data.GetCoinsCount());
    }
}
