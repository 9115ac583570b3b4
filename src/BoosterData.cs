/*
 * Enumerations for booster durations, from five minutes to seven days plus a none value, and for
 * booster kinds, which are either revenue multipliers or cash rewards.
 */
using UnityEngine;

public enum BOOSTER_TIME
{
    BOOSTER_TIME_5M,
    BOOSTER_TIME_10M,
    BOOSTER_TIME_1H,
    BOOSTER_TIME_4H,
    BOOSTER_TIME_8H,
    BOOSTER_TIME_12H,
    BOOSTER_TIME_7D,
    BOOSTER_TIME_NONE,
};

public enum BOOSTER_TYPE
{
    BOOSTER_2X,
    BOOSTER_4X,     // 5分钟（广告）
    BOOSTER_5X,
    BOOSTER_10X,
    BOOSTER_20X,
    BOOSTER_50X,
    BOOSTER_100X,
    BOOSTER_500X,
    BOOSTER_CASH1,
    BOOSTER_CASH2,
    BOOSTER_CASH30M,
    BOOSTER_CASH1H,
};
