/*
 * Tests the rules under settings and helper flows: mapping the device language to a text column,
 * moving one-time guides from unseen to ready to finished, pointing guides at the step that cash
 * allows, and the more games and cross-promotion banner buttons. It sets
 * Application.systemLanguage and PlayerPrefs directly, and reads AndroidSide.log and console
 * output to see what the buttons sent.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules that settings, guides and cross-promotion rest on.</summary>
[Collection("game")]
public class SettingsRulesTests
{
    [Fact]
    public void TheSystemLanguagePicksItsColumn()
    {
        TestGame.Fresh();
        // Each device language maps to its own column: German to 7, ChineseTraditional to 10,
        // Ukrainian to 15 and English to 1.
        Application.systemLanguage = SystemLanguage.German;
        Language.InitOnlyOnce();
        Assert.Equal(7, Language.currentLanguage);
        Assert.Equal("Bewerten Sie uns", MultiLanguage.GetLanguageStringById(67));
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        Language.InitOnlyOnce();
        Assert.Equal(10, Language.currentLanguage);
        Application.systemLanguage = SystemLanguage.Ukrainian;
        Language.InitOnlyOnce();
        Assert.Equal(15, Language.currentLanguage);
        Application.systemLanguage = SystemLanguage.English;
        Language.InitOnlyOnce();
        Assert.Equal(1, Language.currentLanguage);
    }

    [Fact]
    public void OneTimeGuidesGoFromUnseenToReadyToFinished()
    {
        TestGame.Fresh();
        Assert.False(GuideOpenHireManager.IsReady() || GuideOpenHireManager.IsFinish());
        GuideOpenHireManager.SetReady();
        // SetReady stores 1 under the guide's PlayerPrefs key.
        Assert.Equal(1, PlayerPrefs.GetInt("guide_finishopen_hire_manager"));
        GuideOpenHireManager.SetFinish();
        Assert.True(GuideOpenHireManager.IsFinish());
        // For this guide SetReady after SetFinish makes IsReady true again.
        GuideOpenHireManager.SetReady();
        Assert.True(GuideOpenHireManager.IsReady());

        TestScene.Load();
        GuideWareHouse guide = GuideWareHouse.Instance;
        Assert.True(guide.IsReady());
        // The warehouse guide behaves the other way: after SetFinish, SetReady leaves it finished
        // and its object hidden.
        guide.SetFinish();
        guide.SetReady();
        Assert.True(guide.IsFinish());
        Assert.False(guide.gameObject.activeSelf);
    }

    [Fact]
    public void GuidesFollowTheCashAndPointAtTheLastReadyStep()
    {
        TestScene.StartGame();
        GameObject hint = GameObject.Find("GuideUpgrade").GetComponent<GuideUpgrade>().skeletonGraphic.gameObject;
        Assert.False(hint.activeSelf);
        TestScene.GiveCash("1K");
        // The upgrade hint is off until the player holds 1K, then both guide steps count as ready.
        Assert.True(hint.activeSelf);
        Assert.True(DataManager.Instance.IsGuideReady(GUIDE_TYPE.open_first_store));
        Assert.True(DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_UPGRADE_STORE));
        // The pointer hangs under guideTransforms[2], the last step that is ready.
        Assert.Same(UIGuide.Instance.guideTransforms[2], UIGuide.Instance.skeletonGraphic.transform.parent);
    }

    [Fact]
    public void MoreGamesFallBackToTheAndroidSideAndTheBannerOpensItsOwnLink()
    {
        TestScene.StartGame();
        GameUIController.Instance.OnButtonSettingTaped();
        TestGame.Run(0.2f);
        UISetting settings = TestScene.Panel<UISetting>();
        AndroidSide.log.Clear();
        settings.OnButtonMoreGamesTadped();
        // With no more games panel, the button sends "saveParam 7" to the Android side instead.
        Assert.Contains("saveParam 7", AndroidSide.log);
        Assert.Null(GameObject.Find("UIMoreGames"));

        AdManager ads = AdManager.Instance;
        Texture2D image = new Texture2D(1, 1);
        ads.leftAdSprite = new System.Collections.Generic.List<Sprite> { Sprite.Create(image, new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(image, new Rect(0, 0, 1, 1), Vector2.zero) };
        ads.leftAdUrl = new System.Collections.Generic.List<string> { "market://a", "market://b" };
        ads.isLeftLoaded = true;
        // Each RefreshContent moves to the next banner, so two calls show the second sprite.
        settings.RefreshContent();
        settings.RefreshContent();
        Assert.Same(ads.leftAdSprite[1], settings.leftAdImage.sprite);
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured so the link sent by the play button can be checked.
        Console.SetOut(output);
        settings.OnButtonPlayGameTadped();
        Console.SetOut(console);
        Assert.Contains("market://b", output.ToString());
    }
}
