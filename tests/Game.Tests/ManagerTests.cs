/*
 * Drives the manager panels as a player would: open a floor, elevator or warehouse manager panel,
 * hire with cash, assign and unassign, sell for half or full price, and run a skill through its
 * boost and freeze times. The helpers open panels and then advance the game clock with
 * TestGame.Run, so the panel is built before its buttons are pressed. Assignment is checked again
 * after TestGame.Restart and TestScene.Load to show that it is saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 13 to 16: hire, assign, sell and use managers.</summary>
[Collection("game")]
public class ManagerTests
{
    /// <summary>
    /// Floor0 is the first store controller, the floor that OpenFirstFloor opens.
    /// </summary>
    static StoreController Floor0
    {
        get { return FloorStoreOpenMananger.Instance.storeControllers[0]; }
    }

    static StoreManagerModel Stores
    {
        get { return StoreManagerModel.Instance; }
    }

    static UIStoreManagers OpenFloorManagers()
    {
        Floor0.OnButtonManagerTaped();
        TestGame.Run(0.2f);
        return TestScene.Panel<UIStoreManagers>();
    }

    static ManagerInfo[] Rows(UIStoreManagers panel)
    {
        // Runs the game briefly so the list rows exist, then takes the ManagerInfo of every child
        // of every content transform.
        TestGame.Run(0.1f);
        return panel.transformContent.SelectMany(t => t.Cast<Transform>()).Select(c => c.GetComponent<ManagerInfo>()).ToArray();
    }

    static void HireTwoFloorManagers()
    {
        TestScene.OpenFirstFloor();
        TestScene.GiveCash("1K");
        UIStoreManagers panel = OpenFloorManagers();
        // The first hire takes floor 0; the second waits unassigned.
        panel.OnButtonHireManagerTaped();
        panel.OnButtonHireManagerTaped();
        TestGame.Run(0.2f);
    }

    [Fact]
    public void HireFloorElevatorAndWarehouseManagers()
    {
        TestScene.OpenFirstFloor();
        TestScene.GiveCash("1K");
        OpenFloorManagers().OnButtonHireManagerTaped();
        Assert.NotNull(Stores.GetStoreManager(0));
        // 1K less a hire price of 100 leaves 900; the elevator and warehouse hires together take
        // 200 more, leaving 700.
        Assert.Equal("900", DataManager.Instance.GetCurrentCash().GetString());
        // Hiring a floor manager must switch the floor's first clerk to auto collect.
        Assert.True(Floor0.clerkManagers[0].IsAutoCollect);
        UIManager.Instance.ClosePanel();

        ElevatorController.Instance.OnButtonManagerTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIElevatorManagers>().OnButtonHireManagerTaped();
        Assert.NotNull(ElevatorManagerModel.Instance.GetManager(0));
        UIManager.Instance.ClosePanel();

        WarehouseController.Instance.OnButtonManagerTaped();
        TestGame.Run(0.2f);
        TestScene.Panel<UIWarehouseManagers>().OnButtonHireManagerTaped();
        Assert.NotNull(WarehouseManagerModel.Instance.GetManager(0));
        Assert.Equal("700", DataManager.Instance.GetCurrentCash().GetString());
    }

    [Fact]
    public void AssignAndUnassignSurviveARestart()
    {
        HireTwoFloorManagers();
        BoostManager first = Stores.GetStoreManager(0);
        Assert.Equal(1, Stores.GetUnuseStoreManagerCount());
        // Assigning the waiting manager swaps it in, and the one that held the floor moves to the
        // unused list.
        ManagerInfo waiting = Rows(TestScene.Panel<UIStoreManagers>()).First(r => r.boostManager.AssignedPos < 0);
        int waitingId = waiting.boostManager.Id;
        waiting.OnButtonAssignTaped();
        Assert.Equal(waitingId, Stores.GetStoreManager(0).Id);
        Assert.Equal(first.Id, Stores.storeBoostManagerUnused.Single().Id);

        TestGame.Restart();
        TestScene.Load();
        Assert.Equal(waitingId, StoreManagerModel.Instance.GetStoreManager(0).Id);
        Assert.Equal(first.Id, StoreManagerModel.Instance.storeBoostManagerUnused.Single().Id);

        // After the reload the panel is opened again, so mngrInfoAssigned is read from freshly
        // loaded data.
        UIStoreManagers panel = OpenFloorManagers();
        panel.mngrInfoAssigned.OnButtonUnAssignTaped();
        Assert.Null(StoreManagerModel.Instance.GetStoreManager(0));
        // Unassigning leaves the floor empty and both managers unused.
        Assert.Equal(2, StoreManagerModel.Instance.GetUnuseStoreManagerCount());
    }

    [Fact]
    public void SellAManagerForHalfOrForAllAfterAVideo()
    {
        HireTwoFloorManagers();
        BigNum before = DataManager.Instance.GetCurrentCash();
        ManagerInfo row = Rows(TestScene.Panel<UIStoreManagers>()).First(r => r.boostManager.AssignedPos < 0);
        string paid = row.boostManager.HiredCash;
        row.OnButtonSellTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIStoreManagerSell>.Instance.OnbuttonSell50Taped();
        // Sell50 pays back half of HiredCash, so a manager hired for 100 returns 50, and the sold
        // manager leaves the unused list.
        Assert.Equal((before + new BigNum(paid) / 2).GetString(), DataManager.Instance.GetCurrentCash().GetString());
        Assert.Equal(0, Stores.GetUnuseStoreManagerCount());

        UIManager.Instance.ClosePanel();
        TestGame.Run(0.2f);
        // The remaining manager is unassigned so it shows up as a waiting row that can be sold.
        Stores.StoreMangagerUnassign(Stores.GetStoreManager(0));
        before = DataManager.Instance.GetCurrentCash();
        row = Rows(TestScene.Panel<UIStoreManagers>()).First(r => r.boostManager.AssignedPos < 0);
        paid = row.boostManager.HiredCash;
        row.OnButtonSellTaped();
        TestGame.Run(0.2f);
        PanelSingleton<UIStoreManagerSell>.Instance.OnbuttonSell100Taped();
        TestGame.Run(0.2f);
        // Sell100 pays back the full HiredCash.
        Assert.Equal((before + new BigNum(paid)).GetString(), DataManager.Instance.GetCurrentCash().GetString());
        Assert.Equal(0, Stores.GetUnuseStoreManagerCount());
    }

    [Fact]
    public void ManagerSkillRunsThenCoolsDown()
    {
        TestScene.OpenFirstFloor();
        BoostManager bm = Stores.NewStoreManager(0, "0");
        bm.Type = 1;
        bm.BoostEffect = 300;
        // The manager is made on the model directly, so the hire callback is called by hand before
        // the floor's boost button is used.
        UIStoreManagers.actionNewManager();
        Assert.Equal(1f, Stores.GetWorkingBoostEffect(0));
        Floor0.OnButtonBoostTaped();
        // Type 1 with BoostEffect 300 gives a 3x working multiplier while the skill runs.
        Assert.Equal(3f, Stores.GetWorkingBoostEffect(0));
        // Runs past BoostTime in half-second steps; the effect must fall back to 1 and the freeze
        // countdown must have started.
        TestGame.Run(bm.BoostTime + 1f, 0.5f);
        Assert.Equal(1f, Stores.GetWorkingBoostEffect(0));
        Assert.True(bm.LeftFreezTime > 0);
        // After FreezTime plus a second, the freeze countdown must have reached 0.
        TestGame.Run(bm.FreezTime + 1f, 1f);
        Assert.True(bm.LeftFreezTime <= 0);
    }
}
