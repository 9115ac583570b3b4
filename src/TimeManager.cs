/*
 * Keeps a game clock that is set from a remote config response and counts up with frame time, and
 * measures saved timers against it. The static constructor creates a persistent GameObject
 * carrying this component, so Instance exists on first use of the type; Awake then starts the
 * fetch once, retrying every 60 s until a response parses. A successful parse sets dateTime,
 * copies booster costs and status, gear prices and shop coin values into other singletons, sets
 * isNetworkTimeReady and raises notifyNetworkTimeGot. The video booster, leave-building and daily
 * timers compare tick values stored in PlayerPrefs with dateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class TimeManager : MonoBehaviour
{
    private static TimeManager _instance;

    public static TimeManager Instance
    {
        get { return _instance; }
    }

    static TimeManager()
    {
        GameObject go = new GameObject("TimeManager");
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<TimeManager>();
    }

    /// <summary>
    /// Static so the fetch starts only in the first Awake, whichever instance runs it.
    /// </summary>
    static bool hasStart = false;

    public DateTime dateTime;
    public bool isNetworkTimeReady = false;

    private void Awake()
    {
        if (!hasStart)
        {
            StartCoroutine(GetNetworkTimeCoroutine());
            hasStart = true;
        }
    }

    public void RenewNetworkTime()
    {
        StartCoroutine(GetNetworkTimeCoroutine());
    }

    private bool bPause = false;
    /// <summary>
    /// Read by SetLeftBuidingDeltaTime, which records nothing while this is set.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        bPause = pause;
    }
    // Update is called once per frame
    void Update()
    {
        // Before the first successful parse dateTime starts at tick 0, so it only holds the
        // seconds since launch.
        dateTime = dateTime.AddSeconds(Time.deltaTime);
    }

    public UnityAction notifyNetworkTimeGot;

    /// <summary>
    /// Loops until one response both arrives without error and parses; any failure waits 60 s
    /// before the next request, and each request is disposed.
    /// </summary>
    public IEnumerator GetNetworkTimeCoroutine( )
    {
        bool haveGotTime = false;

        do
        {
            string url = "http://config.example/game_config/get_config.php?package=162";
            WWW www = new WWW(url);
            yield return www;

            if (www.error == null && TryParseConfig(www.text))
            {
                haveGotTime = true;
            }
            else
            {
                yield return new WaitForSeconds(60.0f);
            }
            www.Dispose();
        }
        while (!haveGotTime);

    }

    public void CleanUp()
    {
        notifyNetworkTimeGot = null;
    }

    public void ParseTime(string data)
    {
        TryParseConfig(data);
    }

    /// <summary>
    /// Field 0 holds date and time; booster cost and status come in pairs at fields 2+3i and 3+3i
    /// for i = 0..7, so fields 1, 4, 7 … 25 are not read; fields 26-27 are gear prices and 28-47
    /// shop coin values, hence at least 48 fields. Everything is parsed into locals first, so a
    /// malformed response changes no state.
    /// </summary>
    private bool TryParseConfig(string data)
    {
        //2018-06-27 13:23:59*1*0*2*0*3*0*4*0*5*0*6*0*7*0*8*0*9*0*10*0*11*0*6000*6001*6002*6100*6101*6102*6103*6104*6105*6200
        if (string.IsNullOrEmpty(data))
        {
            return false;
        }
        string[] fields = data.Split('*');
        if (fields.Length < 48)
        {
            return false;
        }

        string[] dateAndTime = fields[0].Split(' ');
        if (dateAndTime.Length < 2)
        {
            return false;
        }
        string[] datePart = dateAndTime[0].Split('-');
        string[] timePart = dateAndTime[1].Split(':');
        if (datePart.Length < 3 || timePart.Length < 3)
        {
            return false;
        }

        int year, month, day, hour, min, sec;
        if (!int.TryParse(datePart[0], out year) || !int.TryParse(datePart[1], out month) || !int.TryParse(datePart[2], out day)
            || !int.TryParse(timePart[0], out hour) || !int.TryParse(timePart[1], out min) || !int.TryParse(timePart[2], out sec))
        {
            return false;
        }

        DateTime serverTime;
        try
        {
            // Numbers that parse but form no real date, such as month 13, make the constructor
            // throw and count as a failed parse.
            serverTime = new DateTime(year, month, day, hour, min, sec);
        }
        catch (ArgumentOutOfRangeException)
        {
            return false;
        }

        int[] costs = new int[8];
        int[] status = new int[8];
        for (int i = 0; i < 8; i++)
        {
            if (!int.TryParse(fields[2 + i * 3], out costs[i]) || !int.TryParse(fields[3 + i * 3], out status[i]))
            {
                return false;
            }
        }

        int[] gears = new int[2];
        if (!int.TryParse(fields[26], out gears[0]) || !int.TryParse(fields[27], out gears[1]))
        {
            return false;
        }

        int[] coins = new int[20];
        for (int i = 0; i < 20; i++)
        {
            if (!int.TryParse(fields[28 + i], out coins[i]))
            {
                return false;
            }
        }

        // Shared state is assigned only here, after every field has parsed.
        this.dateTime = serverTime;

        for (int i = 0; i < 8; i++)
        {
            BoosterDataManager.Instance.boosterCosts[i] = costs[i];
            BoosterDataManager.Instance.boosterStatus[i] = status[i];
        }

        BaseSingleton<ResearchModel>.Instance.gearBuyPrices[0] = gears[0];
        BaseSingleton<ResearchModel>.Instance.gearBuyPrices[1] = gears[1];

        Debug.Log("" + fields.Length);
        for (int i = 0; i < 20; i++)
        {
            UIShopCoins.itemsCoins[i] = coins[i];
        }

        isNetworkTimeReady = true;

        if (notifyNetworkTimeGot != null)
        {
            notifyNetworkTimeGot();
        }
        return true;
    }

    /// <summary>
    /// Remaining time is stored start ticks plus total ticks minus the current clock, in seconds,
    /// and 0 once the window has ended or nothing is stored. Example: a 4 h window started 1 h ago
    /// leaves 10800.
    /// </summary>
    public double GetVideoBoosterTimeLeftSeconds(int cash, int buiding)
    {
        double returnValue = 0;

        long startTicks = long.Parse(PlayerPrefs.GetString("v_start_time_" + cash + "_" + buiding, "0"));
        long totalTicks = long.Parse(PlayerPrefs.GetString("v_total_time_" + cash + "_" + buiding, "0"));
        TimeSpan startT = new TimeSpan(startTicks);
        TimeSpan totalT = new TimeSpan(totalTicks);
        TimeSpan nowT = new TimeSpan(dateTime.Ticks);
        TimeSpan endT = startT.Add(totalT).Duration();

        if (endT > nowT)
        {
            returnValue = endT.Subtract(nowT).TotalSeconds;
        }
        
        return returnValue;
    }

    // 看一个视频，加4小时
    public void AddVideoBoosterTime(int cash, int buiding)
    {
        long startTicks = long.Parse(PlayerPrefs.GetString("v_start_time_" + cash + "_" + buiding, "0"));
        long totalTicks = long.Parse(PlayerPrefs.GetString("v_total_time_" + cash + "_" + buiding, "0"));
        DateTime startTime = new DateTime(startTicks);
        // Both values are tick counts; wrapping the total in a DateTime from tick 0 lets AddHours
        // lengthen it as a duration.
        DateTime totalTime = new DateTime(totalTicks);

        int upgradelv = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(1, 1);
        float more = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(1, 1, upgradelv) / 100;
        int upgradelvAll = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(1, 3);
        float all = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage(1, 3, upgradelvAll) / 100;

        // Expired: a new 4-hour window starts, stretched by research (for example 20% gives 4.8
        // h). If still active, the same stretched 4 h are added; once past the cap of 32 h times
        // (1 + research), the window restarts now at the full cap.
        if (GetVideoBoosterTimeLeftSeconds(cash, buiding) == 0)
        {
            startTime = dateTime;
            totalTime = new DateTime(0).AddHours(4 * (more + 1.0f));
        }
        else
        {
            DateTime limit = new DateTime(0).AddHours(32 * (all + 1.0f));
                       
            totalTime = totalTime.AddHours(4 * (more + 1.0f));
            
            if (totalTime.Ticks > limit.Ticks)
            {
                startTime = dateTime;
                totalTime = limit;
            }            
        }

        PlayerPrefs.SetString("v_start_time_" + cash + "_" + buiding, startTime.Ticks.ToString());
        PlayerPrefs.SetString("v_total_time_" + cash + "_" + buiding, totalTime.Ticks.ToString());
    }

    // 计算上次离开的时间
    public void SetLeftBuidingDeltaTime(int cash, int buiding)
    {
        // Nothing is written while OnApplicationPause reports paused.
        if(!bPause)
        {
            long leftTime = dateTime.Ticks;
            // Before the network time is first set, the clock only counts up from 0 by Update, and
            // that value is skipped.
            if(isNetworkTimeReady && leftTime > 0)
            {
                PlayerPrefs.SetString("left_buiding_time_" + cash + "_" + buiding, leftTime.ToString());
            }            
        }
    }

    /// <summary>
    /// Seconds since the saved leave time, 0 if none is saved or the clock is earlier, capped at
    /// 604800 (7 × 86400). Example: leaving 2 h ago gives 7200.
    /// </summary>
    public float GetLeftBuidingDeltaTime(int cash, int buiding)
    {
        float returnValue = 0;

        long leftTicks = long.Parse(PlayerPrefs.GetString("left_buiding_time_" + cash + "_" + buiding, "0"));
        if(leftTicks > 0)
        {
            TimeSpan leftT = new TimeSpan(leftTicks);
            TimeSpan nowT = new TimeSpan(dateTime.Ticks);

            if (nowT > leftT)
            {
                returnValue = (float)nowT.Subtract(leftT).TotalSeconds;
            }
        }

        // max 7 days
        if(returnValue > 604800)
        {
            returnValue = 604800;
        }

        return returnValue;
    }

    /// <summary>
    /// Seconds left in the 86400-second day begun at the stored start, e.g. 20 h after it gives
    /// 14400; 0 once the day is over, and -1 if no start is stored or the clock is earlier than it.
    /// </summary>
    public float GetDailyTime()
    {
        float returnValue = -1;

        long startTicks = long.Parse(PlayerPrefs.GetString("dailyStartTime", "0"));
        if (startTicks > 0)
        {
            TimeSpan startT = new TimeSpan(startTicks);
            TimeSpan nowT = new TimeSpan(dateTime.Ticks);

            if (nowT >= startT)
            {
                float subtract = (float)nowT.Subtract(startT).TotalSeconds;
                int daySeconds = 86400;
                if (daySeconds >= subtract)
                {
                    returnValue = daySeconds - subtract;
                }
                else
                {
                    returnValue = 0;
                }
            }
        }

        return returnValue;
    }
}
