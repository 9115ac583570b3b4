
/// <summary>
/// Values count from zero in declaration order, so inserting a member mid-list renumbers every
/// later value, through CowReward.
/// </summary>
public enum UISuccessfullType
{
    Income2xForever,
    Cash,
    Coin,
    Boost2x,
    Boost10x,
    Boost20x,
    GearGreen,
    GearBlue,
    GearRed,
    Idle2xForever,
    CommonChest,
    RareChest,
    EpicChest,
    LegendaryChest,
    StarterPack,
    Boost4x,
    Boost50x,
    Boost5x,
    HolidayOffer,
    FirstPurchase,
    CowReward
}
