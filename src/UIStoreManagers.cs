/*
 * Panel for hiring and browsing store managers for the slot in the static layer field, backed by
 * StoreManagerModel. OnEnter subscribes RefreshContent to cash changes and ManagerInfoChange to
 * StoreManagerModel.actionChanged, and OnExit removes both. RefreshContent prices the next hire,
 * shows the manager in the layer's slot, and rebuilds four scroll lists: all spare managers plus
 * the walking, working and upgrade-cost views. Hiring spends cash, marks the hire guide finished
 * and calls NewStoreManager. Because that call neither reloads nor notifies, the panel refreshes
 * itself afterwards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;

public class UIStoreManagers : BasePanel {
    /// <summary>
    /// Static and shared across instances; RefreshContent reads it as the slot passed to
    /// GetStoreManager and NewStoreManager.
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

    private StoreManagerModel dataMngr;

    public static UnityAction actionNewManager;

    public Text textPrice;
    public Button buttonHire;

    private BoostManager newHiredBoostmanager;

    private int currentToggle;

    public override void OnEnter()
    {
        base.OnEnter();
        dataMngr = StoreManagerModel.Instance;
        // The arrays are allocated once per panel object and survive later entries.
        if (listScrollItems == null)
        {
            listScrollItems = new List<GameObject>[4];
            for (int i = 0; i < 4; i++)
            {
                listScrollItems[i] = new List<GameObject>();
            }

            listBoostManagers = new List<BoostManager>[4];
        }
        // Each subscription here is paired with a removal in OnExit, so repeated entries do not
        // stack handlers.
        DataManager.Instance.cashChangeAction += RefreshContent;
        StoreManagerModel.actionChanged += ManagerInfoChange;
        RefreshContent();
    }

    /// <summary>
    /// Called after sell, assign and unassign in the model; it redraws, then forwards the change to
    /// actionNewManager listeners.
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
        // Each call loads the ManagerInfo prefab and parents it without keeping world position,
        // tagged with ManagerDepartment.floor.
        GameObject obj = Instantiate(Resources.Load("UIPanel/ManagerInfo")) as GameObject;
        obj.transform.SetParent(transform, false);
        obj.name = "ManagerInfo";

        ManagerInfo mngrInfo = obj.GetComponent<ManagerInfo>();
        mngrInfo.SetManager(bm, ManagerDepartment.floor);

        return obj;
    }

    public void OnButtonHireManagerTaped()
    {
        SystemPorting.SendProgress(6);
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // The cost is column 0 of managerData at the store hire counter's row, times one minus the
        // research fraction: 1000 with a percentage of 10 gives 900.
        string price = DataUtil.managerData[dataMngr.GetCurrentStoreManagerIndex(), 0];
        int researchLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 2);
        float researchPercentage = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, 2, researchLevel) / 100.0f;
        BigNum cost = new BigNum(price) * (1 - researchPercentage);
        // If the spend fails, nothing is created and a tip with language string 100 opens instead.
        if (DataManager.Instance.SpendCurrentCash(cost))
        {
            // The guide is marked finished only after a successful spend.
            GuideOpenHireManager.SetFinish();
            BoostManager bm = dataMngr.NewStoreManager(layer, cost.GetStringForShow());
            newHiredBoostmanager = bm;

            // Only the toggle at the new manager's Type index is turned on, which is one of 0 to
            // 2.
            for (int i = 0; i < 4; i++)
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


            // NewStoreManager returns the object now held in the model's lists, so this refresh
            // can match it by reference. When the slot was empty the manager is shown at the top
            // instead.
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
        StoreManagerModel.actionChanged -= ManagerInfoChange;
        DataManager.Instance.cashChangeAction -= RefreshContent;
    }

    // 0: Walking
    // 1: Selling
    // 2: Cost
    // 3: Super

    public void OnToggleValueChanged(bool value)
    {
        // Reads the first toggle that is on and maps its name to a view index; an unknown name
        // keeps the previous index.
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
                    case "ToggleSelling":
                        {
                            currentToggle = 1;
                            break;
                        }
                    case "ToggleCost":
                        {
                            currentToggle = 2;
                            break;
                        }
                    case "ToggleSuper":
                        {
                            currentToggle = 3;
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

        // Shows only the view at currentToggle.
        for (int i = 0; i < 4; i++)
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
        for (int j = 0; j < 4; j++)
        {
            foreach (GameObject go in listScrollItems[j])
            {
                // Destroy is deferred to the end of the frame; the list is cleared at once so no
                // stale items are kept.
                Destroy(go);
            }        

            listScrollItems[j].Clear();
        }
    }

    /// <summary>
    /// Scales the item to 1.05 and back to 1, each step taking 0.3 s.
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

        string price = DataUtil.managerData[dataMngr.GetCurrentStoreManagerIndex(), 0];
        int researchLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 2);
        float researchPercentage = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, 2, researchLevel) / 100.0f;
        BigNum cost = new BigNum(price) * (1 - researchPercentage);
        textPrice.text = cost.GetStringForShow();
        // The hire button is enabled only when current cash covers the discounted cost; otherwise
        // the price shows in red.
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

        BoostManager bmngr = dataMngr.GetStoreManager(layer);
        if (bmngr != null)
        {
            // Pulses and notifies only when the assigned panel changes from hidden to shown, as
            // after hiring into an empty slot.
            if (!objTopAssignedManager.activeSelf)
            {
                ItemFocus(objTopAssignedManager.transform);
                if (actionNewManager != null)
                {
                    actionNewManager();
                }
            }
            objTopAssignedManager.SetActive(true);
            mngrInfoAssigned.SetManager(bmngr, ManagerDepartment.floor);

        }
        else
        {
            objTopAssignedManager.SetActive(false);
        }

        int count = dataMngr.GetUnuseStoreManagerCount();
        // Ten or more spare managers switches to the separated layout with its per-type views.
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

        for (int j = 0; j < 4; j++)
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

        // These are references to the model's own lists, so the panel reads them without copying.
        listBoostManagers[0] = dataMngr.storeBoostManagerUnused;
        listBoostManagers[1] = dataMngr.storeBoostManagerWalking;
        listBoostManagers[2] = dataMngr.storeBoostManagerWorking;
        listBoostManagers[3] = dataMngr.storeBoostManagerUpgradeCost;

        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < listBoostManagers[j].Count; i++)
            {
                // The list in slot 0 stops after its first ten managers.
                if ( j == 0 && i > 9)
                {
                    break;
                }

                BoostManager bm = listBoostManagers[j][i];
                if (i < listScrollItems[j].Count)
                {
                    listScrollItems[j][i].GetComponent<ManagerInfo>().SetManager(bm, ManagerDepartment.floor);
                }
                else
                {
                    GameObject itemManagerInfo = AddManagerInfo(transformContent[j], bm);
                    listScrollItems[j].Add(itemManagerInfo);
                }

                // Reference comparison: only the object returned by NewStoreManager in this panel
                // matches.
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

                    // Scrolls only when the list has at least three items: with 4 items, index 3
                    // and a content height of 600 in slot 0, moveY is 1 × 1090 = 1090.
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
        // Reset so a later refresh does not scroll back to the same manager.
        newHiredBoostmanager = null;
    }
}
