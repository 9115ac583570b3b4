/*
 * Keeps the elevator's hired boost managers in two saved pools: unplaced managers, and managers
 * placed at a layer through AssignedPos. It also keeps four views of the unplaced pool, split by
 * boost type. Both pools are stored as binary files under the persistent data path, named with a
 * per-save suffix from DataManager, and RefreshList reloads them and rebuilds the type views.
 * Sell, assign and unassign edit the pools, sort them by rank, save, reload through RefreshList
 * and then raise the static actionChanged callback. NewManager rolls a random manager, and the
 * Get...BoostEffect methods turn the manager at a layer into a multiplier.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class ElevatorManagerModel
{
    /// <summary>
    /// Hired managers not placed at any layer; RefreshList replaces this list with the contents of
    /// the "unsued" file.
    /// </summary>
    public List<BoostManager> boostManagerUnused;
    /// <summary>
    /// Managers placed at a layer, found by AssignedPos; RefreshList reloads it from the "inuse"
    /// file.
    /// </summary>
    private List<BoostManager> boostManagerInUse;

    /// <summary>
    /// These four lists hold the same objects as boostManagerUnused, split by Type 0 to 3, and
    /// RefreshList rebuilds them from scratch.
    /// </summary>
    public List<BoostManager> boostManagerWalking;
    public List<BoostManager> boostManagerLoadingSpeed;
    public List<BoostManager> boostManagerLoadingExpansion;
    public List<BoostManager> boostManagerUpgradeCost;

    #region create singleton
    /// <summary>
    /// The four type lists must exist before RefreshList runs, because it clears them before
    /// refilling them.
    /// </summary>
    private ElevatorManagerModel()
    {
        boostManagerWalking = new List<BoostManager>();
        boostManagerLoadingSpeed = new List<BoostManager>();
        boostManagerLoadingExpansion = new List<BoostManager>();
        boostManagerUpgradeCost = new List<BoostManager>();

        RefreshList();

    }

    private static ElevatorManagerModel _instance;

    /// <summary>
    /// Created on first access, and that first access also loads both pools from disk through the
    /// constructor.
    /// </summary>
    public static ElevatorManagerModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ElevatorManagerModel();
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Hires a manager for layer 0 at a hired cash of "100"; if layer 0 is empty, NewManager places
    /// the manager there.
    /// </summary>
    public void AddFirstManager()
    {
		NewManager(0, "100");
    }

    public void RefreshList()
    {
        // ManagerDeserialize returns null for a missing or unreadable file, so each pool falls
        // back to an empty list.
        boostManagerUnused = ManagerDeserialize("unsued");
        if (boostManagerUnused == null)
        {
            boostManagerUnused = new List<BoostManager>();
        }

        boostManagerWalking.Clear();
        boostManagerLoadingSpeed.Clear();
        boostManagerLoadingExpansion.Clear();
        boostManagerUpgradeCost.Clear();
        // A manager whose Type is outside 0 to 3 stays in boostManagerUnused but goes into none of
        // the type lists.
        for (int i = 0; i < boostManagerUnused.Count; i++)
        {
            switch (boostManagerUnused [i].Type)
            {
                case 0:
                    boostManagerWalking.Add(boostManagerUnused [i]);
                    break;
                case 1:
                    boostManagerLoadingSpeed.Add(boostManagerUnused [i]);
                    break;
                case 2:
                    boostManagerLoadingExpansion.Add(boostManagerUnused [i]);
                    break;
                case 3:
                    boostManagerUpgradeCost.Add(boostManagerUnused [i]);
                    break;
                
            }
        }

        boostManagerInUse = ManagerDeserialize("inuse");
        if (boostManagerInUse == null)
        {
            boostManagerInUse = new List<BoostManager>();
        }
    }

    /// <summary>
    /// Comparison for List.Sort that orders by Rank from high to low: for ranks 0 and 2, a=0 and
    /// b=2 returns 1, so the rank-2 manager comes first. Equal ranks return 0, and List.Sort is not
    /// stable, so their order may change.
    /// </summary>
    private int SortList(BoostManager a, BoostManager b)
    {
        if (a.Rank < b.Rank)
        {
            return 1;
        } else if (a.Rank > b.Rank)
        {
            return -1;
        } else
        {
            return 0;
        }
    }

    /// <summary>
    /// Counter for the next manager Id, stored in PlayerPrefs under a key with the per-save suffix;
    /// it reads 0 when unset, and NewManager treats 0 as the first hire.
    /// </summary>
    public int GetCurrentManagerIndex()
    {
        return PlayerPrefs.GetInt("elevator_manager_index" + DataManager.Instance.GetPrefsAddString(), 0);
    }

    /// <summary>
    /// Adds one to the stored counter, so the next NewManager call gets the next Id.
    /// </summary>
    public void CurrentManagerIndexMoveNext()
    {
        int index = GetCurrentManagerIndex();
        PlayerPrefs.SetInt("elevator_manager_index" + DataManager.Instance.GetPrefsAddString(), index + 1);
    }

    /// <summary>
    /// Only the unplaced pool is searched and saved, so the in-use file is left as it is.
    /// RefreshList then reads back the sorted list just written, which keeps the type views in step
    /// with the removal.
    /// </summary>
    public void MannagerSell(BoostManager bm)
    {
        for (int i = 0; i < boostManagerUnused.Count; i++)
        {
            if (boostManagerUnused [i].Id == bm.Id)
            {
                boostManagerUnused.Remove(boostManagerUnused [i]);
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

    /// <summary>
    /// Takes bm out of the unplaced pool by Id. Any in-use manager found at the target layer goes
    /// back to the unplaced pool with AssignedPos -1, and bm takes that layer. The layer defaults
    /// to 0.
    /// </summary>
    public void MangagerAssign(BoostManager bm, int layer=0)
    {
        for (int i = 0; i < boostManagerUnused.Count; i++)
        {
            if (boostManagerUnused [i].Id == bm.Id)
            {
                boostManagerUnused.Remove(boostManagerUnused [i]);
            }
        }
        // bm is not yet in boostManagerInUse during the scan below, so the scan only matches the
        // manager being replaced.
        bm.AssignedPos = layer;
        for (int i = 0; i < boostManagerInUse.Count; i++)
        {
            if (boostManagerInUse [i].AssignedPos == layer)
            {
                boostManagerInUse [i].AssignedPos = -1;
                boostManagerUnused.Add(boostManagerInUse [i]);
                boostManagerInUse.Remove(boostManagerInUse [i]);
            }
        }
        boostManagerInUse.Add(bm);
        boostManagerUnused.Sort(SortList);
        boostManagerInUse.Sort(SortList);
        // Both pools must be saved before RefreshList, because RefreshList overwrites the
        // in-memory lists with what is on disk.
        ManagerSerialize(boostManagerUnused, "unsued");
        ManagerSerialize(boostManagerInUse, "inuse");
        RefreshList();
        if (actionChanged != null)
        {
            actionChanged();
        }
    }

    /// <summary>
    /// Removes entries with a matching Id from the in-use pool and appends the passed object,
    /// marked -1, to the unplaced pool. Both files are then saved and reloaded.
    /// </summary>
    public void MangagerUnassign(BoostManager bm)
    {
        for (int i = 0; i < boostManagerInUse.Count; i++)
        {
            if (boostManagerInUse [i].Id == bm.Id)
            {
                boostManagerInUse.Remove(boostManagerInUse [i]);
            }
        }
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

    /// <summary>
    /// Returns null when index is at or past the count; a negative index throws from the list
    /// indexer.
    /// </summary>
    public BoostManager GetUnuseManager(int index)
    {
        BoostManager m = null;
        if (index < boostManagerUnused.Count)
        {
            m = boostManagerUnused [index];
        }
        return m;
    }

    /// <summary>
    /// Gives 1 unless the manager at the layer is Type 3 and has boost time left; then it gives
    /// BoostEffect / 100. For example, an effect of 30 gives 0.3.
    /// </summary>
    public float GetCostBoostEffect(int layer=0)
    {
        float ret = 1f;
        BoostManager m = GetManager(layer);
        if (m != null && m.LeftBoostTime > 0 && m.Type == 3)
        {
            ret = m.BoostEffect / 100f;
        }
        return ret;
    }

    /// <summary>
    /// Applies only to a Type 1 manager with boost time left: BoostEffect / 100 times (1 + research
    /// ratio) from ResearchTypeTea3. An effect of 400 with a ratio of 0.1 gives 4 * 1.1 = 4.4.
    /// </summary>
    public float GetLoadingSpeedBoostEffect(int layer=0)
    {
        float ret = 1f;
        BoostManager m = GetManager(layer);
        int study_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea3);
        float ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea3, study_lvl) / 100;
        if (m != null && m.LeftBoostTime > 0 && m.Type == 1)
        {
            ret = m.BoostEffect / 100f * (1f + ratio);
        }
        return ret;
    }

    /// <summary>
    /// Type 2 has no research factor; an effect of 700 gives 7.
    /// </summary>
    public float GetLoadingExpansionBoostEffect(int layer=0)
    {
        float ret = 1f;
        BoostManager m = GetManager(layer);
        if (m != null && m.LeftBoostTime > 0 && m.Type == 2)
        {
            ret = m.BoostEffect / 100f;
        }
        return ret;
    }

    /// <summary>
    /// Same shape as the loading-speed boost, for Type 0 with ResearchTypeTea5 research.
    /// </summary>
    public float GetWalkingBoostEffect(int layer=0)
    {
        float ret = 1f;
        BoostManager m = GetManager(layer);
        int study_lvl = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea5);
        float ratio = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, (int)ResearchRedItem.ResearchTypeTea5, study_lvl) / 100;

        if (m != null && m.LeftBoostTime > 0 && m.Type == 0)
        {
            ret = m.BoostEffect / 100f * (1f + ratio);
        }
        return ret;
    }

    public int GetUnuseManagerCount()
    {
        int cnt = 0;
        // Guards the case where RefreshList has not yet filled the pool.
        if (boostManagerUnused != null)
        {
            cnt = boostManagerUnused.Count;
        }
        return cnt;
    }

    /// <summary>
    /// Returns the first in-use manager whose AssignedPos equals the layer, or null when none
    /// matches.
    /// </summary>
    public BoostManager GetManager(int layer=0)
    {
        BoostManager m = null;
        if (boostManagerInUse != null)
        {
            for (int i = 0; i < boostManagerInUse.Count; i++)
            {
                if (boostManagerInUse [i].AssignedPos == layer)
                {
                    m = boostManagerInUse [i];
                    m.AssignedPos = layer;
                    break;
                }
            }
        }
        return m;
    }

    /// <summary>
    /// roll is 0 to 99: below 15 gives rank 2 (15%), 15 to 44 gives rank 1 (30%), and the rest
    /// gives rank 0 (55%). Range with int bounds excludes the maximum, so Type is 0 to 3, NameIdx
    /// is 0 to 29 and Gender is 0 or 1.
    /// </summary>
    public BoostManager NewManager(int layer, string cash)
    {
        BoostManager bm = new BoostManager();
        bm.Id = GetCurrentManagerIndex();
        bm.NameIdx = UnityEngine.Random.Range(0, 30);
        bm.Gender = UnityEngine.Random.Range(0, 2);
        int roll = UnityEngine.Random.Range(0, 100);
        bm.Type = UnityEngine.Random.Range(0, 4);
        int curManagerIndex = GetCurrentManagerIndex();
        // The first hire ever, with the counter at 0, is always Type 0.
        if (curManagerIndex == 0)
            bm.Type = 0;
        if (roll < 15)
        {
            bm.Rank = 2;
            // Times are in seconds: rank 2 boosts for 600 s and then cools down for 1800 s.
            bm.FreezTime = 30 * 60;
            bm.BoostTime = 10 * 60;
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
        } else if (roll < 45)
        {
            bm.Rank = 1;
            bm.FreezTime = 15 * 60;
            bm.BoostTime = 3 * 60;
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
        } else
        {
            bm.Rank = 0;
            bm.FreezTime = 5 * 60;
            bm.BoostTime = 1 * 60;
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
        bm.HiredCash = cash;
        bm.AssignedPos = -1;
        bm.LeftBoostTime = 0;
        bm.LeftFreezTime = 0;
        // The counter advances here, so the next hire gets this Id plus one.
        CurrentManagerIndexMoveNext();
        // If the layer is empty, the new manager is placed there and only the in-use file is
        // saved. Otherwise the manager joins the unplaced pool and its type view directly, without
        // RefreshList, and only the unplaced file is saved.
        BoostManager current = GetManager(layer);
        // auto assign
        if (current == null)
        {
            bm.AssignedPos = layer;
            boostManagerInUse.Add(bm);
            boostManagerInUse.Sort(SortList);
            ManagerSerialize(boostManagerInUse, "inuse");
        } else
        {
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

    /// <summary>
    /// Raised after sell, assign and unassign, and by ManagerInfo after an elevator boost starts.
    /// It is null when nothing subscribes, which is why every caller checks it.
    /// </summary>
    public static UnityAction actionChanged;

    #region static function
    /// <summary>
    /// Deletes both save files for the current suffix. File.Delete does nothing for a missing file,
    /// and the in-memory pools are not changed.
    /// </summary>
    public static void ClearData()
    {
        string fileName1 = Application.persistentDataPath + "/elvator_manager_list_unsued_" + DataManager.Instance.GetPrefsAddString();
        string fileName2 = Application.persistentDataPath + "/elvator_manager_list_inuse_" + DataManager.Instance.GetPrefsAddString();
        File.Delete(fileName1);
        File.Delete(fileName2);
    }

    public static void ManagerSerialize(List<BoostManager> list, string type)
    {
        // Uses the same path pattern as ClearData and ManagerDeserialize, so type must be "unsued"
        // or "inuse" to match them. FileMode.Create overwrites any existing file.
        string fileName = Application.persistentDataPath + "/elvator_manager_list_" + type + "_" + DataManager.Instance.GetPrefsAddString();
        using FileStream fs = new FileStream(fileName, FileMode.Create);
        if (fs != null)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fs, list);
            fs.Close();
        }
    }

    /// <summary>
    /// Returns null when the file is absent or fails to deserialize; callers replace null with an
    /// empty list.
    /// </summary>
    public static List<BoostManager> ManagerDeserialize(string type)
    {
        List<BoostManager> list = null;
        string fileName = Application.persistentDataPath + "/elvator_manager_list_" + type + "_" + DataManager.Instance.GetPrefsAddString();
        if (File.Exists(fileName))
        {
            using FileStream fs = new FileStream(fileName, FileMode.Open);
            if (fs != null)
            {
                BinaryFormatter bf = new BinaryFormatter();
                try
                {
                    list = (List<BoostManager>)bf.Deserialize(fs);
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    // A corrupt or truncated file reads as no file, so the list starts empty.
                }
                fs.Close();
            }
        }
        return list;
    }
    #endregion
}
