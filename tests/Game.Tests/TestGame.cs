using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class GameCollection
{
}

/// <summary>
/// Each test starts from fresh PlayerPrefs, its own data folder and fresh game singletons; the config
/// server stand-in runs for the whole test run, reached through http_proxy as in the start command.
/// </summary>
public static class TestGame
{
    static TestGame()
    {
        int port = ConfigServer.Start(0);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        Scenes.Register();
    }

    public static void Fresh()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.dataPath = Path.Combine(Application.persistentDataPath, "Assets");
        Directory.CreateDirectory(Application.persistentDataPath);
        ConfigServer.pages.Clear();
        Restart();
    }

    /// <summary>What a new process has: no scene and no game singletons; the saves stay.</summary>
    public static void Restart()
    {
        AndroidSide.billingPays = false;
        AndroidSide.reportedReady = false;
        SystemNotify.isVideoReady = false;
        Engine.LoadScene("empty");
        foreach (var type in typeof(GameManager).Assembly.GetTypes())
        {
            if (type.Namespace != null || type.ContainsGenericParameters || type == typeof(TimeManager) || type == typeof(SystemNotify))
            {
                continue;
            }
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if ((f.Name == "_instance" || f.Name == "m_instance") && !f.IsInitOnly)
                    {
                        f.SetValue(null, null);
                    }
                }
            }
        }
    }

    /// <summary>Steps frames of dt seconds until done() holds or the simulated time runs out.</summary>
    public static bool RunUntil(Func<bool> done, float seconds, float dt = 0.05f)
    {
        for (float t = 0f; t < seconds; t += dt)
        {
            if (done())
            {
                return true;
            }
            System.Threading.Thread.Sleep(1);
            Engine.Step(dt);
        }
        return done();
    }

    public static void Run(float seconds, float dt = 0.05f)
    {
        RunUntil(() => false, seconds, dt);
    }
}

/// <summary>
/// The tests' own values for the hidden data tables (design.md): written into DataUtil's public tables,
/// which are then marked as read. Prices grow by level, floor and table, as a table would.
/// </summary>
public static class TestTables
{
    static string Format(double v)
    {
        int unit = 0;
        while (v >= 1000)
        {
            v /= 1000;
            unit++;
        }
        return new BigNum(v.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + new[] { "", "K", "M", "B", "T", "aa", "ab", "ac", "ad", "ae", "af", "ag", "ah", "ai", "aj", "ak", "al", "am", "an", "ao", "ap", "aq", "ar", "as", "at", "au", "av", "aw", "ax", "ay", "az", "ba", "bb", "bc", "bd", "be", "bf", "bg", "bh", "bi", "bj", "bk", "bl", "bm", "bn", "bo", "bp", "bq", "br", "bs", "bt", "bu", "bv", "bw", "bx", "by", "bz" }[unit]).GetRealString();
    }

    public static void Give()
    {
        for (int floor = 0; floor < 30; floor++)
        {
            for (int level = 0; level < 800; level++)
            {
                double cash = 10 * Math.Pow(1.08, level) * Math.Pow(20, floor);
                DataUtil.levelData[floor, level, 0] = Format(cash);
                DataUtil.levelData[floor, level, 1] = Format(20 * (level + 1) * Math.Pow(20, floor));
                DataUtil.levelData[floor, level, 2] = Format(5 * (level + 1) * Math.Pow(20, floor));
                DataUtil.levelData[floor, level, 3] = "1";
                DataUtil.levelData[floor, level, 4] = "" + (1 + level / 100);
                DataUtil.levelData[floor, level, 5] = "0";
                double next10 = 0, next100 = 0;
                for (int i = 0; i < 100; i++)
                {
                    double c = 10 * Math.Pow(1.08, level + i) * Math.Pow(20, floor);
                    next100 += c;
                    if (i < 10)
                    {
                        next10 += c;
                    }
                }
                DataUtil.levelOpenData[floor, level, 0] = Format(next10);
                DataUtil.levelOpenData[floor, level, 1] = Format(next100);
            }
        }
        for (int level = 0; level < 2400; level++)
        {
            DataUtil.elevatorData[level, 0] = Format(50 * Math.Pow(1.06, Math.Min(level, 1200)));
            DataUtil.elevatorData[level, 1] = Format(10 * (level + 1));
            DataUtil.elevatorData[level, 2] = "1.5";
            DataUtil.elevatorData[level, 3] = Format(40 * (level + 1));
            DataUtil.elevatorData[level, 4] = "0";
            DataUtil.warehouseData[level, 0] = Format(60 * Math.Pow(1.06, Math.Min(level, 1200)));
            DataUtil.warehouseData[level, 1] = "1.5";
            DataUtil.warehouseData[level, 2] = Format(10 * (level + 1));
            DataUtil.warehouseData[level, 3] = Format(40 * (level + 1));
            DataUtil.warehouseData[level, 4] = "" + (1 + level / 400);
            DataUtil.warehouseData[level, 5] = "0";
        }
        for (int i = 0; i < 269; i++)
        {
            DataUtil.managerData[i, 0] = Format(100 * Math.Pow(3, Math.Min(i, 180)));
            DataUtil.managerData[i, 1] = "" + i;
        }
        typeof(DataUtil).GetField("haveReadData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
    }
}

public static class TestScene
{
    /// <summary>A fresh first run through scene_loading to scene_game, with the tests' tables and the server's time.</summary>
    public static void StartGame()
    {
        TestGame.Fresh();
        Load();
    }

    public static void Load()
    {
        TestTables.Give();
        TimeManager.Instance.ParseTime(ConfigServer.Config());
        Engine.LoadScene("scene_loading");
        Assert.True(TestGame.RunUntil(() => GameObject.Find("GameManager") != null, 30f));
        TestGame.Run(0.5f);
    }

    /// <summary>A fresh game whose first floor has been opened with its starting cash.</summary>
    public static StoreController OpenFirstFloor()
    {
        StartGame();
        FloorStoreOpenMananger.Instance.OnButtonOpenByCashTaped(0);
        TestGame.Run(3.5f);
        return FloorStoreOpenMananger.Instance.storeControllers[0];
    }

    /// <summary>Managers on floor 0, the elevator and the warehouse, as the hire panels place them.</summary>
    public static void HireManagers()
    {
        StoreManagerModel.Instance.NewStoreManager(0, "0");
        UIStoreManagers.actionNewManager();
        ElevatorManagerModel.Instance.NewManager(0, "0");
        UIElevatorManagers.actionNewManager();
        WarehouseManagerModel.Instance.NewManager(0, "0");
        UIWarehouseManagers.actionNewManager();
        TestGame.Run(1.5f);
    }

    public static T Panel<T>() where T : BasePanel
    {
        return GameObject.Find(typeof(T).Name).GetComponent<T>();
    }

    public static void GiveCash(string cash)
    {
        DataManager.Instance.ChangeCash(0, new BigNum(cash));
    }
}
