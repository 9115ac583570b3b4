/*
 * Declares three internal enums, each numbered from zero in listed order.
 */
using UnityEngine;
internal enum ManagerType
{
    Movement, UpgradeCost, WorkingSpeed, LoadExpansion
}

internal enum ManagerRank
{
    Junior, Senior, Executive
}

internal enum ManagerGender
{
    Male, Female
}
