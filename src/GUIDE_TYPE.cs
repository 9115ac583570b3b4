
/// <summary>
/// Defines guide values numbered from zero in declaration order, starting at open_first_store.
/// </summary>
public enum GUIDE_TYPE 
{
    open_first_store,
    GUIDE_COLLECT_MONEY,
    GUIDE_UPGRADE_STORE,
    GUIDE_TAP_UPGRADE_BUTTON,
    GUIDE_OPEN_BOOSTER_STORE,
    GUIDE_BUY_FREE_BOOSTER,
    GUIDE_USE_BOOSTER,
    GUIDE_OPEN_VIDIO_BOOST,
}
