/*
 * Keeps each store layer's progress in PlayerPrefs and turns a level table into store stats. Every
 * key is scoped by the current cash type, building and prestige, so each combination keeps its own
 * open flag, level, bonus phase and cash. The first access to Instance loads the DataUtil tables
 * that GetUpgradeCash and GetLevelData index by layer and level. GetLevelData scales a table row
 * by research, the active manager collectible and the prestige count cached by Init.
 * GetMaxSpendCash counts how many upgrades a balance affords, trying block costs from the open
 * table before single steps.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Stats of one store level; GetLevelData fills totalExtraction without manager boosts, while
/// GetTotal recomputes it with them for a given layer.
/// </summary>
public class StoreLevelData
{
    public BigNum openCash;              //开门需要的钱
    public BigNum clerkCount;            //店员数量
    public BigNum walkingSpeed;          //行走速度
    public BigNum workingSpeed;          //取一次货的时间（秒）
    public BigNum clerkCapacity;         //单个店员的一次性搬货数量
    public BigNum totalExtraction;       //单个商店每秒搬的量由店员的数量及所有参数计算出来，不需要读配置文件。

    public StoreLevelData()
    {

    }

    /// <summary>
    /// Output per second is the load per trip divided by trip time, times the clerks; trip time is
    /// capacity over boosted working speed plus a fixed 4 over boosted walking speed. Example:
    /// capacity 10, working speed 5, walking speed 2, both boosts 1 and 3 clerks give 2 + 2 = 4 s
    /// per trip, 2.5 per clerk and 7.5 in all.
    /// </summary>
    public BigNum GetTotal(int layer)
    {
        float walkingBoost = StoreManagerModel.Instance.GetWalkingBoostEffect(layer);
        float workBoost = StoreManagerModel.Instance.GetWorkingBoostEffect(layer);
        BigNum first = clerkCapacity / (workingSpeed * workBoost);
        BigNum second = new BigNum(4f) / (walkingSpeed * walkingBoost);
        var tripTime = first + second;
        return clerkCapacity / tripTime * clerkCount;
    }

}

public class DataMangagerStore
{
    /// <summary>
    /// GetMaxSpendCash treats index MAX_LEVEL - 1 as the last level, the same 799 the table lookups
    /// clamp to.
    /// </summary>
    public static int MAX_LEVEL = 800;

    public UnityAction cashChangeAction;

    /// <summary>
    /// Ascending level thresholds at which bonus coins are granted; the bonus methods below rely on
    /// this order.
    /// </summary>
    private int[] bonusLevels = new int[] { 0, 10, 25, 50, 100, 200, 300, 400, 500, 600, 700, 800 };

    //singleton
    private static DataMangagerStore _instance = null;
    private DataMangagerStore()
    {
    }
    /// <summary>
    /// Created lazily; only the first access calls DataUtil.GetLayerData, so the level tables are
    /// loaded before any lookup made through Instance.
    /// </summary>
    public static DataMangagerStore Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DataMangagerStore();
                DataUtil.GetLayerData();
            }
            return _instance;
        }
    }

    public StoreController currentStoreController;

    /// <summary>
    /// Stays 1 until Init runs and must be refreshed through Init after the building changes, since
    /// GetLevelData multiplies working speed and capacity by it.
    /// </summary>
    private static int prestigeTime = 1;
    public static void Init()
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int cash = DataManager.Instance.GetCurrentCashType();
        prestigeTime = DataManager.Instance.GetBuidingPrestigeTimes(cash, building);
    }

    public void CleanUp()
    {
        cashChangeAction = null;
    }

    /// <summary>
    /// Example: cash type 0, building 2 and prestige 1 give "0_2_1", so layer 3's level is kept
    /// under "store_level_0_2_1_3"; after a prestige change every store value reads back at its
    /// default.
    /// </summary>
    private string GetPrefsAddString()
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int prestige = DataManager.Instance.GetCurrentPrestige();
        int cash = DataManager.Instance.GetCurrentCashType();
        return cash + "_" + building + "_" + prestige;
    }

    /// <summary>
    /// Counts thresholds in the range (startLevel, endlevel], two coins each at prestige 0 and one
    /// otherwise. Example: going from 8 to 30 crosses 10 and 25, giving 4 coins before any prestige
    /// and 2 after.
    /// </summary>
    public int GetBonusCoinsCount(int startLevel, int endlevel)
    {
        int count = 0;
        int prestige = DataManager.Instance.GetCurrentPrestige();
        for (int i = 0; i < bonusLevels.Length; i++)
        {
            if (bonusLevels[i] > startLevel && bonusLevels[i] <= endlevel)
            {
                if (prestige == 0)
                {
                    count += 2;
                }
                else
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// First threshold strictly above level, e.g. 10 gives 25; from 800 upward none is higher and
    /// -1 comes back.
    /// </summary>
    public int getNextBonusLevel(int level)
    {
        int nextBonusLevel = -1;

        for (int i = 0; i < bonusLevels.Length; i++)
        {
            if (level < bonusLevels[i]) 
            {
                nextBonusLevel = bonusLevels[i];
                break;
            }
        }
        return nextBonusLevel;
    }

    /// <summary>
    /// Returns the threshold at or below level, the one just before the next: 30 gives 25 and 10
    /// gives 10. From 800 upward the loop finds nothing and -1 is returned.
    /// </summary>
    public int getThisBonusStartLevel(int level)
    {
        int thisBonusStartLevel = -1;

        for (int i = 0; i < bonusLevels.Length; i++)
        {
            if (level < bonusLevels[i])
            {
                thisBonusStartLevel = bonusLevels[i-1];
                break;
            }
        }

        return thisBonusStartLevel;

    }
    public bool IsStoreOpen(int layer)
    {
        bool isOpen = false;
        // Only a stored 1 means open; a missing key reads 0, i.e. closed.
        int open = PlayerPrefs.GetInt("store_open_" + GetPrefsAddString()+"_"+layer, 0);
        if(open == 1)
        {
            isOpen = true;
        }
        return isOpen;
    }
    public void SetStoreOpen(int layer)
    {
        PlayerPrefs.SetInt("store_open_" + GetPrefsAddString() + "_" + layer, 1);
    }

    public int GetStoreLevel(int layer)
    {
        return PlayerPrefs.GetInt("store_level_" + GetPrefsAddString() + "_" + layer, 0);
    }

    public void SetStoreLevel(int layer, int level)
    {
        PlayerPrefs.SetInt("store_level_" + GetPrefsAddString() + "_" + layer, level);
    }

    public int GetBonusLevelPhase(int layer)
    {
        return PlayerPrefs.GetInt("bonus_phase_" + GetPrefsAddString() + "_" + layer, 0);
    }
    public void SetBonusLevelPhase(int layer, int phase)
    {
        PlayerPrefs.SetInt("bonus_phase_" + GetPrefsAddString() + "_" + layer, phase);
    }

    public int GetUpgradeSteps(int layer)
    {
        return PlayerPrefs.GetInt("upgrad_steps_store", 0);
    }

    public void SetUpgradeSteps(int layer, int steps)
    {
        PlayerPrefs.SetInt("upgrad_steps_store", steps);
    }

    public string GetLeftCashCount(int layer)
    {
        return PlayerPrefs.GetString("cash_count" + GetPrefsAddString() + "_" + layer, "0");
    }
    public BigNum GetLeftCash(int layer)
    {
        string str = PlayerPrefs.GetString("cash_count" + GetPrefsAddString() + "_" + layer, "0");
        return new BigNum(str);
    }

    /// <summary>
    /// Adds by spending the negative amount; with a non-negative balance and amount the check in
    /// TrySpendCash holds, so the sum is stored and cashChangeAction fires.
    /// </summary>
    public void AddCash(int layer, BigNum cashToAdd)
    {
        TrySpendCash(layer, new BigNum("0") - cashToAdd);
    }

    /// <summary>
    /// Writes and notifies only when the balance covers count; spending exactly the whole balance
    /// is allowed, and a refused spend leaves storage untouched and returns false.
    /// </summary>
    public bool TrySpendCash(int layer, BigNum count)
    {
        bool spendFlag = false;
        BigNum cashLeft = GetLeftCash(layer);
        if (cashLeft >= count)
        {
            PlayerPrefs.SetString("cash_count" + GetPrefsAddString() + "_" + layer, (cashLeft - count).GetNumText);
            if (cashChangeAction != null)
            {
                cashChangeAction();
            }
            spendFlag = true;
        }

        return spendFlag;
    }

    private BigNum GetOpenCash(BigNum initCash, int level)
    {
        for (int i = 0; i < level; i++)
        {
            initCash = initCash * new BigNum("1.15");
        }
        return initCash;
    }
    private BigNum GetClerkCount(BigNum init, int level)
    {
        return init;
    }
    private BigNum GetWalkingSpeed(BigNum init, int level)
    {
        return init;
    }
    private BigNum GetWorkingSpeed(BigNum init, int level)
    {
        for (int i = 0; i < level; i++)
        {
            init = init * new BigNum("1.1");
        }
        return init;
    }
    private BigNum GetClerkCapacity(BigNum init, int level)
    {
        for (int i = 0; i < level; i++)
        {
            init = init * new BigNum("1.1");
        }
        return init;
    }

    /// <summary>
    /// Column 0 is the same value GetLevelData uses as openCash; levels past 799 read the last row.
    /// </summary>
    public BigNum GetUpgradeCash(int layer, int level)
    {
        if (level > 799)
        {
            level = 799;
        }
        return new BigNum(DataUtil.levelData[layer, level, 0]);
    }

    /// <summary>
    /// Level table columns: 0 cost, 1 clerk capacity, 2 working speed, 3 walking speed, 4 clerk
    /// count.
    /// </summary>
    public StoreLevelData GetLevelData(int layer, int level)
    {
        if (level > 799)
        {
            level = 799;
        }
        int building = DataManager.Instance.GetCurrentBuilding();
        int cashType = DataManager.Instance.GetCurrentCashType();
        // For cash type 0 research bonuses are added as fractions: 20% building efficiency and a
        // 10% daily bonus give 1 + 0.2 + 0.1 = 1.3, and a manager collectible with times 2 then
        // makes 2.6. Other cash types start from 1 before the collectible factor.
        float workcfg = 1.0f;
        if (cashType == 0)
        {
            int upgradelvPercent = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(0, 5); // 效率提升
            float dailyPer = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(0, 5, upgradelvPercent) / 100; // 每日点击提升比率
            int upgradelvEfficiency = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(0, building);
            workcfg = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(0, building, upgradelvEfficiency) / 100 + 1.0f + dailyPer;
        }
        int currentCollectible = BaseSingleton<CollectibleModel>.Instance.GetActive(1);
        Worker collectible = BaseSingleton<CollectibleModel>.Instance.GetWorker(1, currentCollectible); // 门店经理
        workcfg *= collectible.times;
        StoreLevelData d = new StoreLevelData();
        d.openCash = new BigNum(DataUtil.levelData[layer, level, 0]);
        d.clerkCount = new BigNum(DataUtil.levelData[layer, level, 4]);
        d.walkingSpeed = new BigNum(DataUtil.levelData[layer, level, 3]) * workcfg;
        d.workingSpeed = new BigNum(DataUtil.levelData[layer, level, 2]) * (prestigeTime * workcfg);
        d.clerkCapacity = new BigNum(DataUtil.levelData[layer, level, 1]) * (prestigeTime * workcfg);
        BigNum loadTime = d.clerkCapacity / d.workingSpeed;
        BigNum walkTime = new BigNum("4") / d.walkingSpeed;
        d.totalExtraction = d.clerkCapacity / (loadTime + walkTime) * d.clerkCount;
        return d;

    }

    /// <summary>
    /// Greedy count from level start: blocks of 100 while more than 100 levels remain, then blocks
    /// of 10 while more than 10 remain, then at most 10 single levels. upgradeCount is the distance
    /// to the last level, e.g. start 790 gives 9, so only single steps are tried. Each cost is
    /// scaled by the manager cost boost and taken only while the running total stays strictly below
    /// cashLeft, so a balance exactly equal to the total buys one step less.
    /// </summary>
    public void GetMaxSpendCash(int layer, int start, BigNum cashLeft, out int maxStep, out BigNum maxSpendCash)
    {
        int upgradeCount = MAX_LEVEL - 1 - start;
        maxStep = 0;
        maxSpendCash = new BigNum(0.0f);
        if (upgradeCount == 0)
        {
            return;
        }
        float costBoost = StoreManagerModel.Instance.GetCostBoostEffect(layer);
        if (upgradeCount > 100)
        {
            while (upgradeCount > 100)
            {
                // The open table row at the current level holds the summed cost of the next 100
                // levels from there.
                BigNum next100StepCash = new BigNum(DataUtil.levelOpenData[layer, start + maxStep, (int)StoreLevelOpenType.Open100Cash]);
                if (costBoost != 1.0f)
                {
                    next100StepCash = next100StepCash * costBoost;
                }
                if (next100StepCash + maxSpendCash < cashLeft)
                {
                    maxSpendCash = maxSpendCash + next100StepCash;
                    maxStep += 100;
                    upgradeCount -= 100;
                }
                else
                {
                    break;
                }
            }
        }

        if (upgradeCount > 10)
        {
            while (upgradeCount > 10)
            {
                BigNum next10StepCash = new BigNum(DataUtil.levelOpenData[layer, start + maxStep, (int)StoreLevelOpenType.Open10Cash]);
                if (costBoost != 1.0f)
                {
                    next10StepCash = next10StepCash * costBoost;
                }
                if (next10StepCash + maxSpendCash < cashLeft)
                {
                    maxSpendCash = maxSpendCash + next10StepCash;
                    maxStep += 10;
                    upgradeCount -= 10;
                }
                else
                {
                    break;
                }
            }

        }

        int moreStepAdd = 0;
        // Single steps resume right after the last block; the first unaffordable level ends the
        // run, so moreStepAdd is its length.
        for (var i = 0; i < System.Math.Min(upgradeCount, 10); i++)
        {
            BigNum next1StepCash = GetUpgradeCash(layer, start + maxStep + i);
            if (costBoost != 1.0f)
            {
                next1StepCash = next1StepCash * costBoost;
            }
            if (next1StepCash + maxSpendCash < cashLeft)
            {
                maxSpendCash = maxSpendCash + next1StepCash;
                moreStepAdd = i + 1;
            }
            else
            {
                break;
            }
        }

        maxStep += moreStepAdd;
    }
}
