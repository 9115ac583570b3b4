using UnityEngine;

/// <summary>
/// Chest tiers, ordered from the tutorial chest up to legendary.
/// </summary>
public enum ChestType
{
    Tutorial,      // 教学宝箱
    Common,        // 普通宝箱
    Rare,          // 稀有宝箱
    Epic,          // 史诗宝箱
    Legendary,     // 传说宝箱
}
