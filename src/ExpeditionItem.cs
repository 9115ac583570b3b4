/*
 * Holds one expedition's saved data, derives its countdown from the stored start ticks, and turns
 * random reward categories into a concrete reward type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//远征的每个模块
[Serializable]
public class ExpeditionItem
{
    public int type;
    public float time;
    public List<int> rewardItemList;
    public long ticksStart;

    /// <summary>
    /// Returns -1 when the expedition has not started (ticksStart 0 or less) or the clock is before
    /// the start, 0 once it is finished, and otherwise the seconds left. Example: time 600 with 400
    /// seconds passed gives 200.
    /// </summary>
    public float GetLeftTime()
    {
        float leftTime = -1;
        if (ticksStart > 0)
        {
            TimeSpan tsSTime = new TimeSpan(ticksStart);
            TimeSpan tsNowtime = new TimeSpan(TimeManager.Instance.dateTime.Ticks);
            if (tsNowtime >= tsSTime)
            {
                float passedTime = (float)tsNowtime.Subtract(tsSTime).TotalSeconds;
                if (time >= passedTime)
                {
                    leftTime = time - passedTime;
                }
                else
                {
                    leftTime = 0;
                }
            }
        }
        return leftTime;
    }

    public static ExpeditionRewardType GetRandItemType(ExpeditionRewardType type)
    {
        // Any type not matched below, including concrete rewards, resolves to Cash30m. The integer
        // ranges exclude their upper bound: RandomAll picks 0–10, RandomCoins 6–7, RandomBoost 2–5
        // and RandomCash 0–1.
        ExpeditionRewardType randType = ExpeditionRewardType.Cash30m;
        //远征随机
        if(type == ExpeditionRewardType.RandomAll)
        {
            randType = (ExpeditionRewardType)UnityEngine.Random.Range(0, 11);
        }else if(type == ExpeditionRewardType.RandomCoins)
        {
            randType = (ExpeditionRewardType)UnityEngine.Random.Range(6, 8);
        }
        else if (type == ExpeditionRewardType.RandomBoost)
        {
            randType = (ExpeditionRewardType)UnityEngine.Random.Range(2, 6);
        }
        else if(type == ExpeditionRewardType.RandomCash)
        {
            randType = (ExpeditionRewardType)UnityEngine.Random.Range(0, 2);
        }
        return randType;
    }

}
