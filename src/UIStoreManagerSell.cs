/*
 * Panel for selling a hired manager. Before opening, the caller must set the static bm and
 * department; OnEnter reads bm without a null check. Selling always credits the current cash type.
 * The full price requires video ad 10, while the half price is paid at once. Either way the
 * manager is removed from the model matching its department, the panel closes and a tip shows the
 * amount received.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIStoreManagerSell : PanelSingleton<UIStoreManagerSell>
{
    public Text textCash;
    public ManagerInfo managerInfo;
    public GameObject[] hideItems;
    public Button buttonBoost;
    /// <summary>
    /// Shared through statics, so only one manager can be offered at a time.
    /// </summary>
    public static BoostManager bm = null;

    public static ManagerDepartment department;

    public override void OnEnter()
    {
        base.OnEnter();

        managerInfo.SetManager(bm, department);

        textCash.text = bm.HiredCash;

        // Every object in hideItems is hidden and the boost button is disabled; this sell view has
        // no boost action.
        for(int i = 0; i < hideItems.Length; i++)
        {
            hideItems[i].SetActive(false);
        }

        buttonBoost.interactable = false;
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public void OnbuttonSell100Taped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        SystemPorting.OpenVideoAd(10);
    }

    /// <summary>
    /// Full-price payout. The manager is only removed for floor, elevator or warehouse; any other
    /// department value still credits the cash.
    /// </summary>
    public void SellFor100()
    {
        DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), new BigNum(bm.HiredCash));

        if(department == ManagerDepartment.floor)
        {
            StoreManagerModel.Instance.StoreMannagerSell(bm);
        }
        else if (department == ManagerDepartment.elevator)
        {
            ElevatorManagerModel.Instance.MannagerSell(bm);
        }
        else if (department == ManagerDepartment.warehouse)
        {
            WarehouseManagerModel.Instance.MannagerSell(bm);
        }
        OnCloseAnimationFinshied();

        // Shows the raw HiredCash string, while the half-price path formats the halved BigNum. bm
        // is still read here after the sell call.
        UITips.contentString = MultiLanguage.GetLanguageStringById(196) + " " + bm.HiredCash;
        UIManager.Instance.OpenPanel(UIPanelType.UITips);
    }

    public void OnbuttonSell50Taped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        // Half of HiredCash is computed as a BigNum and credited before the manager is removed.
        // The same halving is repeated below for the tip text.
        DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), new BigNum(bm.HiredCash) / 2);
        if (department == ManagerDepartment.floor)
        {
            StoreManagerModel.Instance.StoreMannagerSell(bm);
        }
        else if (department == ManagerDepartment.elevator)
        {
            ElevatorManagerModel.Instance.MannagerSell(bm);
        }
        else if (department == ManagerDepartment.warehouse)
        {
            WarehouseManagerModel.Instance.MannagerSell(bm);
        }

        OnCloseAnimationFinshied();

        UITips.contentString = MultiLanguage.GetLanguageStringById(196) + " " + (new BigNum(bm.HiredCash) / 2).GetStringForShow();
        UIManager.Instance.OpenPanel(UIPanelType.UITips);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
