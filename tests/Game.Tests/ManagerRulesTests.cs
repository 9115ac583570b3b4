/*
 * Tests the rules under hiring and saving managers: which skill and cooldown times go with each
 * rank, loading a truncated save, how research lowers the hire price, how skill effects combine
 * type, department and research, and which sprite set the sell panel uses. Each test builds its
 * own starting state with TestGame.Fresh or TestScene.StartGame before it acts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that managers rest on.</summary>
[Collection("game")]
public class ManagerRulesTests
{
    [Fact]
    public void EachRankHasItsSkillAndCooldownTimes()
    {
        TestGame.Fresh();
        // Hiring 200 managers for floor 0 leaves 199 unused, so only the first hire takes the
        // floor; ids must run 0 to 199 in hire order.
        var hired = Enumerable.Range(0, 200).Select(i => StoreManagerModel.Instance.NewStoreManager(0, "0")).ToList();
        Assert.Equal(199, StoreManagerModel.Instance.GetUnuseStoreManagerCount());
        Assert.Equal(Enumerable.Range(0, 200), hired.Select(m => m.Id));
        // times[rank] holds boost and freeze seconds; effects[rank] is indexed by manager Type, so
        // a rank 1 manager of type 2 must have BoostEffect 30.
        var times = new[] { new[] { 60, 300 }, new[] { 180, 900 }, new[] { 600, 1800 } };
        var effects = new[] { new[] { 350, 300, 60 }, new[] { 550, 500, 30 }, new[] { 750, 700, 20 } };
        for (int rank = 0; rank < 3; rank++)
        {
            var ofRank = hired.Where(m => m.Rank == rank).ToList();
            Assert.NotEmpty(ofRank);
            Assert.All(ofRank, m => Assert.Equal(times[rank], new[] { (int)m.BoostTime, (int)m.FreezTime }));
            Assert.All(ofRank, m => Assert.Equal(effects[rank][m.Type], (int)m.BoostEffect));
        }
        // Over 200 draws, rank 0 must come up more often than rank 2.
        Assert.True(hired.Count(m => m.Rank == 0) > hired.Count(m => m.Rank == 2));
    }

    [Fact]
    public void ACorruptManagerSaveLoadsAsNoManagers()
    {
        TestScene.StartGame();
        TestScene.HireManagers();
        string[] saves = System.IO.Directory.GetFiles(Application.persistentDataPath, "*manager_list_*");
        Assert.NotEmpty(saves);
        foreach (string save in saves)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(save);
            // Each save keeps only its first half of bytes, so the load must fail partway; all
            // three models must then start empty and still accept a new hire.
            System.IO.File.WriteAllBytes(save, bytes.Take(bytes.Length / 2).ToArray());
        }
        TestGame.Restart();
        TestScene.Load();
        Assert.Null(StoreManagerModel.Instance.GetStoreManager(0));
        Assert.Null(ElevatorManagerModel.Instance.GetManager(0));
        Assert.Null(WarehouseManagerModel.Instance.GetManager(0));
        StoreManagerModel.Instance.NewStoreManager(0, "0");
        Assert.NotNull(StoreManagerModel.Instance.GetStoreManager(0));
    }

    [Fact]
    public void ResearchLowersTheHirePrice()
    {
        TestScene.StartGame();
        ResearchModel research = BaseSingleton<ResearchModel>.Instance;
        research.UpgradeItemLevel(2, 2);
        float percent = research.GetUpgradePercentage(2, 2, 1);
        Assert.True(percent > 0);
        TestScene.GiveCash("1K");
        ElevatorController.Instance.OnButtonManagerTaped();
        TestGame.Run(0.2f);
        UIElevatorManagers panel = TestScene.Panel<UIElevatorManagers>();
        // The shown price is the base 100 cut by the research percentage, so a 10 percent upgrade
        // shows 90.
        Assert.Equal((new BigNum(100) * (1 - percent / 100f)).GetStringForShow(), panel.textPrice.text);
        panel.OnButtonHireManagerTaped();
        // After hiring, cash must be 1010 minus the discounted price.
        Assert.Equal((new BigNum(1010) - new BigNum(100) * (1 - percent / 100f)).GetString(), DataManager.Instance.GetCurrentCash().GetString());
    }

    [Fact]
    public void SkillEffectsDependOnTypeDepartmentAndResearch()
    {
        TestGame.Fresh();
        ResearchModel research = BaseSingleton<ResearchModel>.Instance;
        BoostManager lift = ElevatorManagerModel.Instance.NewManager(0, "0");
        lift.Type = 0;
        lift.BoostEffect = 200;
        lift.LeftBoostTime = 10;
        // While LeftBoostTime is above 0, a type 0 manager with BoostEffect 200 gives a 2x walking
        // multiplier and leaves loading speed at 1.
        Assert.Equal(2f, ElevatorManagerModel.Instance.GetWalkingBoostEffect());
        Assert.Equal(1f, ElevatorManagerModel.Instance.GetLoadingSpeedBoostEffect());
        research.UpgradeItemLevel(2, 3);
        float ratio = research.GetUpgradePercentage(2, 3, 1) / 100f;
        // Research scales the walking boost as 2 * (1 + ratio), so a 10 percent upgrade gives 2.2.
        Assert.Equal(2f * (1 + ratio), ElevatorManagerModel.Instance.GetWalkingBoostEffect(), 3);

        BoostManager floor = StoreManagerModel.Instance.NewStoreManager(0, "0");
        floor.Type = 2;
        floor.BoostEffect = 60;
        // With no boost time left the cost effect stays 1; once time is left, BoostEffect 60 gives
        // 0.6 and the working effect stays 1.
        Assert.Equal(1f, StoreManagerModel.Instance.GetCostBoostEffect(0));
        floor.LeftBoostTime = 10;
        Assert.Equal(0.6f, StoreManagerModel.Instance.GetCostBoostEffect(0), 3);
        Assert.Equal(1f, StoreManagerModel.Instance.GetWorkingBoostEffect(0));
    }

    [Fact]
    public void TheSellPanelDrawsTheManagersOwnDepartment()
    {
        TestScene.StartGame();
        UIStoreManagerSell.bm = WarehouseManagerModel.Instance.NewManager(0, "100");
        UIStoreManagerSell.department = ManagerDepartment.warehouse;
        UIManager.Instance.OpenPanel(UIPanelType.UIStoreManagerSell);
        ManagerInfo info = PanelSingleton<UIStoreManagerSell>.Instance.managerInfo;
        // For a warehouse manager the panel must draw from boostSpritesForEandW, indexed by the
        // manager's Type.
        Assert.Same(info.boostSpritesForEandW[UIStoreManagerSell.bm.Type], info.imageBoost.sprite);
    }
}
