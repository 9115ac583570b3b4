/*
 * Enumerations for expedition tiers and the rewards an expedition can give: cash, boosts, coins,
 * gears or a random pick.
 */
using UnityEngine;

public enum ExpeditionType
{
    Common,
    Rare,
    Epic,
};

public enum ExpeditionRewardType
{
    Cash30m,
    Cash1h,
    Boost2x1h,
    Booost10x5m,
    Booost10x10m,
    Booost20x5m,
    UpTo20Coins,
    UpTo30Coins,
    GearGreen,
    GearBlue,
    GeerRed,
    RandomCoins,
    RandomCash,
    RandomBoost,
    RandomAll,
};
