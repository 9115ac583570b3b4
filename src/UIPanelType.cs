using Assets.SCripts;

/// <summary>
/// Values are implicit and positional; any stored or serialized panel number changes meaning if a
/// member is inserted before it or the list is reordered.
/// </summary>
public enum UIPanelType
{
    UIUpgradeElevator,
    UIUpgradeFloor,
    UIUpgradeWarehouse,
    UIShopCoins,
    UIPurchaseSuccessful,
    UIAdBoost,
    UIBooster,
    UISetting,
    UILanguage,
    UIRateUs,
    UIMenu,
    UIPrestigeMenu,
    UIPrestige,
    UIPrestigeSuccessful,
    UITips,
    UICollectMenu,
    UIIdleCash,
    UICollectSuccessful,
    UIMoreGames,
    UIIncomeOffer,
    UIDailyDelivery,
    UIPremiumDelibery,
    UIStoreManagers,
    UIStoreManagerSell,
    UISuccessful,
    UIIdleCashOffer,
    UIElevatorManagers,
    UIWarehouseManagers,
    UIExpeditions,
    UIResearch,
    UIDailyLogin,
    UIChestInfo,
    UIChestCommon,
    UIChestRare,
    UIChestEpic,
    UIChestLegendary,
    UIChestResult,
    UIChestOpen,
    UIStartPack,
    UIHelp,
    UIHolidayOffer,
    UITipsBottom,
    UICowVideo
}
