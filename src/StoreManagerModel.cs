/*
 * Keeps hired store managers in two lists, spare ones and ones assigned to a layer, and saves each
 * list to its own BinaryFormatter file under Application.persistentDataPath. The file name is
 * built from a type key and DataManager's prefs suffix. RefreshList reloads both lists from disk
 * and splits the spare list by Type into three views. Sell, assign and unassign each edit the
 * lists, sort them by descending Rank, write them back, reload and fire actionChanged. Hiring
 * writes without reloading or notifying. The boost getters read the in-use list by layer and turn
 * an active manager's BoostEffect into a multiplier.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Events;
using DG.Tweening;

public class StoreManagerModel
{
	//=========================================================================
	//Step 1: make instance
	private StoreManagerModel()
    {
		//Init List
        storeBoostManagerWalking = new List<BoostManager>();
        storeBoostManagerWorking = new List<BoostManager>();
        storeBoostManagerUpgradeCost = new List<BoostManager>();
        
        RefreshList();
    }

    private static StoreManagerModel _instance;

    /// <summary>
    /// Creates the single instance lazily, so the first read of Instance also loads both save files
    /// from disk.
    /// </summary>
    public static StoreManagerModel Instance
    {
        get
        {
            if (_instance == null)
            {
				_instance = new StoreManagerModel();	
			}
            return _instance;
        }
    }

	//===========================================================================
	//Step 2: Get list
    public List<BoostManager> storeBoostManagerUnused;
    /// <summary>
    /// Managers placed in a slot: AssignedPos holds the layer, and -1 marks a manager as spare.
    /// </summary>
    private List<BoostManager> storeBoostManagerInUse;

    /// <summary>
    /// These are filtered views of storeBoostManagerUnused for Type 0, 1 and 2, holding the same
    /// objects rather than copies.
    /// </summary>
    public List<BoostManager> storeBoostManagerWalking;
    public List<BoostManager> storeBoostManagerWorking;
    public List<BoostManager> storeBoostManagerUpgradeCost;

    /// <summary>
    /// Static hook fired after sell, assign and unassign so open panels can redraw; hiring does not
    /// fire it.
    /// </summary>
    public static UnityAction actionChanged = null;

    /// <summary>
    /// Treats the files as the source of truth: both lists are replaced with freshly deserialized
    /// objects, so manager references taken before this call no longer match list entries by
    /// reference. A missing or unreadable file gives an empty list.
    /// </summary>
    public void RefreshList()
    {
        storeBoostManagerUnused = StoreManagerDeserialize("unsued");
        if (storeBoostManagerUnused == null)
        {
            storeBoostManagerUnused = new List<BoostManager>();
        }

        storeBoostManagerWalking.Clear();
        storeBoostManagerWorking.Clear();
        storeBoostManagerUpgradeCost.Clear();
        for (int i = 0; i < storeBoostManagerUnused.Count; i++)
        {
            // A Type other than 0, 1 or 2 stays in the spare list but appears in no view.
            switch (storeBoostManagerUnused[i].Type)
            {
                case 0:
                    {
                        storeBoostManagerWalking.Add(storeBoostManagerUnused[i]);
                        break;
                    }
                case 1:
                    {
                        storeBoostManagerWorking.Add(storeBoostManagerUnused[i]);
                        break;
                    }
                case 2:
                    {
                        storeBoostManagerUpgradeCost.Add(storeBoostManagerUnused[i]);
                        break;
                    }
            }
        }


        storeBoostManagerInUse = StoreManagerDeserialize("inuse");
        if (storeBoostManagerInUse == null)
        {
            storeBoostManagerInUse = new List<BoostManager>();
        }
    }

    /// <summary>
    /// Comparison for List.Sort that puts higher Rank first: comparing Rank 2 with Rank 0 returns
    /// -1, so the rank 2 manager sorts earlier. List.Sort is not stable, so managers of equal Rank
    /// may swap places.
    /// </summary>
    private int SortList(BoostManager a, BoostManager b)
    {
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

	/// <summary>
	/// The hire counter is stored per save in PlayerPrefs and defaults to 0. It becomes the next
	/// manager's Id, and the panels use it as the row of the price table.
	/// </summary>
	public int GetCurrentStoreManagerIndex()
    {
        return PlayerPrefs.GetInt("manager_index" + DataManager.Instance.GetPrefsAddString(), 0);
    }

    public void CurrentStoreManagerIndexMoveNext()
    {
        int index = GetCurrentStoreManagerIndex();
        // Advances the counter by one; it is read and written in two steps, so each hire moves it
        // exactly once.
        PlayerPrefs.SetInt("manager_index" + DataManager.Instance.GetPrefsAddString(), index + 1);
    }

    /// <summary>
    /// Removes only the first spare manager with a matching Id, and in-use managers are untouched.
    /// An unknown Id still rewrites the file, reloads the lists and fires actionChanged.
    /// </summary>
    public void StoreMannagerSell(BoostManager bm)
    {
        for (int i = 0; i < storeBoostManagerUnused.Count; i++)
        {
            if (storeBoostManagerUnused[i].Id == bm.Id)
            {
                storeBoostManagerUnused.Remove(storeBoostManagerUnused[i]);
                break;
            }
        }

        // The save comes before RefreshList because RefreshList reloads from the file; reversed,
        // the removal would be lost.
        storeBoostManagerUnused.Sort(SortList);
        ManagerSerialize(storeBoostManagerUnused, "unsued");
        
        RefreshList();
        if (actionChanged != null)
        {
            actionChanged();
        }
    }

    /// <summary>
    /// Moves a spare manager into the layer's slot. Any manager already in that slot gets
    /// AssignedPos -1 and returns to the spare list. Both files are written before the reload.
    /// </summary>
    public void StoreMangagerAssign(BoostManager bm, int layer)
    {
        for (int i = 0; i < storeBoostManagerUnused.Count; i++)
        {
            if (storeBoostManagerUnused[i].Id == bm.Id)
            {
                storeBoostManagerUnused.Remove(storeBoostManagerUnused[i]);
            }
        }

        bm.AssignedPos = layer;

        for (int i = 0; i < storeBoostManagerInUse.Count; i++)
        {
            if (storeBoostManagerInUse[i].AssignedPos == layer)
            {
                storeBoostManagerInUse[i].AssignedPos = -1;
                storeBoostManagerUnused.Add(storeBoostManagerInUse[i]);
                storeBoostManagerInUse.Remove(storeBoostManagerInUse[i]);
            }
        }

        // bm joins the in-use list only after the swap loop, so that loop cannot send bm itself
        // back to the spare list.
        storeBoostManagerInUse.Add(bm);
        storeBoostManagerUnused.Sort(SortList);
        storeBoostManagerInUse.Sort(SortList);

        ManagerSerialize(storeBoostManagerUnused, "unsued");
        ManagerSerialize(storeBoostManagerInUse, "inuse");

        RefreshList();
        if (actionChanged != null)
        {
            actionChanged();
        }
    }

    /// <summary>
    /// Drops in-use entries with bm's Id, marks bm spare with -1, adds it to the spare list, and
    /// saves both files before reloading.
    /// </summary>
    public void StoreMangagerUnassign(BoostManager bm)
    {
        for (int i = 0; i < storeBoostManagerInUse.Count; i++)
        {
            if (storeBoostManagerInUse[i].Id == bm.Id)
            {
                storeBoostManagerInUse.Remove(storeBoostManagerInUse[i]);
            }
        }

        bm.AssignedPos = -1;
        storeBoostManagerUnused.Add(bm);
        storeBoostManagerUnused.Sort(SortList);
        storeBoostManagerInUse.Sort(SortList);

        ManagerSerialize(storeBoostManagerUnused, "unsued");
        ManagerSerialize(storeBoostManagerInUse, "inuse");

        RefreshList();
        if (actionChanged != null)
        {
            actionChanged();
        }
    }

	/// <summary>
	/// Returns null when index is at or past the end; a negative index throws
	/// ArgumentOutOfRangeException from the list indexer.
	/// </summary>
	public BoostManager GetUnuseStoreManager(int index)
    {
        BoostManager tempManager = null;
        if (index < storeBoostManagerUnused.Count)
        {
            tempManager = storeBoostManagerUnused[index];
        }
        return tempManager;
    }
    /// <summary>
    /// Returns 1 unless the layer holds a Type 2 manager with LeftBoostTime above zero; in that
    /// case it returns BoostEffect/100, so rank 2's 20 gives 0.2 and rank 0's 60 gives 0.6.
    /// </summary>
    public float GetCostBoostEffect(int layer)
    {
	    float effect = 1;
	    BoostManager tempManager = GetStoreManager(layer);

	    if (tempManager != null && tempManager.LeftBoostTime > 0 && tempManager.Type == 2)
	    {
	        effect = tempManager.BoostEffect / 100.0f;
	    }

	    return effect;
	}
    /// <summary>
    /// Type 1 only, scaled by the research percentage: BoostEffect 500 with a percentage of 10
    /// gives 5 × 1.1 = 5.5, and with no active manager the result stays 1.
    /// </summary>
    public float GetWorkingBoostEffect(int layer)
    {
	    float effect = 1f;
	    BoostManager tempManager = GetStoreManager(layer);

	    int level = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel((int)ResearchType.Red, 4);
	    float upgradeBoost = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage((int)ResearchType.Red, 4, level) / 100.0f;

	    if (tempManager != null && tempManager.LeftBoostTime > 0 && tempManager.Type == 1)
	    {
	        effect = (tempManager.BoostEffect / 100.0f) * (1 + upgradeBoost);
	    }

	    return effect;
	}

    /// <summary>
    /// Type 0 only: rank 0's 350 gives 3.5 and rank 2's 750 gives 7.5, while an empty slot or an
    /// expired boost gives 1.
    /// </summary>
    public float GetWalkingBoostEffect(int layer)
    {
	    float effect = 1;
	    BoostManager tempManager = GetStoreManager(layer);

	    if (tempManager != null && tempManager.LeftBoostTime > 0 && tempManager.Type == 0)
	    {
	        effect = tempManager.BoostEffect / 100.0f;
	    }

	    return effect;
	}

    public int GetUnuseStoreManagerCount()
    {
        int count = 0;
        // Returns 0 rather than throwing if the spare list has not been loaded.
        if (storeBoostManagerUnused != null)
        {
            count = storeBoostManagerUnused.Count;
        }
        return count;
    }

	/// <summary>
	/// Linear search that returns the first in-use manager whose AssignedPos equals layer, or null
	/// when the slot is empty.
	/// </summary>
	public BoostManager GetStoreManager(int layer)
    {
        BoostManager tempManager = null;
        if (storeBoostManagerInUse != null)
        {
            for (int i = 0; i < storeBoostManagerInUse.Count; i++)
            {
                if (storeBoostManagerInUse[i].AssignedPos == layer)
                {
                    tempManager = storeBoostManagerInUse[i];
                    tempManager.AssignedPos = layer;
                    break;
                }
            }
        }
        return tempManager;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so NameIdx is 0..29, Gender 0..1 and Type
    /// 0..2. A roll of 0-14 (15%) gives rank 2, 15-44 (30%) rank 1, and the remaining 55% rank 0.
    /// </summary>
    public BoostManager NewStoreManager(int layer, string cash)
    {
        BoostManager bm = new BoostManager();
        // Id is read before the counter advances further down, so consecutive hires get Ids 0, 1,
        // 2 and so on.
        bm.Id = GetCurrentStoreManagerIndex();
        bm.NameIdx = UnityEngine.Random.Range(0, 30);
        bm.Gender = UnityEngine.Random.Range(0, 2);
       
        int roll = UnityEngine.Random.Range(0, 100);
        // Type is drawn apart from the rank roll, so each of the three types is equally likely at
        // every rank.
        bm.Type = UnityEngine.Random.Range(0, 3);

        if (roll < 15)
        {
            bm.Rank = 2;
            bm.FreezTime = 1800;//30min
            bm.BoostTime = 600;//10min
            switch (bm.Type)
            {
                case 0:
                {
                    bm.BoostEffect = 750;
                    break;
                }
                case 1:
                {
                    bm.BoostEffect = 700;
                    break;
                }
                case 2:
                {
                    bm.BoostEffect = 20;//20%
                    break;
                }
            }
        }
        else if (roll < 45)
        {
            bm.Rank = 1;
            bm.FreezTime = 900;//15min
            bm.BoostTime = 180;//3min
            switch (bm.Type)
            {
                case 0:
                {
                    bm.BoostEffect = 550;
                    break;
                }
                case 1:
                {
                    bm.BoostEffect = 500;
                    break;
                }
                case 2:
                {
                    bm.BoostEffect = 30;//30%
                    break;
                }
            }
        }
        else
        {
            bm.Rank = 0;
            bm.FreezTime = 300;//5min
            bm.BoostTime = 60;//1min
            switch (bm.Type)
            {
                case 0:
                {
                    bm.BoostEffect = 350;
                    break;
                }
                case 1:
                {
                    bm.BoostEffect = 300;
                    break;
                }
                case 2:
                {
                    bm.BoostEffect = 60;//60%
                    break;
                }
            }
        }
        
        // HiredCash keeps the display string of the price that was paid.
        bm.HiredCash = cash;
        bm.AssignedPos = -1;
        bm.LeftBoostTime = 0;
        bm.LeftFreezTime = 0;
        CurrentStoreManagerIndexMoveNext();
        // With the slot empty, the new manager is placed there and only the in-use file is
        // rewritten. Otherwise it joins the spare list and its Type view in place, and only the
        // spare file is rewritten.
        BoostManager current = GetStoreManager(layer);

        // Neither branch reloads or fires actionChanged, so the caller has to redraw; the returned
        // object is the same one now held in the lists.
        if (current == null)
        {
            bm.AssignedPos = layer;
            storeBoostManagerInUse.Add(bm);
            storeBoostManagerInUse.Sort(SortList);
            ManagerSerialize(storeBoostManagerInUse, "inuse");
        }
        else
        {
            storeBoostManagerUnused.Add(bm);
            storeBoostManagerUnused.Sort(SortList);
            switch (bm.Type)
            {
                case 0:
                {
                    storeBoostManagerWalking.Add(bm);
                    storeBoostManagerWalking.Sort(SortList);
                    break;
                }
                case 1:
                {
                    storeBoostManagerWorking.Add(bm);
                    storeBoostManagerWorking.Sort(SortList);
                    break;
                }
                case 2:
                {
                    storeBoostManagerUpgradeCost.Add(bm);
                    storeBoostManagerUpgradeCost.Sort(SortList);
                    break;
                }
            }

            ManagerSerialize(storeBoostManagerUnused, "unsued");
        }
        return bm;
    }

    /// <summary>
    /// Deletes both save files for the current prefs suffix; File.Delete does nothing when a file
    /// is absent. The in-memory lists keep their contents until RefreshList runs.
    /// </summary>
    public static void ClearData()
	{
	    string pathUnuse = UnityEngine.Application.persistentDataPath + "/store_manager_list_unsued_" + DataManager.Instance.GetPrefsAddString();
	    string pathInUse = UnityEngine.Application.persistentDataPath + "/store_manager_list_inuse_" + DataManager.Instance.GetPrefsAddString();
	    File.Delete(pathUnuse);
	    File.Delete(pathInUse);
	}

    /// <summary>
    /// FileMode.Create truncates any existing file, so each call replaces the whole saved list; the
    /// path pattern must match StoreManagerDeserialize and ClearData.
    /// </summary>
    public static void ManagerSerialize(List<BoostManager> list, string type)
    {
        string path = UnityEngine.Application.persistentDataPath + "/store_manager_list_" + type + "_" + DataManager.Instance.GetPrefsAddString();
        using FileStream fs = new FileStream(path, FileMode.Create);
        if (fs != null)
        {
            BinaryFormatter sl = new BinaryFormatter();
            sl.Serialize(fs, list);
            fs.Close();
        }
    }

    /// <summary>
    /// Returns null both when the file is absent and when it fails with SerializationException, and
    /// callers treat null as empty. Other exceptions, such as a failed cast, are not caught here.
    /// </summary>
    public static List<BoostManager> StoreManagerDeserialize(string type)
    {
        List<BoostManager> playerBoostmanagers = null;
		string path = UnityEngine.Application.persistentDataPath + "/store_manager_list_" + type + "_" + DataManager.Instance.GetPrefsAddString();
        //Did we already create the file?
        if (File.Exists(path))
        {
            using FileStream fsLoader = new FileStream(path, FileMode.Open);
            if (fsLoader != null)
            {
                BinaryFormatter formattor = new BinaryFormatter();
                try
                {
                    playerBoostmanagers = (((List<BoostManager>)formattor.Deserialize(fsLoader)));
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    // A corrupt or truncated file reads as no file, so the list starts empty.
                }
                fsLoader.Close();

            }
        }
        return playerBoostmanagers;
    }
}
