/*
 * Computes the idle income rate as one tenth of the lowest of the warehouse, elevator and
 * floor-store extraction rates. It shows that rate scaled by boosters, and saves the unscaled rate
 * with a timestamp through DataManager and TimeManager. A refresh runs once at start, on every
 * output-change event and once per second.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 放置类钱币效果
/// IdleCash 0/s
/// </summary>
public class IdleCash : MonoBehaviour
{
    public Text text;
    /// <summary>
    /// Holds the unscaled rate; RefreshContent must set it before UpdateIdleDataAndTime saves it.
    /// </summary>
    public static BigNum idleCash;
    public WarehouseController warehouseController;
    public ElevatorController elevatorController;
    public FloorStoreOpenMananger floorStoreOpenMananger;

    // Use this for initialization
    void Start()
    {
        DataManager.Instance.outputChangeAction += OutputHasChanged;
        RefreshContent();
        InvokeRepeating("OutputHasChanged", 1, 1);

    }

    private void RefreshContent()
    {
        idleCash = GetCurrentIdleCash();

        float times = WareHouseBoosters.totalTimes;
        if (UIIdleCashOffer.Is2xIncome())
        {
            times *= 2f;
        }
        // Example: extractions of 500, 300 and 800 give 30; a totalTimes of 1.5 with 2x income
        // shows 90/s, while 30 is what gets stored.
        text.text = "" + (idleCash * times).GetString() + "/s";
    }

    private void OutputHasChanged()
    {
        RefreshContent();
        UpdateIdleDataAndTime(idleCash);
    }

    private BigNum GetCurrentIdleCash()
    {
        BigNum warehouseTotalCash = warehouseController.GetCurrentExtraction();
        BigNum elevatorTotalCash = elevatorController.GetCurrentExtraction();
        BigNum floorStoreTotalCash = floorStoreOpenMananger.GetCurrentExtraction();

        BigNum minValue = warehouseTotalCash;
        if (elevatorTotalCash < warehouseTotalCash)
        {
            minValue = elevatorTotalCash;
        }
        if (floorStoreTotalCash < minValue)
        {
            minValue = floorStoreTotalCash;
        }
        return minValue / 10f;
    }

    public void UpdateIdleDataAndTime(BigNum idleCash)
    {
        int cashTypeIndex = DataManager.Instance.GetCurrentCashType();
        int curBuildIndex = DataManager.Instance.GetCurrentBuilding();
        DataManager.Instance.SetIdleCash(cashTypeIndex, curBuildIndex, idleCash);
        TimeManager.Instance.SetLeftBuidingDeltaTime(cashTypeIndex, curBuildIndex);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
