/*
 * Tests the rules under progress features: the prestige cap and its effect on other buildings, the
 * map marker, offline collect into the right currency, the thirty-day daily reward cycle, coin
 * pack grants and the prestige title. OpenPrestige walks map, menu and prestige list, advancing
 * the clock after each tap so every panel is built before it is used. Most tests start with
 * TestScene.StartGame and set data straight on DataManager to reach the case under test.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules that prestige, the map, collect, the daily reward and purchases rest on.</summary>
[Collection("game")]
public class ProgressRulesTests
{
    static DataManager Data
    {
        get { return DataManager.Instance; }
    }

    static UIPrestige OpenPrestige(int index)
    {
        GameUIController.Instance.OnButtonMapTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIMenu>().OnButtonPrestigeTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIPrestigeMenu>().OnButtonPrestigeTaped(index);
        TestGame.Run(0.2f);
        return TestScene.Panel<UIPrestige>();
    }

    [Fact]
    public void PrestigeStopsAtTheLastLevelAndKeepsOtherBuildings()
    {
        TestScene.StartGame();
        Data.SetBuidingPrestige(0, 0, 4);
        // At prestige 4 the next step is 60 times; at 5 there is no next step, reported as -1.
        Assert.Equal(60, Data.GetBuidingNextPrestigeTimes(0, 0));
        Data.SetBuidingPrestige(0, 0, 5);
        Assert.Equal(-1, Data.GetBuidingNextPrestigeTimes(0, 0));
        UIPrestige last = OpenPrestige(0);
        // At the last level the panel shows comingSoon instead of the prestige button.
        Assert.True(last.comingSoon.activeSelf);
        Assert.False(last.prestige.activeSelf);
        // Closes the open panels so the second half starts from the game screen.
        UIManager.Instance.CleanUp();

        Data.SetBuidingPrestige(0, 0, 2);
        TestScene.GiveCash("200ad");
        // Prestiging building 1 raises it to 1 while building 0 keeps 2, and the current building
        // and prestige move to building 1.
        OpenPrestige(1).OnButtonPrestigeTaped();
        Assert.Equal(2, Data.GetBuidingPrestige(0, 0));
        Assert.Equal(1, Data.GetBuidingPrestige(0, 1));
        Assert.Equal(1, Data.GetCurrentBuilding());
        Assert.Equal(1, Data.GetCurrentPrestige());
    }

    [Fact]
    public void MapMarksOnlyTheBuildingBeingPlayed()
    {
        TestScene.StartGame();
        DuildingDataManager.SetDuildingStatus(1, 0, 0, BuildingStatus.can_enter);
        GameUIController.Instance.OnButtonMapTaped();
        TestGame.Run(0.2f);
        UIMenu map = TestScene.Panel<UIMenu>();
        // After building (1, 0) is made enterable, item 0 loses its marker while item 5 keeps it.
        Assert.False(map.normalBuidingItems[0].Find("ImageBottom").gameObject.activeSelf);
        Assert.True(map.normalBuidingItems[5].Find("ImageBottom").gameObject.activeSelf);
    }

    [Fact]
    public void OfflineCollectPaysTheShownTotalInItsOwnCurrency()
    {
        TestScene.StartGame();
        DuildingDataManager.SetDuildingStatus(1, 0, 0, BuildingStatus.can_enter);
        Data.SetIdleCash(1, 0, new BigNum(5));
        TimeManager.Instance.SetLeftBuidingDeltaTime(1, 0);
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddSeconds(1000);
        BigNum before0 = Data.GetCash(0);
        BigNum before1 = Data.GetCash(1);
        UIManager.Instance.OpenPanel(UIPanelType.UICollectMenu);
        PanelSingleton<UICollectMenu>.Instance.OnButtonCollectTaped(1);
        TestGame.Run(6f);
        // 5 per second for 1000 seconds is 5K; collecting pays twice that, 10K, into cash type 1
        // only, and cash type 0 is unchanged.
        Assert.Equal((before1 + new BigNum("10K")).GetString(), Data.GetCash(1).GetString());
        Assert.Equal(before0.GetString(), Data.GetCash(0).GetString());
    }

    [Fact]
    public void DailyRewardWaitsADayAndWrapsAfterThirty()
    {
        TestScene.StartGame();
        // Day index 29 is the last of thirty; collecting it gives one legendary chest and wraps
        // the index to 0.
        PlayerPrefs.SetInt("curIndex", 29);
        GameUIController.Instance.OnButtonDailyTaped();
        TestGame.Run(0.2f);
        UIDailyLogin daily = TestScene.Panel<UIDailyLogin>();
        daily.OnButtonCollectTaped();
        Assert.Single(BaseSingleton<ChestModel>.Instance.GetChestList(ChestType.Legendary));
        Assert.Equal(0, PlayerPrefs.GetInt("curIndex"));
        // 23 hours later the daily timer still runs and a tap pays nothing; one more hour and it
        // pays 20 coins.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(23);
        Assert.True(TimeManager.Instance.GetDailyTime() > 0);
        daily.OnButtonCollectTaped();
        Assert.Equal(0, Data.GetCoinsCount());
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(1);
        daily.OnButtonCollectTaped();
        Assert.Equal(20, Data.GetCoinsCount());
    }

    [Fact]
    public void EachCoinPackGrantsItsCoins()
    {
        TestScene.StartGame();
        int total = 0;
        for (int pack = 1; pack <= 6; pack++)
        {
            SystemNotify.Instance.NotifyItemBought("" + pack);
            // Pack ids "1" to "6" grant itemsCoins[pack - 1], so the total grows by each pack's
            // own count.
            total += UIShopCoins.itemsCoins[pack - 1];
            Assert.Equal(total, Data.GetCoinsCount());
        }
        // Item "8" turns on the idle cash 2x offer, not the income 2x offer.
        SystemNotify.Instance.NotifyItemBought("8");
        Assert.True(UIIdleCashOffer.Is2xIncome());
        Assert.False(UIIncomeOffer.Is2xIncome());
    }

    [Fact]
    public void ThePrestigeTitleNamesTheCashTypeOnce()
    {
        TestGame.Fresh();
        DataManager.Instance.SetCurrentCashType(1);
        TestScene.Load();
        // With cash type 1 set before loading, the top title must equal GetTitleString(1, 0).
        Assert.Equal(UIPrestige.GetTitleString(1, 0), GameUIController.Instance.textPrestigeTitle.text);
    }
}
