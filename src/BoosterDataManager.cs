/*
 * Keeps booster counts and booster timers in PlayerPrefs behind a lazily created singleton. Counts
 * are keyed by booster type and BOOSTER_TIME. Each type's timer is two strings, a start time in
 * ticks and a total duration in ticks. GetBoosterLeftTime compares start plus total with
 * TimeManager's current time. AddBoosterTime uses that result to decide whether to start a new
 * window or lengthen the running one.
 */
using UnityEngine;
using UnityEngine.UI; 
using UnityEngine.Events;
using System;

public class BoosterDataManager
{
    private static BoosterDataManager _instance;
    public int[] boosterCosts = {70, 400, 2700, 300, 1800, 3000, 500, 2000};
    public int[] boosterStatus = new int[8];
    /// <summary>
    /// Durations in seconds, indexed by the BOOSTER_TIME value: 5 min, 10 min, 1 h, 4 h, 8 h, 12 h
    /// and 7 days.
    /// </summary>
    readonly int[] seconds = {5*60,10*60,60*60,4*60*60,8*60*60,12*60*60,7*24*60*60};

    public UnityAction cashChangeAction;


    private BoosterDataManager()
    {
    }

    public static BoosterDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BoosterDataManager();
            }

            return _instance;
        }
    }

    public void CleanUp()
    {
        cashChangeAction = null; 
    }

    /// <summary>
    /// Rejects any change that would take the stored count below zero and writes nothing in that
    /// case; for example, count 2 with addCount -3 gives -1, so it returns false.
    /// </summary>
    public bool ChangeBooster(BOOSTER_TYPE type, int addCount, BOOSTER_TIME time = BOOSTER_TIME.BOOSTER_TIME_NONE)
    {
        bool result = false;
        int count = GetBoosterCount(type, time);
        if (count + addCount >= 0)
        {
            // This key must match the one GetBoosterCount reads, misspelling included, or counts
            // would be written to a different slot.
            PlayerPrefs.SetInt("booser_count_" + type +"_" +time, count + addCount);
            result = true;
        }

        return result;
    }

    public int GetBoosterCount(BOOSTER_TYPE type, BOOSTER_TIME time = BOOSTER_TIME.BOOSTER_TIME_NONE)
    {
        return PlayerPrefs.GetInt("booser_count_" + type + "_" + time, 0);
    }

    //return <=0 means no booster left
    public double GetBoosterLeftTime(BOOSTER_TYPE type)
    {
        double leftTime = 0;
        long startTime = Int64.Parse(PlayerPrefs.GetString("b_start_time_" + type, "0"));
        long totaltime = Int64.Parse(PlayerPrefs.GetString("b_total_time_" + type, "0"));

        TimeSpan startTimeSpan = new TimeSpan(startTime);
        TimeSpan totalTimeSpan = new TimeSpan(totaltime);
        TimeSpan currentTimespan = new TimeSpan(TimeManager.Instance.dateTime.Ticks);

        // If no timer was ever stored, start and total both default to 0, so the deadline is 0 and
        // the method returns 0.
        TimeSpan deadline = startTimeSpan.Add(totalTimeSpan).Duration();

        if (deadline > currentTimespan)
        {
            leftTime = deadline.Subtract(currentTimespan).TotalSeconds;
        }

        return leftTime;
    }

    //called when you want to add this booster a time
    public void AddBoosterTime(BOOSTER_TYPE type, BOOSTER_TIME time)
    {
        long startTime = long.Parse(PlayerPrefs.GetString("b_start_time_" + type, "0"));
        long totaltime = long.Parse(PlayerPrefs.GetString("b_total_time_" + type, "0"));

        DateTime startDateTime = new DateTime(startTime);
        DateTime totalDateTime = new DateTime(totaltime);

        // A zero result means the timer expired or never ran, so a new window starts now;
        // otherwise the duration is added to the running window.
        if (GetBoosterLeftTime(type) == 0)
        {
            startDateTime = TimeManager.Instance.dateTime;
            totalDateTime = new DateTime(0).AddSeconds(seconds[(int)time]);
        }
        else
        {
            // The start stays the same, so for example a 1-hour booster with 30 min left that gets
            // 10 more minutes ends up with a 70 min total and 40 min left.
            totalDateTime = totalDateTime.AddSeconds(seconds[(int)time]);
        }

        PlayerPrefs.SetString("b_start_time_" + type, startDateTime.Ticks.ToString());
        PlayerPrefs.SetString("b_total_time_" + type, totalDateTime.Ticks.ToString());
    }
}
