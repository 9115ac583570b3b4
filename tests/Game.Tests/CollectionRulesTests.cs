/*
 * Tests the random and table rules behind chests, worker fragments, expedition offers and research
 * order. The chest and worker tests start from TestGame.Fresh and call the models directly,
 * sampling 40 chests per tier to check ranges and proportions. The expedition and research tests
 * start a scene; research is driven through its panel after it is unlocked and given 100 blue
 * gears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that chests, workers, expeditions and research rest on.</summary>
[Collection("game")]
public class CollectionRulesTests
{
    /// <summary>
    /// Adds count chests of a type and returns the model's whole list for that type, so a count of
    /// 0 returns every chest of that type made so far.
    /// </summary>
    static List<Chest> Make(ChestType type, int count)
    {
        BaseSingleton<ChestModel>.Instance.AddChests(type, count);
        return BaseSingleton<ChestModel>.Instance.GetChestList(type);
    }

    [Fact]
    public void EachChestTierDealsItsGroupsAndColours()
    {
        TestGame.Fresh();
        // The tutorial chest holds one group with a count of 1 and colour 1.
        Chest tutorial = Make(ChestType.Tutorial, 1).Single();
        Assert.Equal(1, tutorial.ListCards.Single().count);
        Assert.Equal(1, tutorial.ListCards.Single().color);

        // Per tier, every chest must have exactly the listed number of groups and a card total
        // from the listed minimum up to that minimum plus the group count. Each group's index must
        // run from 0 to 3 minus its colour.
        var groups = new Dictionary<ChestType, int> { { ChestType.Common, 3 }, { ChestType.Rare, 6 }, { ChestType.Epic, 9 }, { ChestType.Legendary, 12 } };
        var cards = new Dictionary<ChestType, int> { { ChestType.Common, 20 }, { ChestType.Rare, 40 }, { ChestType.Epic, 100 }, { ChestType.Legendary, 200 } };
        foreach (var tier in groups.Keys)
        {
            foreach (Chest chest in Make(tier, 40))
            {
                Assert.Equal(groups[tier], chest.ListCards.Count);
                Assert.InRange(chest.ListCards.Sum(c => c.count), cards[tier], cards[tier] + groups[tier]);
                Assert.All(chest.ListCards, c => Assert.InRange(c.index, 0, 3 - c.color));
            }
        }
        // These lists are the 40 chests per tier made above. Every Rare holds a colour 1 group,
        // and every Epic and Legendary a colour 2 group. 5 to 35 of the 40 Legendary hold a colour
        // 3 group, and every colour 3 group has a count of 1.
        Assert.All(Make(ChestType.Rare, 0), c => Assert.Contains(c.ListCards, g => g.color == 1));
        Assert.All(Make(ChestType.Epic, 0), c => Assert.Contains(c.ListCards, g => g.color == 2));
        var legendary = Make(ChestType.Legendary, 0);
        Assert.All(legendary, c => Assert.Contains(c.ListCards, g => g.color == 2));
        int withBest = legendary.Count(c => c.ListCards.Any(g => g.color == 3));
        Assert.InRange(withBest, 5, 35);
        Assert.All(legendary.SelectMany(c => c.ListCards).Where(g => g.color == 3), g => Assert.Equal(1, g.count));
    }

    [Fact]
    public void FragmentsLevelAWorkerUpByItsColoursTable()
    {
        TestGame.Fresh();
        CollectibleModel model = CollectibleModel.Instance;
        // The first fragment leaves worker (2, 0, 1) at level 0, and the second brings level 1
        // with totalFragmentCount 5. Twelve more bring level 2, with currentFragmentCount 7 and
        // totalFragmentCount 8.
        Assert.Equal(0, model.WorkerAddFragment(2, 0, 1, 1).level);
        Worker first = model.WorkerAddFragment(2, 0, 1, 1);
        Assert.Equal(1, first.level);
        Assert.Equal(5, first.totalFragmentCount);
        Worker next = model.WorkerAddFragment(2, 0, 1, 12);
        Assert.Equal(2, next.level);
        Assert.Equal(7, next.currentFragmentCount);
        Assert.Equal(8, next.totalFragmentCount);
        // A worker whose first argument is 2 takes its times from workerWarehouseTimes, and the
        // stored worker shows the same level.
        Assert.Equal(model.workerWarehouseTimes[0, 1, 2], next.times);
        Assert.Equal(2, model.GetWorker(2, 0, 1).level);

        // Each worker stops at its own last level, and the fragments are still saved.
        Assert.Equal(11, model.WorkerAddFragment(2, 0, 0, 100000).level);
        Worker top = model.WorkerAddFragment(2, 0, 0, 5);
        Assert.Equal(11, top.level);
        Assert.Equal(top.currentFragmentCount, model.GetWorker(2, 0, 0).currentFragmentCount);
        // Worker (1, 3, 0) stops at level 4 and takes its times from workerStoreTimes.
        Worker best = model.WorkerAddFragment(1, 3, 0, 1000);
        Assert.Equal(4, best.level);
        Assert.Equal(model.workerStoreTimes[3, 0, 4], best.times);
    }

    [Fact]
    public void LaterExpeditionsOfferThreeTimedMissionsWithTheirRewards()
    {
        TestScene.StartGame();
        ExpeditionModel model = ExpeditionModel.Instance;
        // The first expedition is generated, selected and collected, so the rounds below test the
        // later offers.
        model.GenerateExpeditionItemList();
        model.SelectExpedition(0);
        model.CollectExpedition();
        for (int round = 0; round < 20; round++)
        {
            // Each of the 20 generated lists has 3 unstarted items (left time -1). Each lasts
            // within one sixth of 6, 12 or 24 hours by its type and carries 2, 3 or 4 rewards.
            List<ExpeditionItem> list = model.GenerateExpeditionItemList();
            Assert.Equal(3, list.Count);
            foreach (ExpeditionItem item in list)
            {
                Assert.Equal(-1f, item.GetLeftTime());
                float hours = new[] { 6f, 12f, 24f }[item.type];
                Assert.InRange(item.time, hours * 3600 * 5 / 6, hours * 3600 * 7 / 6);
                Assert.Equal(new[] { 2, 3, 4 }[item.type], item.rewardItemList.Count);
            }
        }
        model.SelectExpedition(1);
        // The longest allowed time is 24 × 7/6 = 28 hours, so after 30 hours the selected item has
        // 0 left.
        TimeManager.Instance.dateTime = TimeManager.Instance.dateTime.AddHours(30);
        Assert.Equal(0f, model.GetCurrentExpedition().GetLeftTime());
    }

    [Fact]
    public void ResearchOpensInOrderUpToLevelTen()
    {
        TestScene.StartGame();
        // Research is unlocked and given 100 blue gears before its panel opens from the map.
        ResearchModel.Instance.SetResearchUnlocked();
        ResearchModel.Instance.ChangeResearchGear(ResearchType.Blue, 100);
        GameUIController.Instance.OnButtonMapTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIMenu>().OnButtonResearchTaped();
        TestGame.Run(0.2f);
        UIResearch research = TestScene.Panel<UIResearch>();
        // Only the first blue item can be opened, and tapping the second hides the bottom button.
        Assert.True(research.blueItems[0].isCurrentCanOpen);
        Assert.False(research.blueItems[1].isCurrentCanOpen);
        research.OnButtonItemTaped(research.blueItems[1]);
        Assert.False(research.objBottomButton.activeSelf);

        research.OnButtonItemTaped(research.blueItems[0]);
        // Nine level-ups of blue item 0 make item 1 openable while item 0 keeps its arrow. The
        // tenth reaches level 10 and hides both the arrow and the bottom button.
        for (int level = 0; level < 9; level++)
        {
            research.OnButtonUnlockLevelUpTaped();
        }
        Assert.Equal(9, ResearchModel.Instance.GetUpgradeItemLevel(1, 0));
        Assert.True(research.blueItems[1].isCurrentCanOpen);
        Assert.True(research.blueItems[0].objUpgradeArrow.activeSelf);
        research.OnButtonUnlockLevelUpTaped();
        Assert.Equal(10, ResearchModel.Instance.GetUpgradeItemLevel(1, 0));
        Assert.False(research.blueItems[0].objUpgradeArrow.activeSelf);
        Assert.False(research.objBottomButton.activeSelf);
    }
}
