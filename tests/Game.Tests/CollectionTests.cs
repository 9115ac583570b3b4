/*
 * Plays the collection features through their panels on a started scene: buying chests in the coin
 * shop, opening one into worker cards, activating a collected worker, running and collecting an
 * expedition, unlocking research and spending gears, and the tutorial chest granted by opening
 * floors. Results are read back from ChestModel, CollectibleModel, ExpeditionModel and
 * ResearchModel. Worker and research effects are checked as a multiplier on the first floor's
 * clerkCapacity.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 24 to 29: chests, collections, expeditions and research.</summary>
[Collection("game")]
public class CollectionTests
{
    static ChestModel Chests
    {
        get { return BaseSingleton<ChestModel>.Instance; }
    }

    /// <summary>
    /// Returns 0 when the model has no list for the type yet.
    /// </summary>
    static int Count(ChestType type)
    {
        var list = Chests.GetChestList(type);
        return list == null ? 0 : list.Count;
    }

    static UIMenu OpenMap()
    {
        GameUIController.Instance.OnButtonMapTaped();
        TestGame.Run(0.2f);
        return TestScene.Panel<UIMenu>();
    }

    [Fact]
    public void BuyAChestWithCoins()
    {
        TestScene.StartGame();
        // From 1300 coins, the common chest leaves 900, and the rare chest, bought through its
        // confirm panel, leaves 100; the chest tips object is shown afterwards.
        DataManager.Instance.ChangeCoinsCount(1300);
        GameUIController.Instance.OnButtonShopTaped();
        TestGame.Run(0.2f);
        UIShopCoins shop = TestScene.Panel<UIShopCoins>();
        shop.OnButtonBuyChestTaped(0);
        Assert.Equal(1, Count(ChestType.Common));
        Assert.Equal(900, DataManager.Instance.GetCoinsCount());
        shop.OnButtonChestInfoTaped(1);
        TestGame.Run(0.2f);
        GameObject.Find("UIChestRare").GetComponent<UIChestConfirmPurchase>().OnButtonBuyTaped(1);
        Assert.Equal(1, Count(ChestType.Rare));
        Assert.Equal(100, DataManager.Instance.GetCoinsCount());
        Assert.True(GameObject.Find("ChestTips").activeSelf);
    }

    [Fact]
    public void OpenAChestAndReceiveWorkerCards()
    {
        TestScene.StartGame();
        // The chest is taken before opening so its card groups can still be checked after it
        // leaves the list.
        Chests.AddChests(ChestType.Rare, 1);
        Chest chest = Chests.GetChestList(ChestType.Rare)[0];
        GameObject.Find("ChestTips").GetComponent<ChestTips>().OnButtonTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIChestResult>().OnButtonOpenChestTaped();
        TestGame.Run(0.2f);
        // The rare chest item is found by the name Chest2, and 1.5 s of run lets the opening
        // finish.
        ChestOpenItem rare = GameObject.Find("Chest2").GetComponent<ChestOpenItem>();
        rare.OnButtonOpenTaped();
        TestGame.Run(1.5f);
        Assert.Equal(0, Count(ChestType.Rare));
        foreach (Cards card in chest.ListCards)
        {
            Worker worker = CollectibleModel.Instance.GetWorker(card.type, card.color, card.index);
            // Each card's worker has either a level or fragments, and the open panel shows one
            // child per card group.
            Assert.True(worker.level >= 1 || worker.currentFragmentCount > 0);
        }
        Transform shown = TestScene.Panel<UIChestOpen>().transformItemParent;
        Assert.Equal(chest.ListCards.Count, shown.childCount);
        // With one chest kind left, the page view rests on its only page.
        Assert.Equal(0f, TestScene.Panel<UIChestOpen>().scrollPage.scrollRect.horizontalNormalizedPosition);
    }

    [Fact]
    public void ActivateACollectedWorkerToRaiseOutput()
    {
        TestScene.OpenFirstFloor();
        // before is the first floor's clerk capacity; one fragment makes worker (1, 1, 0) with
        // times above 1.
        BigNum before = FloorStoreOpenMananger.Instance.storeControllers[0].LevelData.clerkCapacity;
        float times = CollectibleModel.Instance.WorkerAddFragment(1, 1, 0, 1).times;
        Assert.True(times > 1f);
        OpenMap().OnButtonCollectiblesTaped();
        TestGame.Run(0.2f);
        UIChestResult result = TestScene.Panel<UIChestResult>();
        // Paging right to page 1 and selecting item 4 enables the activate button. Activating
        // records 4 for type 1 and multiplies the capacity by times.
        result.OnButtonRightTaped();
        Assert.Equal(1, result.currentIndex);
        result.OnButtonItemTaped(4);
        Assert.True(result.buttonActive.interactable);
        result.OnButtonActivateTaped();
        Assert.Equal(4, CollectibleModel.Instance.GetActive(1));
        BigNum after = FloorStoreOpenMananger.Instance.storeControllers[0].LevelData.clerkCapacity;
        Assert.Equal((before * times).GetString(), after.GetString());
    }

    [Fact]
    public void StartAnExpedition()
    {
        TestScene.StartGame();
        OpenMap().OnButtonExpeditionsTaped();
        TestGame.Run(0.2f);
        UIExpeditions panel = TestScene.Panel<UIExpeditions>();
        panel.OnButtonSelectExpeditionTaped();
        // Selecting gives one current expedition; starting it leaves 309 to 310 s and sets the
        // current index to 1.
        Assert.Single(ExpeditionModel.Instance.currentList);
        panel.OnButtonStartTaped(0);
        ExpeditionItem current = ExpeditionModel.Instance.GetCurrentExpedition();
        Assert.InRange(current.GetLeftTime(), 309f, 310f);
        Assert.True(panel.expeditionItemController.gameObject.activeSelf);
        Assert.Equal(1, ExpeditionModel.Instance.GetCurrentIndex());
    }

    [Fact]
    public void CollectAnExpeditionsRewardsOneByOne()
    {
        TestScene.StartGame();
        OpenMap().OnButtonExpeditionsTaped();
        TestGame.Run(0.2f);
        UIExpeditions panel = TestScene.Panel<UIExpeditions>();
        panel.OnButtonSelectExpeditionTaped();
        panel.OnButtonStartTaped(0);
        // Moving the clock 311 s ends the wait. The first collect stores one 10x five-minute
        // booster, and the expedition stays current while the rest are paid.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddSeconds(311);
        panel.OnButtonCollectTaped();
        Assert.Equal(1, BoosterDataManager.Instance.GetBoosterCount(BOOSTER_TYPE.BOOSTER_10X, BOOSTER_TIME.BOOSTER_TIME_5M));
        Assert.NotNull(ExpeditionModel.Instance.GetCurrentExpedition());

        // Closed during the wait and opened again: the rest of the rewards, none twice.
        TestGame.Run(2.3f);
        panel.OnCloseButtonTaped();
        TestGame.Run(0.3f);
        Assert.Null(GameObject.Find("UIExpeditions"));
        TestScene.Panel<UIMenu>().OnButtonExpeditionsTaped();
        TestGame.Run(0.2f);
        // After reopening, the same panel's collect button is shown. Collecting again leaves the
        // booster count at 1, and 3.5 s later there is no current expedition and the select panel
        // is back.
        Assert.True(panel.expeditionItemController.buttonCollect.gameObject.activeSelf);
        panel.OnButtonCollectTaped();
        Assert.Equal(1, BoosterDataManager.Instance.GetBoosterCount(BOOSTER_TYPE.BOOSTER_10X, BOOSTER_TIME.BOOSTER_TIME_5M));
        TestGame.Run(3.5f);
        Assert.Null(ExpeditionModel.Instance.GetCurrentExpedition());
        Assert.True(panel.objSelectPanel.activeSelf);
    }

    [Fact]
    public void ResearchUnlocksBuysGearsAndUpgradesItems()
    {
        TestScene.OpenFirstFloor();
        BigNum before = FloorStoreOpenMananger.Instance.storeControllers[0].LevelData.clerkCapacity;
        OpenMap().OnButtonResearchTaped();
        TestGame.Run(0.2f);
        UIResearch research = TestScene.Panel<UIResearch>();
        // Without cash the unlock fails; 3ab of cash unlocks research and leaves 200aa.
        research.OnButtonUnlockTaped();
        Assert.False(ResearchModel.Instance.IsResearchUnlocked());
        TestScene.GiveCash("3ab");
        research.OnButtonUnlockTaped();
        Assert.True(ResearchModel.Instance.IsResearchUnlocked());
        Assert.Equal("200aa", DataManager.Instance.GetCurrentCash().GetString());

        // With 999 coins, the coin pack at index 3 gives 10 green gears and the cash pack at index
        // 0 gives one more, for 11; the shop is then closed through UIManager.
        DataManager.Instance.ChangeCoinsCount(999);
        research.OnButtonAddGearTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIShopCoins>().OnButtonBuySkillPointsByCoin(3);
        Assert.Equal(10, ResearchModel.Instance.GetResearchGearCount(ResearchType.Green));
        TestScene.Panel<UIShopCoins>().OnButtonBuySkillPointsByCash(0);
        Assert.Equal(11, ResearchModel.Instance.GetResearchGearCount(ResearchType.Green));
        UIManager.Instance.ClosePanel();

        // Raising green item 0 to level 1 leaves 1 gear, shows one star on it and none on item 1,
        // and multiplies the clerk capacity by 1.4.
        research.OnButtonItemTaped(research.greenItems[0]);
        research.OnButtonUnlockLevelUpTaped();
        Assert.Equal(1, ResearchModel.Instance.GetUpgradeItemLevel(0, 0));
        Assert.Equal(1, ResearchModel.Instance.GetResearchGearCount(ResearchType.Green));
        Assert.Equal(1, research.greenItems[0].researchStars.Level);
        Assert.Equal(0, research.greenItems[1].researchStars.Level);
        BigNum after = FloorStoreOpenMananger.Instance.storeControllers[0].LevelData.clerkCapacity;
        Assert.Equal((before * 1.4f).GetString(), after.GetString());
    }

    [Fact]
    public void TheTutorialChestArrivesWhenFloorTenOpens()
    {
        TestScene.StartGame();
        TestScene.GiveCash("1aa");
        // Floors 0 to 9 are opened with 0.7 s of run between them. No tutorial chest exists before
        // the tenth opens, and one exists after it, with the chest tips shown.
        for (int floor = 0; floor < 10; floor++)
        {
            Assert.Equal(0, Count(ChestType.Tutorial));
            FloorStoreOpenMananger.Instance.OnButtonOpenByCashTaped(floor);
            TestGame.Run(0.7f);
        }
        Assert.Equal(10, FloorStoreOpenMananger.openLayerCount);
        Assert.Equal(1, Count(ChestType.Tutorial));
        Assert.True(GameObject.Find("ChestTips").activeSelf);
    }
}
