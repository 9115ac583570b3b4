/*
 * Holds warehouse managers in two persisted lists. In boostManagerInUse, each manager sits on a
 * layer given by AssignedPos; boostManagerUnused holds the rest, with four per-type lists derived
 * from it. Sell, assign and unassign edit the lists, sort them by rank, write them to disk, reload
 * them through RefreshList, then raise actionChanged. NewManager builds a random manager and puts
 * it on the layer if that is empty, otherwise into the unused lists; it saves without reloading or
 * raising the event. The boost getters turn the layer's manager into a multiplier.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Events;

public class WarehouseManagerModel
{
    /// <summary>
    /// Every unassigned manager; RefreshList replaces this list object on each reload.
    /// </summary>
    public List<BoostManager> boostManagerUnused;
    /// <summary>
    /// Assigned managers, matched to layers by AssignedPos.
    /// </summary>
    private List<BoostManager> boostManagerInUse;

    /// <summary>
    /// Views of the unassigned managers by type 0 to 3, cleared and refilled in place, so
    /// references to them stay valid.
    /// </summary>
    public List<BoostManager> boostManagerWalking;
    public List<BoostManager> boostManagerLoadingSpeed;
    public List<BoostManager> boostManagerLoadingExpansion;

    public List<BoostManager> boostManagerUpgradeCost;

    private static WarehouseManagerModel _instance;

    /// <summary>
    /// Static; raised after sell, assign and unassign, but not after NewManager.
    /// </summary>
    public static UnityAction actionChanged;

    private WarehouseManagerModel()
    {
        // These must exist before RefreshList runs, because it clears them.
        boostManagerWalking = new List<BoostManager>();
        boostManagerLoadingSpeed = new List<BoostManager>();
        boostManagerLoadingExpansion = new List<BoostManager>();
        boostManagerUpgradeCost = new List<BoostManager>();

        RefreshList();
    }

    public static WarehouseManagerModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new WarehouseManagerModel();
            }
            return _instance;
        }
    }

    public void AddFirstManager()
    {
        // Hires onto layer 0 with hired cash "100"; if layer 0 is occupied, the manager goes to
        // the unassigned lists instead.
        NewManager(0, "100");
    }

    public void RefreshList()
    {
        // A missing or unreadable file yields null, so the list starts empty.
        boostManagerUnused = ManagerDeserialize("unsued");
        if (boostManagerUnused == null)
        {
            boostManagerUnused = new List<BoostManager>();
        }

        boostManagerWalking.Clear();
        boostManagerLoadingSpeed.Clear();
        boostManagerLoadingExpansion.Clear();
        boostManagerUpgradeCost.Clear();

        for (int i = 0; i < boostManagerUnused.Count; i++)
        {
            // Types outside 0 to 3 stay in the unused list without a per-type view.
            switch (boostManagerUnused[i].Type)
            {
                case 0:
                    boostManagerWalking.Add(boostManagerUnused[i]);
                    break;
                case 1:
                    boostManagerLoadingSpeed.Add(boostManagerUnused[i]);
                    break;
                case 2:
                    boostManagerLoadingExpansion.Add(boostManagerUnused[i]);
                    break;
                case 3:
                    boostManagerUpgradeCost.Add(boostManagerUnused[i]);
                    break;
            }
        }

        boostManagerInUse = ManagerDeserialize("inuse");
        if (boostManagerInUse == null)
        {
            boostManagerInUse = new List<BoostManager>();
        }
    }

    private int SortList(BoostManager a, BoostManager b)
    {
        // Sorts by Rank descending, so rank 2 comes before 1 and 0. List.Sort is not stable, so
        // managers of equal rank may change order.
        if (a.Rank < b.Rank)
        {
            return 1;
        }
        else if (a.Rank > b.Rank)
        {
            return -1;
        }
        return 0;
    }

    public int GetCurrentManagerIndex()
    {
        // The counter is kept per save through the suffix from GetPrefsAddString and starts at 0.
        // It selects the manager price row and becomes each new manager's Id.
        return PlayerPrefs.GetInt("Warehouse_manager_index" + DataManager.Instance.GetPrefsAddString(), 0);
    }

    public void CurrentManagerIndexMoveNext()
    {
        int index = GetCurrentManagerIndex();
        // index += 1 yields the incremented value, so the stored counter rises by exactly one.
        PlayerPrefs.SetInt("Warehouse_manager_index" + DataManager.Instance.GetPrefsAddString(), index += 1);
    }

    public void MannagerSell(BoostManager bm)
    {
        for (int i = 0; i < boostManagerUnused.Count; i++)
        {
            // Matches by Id and removes the first hit only. The in-use list is untouched, and the
            // save and notice happen even if nothing matched.
            if (boostManagerUnused[i].Id == bm.Id)
            {
                boostManagerUnused.Remove(boostManagerUnused[i]);
                break;
            }
        }

        boostManagerUnused.Sort(SortList);
        ManagerSerialize(boostManagerUnused, "unsued");
        RefreshList();

        if (actionChanged != null)
        {
            actionChanged();
        }
    }

    public void MangagerAssign(BoostManager bm, int layer = 0)
    {
        for (int i = 0; i < boostManagerUnused.Count; i++)
        {
            if (boostManagerUnused[i].Id == bm.Id)
            {
                boostManagerUnused.Remove(boostManagerUnused[i]);
            }
        }

        // Any manager already on this layer moves back to the unused list with AssignedPos -1
        // before bm is added, so a layer holds one manager.
        bm.AssignedPos = layer;

        for (int j = 0; j < boostManagerInUse.Count; j++)
        {
            if (boostManagerInUse[j].AssignedPos == layer)
            {
                boostManagerInUse[j].AssignedPos = -1;
                boostManagerUnused.Add(boostManagerInUse[j]);
                boostManagerInUse.Remove(boostManagerInUse[j]);
            }
        }

        boostManagerInUse.Add(bm);

        boostManagerUnused.Sort(SortList);
        boostManagerInUse.Sort(SortList);

        // Both lists are written and then read back, so the per-type views match the stored state.
        ManagerSerialize(boostManagerUnused, "unsued");
        ManagerSerialize(boostManagerInUse, "inuse");
        RefreshList();


        if (actionChanged != null)
        {
            actionChanged();
        }
    }

    public void MangagerUnassign(BoostManager bm)
    {
        for (int i = 0; i < boostManagerInUse.Count; i++)
        {
            if (boostManagerInUse[i].Id == bm.Id)
            {
                boostManagerInUse.Remove(boostManagerInUse[i]);
            }
        }

        // -1 marks a manager that is not assigned to any layer.
        bm.AssignedPos = -1;
        boostManagerUnused.Add(bm);

        boostManagerUnused.Sort(SortList);
        boostManagerInUse.Sort(SortList);

        ManagerSerialize(boostManagerUnused, "unsued");
        ManagerSerialize(boostManagerInUse, "inuse");
        RefreshList();

        if (actionChanged != null)
        {
            actionChanged();
        }
    }

    public BoostManager GetUnuseManager(int index)
    {
        BoostManager bm = null;
        // Returns null when index is past the end of the list.
        if (index < boostManagerUnused.Count)
        {
            bm = boostManagerUnused[index];
        }
        return bm;
    }

    public float GetCostBoostEffect(int layer = 0)
    {
        float costBoost = 1f;

        BoostManager bm = GetManager(layer);

        if (bm != null)
        {
            // A manager counts only while LeftBoostTime is positive and its type matches;
            // otherwise 1 is returned, leaving the value unchanged. For example, a type 3 manager
            // with BoostEffect 20 gives 0.2.
            if (bm.LeftBoostTime > 0)
            {
                if (bm.Type == 3)
                {
                    costBoost = bm.BoostEffect / 100f;
                }
            }
        }

        return costBoost;
    }

    public float GetLoadingSpeedBoostEffect(int layer = 0)
    {
        float speedBoost = 1f;

        BoostManager bm = GetManager(layer);

        if (bm != null)
        {
            if (bm.LeftBoostTime > 0)
            {
                if (bm.Type == 1)
                {
                    // For example, a rank 2 loading speed manager has BoostEffect 600, which gives
                    // a factor of 6.
                    speedBoost = bm.BoostEffect / 100f;
                }
            }
        }

        return speedBoost;
    }

    public float GetLoadingExpansionBoostEffect(int layer = 0)
    {
        float volumeBoost = 1f;

        BoostManager bm = GetManager(layer);

        if (bm != null)
        {
            if (bm.LeftBoostTime > 0)
            {
                if (bm.Type == 2)
                {
                    volumeBoost = bm.BoostEffect / 100f;
                }
            }
        }

        return volumeBoost;
    }

    public float GetWalkingBoostEffect(int layer = 0)
    {
        float speedBoost = 1f;

        BoostManager bm = GetManager(layer);

        //Research -------------------------------------------------
        int study_lvl = ResearchModel.Instance.GetUpgradeItemLevel(2, 0);
        // The research bonus scales only the walking manager's effect; for example, BoostEffect
        // 400 with 10% research gives 4 × 1.1 = 4.4. Without an active walking manager, the result
        // is 1 whatever the research level.
        float ratio = ResearchModel.Instance.GetUpgradePercentage(2, 0, study_lvl) / 100f;
        if (bm != null)
        {

            if (bm.LeftBoostTime > 0)
            {
                if (bm.Type == 0)
                {
                    speedBoost = bm.BoostEffect / 100f * (1 + ratio);
                }
            }
        }

        return speedBoost;
    }

    public int GetUnuseManagerCount()
    {
        int count = 0;
        if(boostManagerUnused != null)
        {
            count = boostManagerUnused.Count;
        }
        return count;
    }


    public BoostManager GetManager(int layer = 0)
    {
        BoostManager bm = null;
        if(boostManagerInUse != null)
        {
            for (int i = 0; i < boostManagerInUse.Count; i++)
            {
                // Returns the first in-use manager on the layer, or null when the layer is empty.
                if (boostManagerInUse[i].AssignedPos == layer)
                {
                    bm = boostManagerInUse[i];
                    bm.AssignedPos = layer;
                    break;
                }
            }
        }
        

        return bm;
    }


	//Looks like a random generator
    public BoostManager NewManager(int layer, string cash)
    {
        //Basic info
        BoostManager bm = new BoostManager();
        // The Id is the hire counter's value before it advances below.
        bm.Id = GetCurrentManagerIndex();
        // Random.Range with ints excludes the maximum, so NameIdx is 0 to 29, Gender is 0 or 1,
        // roll is 0 to 99 and Type is 0 to 3.
        bm.NameIdx = Random.Range(0, 30);
        bm.Gender = Random.Range(0, 2);

        //Boost type
        int roll = Random.Range(0, 100);
        bm.Type = Random.Range(0, 4);
        int curManagerIndex = GetCurrentManagerIndex();
        // The first hire, at counter 0, is always type 1 (loading speed).
        if (curManagerIndex == 0)
        {
            bm.Type = 1;
        }

        //Boost level [3]
        if (roll < 15)
        {
            // roll 0 to 14 gives rank 2 (15 in 100), 15 to 44 gives rank 1 (30 in 100), and 45 to
            // 99 gives rank 0 (55 in 100). Each rank sets its own freeze time, boost time and
            // effect per type.
            bm.Rank = 2;
            bm.FreezTime = 1800;
            bm.BoostTime = 600;
            switch (bm.Type)
            {
                case 0:
                    bm.BoostEffect = 600;
                    break;
                case 1:
                    bm.BoostEffect = 600;
                    break;
                case 2:
                    bm.BoostEffect = 700;
                    break;
                case 3:
                    bm.BoostEffect = 20;
                    break;
            }
        }
        else if (roll < 45)
        {
            bm.Rank = 1;
            bm.FreezTime = 900;
            bm.BoostTime = 180;
            switch (bm.Type)
            {
                case 0:
                    bm.BoostEffect = 400;
                    break;
                case 1:
                    bm.BoostEffect = 400;
                    break;
                case 2:
                    bm.BoostEffect = 500;
                    break;
                case 3:
                    bm.BoostEffect = 30;
                    break;
            }
        }
        else
        {
            bm.Rank = 0;
            bm.FreezTime = 300;
            bm.BoostTime = 60;
            switch (bm.Type)
            {
                case 0:
                    bm.BoostEffect = 200;
                    break;
                case 1:
                    bm.BoostEffect = 200;
                    break;
                case 2:
                    bm.BoostEffect = 300;
                    break;
                case 3:
                    bm.BoostEffect = 60;
                    break;
            }
        }

        // New managers start unassigned, with both timers at 0.
        bm.HiredCash = cash;

        bm.AssignedPos = -1;
        bm.LeftBoostTime = 0;
        bm.LeftFreezTime = 0;
        // The counter advances before placement, so the next hire gets the next Id and price row.
        CurrentManagerIndexMoveNext();

        BoostManager current = GetManager(layer);
        // An empty layer takes the new manager directly, and only the in-use file is saved.
        if (current == null)
        {
            bm.AssignedPos = layer;
            boostManagerInUse.Add(bm);
            boostManagerInUse.Sort(SortList);
            ManagerSerialize(boostManagerInUse, "inuse");
        }
        else
        {
            // Otherwise the manager joins the unused list and its per-type view directly, without
            // RefreshList, and only the unused file is saved.
            boostManagerUnused.Add(bm);
            boostManagerUnused.Sort(SortList);

            switch (bm.Type)
            {
                case 0:
                    boostManagerWalking.Add(bm);
                    boostManagerWalking.Sort(SortList);
                    break;
                case 1:
                    boostManagerLoadingSpeed.Add(bm);
                    boostManagerLoadingSpeed.Sort(SortList);
                    break;
                case 2:
                    boostManagerLoadingExpansion.Add(bm);
                    boostManagerLoadingExpansion.Sort(SortList);
                    break;
                case 3:
                    boostManagerUpgradeCost.Add(bm);
                    boostManagerUpgradeCost.Sort(SortList);
                    break;
            }

            ManagerSerialize(boostManagerUnused, "unsued");
        }

        return bm;
    }


    public static void ClearData()
    {
        // These paths match those ManagerSerialize builds for the two list names, and File.Delete
        // does nothing when a file is missing. The in-memory lists and the hire counter are left
        // as they are.
        string fileName1 = Application.persistentDataPath + "/warehouse_manager_list_unsued" + "_" + DataManager.Instance.GetPrefsAddString();
        string fileName2 = Application.persistentDataPath + "/warehouse_manager_list_inuse" + "_" + DataManager.Instance.GetPrefsAddString();
        File.Delete(fileName1);
        File.Delete(fileName2);
    }

    public static void ManagerSerialize(List<BoostManager> list, string type)
    {
        // FileMode.Create overwrites any earlier file for this list name and save suffix.
        string path = Application.persistentDataPath + "/warehouse_manager_list" + "_" + type + "_" + DataManager.Instance.GetPrefsAddString();
        using FileStream file = new FileStream(path, FileMode.Create);

        if (file != null)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(file, list);
            file.Close();
        }
    }

    public static List<BoostManager> ManagerDeserialize(string type)
    {
        List<BoostManager> list = null;
        // Returns null when the file does not exist; errors other than SerializationException,
        // such as a bad cast, propagate to the caller.
        string path = Application.persistentDataPath + "/warehouse_manager_list_"+type + "_" + DataManager.Instance.GetPrefsAddString();
        if (File.Exists(path))
        {
            using FileStream file = new FileStream(path, FileMode.Open);

            if (file != null)
            {
                BinaryFormatter bf = new BinaryFormatter();
                try
                {
                    list = (List<BoostManager>)bf.Deserialize(file);
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    // A corrupt or truncated file reads as no file, so the list starts empty.
                }
                file.Close();
            }
        }
        return list;
    }
}
