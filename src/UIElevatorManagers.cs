/*
 * Panel for hiring and browsing elevator managers for the slot in the static layer field, backed
 * by ElevatorManagerModel. OnEnter subscribes RefreshContent to cash changes and ManagerInfoChange
 * to the model's actionChanged, and OnExit removes both. RefreshContent prices the next hire,
 * shows the manager assigned to layer, then rebuilds five scroll lists of ManagerInfo items, one
 * per model list. It scrolls to a just-hired manager when one is pending. Hiring spends cash, asks
 * the model for a manager, sets the toggles from its Type and refreshes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;

public class UIElevatorManagers : BasePanel {
    /// <summary>
    /// Static and shared by every instance; RefreshContent, which OnEnter calls, reads it as the
    /// slot to show, so it needs to hold the slot before the panel opens.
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
    /// One list of spawned items per scroll view, matched by index to listBoostManagers and
    /// transformContent.
    /// </summary>
    private List<GameObject>[] listScrollItems;

    private List<BoostManager>[] listBoostManagers;

    private ElevatorManagerModel dataMngr;

    public static UnityAction actionNewManager;

    public Text textPrice;
    public Button buttonHire;

    private BoostManager newHiredBoostmanager;

    private int currentToggle;

    public override void OnEnter()
    {
        base.OnEnter();
        dataMngr = ElevatorManagerModel.Instance;
        // The arrays are built on the first entry only and kept when the panel is entered again.
        if (listScrollItems == null)
        {
            listScrollItems = new List<GameObject>[5];
            for (int i = 0; i < 5; i++)
            {
                listScrollItems[i] = new List<GameObject>();
            }

            listBoostManagers = new List<BoostManager>[5];
        }
        // Each subscription here is paired with a removal in OnExit; without it, every re-entry
        // would add another handler.
        DataManager.Instance.cashChangeAction += RefreshContent;
        ElevatorManagerModel.actionChanged += ManagerInfoChange;
        RefreshContent();
    }

    /// <summary>
    /// Runs on every model change: it redraws the panel, then forwards the change to anyone
    /// listening on actionNewManager.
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
        // The prefab is loaded from Resources on each call; SetParent with false keeps its local
        // layout values instead of its world position.
        GameObject obj = Instantiate(Resources.Load("UIPanel/ManagerInfo")) as GameObject;
        obj.transform.SetParent(transform, false);
        obj.name = "ManagerInfo";

        ManagerInfo mngrInfo = obj.GetComponent<ManagerInfo>();
        mngrInfo.SetManager(bm, ManagerDepartment.elevator);

        return obj;
    }

    public void OnButtonHireManagerTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        SystemPorting.SendProgress("6_1");



        // The price is column 0 of managerData at the hire counter's row, reduced by the research
        // fraction: a percentage of 20 makes the cost 0.8 × price.
        string price = DataUtil.managerData[dataMngr.GetCurrentManagerIndex(), 0];
        int researchLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 2);
        float researchPercentage = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, 2, researchLevel) / 100.0f;
        BigNum cost = new BigNum(price) * (1 - researchPercentage);

        // On failure no manager is made, and a tip panel opens with language string 100.
        if (DataManager.Instance.SpendCurrentCash(cost))
        {
            BoostManager bm = dataMngr.NewManager(layer, cost.GetStringForShow());
            newHiredBoostmanager = bm;

            // Turns on only the toggle whose index equals the new manager's Type.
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

            // newHiredBoostmanager is set before this refresh, so the refresh can find, pulse and
            // scroll to the new item.
            RefreshContent();
        }
        else
        {
            UITips.contentString = MultiLanguage.GetLanguageStringById(100);
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        ElevatorManagerModel.actionChanged -= ManagerInfoChange;
        DataManager.Instance.cashChangeAction -= RefreshContent;
    }

    // 0: Walking
    // 1: Loading Speed
    // 2: Loading Expansion
    // 3: Cost
    // 4: Super

    public void OnToggleValueChanged(bool value)
    {
        // Only the first toggle that is on is read; a name not in the switch leaves currentToggle
        // unchanged.
        IEnumerable<Toggle> activeToggles = toggleGroup.ActiveToggles();
        MonoSingleton<AudioManager>.Instance.PlayEffect("toggle_change");
        foreach (Toggle t in activeToggles)
        {
            if (t.isOn)
            {
                switch (t.name)
                {
                    case "ToggleWalking":
                        {
                            currentToggle = 0;
                            break;
                        }
                    case "ToggleLoadingSpeed":
                        {
                            currentToggle = 1;
                            break;
                        }
                    case "ToggleLoadingExpansion":
                        {
                            currentToggle = 2;
                            break;
                        }
                    case "ToggleCost":
                        {
                            currentToggle = 3;
                            break;
                        }
                    case "ToggleSuper":
                        {
                            currentToggle = 4;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                break;
            }
        }

        // Exactly one view stays active, the one at currentToggle.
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
	        foreach (GameObject go in listScrollItems[j])
	        {
	            // Destroy takes effect at the end of the frame; clearing the list right after
	            // drops the references at once.
	            Destroy(go);
	        } 
            listScrollItems[j].Clear();
	    }
	}

    /// <summary>
    /// Pulses the item up to 1.05 scale and back over 0.6 s in total.
    /// </summary>
    public void ItemFocus(Transform transform)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(1.05f, 0.3f));
        seq.Append(transform.DOScale(1f, 0.3f));
    }

    public override void RefreshContent()
    {
        base.RefreshContent();

        string price = DataUtil.managerData[dataMngr.GetCurrentManagerIndex(), 0];
        int researchLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 2);
        float researchPercentage = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, 2, researchLevel) / 100.0f;
        BigNum cost = new BigNum(price) * (1 - researchPercentage);
        textPrice.text = cost.GetStringForShow();
        // Without enough cash, the hire button is disabled and the price turns red.
        if (DataManager.Instance.GetCurrentCash() >= cost)
        {
            buttonHire.interactable = true;
            textPrice.color = new Color(1f, 1, 1);
        }
        else
        {
            buttonHire.interactable = false;
            textPrice.color = new Color(1, 0, 0);
        }

        BoostManager bmngr = dataMngr.GetManager(layer);
        if (bmngr != null)
        {
            // The pulse and the notification fire only when the top panel goes from hidden to
            // shown, not on every refresh.
            if (!objTopAssignedManager.activeSelf)
            {
                ItemFocus(objTopAssignedManager.transform);
                if (actionNewManager != null)
                {
                    actionNewManager();
                }
            }
            objTopAssignedManager.SetActive(true);
            mngrInfoAssigned.SetManager(bmngr, ManagerDepartment.elevator);

        }
        else
        {
            objTopAssignedManager.SetActive(false);
        }

        int count = dataMngr.GetUnuseManagerCount();
        // Fewer than 10 spare managers uses the all-in-one layout; 10 or more switches to the
        // separated one.
        if (count < 10)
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

        for (int j = 0; j < 5; j++)
        {
            if (j == currentToggle)
            {
                toggleViews[j].SetActive(true);
            }
            else
            {
                toggleViews[j].SetActive(false);
            }
        }


        // Slot 0 lists every spare manager; slots 1 to 4 hold the model's per-kind lists.
        listBoostManagers[0] = dataMngr.boostManagerUnused;
        listBoostManagers[1] = dataMngr.boostManagerWalking;
        listBoostManagers[2] = dataMngr.boostManagerLoadingSpeed;
        listBoostManagers[3] = dataMngr.boostManagerLoadingExpansion;
        listBoostManagers[4] = dataMngr.boostManagerUpgradeCost;

        for (int j = 0; j < 5; j++)
        {
            for (int i = 0; i < listBoostManagers[j].Count; i++)
            {
                // The list in slot 0 shows at most its first ten managers, indices 0 to 9.
                if ( j == 0 && i > 9)
                {
                    break;
                }

                BoostManager bm = listBoostManagers[j][i];
                if (i < listScrollItems[j].Count)
                {
                    listScrollItems[j][i].GetComponent<ManagerInfo>().SetManager(bm, ManagerDepartment.elevator);
                }
                else
                {
                    GameObject itemManagerInfo = AddManagerInfo(transformContent[j], bm);
                    listScrollItems[j].Add(itemManagerInfo);
                }

                // Matched by reference, so only the exact object returned by NewManager is
                // focused.
                if (newHiredBoostmanager == bm)
                {
                    ItemFocus(listScrollItems[j][i].transform);
                    float bmCount = listBoostManagers[j].Count;
                    float lastSizeY = transformContent[j].sizeDelta.y;
                    if (j == 0)
                    {
                        lastSizeY += 490;
                    }
                    else
                    {
                        lastSizeY += 423;
                    }

                    // Scrolls in proportion to the item's position: with 5 items, index 2 and a
                    // content height of 1000 in slot 1, moveY is 0.5 × 1423 = 711.5. Lists under
                    // three items do not scroll.
                    if (bmCount >= 3f)
                    {
                        float tempIndex = Mathf.Max(0, i);
                        float tempPercent = tempIndex / (bmCount - 1);
                        float moveY = tempPercent * lastSizeY;
                        transformContent[j].DOLocalMoveY(moveY, 0.3f, false).SetEase(Ease.OutCubic);
                    }
                }
            }
        }
        // Cleared so that later refreshes, such as those from cash changes, do not focus the item
        // again.
        newHiredBoostmanager = null;
    }
}
