/*
 * Holds the worker collectibles: their fragment thresholds, their time multipliers per level and
 * one saved file per (type, color, index). A flat index 0..9 maps to a color and an index inside
 * that color: 0–3 are color 0, 4–6 are color 1, 7–8 are color 2, and 9 or more are color 3 index
 * 0. WorkerAddFragment loads a worker (or creates one), adds fragments, levels it up through the
 * tables and saves it. The active worker for each type lives in PlayerPrefs, and SetActive tells
 * that type's scene controller to refresh.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class CollectibleModel : BaseSingleton<CollectibleModel>
{
    /// <summary>
    /// Rows are colors and columns are levels; each value is the number of fragments needed to
    /// leave that level, so color 0 at level 0 needs 1.
    /// </summary>
    public int [,] workerLevelUpFragments = new int[,] {
        {1,5,8,18,25,50,75,125,175,250,500,750},
        {1,3,5,8,12,17,33,50,83,117,167,242},
        {1,2,3,5,7,10,20,30,50,70,100,135},
        {1,2,3,5,7,10,20,30,50,70,100,135}
    };

    /// <summary>
    /// Indexed [color, index, level] for type 0 workers. Level 0 is 0, and a 0 at a higher level
    /// marks a level that worker cannot reach. Rows filled with zeros belong to indices that
    /// GetIndex never produces for that color.
    /// </summary>
    public float[, ,] workerElevatorTimes = new float[,,]
    {
        {
            {0.0f,1.0f,1.5f,1.7f,1.9f,2.1f,2.4f,2.6f,2.9f,3.2f,3.5f,3.8f},
            {0.0f,1.0f,1.4f,1.6f,1.8f,2.0f,2.2f,2.5f,2.7f,2.9f,3.2f,3.4f},
            {0.0f,1.0f,1.5f,1.8f,2.0f,2.3f,2.6f,2.9f,3.2f,3.5f,3.8f,4.1f},
            {0.0f,1.0f,1.5f,1.7f,2.0f,2.2f,2.5f,2.8f,3.1f,3.5f,3.8f,4.2f}
        },
        {
            {0.0f,1.5f,2.1f,2.4f,2.7f,3.0f,3.3f,3.7f,4.0f,4.4f,4.7f,0f},
            {0.0f,1.5f,2.2f,2.6f,2.9f,3.3f,3.8f,4.2f,4.7f,5.2f,5.8f,0f},
            {0.0f,1.5f,2.1f,2.5f,2.8f,3.2f,3.5f,3.9f,4.4f,4.8f,5.2f,0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0f}
        },
        {
            {0.0f,2.0f,2.9f,3.3f,3.8f,4.2f,4.7f,5.3f,5.8f,0.0f,0.0f,0.0f},
            {0.0f,2.0f,2.8f,3.2f,3.6f,4.4f,4.9f,5.4f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
        },
        {
            {0.0f,3.0f,4.2f,4.8f,5.4f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f}
        },
    };

    /// <summary>
    /// Same [color, index, level] layout, read for type 1 workers.
    /// </summary>
    public float[, ,] workerStoreTimes = new float[,,]
    {
        {
            {0.0f,1.0f,1.5f,1.7f,1.9f,2.1f,2.4f,2.6f,2.9f,3.2f,3.5f,3.8f},
            {0.0f,1.0f,1.4f,1.6f,1.8f,2.0f,2.2f,2.5f,2.7f,2.9f,3.2f,3.4f},
            {0.0f,1.0f,1.5f,1.8f,2.0f,2.3f,2.6f,2.9f,3.2f,3.5f,3.8f,4.1f},
            {0.0f,1.0f,1.5f,1.7f,2.0f,2.2f,2.5f,2.8f,3.1f,3.5f,3.8f,4.2f}
        },
        {
            {0.0f,1.5f,2.1f,2.4f,2.7f,3.0f,3.3f,3.7f,4.0f,4.4f,4.7f,0f},
            {0.0f,1.5f,2.2f,2.6f,2.9f,3.3f,3.8f,4.2f,4.7f,5.2f,5.8f,0f},
            {0.0f,1.5f,2.1f,2.5f,2.8f,3.2f,3.5f,3.9f,4.4f,4.8f,5.2f,0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0f}
        },
        {
            {0.0f,2.0f,2.9f,3.3f,3.8f,4.2f,4.7f,5.3f,5.8f,0.0f,0.0f,0.0f},
            {0.0f,2.0f,2.8f,3.2f,3.6f,4.4f,4.9f,5.4f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
        },
        {
            {0.0f,3.0f,4.2f,4.8f,5.4f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f}
        },
    };

    /// <summary>
    /// Same [color, index, level] layout, read for type 2 workers.
    /// </summary>
    public float[, ,] workerWarehouseTimes = new float[,,]
    {
        {
            {0.0f,1.0f,1.5f,1.7f,1.9f,2.1f,2.4f,2.6f,2.9f,3.2f,3.5f,3.8f},
            {0.0f,1.0f,1.4f,1.6f,1.8f,2.0f,2.2f,2.5f,2.7f,2.9f,3.2f,3.4f},
            {0.0f,1.0f,1.5f,1.8f,2.0f,2.3f,2.6f,2.9f,3.2f,3.5f,3.8f,4.1f},
            {0.0f,1.0f,1.5f,1.7f,2.0f,2.2f,2.5f,2.8f,3.1f,3.5f,3.8f,4.2f}
        },
        {
            {0.0f,1.5f,2.1f,2.4f,2.7f,3.0f,3.3f,3.7f,4.0f,4.4f,4.7f,0f},
            {0.0f,1.5f,2.2f,2.6f,2.9f,3.3f,3.8f,4.2f,4.7f,5.2f,5.8f,0f},
            {0.0f,1.5f,2.1f,2.5f,2.8f,3.2f,3.5f,3.9f,4.4f,4.8f,5.2f,0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0f}
        },
        {
            {0.0f,2.0f,2.9f,3.3f,3.8f,4.2f,4.7f,5.3f,5.8f,0.0f,0.0f,0.0f},
            {0.0f,2.0f,2.8f,3.2f,3.6f,4.4f,4.9f,5.4f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
        },
        {
            {0.0f,3.0f,4.2f,4.8f,5.4f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f},
            {0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f,0.0f}
        },
    };

    private int GetColor(int index)
    {
        if (index < 4)
        {
            return 0;
        }
        else if (index < 7)
        {
            return 1;
        }
        else if (index < 9)
        {
            return 2;
        }
        return 3;
    }

    /// <summary>
    /// Used together with GetColor: flat index 5 gives color 1 index 1, 8 gives color 2 index 1,
    /// and 9 gives color 3 index 0.
    /// </summary>
    private int GetIndex(int index)
    {
        if (index < 4)
        {
            return index;
        }
        else if (index < 7)
        {
            return index - 4;
        }
        else if (index < 9)
        {
            return index - 7;
        }
        return 0;
    }

    /// <summary>
    /// Overwrites every worker file for types 0..2 and flat indices 0..9 with a level 0 worker.
    /// Then it adds one fragment to color 0 index 0: the threshold is 1 and the level 1 time is
    /// 1.0, so that worker reaches level 1 with a threshold of 5. The loop marks it new, so it is
    /// cleared and the worker is saved again.
    /// </summary>
    public void InitOnce()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                Worker w = GenerateWorkerLevelOne(i, GetColor(j), GetIndex(j));
                WorkManSerialize(w, i, GetColor(j), GetIndex(j));
            }
            var w1 = WorkerAddFragment(i, 0, 0, 1);
            w1.isNew = false;
            WorkManSerialize(w1, i, 0, 0);
        }
    }

    /// <summary>
    /// Takes a flat index; returns null if that worker's file does not exist.
    /// </summary>
    public Worker GetWorker(int type, int idx)
    {
        return WorkManDeserialize(type, GetColor(idx), GetIndex(idx));
    }

    public Worker GetWorker(int type, int color, int index)
    {
        return WorkManDeserialize(type, color, index);
    }

    public Worker WorkerAddFragment(int type, int color, int index, int count)
    {
        Worker w = WorkManDeserialize(type, color, index);
        if (w == null)
        {
            w = GenerateWorkerLevelOne(type, color, index);
            // The fragment that creates a missing worker is used up by the creation, so adding 1
            // to a worker with no file leaves it at level 0 with 0 fragments.
            count--;
        }

        if (w != null)
        {
            w.currentFragmentCount += count;
            // A worker levels up only to its own last level: the next level must be in the tables
            // and have a time; fragments past it are kept.
            float[,,] times = w.type == 0 ? workerElevatorTimes : (w.type == 1 ? workerStoreTimes : workerWarehouseTimes);
            // A single call can raise several levels. Example: color 0 at level 1 (threshold 5)
            // with 2 fragments gets 10 more, giving 12, then level 2 with 7 left and a threshold
            // of 8, and the loop stops.
            while (w.currentFragmentCount >= w.totalFragmentCount && w.level + 1 < workerLevelUpFragments.GetLength(1)
                && times[color, index, w.level + 1] > 0)
            {
                w.isNew = true;
                w.currentFragmentCount -= w.totalFragmentCount;
                w.level++;
                w.totalFragmentCount = workerLevelUpFragments[w.color, w.level];
                // Moves the multiplier to the new level's entry in the table for the worker's
                // type.
                switch(w.type)
                {
                    case 0:
                        w.times = workerElevatorTimes[color, index, w.level];
                        break;
                    case 1:
                        w.times = workerStoreTimes[color, index, w.level];
                        break;
                    case 2:
                        w.times = workerWarehouseTimes[color, index, w.level];
                        break;
                }
            }
            // Saved even when no level-up happened, so the added fragments persist.
            WorkManSerialize(w, type, color, index);
        }
        return w;
    }
    
    /// <summary>
    /// Builds a level 0 worker with its color's first threshold; only color 0 index 0 starts not
    /// marked new. The multipliers 1.0, 1.5, 2.0 and 3.0 match the level 1 column of the time
    /// tables for colors 0–3.
    /// </summary>
    private Worker GenerateWorkerLevelOne(int type, int color, int index)
    {
        Worker w = new Worker
        {
            type = type,
            color = color,
            index = index,
            level = 0,
            currentFragmentCount = 0,
            totalFragmentCount = workerLevelUpFragments[color, 0]
        };
        if (color==0 && index == 0)
        {
            w.isNew = false;
        }
        else
        {
            w.isNew = true;
        }
        switch (color)
        {
            case 0:
                w.times = 1.0f;
                break;
            case 1:
                w.times = 1.5f;
                break;
            case 2:
                w.times = 2.0f;
                break;
            case 3:
                w.times = 3.0f;
                break;
        }
        return w;
    }

    public int GetActive(int type)
    {
        // Returns 0 when nothing has been stored for this type.
        return PlayerPrefs.GetInt("active_charactor_" + type, 0);
    }

    /// <summary>
    /// Saves the choice, then refreshes the elevator operator for type 0, floor store workers for
    /// type 1 or warehouse workers for type 2; other types are only saved.
    /// </summary>
    public void SetActive(int type, int index)
    {
        PlayerPrefs.SetInt("active_charactor_" + type, index);
        if (type == 0)
        {
            MonoSingleton<ElevatorRoom>.Instance.RefreshElevatorOperator();
        }
        if (type == 1)
        {
            MonoSingleton<FloorStoreOpenMananger>.Instance.RefreshWorkers();
        }
        if (type == 2)
        {
            MonoSingleton<WarehouseController>.Instance.RefreshWorkers();
        }
    }


    //worker
    public static void WorkManSerialize(Worker worker, int type, int color, int index)
    {
        // One file per type, color and index; FileMode.Create truncates any existing file.
        string path = Application.persistentDataPath + "/currentExpeditionItem_" + type + "_" + color + "_" + index;
        using FileStream saveFileWorkItem = new FileStream(path, FileMode.Create);
        if (saveFileWorkItem != null)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(saveFileWorkItem, worker);
            saveFileWorkItem.Close();
        }
    }

    /// <summary>
    /// Returns null when the file for this slot does not exist.
    /// </summary>
    public static Worker WorkManDeserialize(int type, int color, int index)
    {
        Worker w = null;
        string path = Application.persistentDataPath + "/currentExpeditionItem_" + type + "_" + color + "_" + index;
        if (File.Exists(path))
        {
            using FileStream saveFileRestore = new FileStream(path, FileMode.Open);
            if (saveFileRestore != null)
            {
                BinaryFormatter bf = new BinaryFormatter();
                w = (Worker)bf.Deserialize(saveFileRestore);
                saveFileRestore.Close();
            }
        }
        return w;
    }
}
