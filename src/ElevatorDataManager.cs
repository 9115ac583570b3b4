/*
 * Holds the elevator's persistent data and its level formulas in a singleton created on first
 * access. The level, stored cash and bonus phase are kept in PlayerPrefs under keys that end in
 * cash type, building and prestige, so each combination keeps its own values; the upgrade-step
 * count uses one unsuffixed key. GetLevelData turns a row of DataUtil.elevatorData into load and
 * speeds, scales them by research and the active collectible worker, and derives throughput from
 * them. GetMaxSpendCash greedily counts how many consecutive upgrades an amount of cash covers.
 * Changes to the stored cash go through ChangeCash, which fires cashChangeAction when it succeeds.
 */
using UnityEngine;
using UnityEngine.Events;

public class ElevatorDataManager
{
	public static readonly int MAX_LEVEL = 2400;
    public UnityAction cashChangeAction;
    public ElevatorController currentController;

    /// <summary>
    /// Level thresholds in ascending order. The bonus lookups below depend on that order.
    /// </summary>
    private int[] bonusLevels = new int[]{0, 10, 40, 80, 150, 250, 350, 450, 550, 650, 750, 850, 950, 1050, 1150, 1250, 1350, 1450, 1550, 1650, 1750,
        1850, 1950, 2050, 2150, 2250, 2400};

    private static ElevatorDataManager _instance;
    private ElevatorDataManager(){

    }

    public static ElevatorDataManager Instance {
        get {
            if (_instance == null) {
                _instance = new ElevatorDataManager();
            }
            return _instance;
        }
    }

    public void CleanUp()
    {
        cashChangeAction = null;
    }

