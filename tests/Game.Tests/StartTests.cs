/*
 * Checks the start of a game and the parsing of the config reply. One test loads scene_loading
 * until GameManager exists, then reads the time, the loading bar and the seeded first-run save.
 * The other feeds TimeManager.ParseTime damaged and whole replies.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class StartTests
{
    [Fact]
    public void LoadingFetchesTheTimeThenOpensTheGameAndSeedsTheFirstRun()
    {
        TestGame.Fresh();
        TestTables.Give();
        Engine.LoadScene("scene_loading");
        Slider bar = GameObject.Find("Loading").GetComponent<Loading>().slider;
        Assert.True(TestGame.RunUntil(() => GameObject.Find("GameManager") != null, 60f));
        Assert.True(TimeManager.Instance.isNetworkTimeReady);
        Assert.Equal(System.DateTime.Now.Year, TimeManager.Instance.dateTime.Year);
        // By then the bar must be at least 0.99, the first run seeds 10 cash and an enterable
        // first building, and the first guide is ready.
        Assert.True(bar.value >= 0.99f);
        TestGame.Run(0.2f);
        Assert.Equal("10", PlayerPrefs.GetString("cash_count"));
        Assert.Equal(BuildingStatus.can_enter, DuildingDataManager.GetDuildingStatus(0, 0, 0));
        Assert.True(DataManager.Instance.IsGuideReady(GUIDE_TYPE.open_first_store));
    }

    [Fact]
    public void ConfigReplyIsAppliedOnlyWhenWhole()
    {
        TestGame.Fresh();
        TimeManager time = TimeManager.Instance;
        time.isNetworkTimeReady = false;
        string reply = ConfigServer.Config();
        // A reply cut at its last '*', or with x where 999 was, leaves the time unready; a whole
        // reply sets both the date and the gear price at index 1.
        time.ParseTime(reply.Substring(0, reply.LastIndexOf('*')));
        Assert.False(time.isNetworkTimeReady);
        time.ParseTime(reply.Replace("*999*", "*x*"));
        Assert.False(time.isNetworkTimeReady);
        time.ParseTime("2030-02-03 04:05:06" + reply.Substring(reply.IndexOf('*')).Replace("*999*", "*1234*"));
        Assert.True(time.isNetworkTimeReady);
        Assert.Equal(new System.DateTime(2030, 2, 3, 4, 5, 6), time.dateTime);
        Assert.Equal(1234, BaseSingleton<ResearchModel>.Instance.gearBuyPrices[1]);
    }
}
