/*
 * Holds a per-level warehouse record and the scene's startup logic. Awake sets up language data.
 * Start does first-run setup and then refreshes the store, elevator and warehouse manager lists.
 * CleanUp resets the language data and each data-manager singleton.
 */
using UnityEngine;

public class WarehouseLevelData
{
    public BigNum upgradeCash;
    public BigNum totalExtraction;
    public BigNum transporters;
    public BigNum loadPerTansporter;
    public BigNum loadingSpeed;
    public BigNum walkingSpeed;
}

public class GameManager : MonoBehaviour
{
    public static bool isTestMode = false;
    void Awake()
    {
        Language.Init();
    }
    void Start()
    {
        // This block runs on every start until the open_first_store guide counts as finished, not
        // just once; only the guide's ready flag is set here.
        if (!DataManager.Instance.IsGuideFinish(GUIDE_TYPE.open_first_store))
        {
            DataManager.Instance.SetGuideReady(GUIDE_TYPE.open_first_store, true);
            Language.InitOnlyOnce();
            BaseSingleton<CollectibleModel>.Instance.InitOnce();
            UIMenu.InitPageIndex();
        }

        StoreManagerModel.Instance.RefreshList(); 
        ElevatorManagerModel.Instance.RefreshList(); 
        WarehouseManagerModel.Instance.RefreshList();
        SystemNotify.Instance.Init();
    }
    void Update()
    {
    }

    /// <summary>
    /// Resets the static and singleton state listed below, with DataManager last.
    /// </summary>
    public static void CleanUp()
    {
        Language.CleanUp();
        BoosterDataManager.Instance.CleanUp();
        ElevatorDataManager.Instance.CleanUp();
        DataMangagerStore.Instance.CleanUp();
        TimeManager.Instance.CleanUp();
        WarehouseDataManager.Instance.CleanUp();
        UIManager.Instance.CleanUp();
        DataManager.Instance.CleanUp();
    }
}
