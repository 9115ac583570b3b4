/*
 * States a building moves through, from locked to entered.
 */
using UnityEngine;

public enum BuildingStatus
{
    locked,
    no_enough_cash,
    can_unlock,
    unlocked,
    Open,
    can_enter,
    enter,
};
