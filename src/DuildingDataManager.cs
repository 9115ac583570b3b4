/*
 * Static save helpers for building open states and unlock costs. States are PlayerPrefs ints keyed
 * by cash type, building and prestige, and costs come from fixed string tables parsed into BigNum.
 * Init seeds the first two buildings of cash type 0 and is called by DataManager on a fresh save.
 */
using UnityEngine;

public class DuildingDataManager
{
    /// <summary>
    /// Five buildings per cash type, flattened: the index is cashtype × 5 + building, so cash type
    /// 1, building 2 reads entry 7, "49.1ad".
    /// </summary>
    static string[] normalBuildingOpenCashes = new string[] { "0", "76.8ab", "6.14ad", "368ae", "491ag",
                                                                "0", "384ab", "49.1ad", "2.7af", "3.44ah",
                                                                "0", "1.15ac", "98.3ad", "4.3af", "4.91ah", };
    static string[] islandOpenCashes = new string[] { "0", "7.30ah", "130ah" };

    public DuildingDataManager()
	{
		
	}

    public static void Init()
    {
        //现金刚开始是开启的

        SetDuildingStatus(0, 0, 0, BuildingStatus.can_enter);
        SetDuildingStatus(0, 1, 0, BuildingStatus.no_enough_cash);
    }

    public static void SetDuildingStatus(int cashtype, int building, int prestige, BuildingStatus status)
    {
        PlayerPrefs.SetInt("building_status_" + cashtype + "_" + building + "_" + prestige, (int)status);
    }

    public static BuildingStatus GetDuildingStatus(int cashtype, int building, int prestige)
    {
        // An unset key reads 0, which is cast to BuildingStatus as it stands.
        return (BuildingStatus)PlayerPrefs.GetInt("building_status_" + cashtype + "_" + building + "_" + prestige);
    }

    public static BigNum GetDuildingOpenCash(int cashtype, int building, int prestige)
    {
        // The prestige argument does not affect the cost.
        return new BigNum(normalBuildingOpenCashes[cashtype * 5 + building]);
    }

    public static BigNum GetIslandOpenCash(int cashtype)
    {
        return new BigNum(islandOpenCashes[cashtype]);
    }
}
