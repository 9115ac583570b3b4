/*
 * Keeps the game's saved economy and progress in PlayerPrefs behind a lazily created singleton:
 * coins, several cash balances stored as BigNum strings, the selected cash type and building,
 * per-building prestige, guide stages, barrier unlock timers and idle income. Getters read
 * PlayerPrefs directly and setters write straight back, so only the version number is held in
 * memory. Cash, coin and guide changes notify listeners through the public UnityAction fields,
 * which CleanUp clears. Many keys are scoped by cash type, building and prestige. Barrier keys
 * take that scope from the current selection through GetPrefsAddString, so they follow whatever is
 * selected when they are called.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DataManager
{
    //美金数改变
    public UnityAction cashChangeAction;

    //金币数改变
    public UnityAction goldChangeAction;

    /// <summary>
    /// 实时每秒收入改变
    /// </summary>
    public UnityAction outputChangeAction;

    /// <summary>
    /// Set on first access to Instance and never cleared in this class, so the constructor's save
    /// setup runs once per instance.
    /// </summary>
    private static DataManager _instance;

    /// <summary>
    /// 当前美金标志修改
    /// </summary>
    private UnityAction actionCashTypeChanged;

    /// <summary>
    /// 引导任务完成
    /// </summary>
    public UnityAction guideFinishAction;


    /// <summary>
    /// 开启美金花费
    /// </summary>
    public readonly string[] openCashes = new string[] { "10", "1K", "30K", "600K", "20M", "2.4B", "48B", "960B", "19.2T", "384T", "768aa", "30.7ab",
         "1.53ac", "30.7ac", "614ac", "12.2ae", "245ae", "4.91af", "98.3af", "1.96ag",
        "19.6ah", "19.6ai", "19.6aj", "19.6ak", "19.6al", "196am", "196an", "294ao", "589ap", "1.47ar" };
    /// <summary>
    /// The constructor overwrites this with the saved "version" key, so the initializer value only
    /// lasts until construction finishes.
    /// </summary>
    public int version =1 ;
    DataManager()
    {

        // has_run holds the value 1200 after first setup. Any other value, including the 0
        // returned for a missing key, reseeds the save: 10 cash for types 0, 1 and 2, no coins,
        // version 1 and the starting building states. Changing 1200 would reseed every existing
        // save on its next launch.
        if (PlayerPrefs.GetInt("has_run") != 1200)
        {
            PlayerPrefs.SetInt("has_run", 1200);
            PlayerPrefs.SetString("cash_count", "10");
            PlayerPrefs.SetString("cash_count_" + 1, "10");
            PlayerPrefs.SetString("cash_count_" + 2, "10");
            PlayerPrefs.SetInt("gold_count", 0);
            PlayerPrefs.SetInt("version", 1);
            DuildingDataManager.Init();
        }

        // Runs after the first-run block, so in test mode the large balances replace the seeded
        // ones on every construction, not only the first.
        if (GameManager.isTestMode)
        {
            PlayerPrefs.SetString("cash_count", "200am");
            PlayerPrefs.SetInt("gold_count", 10000);
            #region Init
            PlayerPrefs.SetString("cash_count_" + 1, "100am");
            PlayerPrefs.SetString("cash_count_" + 2, "100am");
            #endregion
        }

        // Read after the first-run block, so a fresh save sees the 1 it has just written.
        this.version = PlayerPrefs.GetInt("version");

        // Each construction adds one to the saved launch count.
        PlayerPrefs.SetInt("start_times", GetStartTimes() + 1);
    }

    #region 单例对象

    /// <summary>
    /// 在外部想要得到单例类用这个来调用得到类
    /// </summary>
    public static DataManager Instance
    {
        get
        {
            // The first access anywhere builds the object, so its PlayerPrefs setup happens at
            // that moment rather than at load.
            if (_instance == null)
            {
                _instance = new DataManager();
            }
            return _instance;
        }
    }

    #endregion

    public int GetStartTimes()
    {
        return PlayerPrefs.GetInt("start_times", 0);
    }

    /// <summary>
    /// Drops every listener on the five UnityAction fields, including the private cash-type one.
    /// The singleton and the saved data are left as they are.
    /// </summary>
    public void CleanUp()
    {
        cashChangeAction = null;
        goldChangeAction = null;
        outputChangeAction = null;
        guideFinishAction = null;
        actionCashTypeChanged = null;
    }

    public int GetCoinsCount()
    {
        return PlayerPrefs.GetInt("gold_count", 0);
    }

    /// <summary>
    /// Applies a signed delta to the coin balance. The spend sound depends only on the sign of
    /// delta, not on whether the balance allows the spend. If the result would go below zero,
    /// nothing is written, the coin shop opens and false is returned. Otherwise the total is saved,
    /// goldChangeAction fires and true is returned. Example: 30 coins with delta -50 gives -20, so
    /// the shop opens.
    /// </summary>
    public bool ChangeCoinsCount(int delta)
    {
        bool change = false;
        int coinsCount = GetCoinsCount();
        if (delta < 0)
        {
            MonoSingleton<AudioManager>.Instance.PlayEffect("spend_coins");
        }
        {
            if (coinsCount + delta >= 0)
            {
                PlayerPrefs.SetInt("gold_count", coinsCount + delta);
                if(goldChangeAction != null)
                {
                    goldChangeAction();
                }
                change = true;
            }
            else
            {
                UIManager.Instance.OpenPanel(UIPanelType.UIShopCoins);
            }
        }
        return change;
    }

    /// <summary>
    /// 获取现金
    /// </summary>
    /// <returns>The cash.</returns>
	public BigNum GetCash(int type)
    {
        // Type 0 is stored under "cash_count" and any other type under "cash_count_" plus the
        // number. A missing key parses as "0".
        if (type == 0)
        {
            string cash_count = PlayerPrefs.GetString("cash_count", "0");
            return new BigNum(cash_count);
        }
        else
        {
            string cash_count = PlayerPrefs.GetString("cash_count_" + type, "0");
            return new BigNum(cash_count);
        }
    }

    /// <summary>
    /// Adds a signed BigNum amount to one cash type's balance. Any gain above 10 marks the
    /// store-upgrade guide ready unless it is already ready or finished, even when no write
    /// follows. The new balance is saved only if it stays at or above zero; then cashChangeAction
    /// fires and true is returned. Otherwise nothing is saved and false is returned. Example: a
    /// balance of 10 with count 50 marks the guide and saves 60, while count -30 gives -20 and
    /// fails.
    /// </summary>
    public bool ChangeCash(int type, BigNum count)
    {
        bool change = false;
        BigNum cash = GetCash(type);
        if (count > new BigNum(10f))
        {
            if (Instance.IsGuideReady(GUIDE_TYPE.GUIDE_UPGRADE_STORE) == false
                && Instance.IsGuideFinish(GUIDE_TYPE.GUIDE_UPGRADE_STORE) == false)
            {
                Instance.SetGuideReady(GUIDE_TYPE.GUIDE_UPGRADE_STORE);
            }
        }
        {
            if (cash + count >= new BigNum(0f))
            {
                if (type == 0)
                {
                    PlayerPrefs.SetString("cash_count", (cash + count).GetRealString());
                }
                else
                {
                    PlayerPrefs.SetString("cash_count_" + type, (cash + count).GetRealString());
                }
                if(cashChangeAction != null)
                {
                    cashChangeAction();
                }
                change = true;
            }
        }
        return change;
    }

    /// <summary>
    /// 获取当前使用的现金
    /// </summary>
    /// <returns>The current cash.</returns>
    public BigNum GetCurrentCash()
    {
        return GetCash(GetCurrentCashType());
    }

    // 消耗分类型的现金 SpendCash 
    public bool SpendCash(int cashType, BigNum count)
    {
        // Negates the amount and goes through ChangeCash, so a spend larger than the balance
        // returns false and changes nothing.
        return ChangeCash(cashType, new BigNum(0f) - (count));
    }

    public bool SpendCurrentCash(BigNum count)
    {
        // Same as SpendCash, but the cash type is whichever one is saved as current at call time.
        return ChangeCash(GetCurrentCashType(), new BigNum(0f) - (count));
    }

    /// <summary>
    /// 获取当前现金标识
    /// </summary>
    /// <returns>The current cash type.</returns>
    public int GetCurrentCashType()
    {
        // Reads 0 when nothing is saved, which is the type whose balance uses the unsuffixed key.
        return PlayerPrefs.GetInt("current_cash_type", 0);
    }

    public void SetCurrentCashType(int index)
    {
        PlayerPrefs.SetInt("current_cash_type", index);
        if(actionCashTypeChanged != null)
        {
            actionCashTypeChanged();
        }
    }

    public int GetCurrentBuilding()
    {
        return PlayerPrefs.GetInt("current_building", 0);
    }

    public void SetCurrentBuilding(int index)
    {
        PlayerPrefs.SetInt("current_building", index);
    }

    public int GetCurrentPrestige()
    {
        // Prestige is stored per cash type and building, so this reads the entry for the currently
        // saved pair.
        return GetBuidingPrestige(GetCurrentCashType(), GetCurrentBuilding());
    }

    public void SetCurrentPrestige(int index)
    {
        SetBuidingPrestige(GetCurrentCashType(), GetCurrentBuilding(), index);
    }

    /// <summary>
    /// Rows are buildings 0 to 4 and columns are prestige levels 0 to 5. The prestige-times getters
    /// use the building's saved prestige as the column.
    /// </summary>
    private readonly int[,] normalPrestigeTimes = {
     {1,4,20,30,45,60},
     {3,8,28,42,63,90},
     {6,12,33,52,76,80},
     {10,17,38,57,84,120},
     {14,24,48,70,100,140},

    };

    /// <summary>
    /// Prestige cost by building (row) and current prestige level (column), five levels each,
    /// parsed into BigNum by GetBuidingPrestigeCashString.
    /// </summary>
    private readonly string[,] normalPrestigeCashStrings = {
      {"23.3ac","57.6ak","913ap","702at","110av"},
      {"142ad","68.9ao","13.2at","4.2aw","80az"},
      {"5.8ag","3.32ar","4.62av","32.1ax","270ax" },
      {"240ai","166as","95.4av","45.6ay","1.1bb"},
      {"980am","88.1au","324aw","3.14ba","15bc" },
    };

    /// <summary>
    /// Looks up the cost for the building's current prestige and lowers it by the research
    /// percentage of upgrade item (1, 4): a 20 percent upgrade multiplies the cost by 0.8. The
    /// result is formatted with GetStringForShow. Buildings 5 and above return null.
    /// </summary>
    public string GetBuidingPrestigeCashString(int cashType, int buiding)
    {
        int level = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(1, 4);
        float percent = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(1, 4, level) / 100f;

        if (buiding < 5)
        {
            string prestige = normalPrestigeCashStrings[buiding, GetBuidingPrestige(cashType, buiding)];
            return ((new BigNum(prestige)) * (1f - percent)).GetStringForShow();
        }
        return null;
    } 

    /// <summary>
    /// Reads column prestige + 1 of the building's row: building 0 at prestige 2 returns 30.
    /// </summary>
    public int GetBuidingNextPrestigeTimes(int cashType, int buiding)
    {
        int prestige = GetBuidingPrestige(cashType, buiding);
        // Returns -1 to mean there is no next level once prestige reaches 5, the last column.
        if (prestige < 5)
        {
            return normalPrestigeTimes[buiding,prestige + 1];
        }
        return -1;
    }
    public int GetBuidingPrevPrestigeTimes(int cashType, int buiding)
    {
        // Reads column prestige − 1: building 0 at prestige 2 returns 4.
        return normalPrestigeTimes[buiding, GetBuidingPrestige(cashType, buiding) - 1];
    }

    //用于建筑两个星星
    public int GetBuidingPrestigeTimes(int cashType, int buiding)
    {
        // Reads the column equal to the current prestige: building 1 at prestige 3 gives 42.
        return normalPrestigeTimes[buiding, GetBuidingPrestige(cashType, buiding)];
    }

    public int GetBuidingPrestige(int cashType, int buiding)
    {
        // Unset entries read 0, so every building starts at prestige 0.
        return PlayerPrefs.GetInt("buiding_prestige_" + cashType + "_" + buiding, 0);
    }

    public void SetBuidingPrestige(int cashType, int buiding, int prestige)
    {
        PlayerPrefs.SetInt("buiding_prestige_" + cashType + "_" + buiding, prestige);
    }

    public bool IsPrestigeCoinsAdded(int cashType, int buiding, int prestige)
    {
        // Any nonzero flag counts as added. SetPrestigeCoinsAdded always writes 1 under the same
        // cash type, building and prestige key.
        int flag = PlayerPrefs.GetInt("prestige_coins_" + cashType + "_" + buiding + "_" + prestige, 0);
        if (flag == 0)
        {
            return false;
        }
        return true;
    }

    public void SetPrestigeCoinsAdded(int cashType, int buiding, int prestige)
    {
        PlayerPrefs.SetInt("prestige_coins_" + cashType + "_" + buiding + "_" + prestige, 1);
    }

    /// <summary>
    /// Builds the cashType_building_prestige suffix from the current selection; cash type 1,
    /// building 2, prestige 3 gives "1_2_3". Barrier status and unlock-time keys use it, so they
    /// refer to whatever is selected when called.
    /// </summary>
    public string GetPrefsAddString()
    {
        int buiding = Instance.GetCurrentBuilding();
        int prestige = Instance.GetCurrentPrestige();
        int cashType = Instance.GetCurrentCashType();
        return cashType + "_" + buiding + "_" + prestige;
    }

    /// <summary>
    /// One key per guide holds its stage: 0 none, 1 ready, 2 finished. Concatenating the enum puts
    /// its name into the key. Marking a guide finished overwrites any stage and notifies
    /// guideFinishAction.
    /// </summary>
    public void SetGuideFinish(GUIDE_TYPE index)
    {
        PlayerPrefs.SetInt("guide_finish_" + index, 2);
        if(guideFinishAction != null)
        {
            guideFinishAction();
        }
    }

    /// <summary>
    /// With ready true, a guide moves to stage 1 unless it is finished, so finished guides are
    /// never demoted. With ready false, 0 is written even over a finished guide. Listeners are
    /// notified in both cases, even when nothing changed.
    /// </summary>
    public void SetGuideReady(GUIDE_TYPE index, bool ready = true)
    {
        if (ready)
        {
            if (!IsGuideFinish(index))
            {
                PlayerPrefs.SetInt("guide_finish_" + index, 1);
            }
        }
        else
        {
            PlayerPrefs.SetInt("guide_finish_" + index, 0);
        }
        if (guideFinishAction != null)
        {
            guideFinishAction();
        }
    }

    /// <summary>
    /// 是否解除引导
    /// </summary>
    /// <returns></returns>
    public bool IsGuideReady(GUIDE_TYPE index)
    {
        // True only for stage 1; a finished guide reports false here.
        int value = PlayerPrefs.GetInt("guide_finish_" + index, 0);
        if (value == 1)
        {
            return true;
        }
        return false;
    }

    public bool IsGuideFinish(GUIDE_TYPE index)
    {
        // True only for stage 2.
        int value = PlayerPrefs.GetInt("guide_finish_" + index, 0);
        if (value == 2)
        {
            return true;
        }
        return false;
    }

    public int GetBarrierStatus(int index)
    {
        // Status per barrier index within the current cash type, building and prestige; 0 when
        // unset.
        return PlayerPrefs.GetInt("barrier_tatus+" + GetPrefsAddString() + "_" + index, 0);
    }

    public void SetBarrierStatus(int index, int status)
    {
        PlayerPrefs.SetInt("barrier_tatus+" + GetPrefsAddString() + "_" + index, status);
    }

    /// <summary>
    /// Base unlock durations in hours per barrier index, shortened by research item (1, 0).
    /// </summary>
    private readonly float[] barrierWaitTime = new float[] { 1.0f, 6.0f, 24.0f, 72.0f, 120.0f };

    /// <summary>
    /// 获取解锁总时间
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetUnblockTotalTime(int index)
    {
        // The result is in seconds: hours × 3600, reduced by the research percentage. Index 2 with
        // a 25 percent cut gives 24 × 3600 × 0.75 = 64800.
        int level = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(1, 0);
        float percent = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(1, 0, level) / 100f;
        return barrierWaitTime[index] * 3600.0f * (1f - percent);
    }
    /// <summary>
    /// 获取解锁剩余时间
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetUnblockLeftTime(int index)
    {
        double unblockLeftTime = 0.0;
        // Both keys default to "0", so a barrier that was never started reads a finish at tick 0
        // and reports 0 seconds left.
        long sBlockTime = long.Parse(PlayerPrefs.GetString("s_unblock_time_" + GetPrefsAddString() + index, "0"));
        long tBlockTime = long.Parse(PlayerPrefs.GetString("t_unblock_time_" + GetPrefsAddString() + index, "0"));
        TimeSpan tsSTime = new TimeSpan(sBlockTime);
        TimeSpan tsTTime = new TimeSpan(tBlockTime);
        TimeSpan tsNow = new TimeSpan(TimeManager.Instance.dateTime.Ticks);
        // The start is DateTime ticks and the duration is span ticks, so their sum is the finish
        // instant. Duration() keeps it non-negative. The seconds left are finish minus now, or 0
        // once the finish has passed.
        TimeSpan tsFinish = tsSTime.Add(tsTTime).Duration();
        if (tsFinish > tsNow)
        {
            unblockLeftTime = tsFinish.Subtract(tsNow).TotalSeconds;
        }
        return (float)unblockLeftTime;
    }
    /// <summary>
    /// 减少解锁时间
    /// </summary>
    /// <param name="index"></param>
    public void SubtractUnblockTime30m(int index)
    {
        long sBlockTime = long.Parse(PlayerPrefs.GetString("s_unblock_time_" + GetPrefsAddString() + index, "0"));
        DateTime sTime = new DateTime(sBlockTime);
        // Moving the start back 30 minutes moves the finish back by the same amount and leaves the
        // duration as it is. GetUnblockLeftTime then reports 1800 s less, down to 0.
        sTime = sTime.AddMinutes(-30);

        PlayerPrefs.SetString("s_unblock_time_" + GetPrefsAddString() + index, sTime.Ticks.ToString());
    }

    public void SubtractAllUnblockTime(int index)
    {
        long sBlockTime = long.Parse(PlayerPrefs.GetString("s_unblock_time_" + GetPrefsAddString() + index, "0"));
        DateTime sTime = new DateTime(sBlockTime);
        // Moving the start back by the remaining time plus one second puts the finish one second
        // in the past, so the remaining time reads 0.
        sTime = sTime.AddSeconds(-GetUnblockLeftTime(index) - 1);

        PlayerPrefs.SetString("s_unblock_time_" + GetPrefsAddString() + index, sTime.Ticks.ToString());
    }

    /// <summary>
    /// 开始解锁
    /// </summary>
    /// <param name="index"></param>
    public void StartUnblockTime(int index)
    {
        long sBlockTime = long.Parse(PlayerPrefs.GetString("s_unblock_time_" + GetPrefsAddString() + index, "0"));
        long tBlockTime = long.Parse(PlayerPrefs.GetString("t_unblock_time_" + GetPrefsAddString() + index, "0"));
        DateTime sTime = new DateTime(sBlockTime);
        DateTime tTime = new DateTime(tBlockTime);

        int level = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(1, 0);
        float percent = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(1, 0, level) / 100f;

        Debug.Log(percent);
        // With no time left, the timer restarts: the start becomes now and the duration is the
        // shortened wait alone. While a timer runs, the start stays and another shortened wait is
        // added to the duration. Example: index 1 with a 50 percent research cut sets 3 hours, and
        // a second call while it runs makes 6.
        if (GetUnblockLeftTime(index) == 0)
        {
            sTime = TimeManager.Instance.dateTime;
            // new DateTime(0).AddHours yields ticks equal to the duration itself, which is the
            // form GetUnblockLeftTime reads back as a TimeSpan.
            tTime = new DateTime(0).AddHours(barrierWaitTime[index] * (1f - percent));
        }
        else
        {
            tTime = tTime.AddHours(barrierWaitTime[index] * (1f - percent));
        }

        PlayerPrefs.SetString("s_unblock_time_" + GetPrefsAddString() + index, sTime.Ticks.ToString());
        PlayerPrefs.SetString("t_unblock_time_" + GetPrefsAddString() + index, tTime.Ticks.ToString());
    }

    public BigNum GetOutputCash(int cashType, int buiding)
    {
        // Scales the stored per-second idle income by 10.
        return GetIdleCash(cashType, buiding) * 10f;
    }
    
    /// <summary>
    /// 每秒收入
    /// </summary>
    /// <param name="cashType"></param>
    /// <param name="buiding"></param>
    /// <returns></returns>
    public BigNum GetIdleCash(int cashType, int buiding)
    {
        // Missing entries parse as "0".
        string idle_cash_count = PlayerPrefs.GetString("idle_cash_" + cashType + "_" + buiding, "0");
        return new BigNum(idle_cash_count);
    }

    public void SetIdleCash(int cashType, int buiding, BigNum idleCash)
    {
        // Written with GetString, while cash balances are written with GetRealString.
        PlayerPrefs.SetString("idle_cash_" + cashType + "_" + buiding, idleCash.GetString());
    }

    public static bool isTest = false;
}
