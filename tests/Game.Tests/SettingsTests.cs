/*
 * Drives the running game through its panels and managers to check settings, the tutorial pointer,
 * the ad icon feeds and the editor data generators. Each test starts from fresh saves through
 * TestScene.StartGame or TestGame.Fresh. It then alternates button handler calls with TestGame.Run
 * or RunUntil, which step simulated frames so that panel openings, timers and downloads finish
 * before the assertions. Test parallelization is off and the class joins the game collection, so
 * its tests run one at a time against the shared singletons.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 36 to 39: settings, the tutorial, cross-promotion and the data generators.</summary>
[Collection("game")]
public class SettingsTests
{
    /// <summary>
    /// Taps the settings button, then steps 0.2 simulated seconds so the panel has had frames to
    /// open before Panel looks it up by its type name.
    /// </summary>
    static UISetting OpenSettings()
    {
        GameUIController.Instance.OnButtonSettingTaped();
        TestGame.Run(0.2f);
        return TestScene.Panel<UISetting>();
    }

    /// <summary>
    /// True when AndroidSide.log holds the message; the log is cleared before the share and rate
    /// steps so that earlier messages cannot satisfy the check.
    /// </summary>
    static bool Sent(string message)
    {
        return AndroidSide.log.Contains(message);
    }

    [Fact]
    public void SettingsSwitchSoundMusicAndLanguageAndReachTheAndroidSide()
    {
        TestScene.StartGame();
        UISetting settings = OpenSettings();
        // Sound off is checked in three places: the audio manager, the saved sound preference as
        // 0, and the off icon.
        settings.OnButtonSoundTadped();
        Assert.False(AudioManager.Instance.IsSoundOn());
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.True(settings.soundOff.activeSelf);
        // Music is toggled twice, which shows that the button flips both ways and restores the on
        // icon.
        settings.OnButtonMusicTadped();
        Assert.False(AudioManager.Instance.IsMusicOn());
        settings.OnButtonMusicTadped();
        Assert.True(AudioManager.Instance.IsMusicOn());
        Assert.True(settings.musicOn.activeSelf);

        settings.OnButtonLanguageTadped();
        TestGame.Run(0.2f);
        UILanguage language = TestScene.Panel<UILanguage>();
        // A fresh save starts with the first toggle on; choosing the toggle at index 4 yields
        // language 5.
        Assert.True(language.toggles[0].isOn);
        language.toggles[4].isOn = true;
        // The handler is called directly after isOn is set, so the language change runs within the
        // test.
        language.OnToggleValueChanged(true);
        Assert.Equal(5, Language.currentLanguage);
        Assert.Equal(5, PlayerPrefs.GetInt("lang"));
        // The flag image follows the choice through languageSprites at the same index 4, and
        // string 67 now reads in the new language.
        Assert.Same(settings.languageSprites[4], settings.languageImage.sprite);
        Assert.Equal("Évaluez nous", MultiLanguage.GetLanguageStringById(67));
        // The language panel closes through UIManager first, then settings by its own button;
        // after 0.2 seconds no UISetting object is found.
        UIManager.Instance.ClosePanel();
        settings.OnCloseButtonTaped();
        TestGame.Run(0.2f);
        Assert.Null(GameObject.Find("UISetting"));
        // Reopening returns the same instance, and its language handler is registered exactly
        // once, so reopening does not subscribe it again.
        Assert.Same(settings, OpenSettings());
        Assert.Single(Language.languageChangeAction.GetInvocationList(), d => ReferenceEquals(d.Target, settings));

        AndroidSide.log.Clear();
        settings.OnButtonShareTadped();
        settings.OnButtonMoreGamesTadped();
        settings.OnButtonHelpTadped();
        TestGame.Run(0.2f);
        Assert.NotNull(GameObject.Find("UIHelp"));
        UIManager.Instance.OpenPanel(UIPanelType.UIRateUs);
        TestScene.Panel<UIRateUs>().OnButton35Taedp();
        // The log must hold saveParam messages with 1, 7 and 30 from the steps since the clear;
        // all three are required.
        Assert.True(Sent("saveParam 1") && Sent("saveParam 7") && Sent("saveParam 30"));
    }

    [Fact]
    public void TheTutorialPointsAtEachReadyStepUntilItIsDone()
    {
        TestScene.StartGame();
        DataManager data = DataManager.Instance;
        // A fresh game starts with the open-first-store guide ready and the pointer animation
        // shown.
        Assert.True(data.IsGuideReady(GUIDE_TYPE.open_first_store));
        Assert.True(UIGuide.Instance.skeletonGraphic.gameObject.activeSelf);
        FloorStoreOpenMananger.Instance.OnButtonOpenByCashTaped(0);
        TestGame.Run(3.5f);
        Assert.True(data.IsGuideFinish(GUIDE_TYPE.open_first_store));
        StoreController store = FloorStoreOpenMananger.Instance.storeControllers[0];
        // The clerk needs up to 20 seconds of frames to show collectable cash, and that readies
        // the collect-money step.
        Assert.True(TestGame.RunUntil(() => store.clerkManagers[0].cash.activeSelf, 20f));
        Assert.True(data.IsGuideReady(GUIDE_TYPE.GUIDE_COLLECT_MONEY));
        store.clerkManagers[0].onCollectTaped();
        Assert.True(data.IsGuideFinish(GUIDE_TYPE.GUIDE_COLLECT_MONEY));

        ElevatorRoom.Instance.OnButtonDoCollectTaped();
        Assert.True(GuideElevator.Instance.IsFinish());
        // The warehouse collects only after the elevator holds cash; the upgrade guide then
        // becomes ready within 30 seconds.
        Assert.True(TestGame.RunUntil(() => ElevatorController.Instance.leftCash > new BigNum(0), 20f));
        WarehouseController.Instance.OnButtonCollectTaped();
        Assert.True(TestGame.RunUntil(() => data.IsGuideReady(GUIDE_TYPE.GUIDE_UPGRADE_STORE), 30f));
        // The pointer is reparented onto the highlighted control, so each step is checked by
        // comparing its parent with the expected transform.
        Transform pointer = UIGuide.Instance.skeletonGraphic.transform;
        store.OnButtonUpgradeTaped();
        TestGame.Run(0.5f);
        UIUpgradeFloor upgrade = TestScene.Panel<UIUpgradeFloor>();
        Assert.Same(upgrade.buttonUpgrade.transform, pointer.parent);
        upgrade.OnButtonUpgradeTaped();
        Assert.True(data.IsGuideFinish(GUIDE_TYPE.GUIDE_TAP_UPGRADE_BUTTON));
        upgrade.OnCloseButtonTaped();
        TestGame.Run(0.5f);

        // Floor 1 is opened with 1M of added cash, and that readies the booster guide.
        TestScene.GiveCash("1M");
        FloorStoreOpenMananger.Instance.OnButtonOpenByCashTaped(1);
        TestGame.Run(3.5f);
        Assert.True(data.IsGuideReady(GUIDE_TYPE.GUIDE_OPEN_BOOSTER_STORE));
        GameUIController.Instance.OnButtonBoosterTaped();
        TestGame.Run(0.2f);
        UIBooster booster = TestScene.Panel<UIBooster>();
        Assert.Same(booster.guideBuyBoosterTransform, pointer.parent);
        GameObject free = GameObject.Find("GuideBuyFreeBoost").GetComponent<GuideBuyFreeBoost>().objSG;
        Assert.True(free.activeSelf);
        booster.OnButtonBoosterBuyTaped(0);
        TestGame.Run(0.2f);
        // Buying the first booster hides the free-booster highlight and moves the pointer on to
        // the use-booster control.
        Assert.False(free.activeSelf);
        Assert.True(data.IsGuideFinish(GUIDE_TYPE.GUIDE_BUY_FREE_BOOSTER));
        Assert.Same(booster.guideUseBoosterTransform, pointer.parent);
    }

    [Fact]
    public void TheAdFeedsAreReadAndNoAdsShowNothing()
    {
        TestScene.StartGame();
        Assert.True(TestGame.RunUntil(() => AdManager.Instance.leftAdUrl != null, 20f));
        TestGame.Run(1f);
        // Fresh clears the feed pages, so the left ad URL ends up empty and no ad counts as
        // loaded.
        Assert.Empty(AdManager.Instance.leftAdUrl);
        Assert.False(AdManager.Instance.isLeftLoaded);
        Assert.False(AdManager.isMoreGamesLoaded);
        Assert.Equal(0, AdManager.moreGameCount);
        // IconAd is not in the scene at the start; it is found after floors 0 to 3 are opened with
        // 1aa cash.
        Assert.Null(GameObject.Find("IconAd"));
        TestScene.GiveCash("1aa");
        for (int floor = 0; floor < 4; floor++)
        {
            FloorStoreOpenMananger.Instance.OnButtonOpenByCashTaped(floor);
            TestGame.Run(0.7f);
        }
        IconAd icon = GameObject.Find("IconAd").GetComponent<IconAd>();
        Assert.False(icon.slot.activeSelf);
        Assert.Empty(icon.adLoadedURL);
        icon.ButtonClickAD("market://details?id=x");
        // Clicks are counted per URL, so one click gives a count of 1 for that URL.
        Assert.Equal(1, icon.GetClickADCount("market://details?id=x"));

        // An icon downloaded on one start is read back from its cached file on the next.
        ConfigServer.pages["get_games_from"] = "http://ads.example/icon1.png*market://details?id=game1";
        ConfigServer.pages["icon1.png"] = "png";
        for (int start = 0; start < 2; start++)
        {
            TestGame.Restart();
            TestScene.Load();
            icon = GameObject.Find("IconAd").GetComponent<IconAd>();
            // The icon comes by real HTTP and file reads, which a busy machine may answer late.
            Assert.True(TestGame.RunUntil(() => icon.slot.activeSelf, 60f));
            Assert.Equal(new[] { "market://details?id=game1" }, icon.adLoadedURL);
            string removed;
            // The first start downloads the icon; removing its page afterwards means the second
            // start can only show it from the file saved on the first.
            ConfigServer.pages.TryRemove("icon1.png", out removed);
        }
    }

    [Fact]
    public void EditorGeneratorsWriteTheirPriceFiles()
    {
        TestGame.Fresh();
        TestTables.Give();
        // No scene is loaded; the generators write into Resources/DataNew under the test's own
        // dataPath, which must exist first.
        string folder = Path.Combine(Application.dataPath, "Resources", "DataNew");
        Directory.CreateDirectory(folder);
        DataUtil.GenResearchCashArray();
        string[] research = File.ReadAllText(Path.Combine(folder, "research.txt")).Split(',');
        // The research file is a comma-separated list of 674 quoted prices.
        Assert.Equal(674, research.Length);
        Assert.Equal("\"8.5aa\"", research[0]);
        Assert.Equal("\"14.5aa\"", research[1]);

        DataUtil.GetElevator10_100OpenData();
        string[] elevator = File.ReadAllLines(Path.Combine(folder, "elevator_open.txt"));
        Assert.Equal(2400, elevator.Length);
        BigNum ten = new BigNum(0);
        for (int i = 0; i < 10; i++)
        {
            ten += new BigNum(DataUtil.elevatorData[i, 0]);
        }
        Assert.Equal(ten.GetStringForShow(), elevator[0].Split('\t')[0]);
        Assert.Equal(new BigNum(DataUtil.elevatorData[2399, 0]).GetStringForShow(), elevator[2399].Split('\t')[1]);

        DataUtil.GenStore10_100OpenData();
        // No 2_open.txt is written, while 30_open.txt has 800 lines.
        Assert.False(File.Exists(Path.Combine(folder, "2_open.txt")));
        Assert.Equal(800, File.ReadAllLines(Path.Combine(folder, "30_open.txt")).Length);

        DataUtil.managerData[90, 0] = "";
        DataUtil.WriteMangerData();
        string[] managers = File.ReadAllLines(Path.Combine(folder, "managers.txt"));
        Assert.Equal(269, managers.Length);
        Assert.Equal((new BigNum(DataUtil.managerData[89, 0]) * 8).GetStringForShow(), managers[90].Split('\t')[0]);
    }
}