    private string GetPrefsAddString()
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int prestige = DataManager.Instance.GetCurrentPrestige();
		int cashType = DataManager.Instance.GetCurrentCashType();
		// For example, cash type 0, building 2 and prestige 1 give "0_2_1".
		return cashType + "_" + building + "_" + prestige;
    }

    #region 获得升一级电梯涨工资的点

    public int GetBonusLevelPhase()
    {
        return PlayerPrefs.GetInt("bonus_phase_elevator_" + GetPrefsAddString(), 0);
    }

    public void SetBonusLevelPhase(int phase)
    {
        PlayerPrefs.SetInt("bonus_phase_elevator_" + GetPrefsAddString(), phase);
    }

    public int GetUpgradeSteps()
    {
        return PlayerPrefs.GetInt("upgrade_steps_elevator", 0);
    }

    public void SetUpgradeSteps(int steps)
    {
        PlayerPrefs.SetInt("upgrade_steps_elevator", steps);
    }

    /// <summary>
    /// Counts the thresholds in (startLevel, endlevel]; each pays 15 coins at prestige 0 and 5
    /// otherwise. For example, going from 5 to 40 crosses 10 and 40, which gives 30 coins at
    /// prestige 0.
    /// </summary>
    public int GetBonusCoinsCount(int startLevel, int endlevel)
    {
        int coins = 0;
        int prestige = DataManager.Instance.GetCurrentPrestige();

        for (int i = 0; i < bonusLevels.Length; i++) {
            if (bonusLevels[i] > startLevel && bonusLevels[i] <= endlevel) {
                if (prestige == 0) {
                    coins += 15;
                } else {
                    coins += 5;
                }
            }
        }

        return coins;
    }

    /// <summary>
    /// Returns the first threshold strictly above level: 45 gives 80 and 80 gives 150. From 2400
    /// upward no threshold qualifies, so -1 is returned.
    /// </summary>
    public int getNextBonusLevel(int level)
    {
        int nextLevel = -1;
        for (int i = 0; i < bonusLevels.Length; i++) {
            if (level < bonusLevels[i]) {
                nextLevel = bonusLevels[i];
                break;
            }
        }
        return nextLevel;
    }

    /// <summary>
    /// Returns the threshold just before the first one above level: 45 gives 40 and 80 gives 80. It
    /// returns -1 from 2400 upward.
    /// </summary>
    public int getThisBonusStartLevel(int level) //这一个bonus区间的启始level(包括开始level，排除结束level)
    {
        int start = -1;
        for (int i = 0; i < bonusLevels.Length; i++) {
            if (level < bonusLevels[i]) {
                start = bonusLevels[i - 1];
                break;
            }
        }
        return start;
    }

    #endregion

    public int GetLevel()
    {
		return PlayerPrefs.GetInt("elevator_level_" + GetPrefsAddString(), 0);
    }

    public void SetLevel(int level)
    {
		PlayerPrefs.SetInt("elevator_level_" + GetPrefsAddString(), level);
    }

    public string GetLeftCashCount()
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int prestige = DataManager.Instance.GetCurrentPrestige();
		int cashType = DataManager.Instance.GetCurrentCashType();
		// Same key as GetLeftCash, returned as the raw stored string.
		return PlayerPrefs.GetString("elevator_cash_count" + cashType + "_" + building + "_" + prestige + "_", "0");
    }

    public BigNum GetLeftCash()
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int prestige = DataManager.Instance.GetCurrentPrestige();
		int cashType = DataManager.Instance.GetCurrentCashType();
		string cashString = PlayerPrefs.GetString("elevator_cash_count" + cashType + "_" + building + "_" + prestige + "_", "0");
        return new BigNum(cashString);
    }

    public bool ChangeCash(BigNum count)
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int prestige = DataManager.Instance.GetCurrentPrestige();
		int cashType = DataManager.Instance.GetCurrentCashType();
		bool res = false;

        BigNum cash = GetLeftCash();
        // A change that would make the balance negative is rejected, and then neither the stored
        // value nor the listeners are touched. A result of exactly zero is allowed.
        if (cash + count >= new BigNum("0")) {
            // Saved as GetNumText and read back through the BigNum string constructor in
            // GetLeftCash.
            PlayerPrefs.SetString("elevator_cash_count" + cashType + "_" + building + "_" + prestige + "_", (cash + count).GetNumText);
            if (cashChangeAction != null) {
                cashChangeAction();
            }
            res = true;
        }

        return res;
    }

    public BigNum GetUpgradeCash(int level)
    {
        return new BigNum(DataUtil.elevatorData[level, 0]);
    }

    /// <summary>
    /// Multiplies init by 1.33333 once per level, so level 2 gives about 1.7778 × init.
    /// </summary>
    private BigNum GetLoad(BigNum init, int level)
    {
        for (int i = 0; i < level; i++) {
            BigNum ratio = new BigNum("1.33333");
            init = init * ratio;
        }
        return init;
    }

    /// <summary>
    /// Adds 0.01 once per level, so level 50 gives init + 0.5.
    /// </summary>
    private BigNum GetMovementSpeed(BigNum init, int level)
    {
        for (int i = 0; i < level; i++) {
            BigNum ratio = new BigNum("0.01");
            init = init + ratio;
        }
        return init;
    }

    private BigNum GetLoadingSpeed(BigNum init, int level)
    {
        for (int i = 0; i < level; i++) {
            BigNum ratio = new BigNum("1.33333");
            init = init * ratio;
        }
        return init;
    }

    public ElevatorLevelData GetLevelData(int level)
    {
        ElevatorLevelData data = new ElevatorLevelData();

        int building = DataManager.Instance.GetCurrentBuilding();
        int cashType = DataManager.Instance.GetCurrentCashType();
		// research is a multiplier. It stays 1 unless the cash type is 0, where it becomes 1 plus
		// the building's research percentage plus the elevator item's percentage; for example, 20%
		// and 10% give 1.3. The active collectible worker's times value then multiplies it.
		float research = 1;
		if (cashType == 0) {
			int upgradeLevelElevator = ResearchModel.Instance.GetUpgradeItemLevel(0, 5);
			float currentElevatorPercentage = ResearchModel.Instance.GetUpgradePercentage(0, 5, upgradeLevelElevator) / 100f;
			int upgradeLevel = ResearchModel.Instance.GetUpgradeItemLevel(0, building);
			research = ResearchModel.Instance.GetUpgradePercentage(0, building, upgradeLevel)/100f + 1 + currentElevatorPercentage;
		}

        int active = CollectibleModel.Instance.GetActive(0);
        Worker w = CollectibleModel.Instance.GetWorker (0, active);
        research = research * w.times;

        // Columns of elevatorData as read here: 0 is upgrade cost, 1 is loading speed, 2 is
        // movement speed, 3 is load.
        data.upgradeCash = new BigNum(DataUtil.elevatorData[level, 0]);
        data.load = new BigNum(DataUtil.elevatorData[level, 3]) * research;
        data.movementSpeed = new BigNum(DataUtil.elevatorData[level, 2]) * research;
        data.loadingSpeed = new BigNum(DataUtil.elevatorData[level, 1]) * research;

        // One trip takes load / loadingSpeed to fill plus 8 / movementSpeed to travel, and
        // throughput is load divided by that trip time. For example, load 100, loading speed 50
        // and movement speed 2 give 2 + 4 = 6 and about 16.67. Because all three stats carry the
        // same research factor, throughput scales by that factor as well.
        BigNum enterTime = data.load / data.loadingSpeed;
        BigNum upDownTime = new BigNum("8") / data.movementSpeed;
		BigNum totalTime = enterTime + upDownTime;
		data.totalExtraction = data.load / totalTime;

        return data;
    }

    /// <summary>
    /// stepLeft counts the levels from start up to MAX_LEVEL - 1, and at the top level both outputs
    /// stay zero. The search is greedy: it first buys 100-level blocks (open10_100Cash column 1)
    /// while more than 100 remain, then 10-level blocks (column 0) while more than 10 remain, then
    /// up to 10 single levels priced by GetUpgradeCash. Each purchase needs the running total plus
    /// the next cost to stay strictly below cashLeft. Every price is scaled by the manager's cost
    /// effect unless that effect is exactly 1.
    /// </summary>
    public void GetMaxSpendCash(int start, BigNum cashLeft, out int maxStep, out BigNum maxSpendCash)
    {
        int stepLeft = MAX_LEVEL - 1 - start;
        maxStep = 0;
        maxSpendCash = new BigNum(0f);

        if (stepLeft == 0) {
            return;
        }

        float costBoost = ElevatorManagerModel.Instance.GetCostBoostEffect(0);

        if (stepLeft > 100) {
            do {
                BigNum cashNeed = new BigNum(WarehouseDataManager.open10_100Cash[start + maxStep, 1]);
                if (costBoost != 1) {
                    cashNeed = cashNeed * costBoost;
                }
                if (cashNeed + maxSpendCash < cashLeft) {
                    maxSpendCash += cashNeed;
                    maxStep += 100;
                    stepLeft -= 100;
                } else {
                    break;
                }
            } while (stepLeft > 100);
        }

        if (stepLeft > 10) {
            do {
                BigNum cashNeed = new BigNum(WarehouseDataManager.open10_100Cash[start + maxStep, 0]);
                if (costBoost != 1) {
                    cashNeed = cashNeed * costBoost;
                }
                if (cashNeed + maxSpendCash < cashLeft) {
                    maxSpendCash += cashNeed;
                    maxStep += 10;
                    stepLeft -= 10;
                } else {
                    break;
                }
            } while (stepLeft > 10);
        }

        int last = 0;
        for (int i = 0; i < Mathf.Min(stepLeft, 10); i++) {
            BigNum cashNeed = GetUpgradeCash(start + maxStep + i);
            if (costBoost != 1) {
                cashNeed = cashNeed * costBoost;
            }

            if (cashNeed + maxSpendCash < cashLeft) {
                maxSpendCash += cashNeed;
                last = i + 1;
            } else {
                break;
            }
        }
        // For example, starting at 0, if one 100-block, two 10-blocks and three single levels fit,
        // maxStep ends at 123.
        maxStep += last;
    }
}

/// <summary>
/// Stats for one elevator level. totalExtraction is load per unit of trip time as computed in
/// GetLevelData.
/// </summary>
public class ElevatorLevelData
{
    public BigNum upgradeCash;
    public BigNum totalExtraction;
    public BigNum load;
    public BigNum movementSpeed;
    public BigNum loadingSpeed;
}
