/*
 * Shows one boost manager in a UI card for the floor, warehouse or elevator department. SetManager
 * stores the manager and department, and RefreshContent fills in the name, the rank colour, a
 * newly loaded Spine head, the boost icon and an effect text whose research bonus depends on the
 * department. RefreshBoostStatus runs at once and then every second from Start; it shows the boost
 * countdown, the cooldown countdown or the ready state, and sets whether the boost button can be
 * pressed. The assign, unassign, boost and sell buttons call the model class for the card's
 * department.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class ManagerInfo : MonoBehaviour {
    public Text textName;
    public Text textRank;
    public Image iconMask;
    public Image imageBoost;
    public Text effectTime;
    public Text effectContent;
    public GameObject objLine;
    public GameObject objButtonSell;
    public Button buttonBoost;
    public SkeletonGraphic sgHead;
    public GameObject objAssign;
    public GameObject objUnassign;
    public Sprite[] boostSprites;
    public Sprite[] boostSpritesForEandW;
    public Slider slider;
    public Image sliderFillImage;
    public Text textBoost;
    /// <summary>
    /// The shown manager; this card writes its LeftBoostTime and LeftFreezTime directly.
    /// </summary>
    public BoostManager boostManager;
    /// <summary>
    /// Set from AssignedPos in RefreshContent; in the ready state, only an assigned manager can
    /// start a boost.
    /// </summary>
    public bool isManagerPanelAssigned;
    private ManagerDepartment department;

    /// <summary>
    /// The department defaults to floor; a null manager leaves the card unchanged.
    /// </summary>
    public void SetManager(BoostManager bm, ManagerDepartment d=ManagerDepartment.floor)
    {
        department = d;
        boostManager = bm;
        RefreshContent();
    }

    void RefreshContent()
    {
        if (boostManager != null)
        {
            // AssignedPos -1 marks a manager that is not placed.
            if (boostManager.AssignedPos >= 0)
            {
                isManagerPanelAssigned = true;
            } else
            {
                isManagerPanelAssigned = false;
            }

            if (isManagerPanelAssigned)
            {
                objLine.SetActive(false);
                objButtonSell.SetActive(false);
                buttonBoost.interactable = true;
                objAssign.SetActive(false);
                objUnassign.SetActive(true);
            } else
            {
                objLine.SetActive(true);
                objButtonSell.SetActive(true);
                buttonBoost.interactable = false;
                objAssign.SetActive(true);
                objUnassign.SetActive(false);
            }
            // Name ids are laid out as 30 per gender: Gender 1 with NameIdx 5 reads id 155. Rank
            // text comes from id 182 plus Rank.
            textName.text = MultiLanguage.GetLanguageStringById(120 + boostManager.NameIdx + boostManager.Gender * 30);
            textRank.text = MultiLanguage.GetLanguageStringById(182 + boostManager.Rank);
            // Indexed by Rank, so only ranks 0 to 2 have a colour.
            Color[] rankColors = new Color[3]{ new Color32(8, 215, 247, 255), 
                new Color32(90, 219, 57, 255), 
                new Color32(255, 212, 47, 255)
            };
            textRank.color = rankColors[boostManager.Rank];
            iconMask.color = rankColors[boostManager.Rank];
            // Prefab number is Gender * 3 + Rank + 1: Gender 0 with Rank 0 loads sgManager1, and
            // Gender 1 with Rank 2 loads sgManager6. The new head takes the old head's parent and
            // the old head is destroyed, so repeated refreshes replace the head instead of
            // stacking heads.
            GameObject spineHead = Instantiate(Resources.Load("UIPanel/sgManager" + (boostManager.Gender * 3 + boostManager.Rank + 1))) as GameObject;
            spineHead.transform.SetParent(sgHead.gameObject.transform.parent, false);
            spineHead.name = "sgManager";
            Destroy(sgHead.gameObject);
            sgHead = spineHead.GetComponent<SkeletonGraphic>();
            sgHead.AnimationState.SetAnimation(0, "standy", true);




            // department
            if (department == ManagerDepartment.floor)
            {
                // On the floor only Types 0 to 2 set effect text, so a Type 3 manager keeps the
                // previous text. The ResearchTypeTea4 bonus applies to Type 1.
                imageBoost.sprite = boostSprites[boostManager.Type];
                // effect content
                int research_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea4);
                float research_ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea4, research_lvl) / 100;
                switch (boostManager.Type)
                {
                    case 0:
                        effectContent.text = boostManager.BoostEffect / 100 + "x " + MultiLanguage.GetLanguageStringById(24);
                        break;
                    case 1:
                        effectContent.text = boostManager.BoostEffect / 100 * (1f + research_ratio) + "x " + MultiLanguage.GetLanguageStringById(33);
                        break;
                    case 2:
                        effectContent.text = "-" + (100 - boostManager.BoostEffect) + "% " + MultiLanguage.GetLanguageStringById(186);
                        break;
                }
            } else if (department == ManagerDepartment.warehouse)
            {
                // The warehouse applies the ResearchTypeTea1 bonus to Type 0 only.
                imageBoost.sprite = boostSpritesForEandW[boostManager.Type];
                int study_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea1);
                float ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea1, study_lvl) / 100;
                switch (boostManager.Type)
                {
                    case 0:
                        effectContent.text = boostManager.BoostEffect / 100 * (1f + ratio) + "x " + MultiLanguage.GetLanguageStringById(24);
                        break;
                    case 1:
                        effectContent.text = boostManager.BoostEffect / 100 + "x " + MultiLanguage.GetLanguageStringById(25);
                        break;
                    case 2:
                        effectContent.text = boostManager.BoostEffect / 100 + "x " + MultiLanguage.GetLanguageStringById(23);
                        break;
                    case 3:
                        effectContent.text = "-" + (100 - boostManager.BoostEffect) + "% " + MultiLanguage.GetLanguageStringById(186);
                        break;
                }
            } else if (department == ManagerDepartment.elevator)
            {
                // The elevator uses ResearchTypeTea3 for Type 1 and ResearchTypeTea5 for Type 0,
                // the same research that ElevatorManagerModel's boost getters use.
                imageBoost.sprite = boostSpritesForEandW[boostManager.Type];
                int study_lvl1 = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea3);
                float ratio1 = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea3, study_lvl1) / 100;
                int study_lvl3 = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea5);
                float ratio3 = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea5, study_lvl3) / 100;
                switch (boostManager.Type)
                {
                    case 0:
                        effectContent.text = boostManager.BoostEffect / 100 * (1f + ratio3) + "x " + MultiLanguage.GetLanguageStringById(24);
                        break;
                    case 1:
                        effectContent.text = boostManager.BoostEffect / 100 * (1f + ratio1) + "x " + MultiLanguage.GetLanguageStringById(25);
                        break;
                    case 2:
                        effectContent.text = boostManager.BoostEffect / 100 + "x " + MultiLanguage.GetLanguageStringById(23);
                        break;
                    case 3:
                        // For Type 3 an effect of 30 shows "-70%", which matches the 0.3
                        // multiplier from GetCostBoostEffect.
                        effectContent.text = "-" + (100 - boostManager.BoostEffect) + "% " + MultiLanguage.GetLanguageStringById(186);
                        break;
                }
            }

            RefreshBoostStatus();
        }



    }

    /// <summary>
    /// There are three states: boosting while LeftBoostTime is above 0, cooling while LeftFreezTime
    /// is above 0, and ready otherwise. In the warehouse the ResearchTypeTea6 bonus lengthens the
    /// boost, and the slider divides by that same longer length.
    /// </summary>
    public void RefreshBoostStatus()
    {
        int study_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea6);
        float ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea6, study_lvl) / 100;
        if (boostManager.LeftBoostTime > 0)
        {
            slider.gameObject.SetActive(true);
            if (department == ManagerDepartment.warehouse)
            {
                slider.value = boostManager.LeftBoostTime / (boostManager.BoostTime * (1f + ratio));
            } else
            {
                slider.value = boostManager.LeftBoostTime / boostManager.BoostTime;
            }
            textBoost.gameObject.SetActive(false);
            effectTime.text = MultiLanguage.GetLanguageStringById(185) + " " + Utility.GetTimeSting(boostManager.LeftBoostTime, false);
            sliderFillImage.color = new Color32(255, 243, 73, 255);
            effectContent.color = new Color32(255, 243, 73, 255);
            buttonBoost.interactable = false;
            if (boostManager.LeftBoostTime <= 0) {
                boostManager.LeftFreezTime = boostManager.FreezTime;
            }
            // An unplaced manager that still has boost time loses it and starts a full cooldown.
            if (boostManager.AssignedPos < 0) {
                boostManager.LeftFreezTime = boostManager.FreezTime;
                boostManager.LeftBoostTime = 0;
            }
        } else if (boostManager.LeftFreezTime > 0)
        {
            // Here cooldown counts down only for unplaced managers, by one per call, which is one
            // per second under InvokeRepeating.
            if (boostManager.AssignedPos < 0) {
                boostManager.LeftFreezTime--;
                if (boostManager.LeftFreezTime < 0) {
                    boostManager.LeftFreezTime = 0;
                }
            }
            slider.gameObject.SetActive(true);
            slider.value = boostManager.LeftFreezTime / boostManager.FreezTime;
            textBoost.gameObject.SetActive(false);
            effectTime.text = MultiLanguage.GetLanguageStringById(198) + " " + Utility.GetTimeSting(boostManager.LeftFreezTime, false);
            sliderFillImage.color = new Color(0.5f, 0.5f, 0.5f);
            effectContent.color = new Color(0.5f, 0.5f, 0.5f);
            buttonBoost.interactable = false;
        } else
        {
            slider.gameObject.SetActive(false);
            textBoost.gameObject.SetActive(true);
            if (department == ManagerDepartment.warehouse)
            {
                // The ready state shows the full boost length in minutes, so 600 s reads "10m"
                // outside the warehouse.
                effectTime.text = MultiLanguage.GetLanguageStringById(185) + " " + boostManager.BoostTime * (1f + ratio) / 60 + "m";
            } else
            {
                effectTime.text = MultiLanguage.GetLanguageStringById(185) + " " + boostManager.BoostTime / 60 + "m";
            }
            effectContent.color = new Color(1f, 1f, 1f);
            if (isManagerPanelAssigned)
            {
                buttonBoost.interactable = true;
            } else
            {
                buttonBoost.interactable = false;
            }
        }
    }

    /// <summary>
    /// Sets the full boost time, longer in the warehouse through ResearchTypeTea6, then redraws the
    /// card. It then raises the department model's actionChanged so other listeners pick up the new
    /// boost.
    /// </summary>
    public void OnButtonDoBoostTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("manager_speed_up");
        int study_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea6);
        float ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea6, study_lvl) / 100;
        if (department == ManagerDepartment.warehouse)
        {
            boostManager.LeftBoostTime = boostManager.BoostTime * (1 + ratio);
        } else
        {
            boostManager.LeftBoostTime = boostManager.BoostTime;
        }
        RefreshBoostStatus();

        // refresh boost sign
        switch (department)
        {
            case ManagerDepartment.floor:
                if (StoreManagerModel.actionChanged != null)
                {
                    StoreManagerModel.actionChanged();
                }
                break;
            case ManagerDepartment.elevator:
                if (ElevatorManagerModel.actionChanged != null)
                {
                    ElevatorManagerModel.actionChanged();
                }
                break;
            case ManagerDepartment.warehouse:
                if (WarehouseManagerModel.actionChanged != null)
                {
                    WarehouseManagerModel.actionChanged();
                }
                break;
        }
    }

    /// <summary>
    /// The floor assigns to UIStoreManagers.layer, while the elevator and warehouse use their
    /// default layer 0.
    /// </summary>
    public void OnButtonAssignTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        switch (department)
        {
            case ManagerDepartment.floor:
                StoreManagerModel.Instance.StoreMangagerAssign(boostManager, UIStoreManagers.layer);
                break;
            case ManagerDepartment.elevator:
                ElevatorManagerModel.Instance.MangagerAssign(boostManager);
                break;
            case ManagerDepartment.warehouse:
                WarehouseManagerModel.Instance.MangagerAssign(boostManager);
                break;
        }
    }

    public void OnButtonUnAssignTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        switch (department)
        {
            case ManagerDepartment.floor:
                StoreManagerModel.Instance.StoreMangagerUnassign(boostManager);
                break;
            case ManagerDepartment.elevator:
                ElevatorManagerModel.Instance.MangagerUnassign(boostManager);
                break;
            case ManagerDepartment.warehouse:
                WarehouseManagerModel.Instance.MangagerUnassign(boostManager);
                break;
        }
    }

    /// <summary>
    /// Passes the manager and department through static fields on UIStoreManagerSell before opening
    /// that panel, which reads them.
    /// </summary>
    public void OnButtonSellTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIStoreManagerSell.bm = boostManager;
        UIStoreManagerSell.department = department;
        UIManager.Instance.OpenPanel(UIPanelType.UIStoreManagerSell);
    }


    // Use this for initialization
    void Start () {
        // The first call runs at once, then every second; the string must match the method name.
        InvokeRepeating("RefreshBoostStatus", 0f, 1f);
    }
    
    // Update is called once per frame
    void Update () {
    }

    void OnDestroy() {
        // Stops the repeating refresh so it does not outlive the card.
        CancelInvoke("RefreshBoostStatus");
    }
}
