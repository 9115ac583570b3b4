/*
 * Loads the game's tab-separated balance tables into static arrays and writes derived tables back
 * to disk. Each table is a text asset under Resources/DataEn whose bytes are XOR-decoded with a
 * repeating key, then split into rows on newline and into fields on tab. GetLayerData is the entry
 * point: on its first call it fills the elevator, warehouse, manager, per-store open-cost and
 * per-store level tables. Later calls do nothing. The Write/Gen methods write into
 * Resources/DataNew and read these arrays, so the matching load must run before them.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class DataUtil
{
    /// <summary>
    /// Set only after GetLayerData's load block has finished; if a load throws, the flag stays
    /// false and the next call tries the whole load again.
    /// </summary>
    private static bool haveReadData = false;
    /// <summary>
    /// Indexed [store 0–29, row 0–799, column]; the open-data generator sums column 0 across rows.
    /// </summary>
    public static string[,,] levelData = new string[30, 800, 6];
    public static string[,] elevatorData = new string[2400, 5];
    public static string[,] warehouseData = new string[2400,6];
    public static string[,] managerData = new string[269, 2];

    /// <summary>
    /// Filled by GetStore10_100Data with two fields per row for each of the 30 stores.
    /// </summary>
    public static string[,,] levelOpenData = new string[30, 800, 2];

    /// <summary>
    /// Rewrites the manager table, so managerData must be loaded first. Rows 0–89 are written as
    /// they stand, with a tab after each field. From row 90 on, any cost shorter than three
    /// characters is replaced by eight times the previous row's cost before it is written. That new
    /// value then becomes the base for the next short row.
    /// </summary>
    public static void WriteMangerData()
    {
        string path = Application.dataPath + "/Resources/DataNew/managers.txt";
        StreamWriter sw = new StreamWriter(path);

        for (int i = 0; i < 90; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                sw.Write(managerData[i,j]);
                sw.Write("\t");
            }
            sw.Write("\n");
        }

        for(int i = 90; i < 269; i++)
        {
            // For example, if row 120 holds a short cost and row 119 is 2aa, row 120 becomes 8 ×
            // 2aa. The result is also stored back into managerData, so the in-memory table changes
            // too.
            if(managerData[i,0].Length<3)
            {
                BigNum last = new BigNum(managerData[i - 1, 0]);
                managerData[i, 0] = (last * 8).GetStringForShow();
            }
            
            sw.Write(managerData[i, 0]);
            sw.Write("\t");
            sw.Write(managerData[i, 1]);
            sw.Write("\n");
        }
        sw.Close();
    }

    public static void GetManagerData()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("DataEn/managers");
        string textAssetStr = new string(GetEncryptString(textAsset.bytes));
        // Only this loader strips carriage returns; the other loaders keep any '\r' inside the
        // last field, which they discard anyway.
        textAssetStr = textAssetStr.Replace("\r", string.Empty);
        string[] lines = textAssetStr.Split(new char[] { '\n' });
        // Expects at least 269 lines with at least two fields each; a shorter file throws
        // IndexOutOfRangeException.
        for (int i = 0; i < 269; i++)
        {
            string[] words = lines[i].Split(new char[] { '\t' });
            for (int j = 0; j < 2; j++)
            {
                managerData[i, j] = words[j];
            }
        }
    }

    public static void GetWarehouseData()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("DataEn/warehouse");
        string textAssetStr = new string(GetEncryptString(textAsset.bytes));
        string[] lines = textAssetStr.Split(new char[] { '\n' });
        for (int i = 0; i < lines.Length; i++)
        {
            string[] words = lines[i].Split(new char[] { '\t' });
            // The first and last fields of each line are skipped. For "a\tb\tc\td" only b and c
            // are stored, at columns 0 and 1. A blank trailing line has one field and stores
            // nothing.
            for (int j = 1; j < words.Length-1; j++)
            {
                warehouseData[i, j - 1] = words[j];
            }
        }
    }

    public static void GetElevator10_100OpenData()
    {
        string path = Application.dataPath + "/Resources/DataNew/elevator_open.txt";
        StreamWriter sw = new StreamWriter(path);
        // For each row, sums column 0 over the next 100 and the next 10 rows, including the row
        // itself. Near the end the window is cut off at row 2399: for row 2395 the 10-row sum
        // covers only five rows.
        for (int i = 0; i < 2400; i++)
        {
            BigNum cash100 = new BigNum(0);
            for (int j = 0; j < 100; j++)
            {
                if (i + j < 2400)
                {
                    cash100 += new BigNum(elevatorData[i + j, 0]);
                }
            }

            BigNum cash10 = new BigNum(0);
            for (int j = 0; j < 10; j++)
            {
                if (i + j < 2400)
                {
                    cash10 += new BigNum(elevatorData[i + j, 0]);
                }
            }
            sw.Write(cash10.GetStringForShow());
            sw.Write("\t");
            sw.Write(cash100.GetStringForShow());
            sw.Write("\n");
        }
        sw.Close();
    }

    public static void GetElevatorData()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("DataEn/elevator");
        string textAssetStr = new string(GetEncryptString(textAsset.bytes));
        string[] lines = textAssetStr.Split(new char[] { '\n' });
        for (int i = 0; i < lines.Length; i++)
        {
            string[] words = lines[i].Split(new char[] { '\t' });
            for (int j = 1; j < words.Length-1; j++)
            {
                elevatorData[i, j-1] = words[j];
            }
        }
    }

    public static void GenResearchCashArray()
    {
        string path = Application.dataPath + "/Resources/DataNew/research.txt";
        StreamWriter sw = new StreamWriter(path);
        // Writes 673 costs as quoted, comma-separated items, each 1.7 times the one before. The
        // first is 8.5aa and the second is 14.45aa.
        BigNum cost = new BigNum("8.5aa");//8.5AA
        for (int i = 0; i < 673; i++)
        {
            sw.Write("\"");
            sw.Write(cost.GetStringForShow());
            sw.Write("\",");
            cost *= 1.7f;
        }
        sw.Close();
    }

    public static void GenStore10_100OpenData()
    {
        // Stores 0 and 1 are skipped, so this produces files 3_open.txt through 30_open.txt. The
        // file name is the 1-based store number.
        for (int store = 2; store < 30; store++)
        {
            string path = Application.dataPath + "/Resources/DataNew/" + (store + 1) + "_open.txt";
            StreamWriter sw = new StreamWriter(path);
            for (int i = 0; i < 800; i++)
            {
                BigNum cash100 = new BigNum(0);
                for (int j = 0; j < 100; j++)
                {
                    if (i + j < 800)
                    {
                        cash100 += new BigNum(levelData[store, i + j, 0]);
                    }
                }

                BigNum cash10 = new BigNum(0);
                for (int j = 0; j < 10; j++)
                {
                    if (i + j < 800)
                    {
                        cash10 += new BigNum(levelData[store, i + j, 0]);
                    }
                }
                sw.Write(cash10.GetStringForShow());
                sw.Write("\t");
                sw.Write(cash100.GetStringForShow());
                sw.Write("\n");
            }
            sw.Close();
        }
    }

    public static void GetStore10_100Data()
    {
        for (int store = 1; store <= 30; store++)
        {
            // Asset names are 1-based ("DataEn/1_open" … "DataEn/30_open") and map to index store
            // - 1. Each asset needs at least 800 lines with two fields.
            TextAsset textAsset = (TextAsset)Resources.Load("DataEn/" + store + "_open");
            string textAssetStr = new string(GetEncryptString(textAsset.bytes));

            string[] lines = textAssetStr.Split(new char[] { '\n' });
            for (int i = 0; i < 800; i++)
            {
                string[] words = lines[i].Split(new char[] { '\t' });
                for (int j = 0; j < 2; j++)
                {
                    levelOpenData[store - 1, i, j] = words[j];
                }
            }
        }
    }

    /// <summary>
    /// XORs the UTF-16 bytes of the string with the key's bytes. Since XOR undoes itself, running
    /// the result through again gives back the input.
    /// </summary>
    private static string GetEncryptString(string original)
    {
        string key = "ihaveadreamtoday";
        byte[] original_bytes = Encoding.Unicode.GetBytes(original);
        byte[] key_bytes = Encoding.Unicode.GetBytes(key);
        byte[] encrypted_bytes = new byte[original_bytes.Length];
        for (int i = 0; i < original_bytes.Length; i++)
            encrypted_bytes[i] = (byte)(original_bytes[i] ^ key_bytes[i % key.Length]);
        return Encoding.Unicode.GetString(encrypted_bytes);
    }

    private static char[] GetEncryptString(byte[] oBytes)
    {
        string key = "ihaveadreamtoday";

        byte[] key_bytes = Encoding.Unicode.GetBytes(key);
        // Each byte becomes one char, so the decoded text is one char per file byte; the key index
        // wraps at the key's character count.
        char[] decoded = new char[oBytes.Length];
        for (int i = 0; i < oBytes.Length; i++)
            decoded[i] = (char)(oBytes[i] ^ key_bytes[i % key.Length]);
        
        return decoded;
    }

    public static void GetLayerData()
    {
        // The whole load runs only once per session, because the flag is set once it has finished.
        if (!haveReadData)
        {
            GetElevatorData();
            GetWarehouseData();
            GetManagerData();
            GetStore10_100Data();
            for (int store = 1; store <= 30; store++)
            {
                // Level tables are assets "DataEn/1" to "DataEn/30". They are parsed like the
                // elevator and warehouse tables, dropping the first and last field of each line.
                TextAsset textAsset = (TextAsset)Resources.Load("DataEn/" + store);
                string textAssetStr = new string(GetEncryptString(textAsset.bytes));
            
                string[] lines = textAssetStr.Split(new char[] { '\n' });
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] words = lines[i].Split(new char[] { '\t' });
                    for (int j = 1; j < words.Length-1; j++)
                    {
                        levelData[store - 1, i, j - 1] = words[j];
                    }
                }
            }
        }

        haveReadData = true;
    }
}
