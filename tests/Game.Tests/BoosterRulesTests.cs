/*
 * Tests booster rules through the game's shared singletons: timed boosters stack and expire, and
 * their multipliers add. Video boost hours stretch with research levels up to a cap, and the daily
 * ad count resets. The tests change shared static state, so the xUnit collection "game" keeps them
 * from running in parallel with other tests in that collection.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules that boosters and the video rewards rest on.</summary>
[Collection("game")]
public class BoosterRulesTests
{
    [Fact]
    public void BoosterTimesStackThenExpireAndMultipliersAdd()
    {
        TestScene.StartGame();
        BoosterDataManager boosters = BoosterDataManager.Instance;
        boosters.AddBoosterTime(BOOSTER_TYPE.BOOSTER_2X, BOOSTER_TIME.BOOSTER_TIME_1H);
        boosters.AddBoosterTime(BOOSTER_TYPE.BOOSTER_2X, BOOSTER_TIME.BOOSTER_TIME_1H);
        // Two one-hour boosters stack to 7200 seconds; the lower bound allows one second to pass.
        Assert.InRange(boosters.GetBoosterLeftTime(BOOSTER_TYPE.BOOSTER_2X), 7199, 7200);
        boosters.AddBoosterTime(BOOSTER_TYPE.BOOSTER_10X, BOOSTER_TIME.BOOSTER_TIME_5M);
        TestGame.Run(1.2f);
        // With 2x and 10x both active the total is 12, so multipliers add rather than multiply.
        Assert.Equal(12f, WareHouseBoosters.totalTimes);
        // Moving the clock 10 minutes ends the 5-minute 10x booster, while about two hours of 2x
        // remain.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddMinutes(10);
        TestGame.Run(1.2f);
        Assert.Equal(0, boosters.GetBoosterLeftTime(BOOSTER_TYPE.BOOSTER_10X));
        Assert.Equal(2f, WareHouseBoosters.totalTimes);
    }

    [Fact]
    public void AdBoostGrowsByResearchStretchedHoursUpToItsCap()
    {
        TestGame.Fresh();
        TimeManager.Instance.ParseTime(ConfigServer.Config());
        ResearchModel research = BaseSingleton<ResearchModel>.Instance;
        research.UpgradeItemLevel(1, 1);
        research.UpgradeItemLevel(1, 3);
        // Research percentages are turned into fractions, so 10 percent gives 0.1.
        float more = research.GetUpgradePercentage(1, 1, 1) / 100f;
        float all = research.GetUpgradePercentage(1, 3, 1) / 100f;
        TimeManager time = TimeManager.Instance;
        time.AddVideoBoosterTime(0, 0);
        // One video gives 4 hours stretched by item 1. At 10 percent this is 4 × 3600 × 1.1 =
        // 15840 seconds, give or take one second.
        Assert.InRange(time.GetVideoBoosterTimeLeftSeconds(0, 0), 4 * 3600 * (1 + more) - 1, 4 * 3600 * (1 + more) + 1);
        time.AddVideoBoosterTime(0, 0);
        Assert.InRange(time.GetVideoBoosterTimeLeftSeconds(0, 0), 8 * 3600 * (1 + more) - 1, 8 * 3600 * (1 + more) + 1);
        // Twelve adds of 4 hours would be 48 hours, but the check below expects 32 hours stretched
        // by item 3. This shows the cap and the research item that scales it.
        for (int i = 0; i < 10; i++)
        {
            time.AddVideoBoosterTime(0, 0);
        }
        Assert.InRange(time.GetVideoBoosterTimeLeftSeconds(0, 0), 32 * 3600 * (1 + all) - 1, 32 * 3600 * (1 + all) + 1);
        // The booster at index (0, 1) was never added, so it stays at zero.
        Assert.Equal(0, time.GetVideoBoosterTimeLeftSeconds(0, 1));
    }

    [Fact]
    public void WatchAdCountStartsAgainOnANewDay()
    {
        TestScene.StartGame();
        WatchAd.Instance.OnButtonWatchTaped();
        TestGame.Run(0.2f);
        Assert.Equal(1, PlayerPrefs.GetInt("video_watch_times_coin"));
        // After one day, RefreshContent resets both the stored count and the progress slider.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddDays(1);
        WatchAd.Instance.RefreshContent();
        Assert.Equal(0, PlayerPrefs.GetInt("video_watch_times_coin"));
        Assert.Equal(0f, WatchAd.Instance.slider.value);
    }
}
