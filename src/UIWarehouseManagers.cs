/*
 * Panel for hiring warehouse managers and listing them by boost type for the layer held in the
 * static layer field. OnEnter subscribes RefreshContent to cash changes and ManagerInfoChange to
 * WarehouseManagerModel.actionChanged, and OnExit removes both. RefreshContent rebuilds everything
 * from the model: the hire price and button state, the card of the manager assigned to the layer,
 * and five scroll lists of ManagerInfo items, one per tab. A hire spends cash, creates a manager
 * through the model and marks it, so the next refresh pulses it and scrolls its list to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIWarehouseManagers : BasePanel
{
    /// <summary>
    /// Static, so it must be set before the panel refreshes; GetManager and NewManager both use it
    /// to pick the layer.
    /// </summary>
    public static int layer;

    public GameObject objTopAssignedManager;
    public ManagerInfo mngrInfoAssigned;

    public GameObject objAllInOne;
    public GameObject objSeparated;

    public ToggleGroup toggleGroup;

    public GameObject[] toggleViews;
    public Toggle[] toggles;
    public RectTransform[] transformContent;

    /// <summary>
    /// Five parallel arrays indexed by tab: the item objects, the model lists they show, and the
    /// content transforms they sit under.
    /// </summary>
    private List<GameObject>[] listScrollItems;
    private List<BoostManager>[] listBoostManagers;

    private WarehouseManagerModel dataMngr;

    /// <summary>
    /// Raised after every model change and whenever the assigned manager card goes from hidden to
    /// shown, so listeners hear of both.
    /// </summary>
    public static UnityAction actionNewManager;

    public Text textPrice;

    public Button buttonHire;

    /// <summary>
    /// Set only by a successful hire and cleared at the end of RefreshContent, so the focus and
    /// scroll happen once.
    /// </summary>
    BoostManager newHiredBoostmanager;

    private int currentToggle;


    public override void OnEnter()
    {
        base.OnEnter();
        dataMngr = WarehouseManagerModel.Instance;

        //Init List array
        if (listScrollItems == null)
        {
            // Created on the first OnEnter only; after that the lists live as long as the panel
            // and are emptied, not recreated, on each refresh.
            listScrollItems = new List<GameObject>[5];
            for (int i = 0; i < 5; i++)
            {
                listScrollItems[i] = new List<GameObject>();
            }
            // The entries are filled in RefreshContent before they are used.
            listBoostManagers = new List<BoostManager>[5];
        }

        DataManager.Instance.cashChangeAction += RefreshContent;
        WarehouseManagerModel.actionChanged += ManagerInfoChange;

        RefreshContent();
    }


    /// <summary>
    /// A model change refreshes the panel first, then forwards the notice.
    /// </summary>
    private void ManagerInfoChange()
    {
        RefreshContent();

        if (actionNewManager != null)
        {
            actionNewManager();
        }
    }

    private GameObject AddManagerInfo(Transform transform, BoostManager bm)
    {
        // Each entry is a fresh instance of the UIPanel/ManagerInfo prefab, parented without
        // keeping its world position so it takes the scroll layout.
        GameObject itemManagerInfo = Instantiate(Resources.Load("UIPanel/ManagerInfo")) as GameObject;
        itemManagerInfo.transform.SetParent(transform, false);
        itemManagerInfo.name = "ManagerInfo";
        ManagerInfo info = itemManagerInfo.GetComponent<ManagerInfo>();
        info.SetManager(bm, ManagerDepartment.warehouse);
        
        return itemManagerInfo;
    }

    public void OnButtonHireManagerTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        SystemPorting.SendProgress("6_2");
        // The price is the manager table entry at the current hire index, reduced by the research
        // percentage. Example: base 1000 with 20% research gives researchPercentage 0.2 and a
        // price of 800.
        // RefreshContent repeats this formula, so the displayed price and the charged price only
        // agree while both copies stay identical.
        string managerPrice = DataUtil.managerData[dataMngr.GetCurrentManagerIndex(), 0];
        int researchLevel = ResearchModel.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 2);
        float researchPercentage = ResearchModel.Instance.GetUpgradePercentage((int)ResearchType.Red, 2, researchLevel) / 100f;
        BigNum cost = new BigNum(managerPrice) * (1 - researchPercentage);
        if (DataManager.Instance.SpendCurrentCash(cost))
        {
            // The price paid is stored on the manager as its display string.
            BoostManager bm = dataMngr.NewManager(layer, cost.GetStringForShow());
            newHiredBoostmanager = bm;

            // Turns on the toggle whose index equals the new manager's type and turns the others
            // off.
            for (int i = 0; i < 5; i++)
            {
                if (i == bm.Type)
                {
                    toggles[i].isOn = true;
                }
                else
                {
                    toggles[i].isOn = false;
                }
            }

            // NewManager does not raise actionChanged, so the panel has to refresh itself here to
            // show the new manager.
            RefreshContent();
        }
        else
        {
            // A failed spend changes nothing and opens the tips panel with language string 100.
            UITips.contentString = MultiLanguage.GetLanguageStringById(100);
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }

    }

    public override void OnExit()
    {
        base.OnExit();

        WarehouseManagerModel.actionChanged -= ManagerInfoChange;
        DataManager.Instance.cashChangeAction -= RefreshContent;
    }

    public void OnToggleValueChanged(bool value)
    {
        // Only the first toggle that is on decides the tab; a name missing from the switch leaves
        // currentToggle as it was.
        IEnumerable<Toggle> activeToggles = toggleGroup.ActiveToggles();
        AudioManager.Instance.PlayEffect("toggle_change");
        foreach (Toggle t in activeToggles)
        {
            if (t.isOn)
            {
                switch (t.name)
                {
                    case "ToggleWalking":
                        currentToggle = 0;
                        break;
                    case "ToggleLoadingSpeed":
                        currentToggle = 1;
                        break;
                    case "ToggleLoadingExpansion":
                        currentToggle = 2;
                        break;
                    case "ToggleCost":
                        currentToggle = 3;
                        break;
                    case "ToggleSuper":
                        currentToggle = 4;
                        break;
                    default:
                        break;
                }

                break;
            }
        }

        // Shows the chosen view and hides the other four.
        for (int i = 0; i < 5; i++)
        {
            if (i == currentToggle)
            {
                toggleViews[i].SetActive(true);
            }
            else
            {
                toggleViews[i].SetActive(false);
            }
        }
    }

    public void ClearScrollViews()
    {
        for (int j = 0; j < 5; j++)
        {
            // Destroying the objects and clearing the lists together keeps them in step.
            // RefreshContent calls this before filling, so every refresh builds its entries again.
            foreach (GameObject item in listScrollItems[j])
            {
                Destroy(item);
            }
            listScrollItems[j].Clear();
        }
    }

    public void ItemFocus(Transform transform)
    {
        Sequence seq = DOTween.Sequence();
        // A pulse: the item grows to 1.05 times its size over 0.3 seconds, then returns to 1 over
        // another 0.3.
        seq.Append(transform.DOScale(1.05f, 0.3f));
        seq.Append(transform.DOScale(1f, 0.3f));
    }


    public override void RefreshContent()
    {
        base.RefreshContent();

        string managerPrice = DataUtil.managerData[dataMngr.GetCurrentManagerIndex(), 0];
        int researchLevel = ResearchModel.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 2);
        float researchPercentage = ResearchModel.Instance.GetUpgradePercentage((int)ResearchType.Red, 2, researchLevel) / 100f;
        BigNum cost = new BigNum(managerPrice) * (1 - researchPercentage);
        textPrice.text = cost.GetStringForShow();

        // The price turns white and the hire button enables when current cash covers the cost;
        // otherwise the price is red and the button disabled.
        if (DataManager.Instance.GetCurrentCash() >= cost)
        {
            buttonHire.interactable = true;
            textPrice.color = new Color(1, 1, 1);
        }
        else
        {
            buttonHire.interactable = false;
            textPrice.color = new Color(1, 0, 0);
        }

        //Assigned manager
        BoostManager bm = dataMngr.GetManager(layer);

        // With no manager on the layer, the top card is hidden.
        if (bm != null)
        {
            // The pulse and notice fire only when the card was hidden before. That includes the
            // first refresh after opening if the card was left hidden.
            if (!objTopAssignedManager.activeSelf)
            {
                ItemFocus(objTopAssignedManager.transform);

                if (actionNewManager != null)
                {
                    actionNewManager();
                }
            }


            objTopAssignedManager.SetActive(true);
            mngrInfoAssigned.SetManager(bm, ManagerDepartment.warehouse);
        }
        else
        {
            objTopAssignedManager.SetActive(false);
        }

        //Unassigned scrollview
        int unused = dataMngr.GetUnuseManagerCount();
        // Nine unassigned managers use the all-in-one layout; ten or more use the separated one.
        if (unused < 10)
        {
            objAllInOne.SetActive(true);
            objSeparated.SetActive(false);
        }
        else
        {
            objAllInOne.SetActive(false);
            objSeparated.SetActive(true);
        }

        ClearScrollViews();

        //Show only one tab (manager section) at a time
        for (int i = 0; i < 5; i++)
        {
            if (i == currentToggle)
            {
                toggleViews[i].SetActive(true);
            }
            else
            {
                toggleViews[i].SetActive(false);
            }
        }

        //Get the appropriate manager list
        listBoostManagers[0] = dataMngr.boostManagerUnused;
        // These are taken from the model on every refresh because RefreshList replaces
        // boostManagerUnused with a new list, so a kept reference would go stale.
        listBoostManagers[1] = dataMngr.boostManagerWalking;
        listBoostManagers[2] = dataMngr.boostManagerLoadingSpeed;
        listBoostManagers[3] = dataMngr.boostManagerLoadingExpansion;
        listBoostManagers[4] = dataMngr.boostManagerUpgradeCost;

        //Create and/or update the manager list entries
        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < listBoostManagers[j].Count; i++)
            {
                // The unassigned tab lists at most ten entries, indexes 0 to 9.
                if (j == 0 && i > 9)
                {
                    break;
                }
                BoostManager bm1 = listBoostManagers[j][i];

                // Existing items are updated in place, and anything beyond them gets a new prefab
                // instance.
                if (i < listScrollItems[j].Count)
                {
                    listScrollItems[j][i].GetComponent<ManagerInfo>().SetManager(bm1, ManagerDepartment.warehouse);
                }
                else
                {
                    GameObject itemManagerInfo = AddManagerInfo(transformContent[j], bm1);
                    listScrollItems[j].Add(itemManagerInfo);
                }

                //After assigning the manager to its chosen section, focus on the created item in the scrollview.
                if (newHiredBoostmanager == bm1)
                {
                    ItemFocus(listScrollItems[j][i].transform);

                    float count = listBoostManagers[j].Count;
                    float height = transformContent[j].sizeDelta.y;
                    if (j == 0)
                    {
                        // Tab 0 adds 490 to the content height and the other tabs add 423, before
                        // the scroll position is scaled.
                        height += 490;
                    }
                    else
                    {
                        height += 423;
                    }

                    // Lists with fewer than 3 entries do not scroll. Otherwise the content moves
                    // by i / (count - 1) of that height over 0.3 seconds; for example, item 2 of 5
                    // in a 1000-high tab gives 0.5 × 1423 = 711.5.
                    if (count >= 3)
                    {
                        float tempIndex = Mathf.Max(0, i);
                        float tempPercent = tempIndex / (count - 1);
                        float moveY = tempPercent * height;
                        transformContent[j].DOLocalMoveY(moveY, 0.3f).SetEase(Ease.OutCubic);
                    }
                }
            }
        }

        // Cleared even if the hired manager was not found in any list, so it never carries over to
        // a later refresh.
        newHiredBoostmanager = null;
    }
}
