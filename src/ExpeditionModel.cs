/*
 * Keeps expedition state in a singleton created on first access. It holds an in-memory offer list,
 * one running expedition saved as JSON in a file under persistentDataPath, and a PlayerPrefs
 * counter. GenerateExpeditionItemList builds the offer. SelectExpedition stamps the chosen item
 * with the current time, writes it to the file and advances the counter. GetCurrentExpedition
 * reads the file back, and CollectExpedition drops the offer and deletes the file. The counter
 * decides whether the next offer is the fixed first mission or three random ones. Only the file
 * and the counter outlive the process; the offer list is rebuilt after a restart.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// 远征派遣任务系统
/// </summary>
public class ExpeditionModel
{
    /// <summary>
    /// 保存单例实例
    /// </summary>
    private static ExpeditionModel _instance = null;

    /// <summary>
    /// 保存当前远征列表
    /// </summary>
    public List<ExpeditionItem> currentList;

    /// <summary>
    /// 获取ExpeditionModel单例实例
    /// </summary>
    /// <value>The instance.</value>
    public static ExpeditionModel Instance
    {
        get 
        {
            // Created on the first Instance read, with no locking.
            if (_instance == null)
            {
                _instance = new ExpeditionModel();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 随机生成一个远征列表,第一次生成1个列表项,之后生成3个列表项
    /// </summary>
    /// <returns>The expedition item list.</returns>
    public List<ExpeditionItem> GenerateExpeditionItemList()
    {
        // Any earlier offer is replaced, so indexes passed to SelectExpedition refer to the newest
        // list.
        currentList = new List<ExpeditionItem>();

        // 如果是第一次进来,只生成一个固定的远征项
        int currentIndex = GetCurrentIndex();
        // expedition_index stays 0 until the first SelectExpedition, so the first list is always
        // one fixed Common mission of 310 seconds with rewards 3 and 11.
        if (currentIndex == 0)
        {
            ExpeditionItem item = new ExpeditionItem();
            item.type = (int)ExpeditionType.Common;
            item.time = 310f;
            item.ticksStart = -1;
            item.rewardItemList = new List<int>();
            item.rewardItemList.Add(3);
            item.rewardItemList.Add(11);
            currentList.Add(item);
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                ExpeditionItem item = new ExpeditionItem();
                // Each generated item starts with ticksStart -1; only SelectExpedition stamps a
                // real start tick.
                item.ticksStart = -1;
                item.rewardItemList = new List<int>();

                // 每一次随机生成三个远征任务
                int randNum = Random.Range(0, 100);
                // The integer Random.Range excludes its maximum, so randNum is 0..99. Values 0..9
                // give Epic (10%), 10..29 give Rare (20%), and the remaining 70 give Common.
                if (randNum < 10)
                {
                    // 十分之一概率产生一个精英级任务
                    item.type = (int)ExpeditionType.Epic;
                    // With the excluded maximum, an Epic lasts 75600 to 97199 seconds. Rare gives
                    // 36000 to 50399, and Common gives 18000 to 25199.
                    item.time = 86400 + Random.Range(-10800, 10800);            // 24小时

                    // The Epic first reward is drawn from 0..10, two values wider than the 0..8
                    // used by Rare and Common.
                    ExpeditionRewardType rewardType = (ExpeditionRewardType)Random.Range(0, 11);
                    item.rewardItemList.Add((int)rewardType);

                    ExpeditionRewardType rewardType1 = (ExpeditionRewardType)Random.Range(11, 14);
                    item.rewardItemList.Add((int)rewardType1);

                    ExpeditionRewardType rewardType2 = (ExpeditionRewardType)Random.Range(11, 14);
                    // Rerolls until the third reward differs from the second. With three
                    // candidates 11..13, each retry repeats with a chance of one in three.
                    while (rewardType1 == rewardType2)
                    {
                        rewardType2 = (ExpeditionRewardType)Random.Range(11, 14);
                    }
                    item.rewardItemList.Add((int)rewardType2);

                    ExpeditionRewardType rewardType3 = ExpeditionRewardType.RandomAll;
                    item.rewardItemList.Add((int)rewardType3);
                }
                else if (randNum < 30)
                {
                    // 五分之一概率产生一个高级任务
                    item.type = (int)ExpeditionType.Rare;
                    item.time = 43200 + Random.Range(-7200, 7200);             // 12小时

                    ExpeditionRewardType rewardType = (ExpeditionRewardType)Random.Range(0, 9);
                    item.rewardItemList.Add((int)rewardType);


                    ExpeditionRewardType rewardType1 = (ExpeditionRewardType)Random.Range(11, 14);
                    item.rewardItemList.Add((int)rewardType1);

                    ExpeditionRewardType rewardType2 = ExpeditionRewardType.RandomAll;
                    item.rewardItemList.Add((int)rewardType2);
                }
                else
                {
                    // 普通任务
                    item.type = (int)ExpeditionType.Common;
                    item.time = 21600 + Random.Range(-3600, 3600);  // 6小时

                    ExpeditionRewardType rewardType = (ExpeditionRewardType)Random.Range(0, 9);
                    item.rewardItemList.Add((int)rewardType);

                    // Common missions draw the second reward from 11..14, one value wider than
                    // the other types.
                    ExpeditionRewardType rewardType1 = (ExpeditionRewardType)Random.Range(11, 15);
                    item.rewardItemList.Add((int)rewardType1);
                }

                // 加入列表
                currentList.Add(item);
            }
        }

        return currentList;
    }
    
    /// <summary>
    /// 选择一个远征项
    /// </summary>
    /// <param name="index">Index.</param>
    public void SelectExpedition(int index)
    {
        // Does nothing when there is no list, the list is empty, or index is at or past its end.
        if (currentList != null && currentList.Count > 0 && index < currentList.Count)
        {
            ExpeditionItem item = currentList[index];
            // ExpeditionItem is a reference type, so stamping also changes the entry in
            // currentList. It must run before serializing, because the saved file carries the
            // start tick.
            item.ticksStart = TimeManager.Instance.dateTime.Ticks;
            ExpeditionItemSerialize(item);
            // The counter moves only on a selection, so every offer after the first chosen
            // expedition is the random three-item kind.
            CurrentIndexMoveNext();
        }
    }

    /// <summary>
    /// 收集一个正在进行的远征的
    /// </summary>
    public void CollectExpedition()
    {
        currentList = null;

        ClearData();
    }

    /// <summary>
    /// 获得正在进行中的当前远征项
    /// </summary>
    /// <returns>The current expedition item.</returns>
    public ExpeditionItem GetCurrentExpedition()
    {
        return ExpeditionItemDeserialize();
    }

    #region PlayerPrefs
    /// <summary>
    /// 获得单签远征项目索引
    /// </summary>
    /// <returns>The current index.</returns>
    public int GetCurrentIndex()
    {
        return PlayerPrefs.GetInt("expedition_index", 0);
    }

    
    /// <summary>
    /// 序列化一个远征项
    /// </summary>
    /// <param name="expeditionItem">Expedition item.</param>
    public void ExpeditionItemSerialize(ExpeditionItem expeditionItem)
    {
        //文件的绝对路径
        string filePath = Application.persistentDataPath + "/currentExpeditionItem";
        // FileMode.Create truncates an existing file, so only one expedition is ever saved.
        FileStream fileStream = new FileStream(filePath, FileMode.Create);
        if (fileStream != null)
        {
            //以JSON格式把数据保存到硬盘当中
            StreamWriter writer = new StreamWriter(fileStream);
            writer.Write(JsonUtility.ToJson(expeditionItem));
            //关流
            writer.Close();
        }
    }

    /// <summary>
    /// 从文件重新序列化为一个远征项
    /// </summary>
    /// <returns>The deserialized item.</returns>
    ExpeditionItem ExpeditionItemDeserialize()
    {
        ExpeditionItem expeditionItem = null;
        string filePath = Application.persistentDataPath + "/currentExpeditionItem";
        // A missing file yields null, which callers treat as "no expedition running".
        if (File.Exists(filePath))
        {
            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            if (fileStream != null)
            {
                StreamReader reader = new StreamReader(fileStream);
                string json = reader.ReadToEnd();

                //关流
                reader.Close();

                // Malformed JSON makes JsonUtility.FromJson throw ArgumentException; it is caught
                // so a damaged file reads as no expedition.
                try
                {
                    expeditionItem = JsonUtility.FromJson<ExpeditionItem>(json);
                }
                catch (System.ArgumentException)
                {
                    expeditionItem = null;
                }
            }
        }
        return expeditionItem;
    }

    /// <summary>
    /// 清除序列化文件
    /// </summary>
    public static void ClearData()
    {
        string filePath = Application.persistentDataPath + "/currentExpeditionItem";
        // File.Delete does not throw when the file is absent, so collecting with nothing saved
        // still succeeds.
        File.Delete(filePath);
    }

    // 当前索引加一
    void CurrentIndexMoveNext()
    {
        int currentIndex = GetCurrentIndex();
        // Read-then-write: a first selection moves the index from 0 to 1.
        PlayerPrefs.SetInt("expedition_index", currentIndex + 1);
    }
    #endregion
}
