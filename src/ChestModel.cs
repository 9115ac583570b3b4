/*
 * Generates random chests of cards and keeps one saved list of chests per chest type, stored as a
 * JSON file in the persistent data folder. Every access reads from disk first: GetChestList,
 * RemoveChestFromList and AddChests reload through ChestListDeserialize before using the lists
 * cache, and the two changing calls write the list back through ChestListSerialize. NewOneChest
 * splits a type's card total into groups, then colors each group with rolls that differ by tier.
 * It then gives each group a random card type and an index whose range depends on the color. After
 * each change the model calls the static ChestTips.actionOpenFloor10 hook, if one is set, so the
 * chest badge can refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[Serializable]
public class Worker
{
    public int type = 0;    // 1, 2, 3
    public int color = 0;   // 0 - bronze, 1 - silver,
    public int index = 0;   // 0 ~ 3
    public int level = 0;   // 1 ~ 800
    public float times = 0;
    public int currentFragmentCount = 0;
    public int totalFragmentCount = 0;
    public bool isNew = false;
}

/// <summary>
/// One group of identical cards in a chest: NewOneChest sets count to the group size, type to 0 to
/// 2, color to 0 to 3, and index to a range that narrows as color rises.
/// </summary>
[Serializable]
public class Cards
{
    public int count = 0;
    public int type = 0;
    public int color = 0;
    public int index = 0;
}

[Serializable]
public class Chest
{
    public int type = 0;
    /// <summary>
    /// NewOneChest adds one entry per group, so the length equals cardsGroupCount for the chest's
    /// type.
    /// </summary>
    public List<Cards> ListCards = null;
}

/// <summary>
/// Wrapper that lets JsonUtility save and load a chest list, because JsonUtility works on objects
/// rather than bare lists.
/// </summary>
[Serializable]
public class ChestListData
{
    public List<Chest> chests = null;
}

public class ChestModel : BaseSingleton<ChestModel>
{
    /// <summary>
    /// Per-type cache indexed by the chest type's integer value; each access overwrites its slot
    /// from disk, so the saved file decides the contents.
    /// </summary>
    List<Chest>[] lists = new List<Chest>[5];

    /// <summary>
    /// Both tables are indexed by the chest type's integer value and give the total cards and the
    /// number of card groups; for index 2, 40 cards are spread over 6 groups.
    /// </summary>
    int[] cardsCount = new int[] { 1, 20, 40, 100, 200 };
    int[] cardsGroupCount = new int[] { 1, 3, 6, 9, 12 };
    public List<Chest> GetChestList(ChestType chestType)
    {
        // Returns null when no file exists or its JSON fails to parse.
        lists[(int)chestType] = ChestListDeserialize(chestType);

        return lists[(int)chestType];
    }

    public void RemoveChestFromList(ChestType chestType, int index)
    {
        lists[(int)chestType] = ChestListDeserialize(chestType);
        // RemoveAt needs a saved list with index in range; a missing file gives null here and
        // RemoveAt then throws.
        lists[(int)chestType].RemoveAt(index);
        ChestListSerialize(lists[(int)chestType], chestType);

        // The hook is null when no ChestTips is alive, so the change is saved with no UI refresh.
        if(ChestTips.actionOpenFloor10 != null)
        {
            ChestTips.actionOpenFloor10();
        }
    }

    public void AddChests(ChestType chestType, int count)
    {
        var list = GetChestList(chestType);
        // The first chests of a type have no file yet, so an empty list is started; the list is
        // written even when count is zero.
        if (list == null)
        {
            list = new List<Chest>();
        }

        for (int h = 0; h < count; h++)
        {
            list.Add(NewOneChest(chestType));
        }

        ChestListSerialize(list, chestType);

        if (ChestTips.actionOpenFloor10 != null)
        {
            ChestTips.actionOpenFloor10();
        }
    }

    Chest NewOneChest(ChestType chestType)
    {
        var chest = new Chest();
        chest.type = (int)chestType;
        chest.ListCards = new List<Cards>();

        int cards = cardsCount[chest.type];
        int groupCount = cardsGroupCount[chest.type];

        int[] groupCards = new int[groupCount];
        int[] groupColors = new int[groupCount];

        for (int j = 0; j < groupCount; j++)
        {
            groupCards[j] = 1;
            groupColors[j] = 0;
        }

        // Each group already holds one card, and leftCard counts what is still to hand out; with
        // 40 cards in 6 groups, leftCard starts at 34.
        int leftCard = cards - groupCount;

        // Each pass gives every group 0 or 1 extra card at random and lowers leftCard by the same
        // amount, repeating until leftCard is no longer positive; the do-while always makes at
        // least one pass.
        do
        {
            for (int i = 0; i < groupCount; i++)
            {
                var added = UnityEngine.Random.Range(0, 2);
                groupCards[i] += added;
                leftCard -= added;
            }
        } while (leftCard > 0);

        int silverCount = 0;
        int goldCount = 0;

        switch (chestType)
        {
            // Only group 0 is marked silver; the final loop overrides every tutorial card anyway.
            case ChestType.Tutorial:
                {
                    groupColors[0] = 1;
                }
                break;
            case ChestType.Common:
                {
                    for (int i = 0; i < groupCount; i++)
                    {
                        int random = UnityEngine.Random.Range(0, 100);
                        // Each group has a 95% chance of color 0 and a 5% chance of color 1.
                        if (random < 95)
                        {
                            groupColors[i] = 0;
                        }
                        else
                        {
                            groupColors[i] = 1;
                            silverCount += 1;
                        }
                    }
                }
                break;
            case ChestType.Rare:
                {
                    for (int i = 0; i < groupCount; i++)
                    {
                        int random = UnityEngine.Random.Range(0, 100);
                        if (random < 80)
                        {
                            groupColors[i] = 0;
                        }
                        else
                        {
                            groupColors[i] = 1;
                            silverCount += 1;
                        }
                    }

                    // Makes sure there is at least one color 1 group when the 80/20 rolls gave
                    // none.
                    if (silverCount == 0)
                    {
                        int random = UnityEngine.Random.Range(0, groupCount);
                        groupColors[random] = 1;
                    }
                }
                break;
            case ChestType.Epic:
                {
                    for (int i = 0; i < groupCount; i++)
                    {
                        // Rolls 0 to 69 give color 0, 70 to 89 give color 1, and 90 to 99 give
                        // color 2.
                        int random = UnityEngine.Random.Range(0, 100);
                        if (random < 70)
                        {
                            groupColors[i] = 0;
                        }
                        else if (random < 90)
                        {
                            groupColors[i] = 1;
                            silverCount += 1;
                        }
                        else
                        {
                            groupColors[i] = 2;
                            goldCount += 1;

                        }
                    }

                    // When no color 2 group was rolled, a random color 0 group is turned into
                    // color 2.
                    if (goldCount == 0)
                    {
                        int random = UnityEngine.Random.Range(0, groupCount);
                        while (groupColors[random] != 0)
                        {
                            random = UnityEngine.Random.Range(0, groupCount);
                        }
                        groupColors[random] = 2;

                        var forcedCards = groupCards[random];
                        // Range(1, 5) excludes 5, so a forced group holding more than the cap
                        // keeps 1 to 4 cards. The excess moves to another color 0 group, so the
                        // chest total stays the same; for example, 7 cards with cap 3 leaves 3 and
                        // adds 4 to the other group.
                        var cap = UnityEngine.Random.Range(1, 5);
                        if (forcedCards > cap)
                        {
                            var other = UnityEngine.Random.Range(0, groupCount);
                            while (groupColors[other] != 0)
                            {
                                other = UnityEngine.Random.Range(0, groupCount);
                            }
                            groupCards[other] += forcedCards - cap;
                            groupCards[random] = cap;
                        }
                    }
                }
                break;
            case ChestType.Legendary:
                {
                    for (int i = 0; i < groupCount; i++)
                    {
                        int random = UnityEngine.Random.Range(0, 100);
                        if (random < 70)
                        {
                            groupColors[i] = 0;
                        }
                        else if (random < 90)
                        {
                            groupColors[i] = 1;
                            silverCount += 1;
                        }
                        else
                        {
                            groupColors[i] = 2;
                            goldCount += 1;
                        }
                    }

                    // Same rolls and the same forced color 2 group as the Epic case.
                    if (goldCount == 0)
                    {
                        int random = UnityEngine.Random.Range(0, groupCount);
                        while (groupColors[random] != 0)
                        {
                            random = UnityEngine.Random.Range(0, groupCount);
                        }
                        groupColors[random] = 2;

                        var forcedCards = groupCards[random];
                        var cap = UnityEngine.Random.Range(1, 5);
                        if (forcedCards > cap)
                        {
                            var other = UnityEngine.Random.Range(0, groupCount);
                            while (groupColors[other] != 0)
                            {
                                other = UnityEngine.Random.Range(0, groupCount);
                            }
                            groupCards[other] += forcedCards - cap;
                            groupCards[random] = cap;
                        }
                    }

                    // A 50% roll, like the other tiers' Range(0, 100) rolls.
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        // Half of legendary chests also turn one color 0 group into color 3, cut
                        // to a single card, with the rest moved to another color 0 group.
                        int random = UnityEngine.Random.Range(0, groupCount);
                        while (groupColors[random] != 0)
                        {
                            random = UnityEngine.Random.Range(0, groupCount);
                        }
                        groupColors[random] = 3;
                        var forcedCards = groupCards[random];
                        var cap = 1;
                        if (forcedCards > cap)
                        {
                            var other = UnityEngine.Random.Range(0, groupCount);
                            while (groupColors[other] != 0)
                            {
                                other = UnityEngine.Random.Range(0, groupCount);
                            }
                            groupCards[other] += forcedCards - cap;
                            groupCards[random] = cap;
                        }
                    }
                }
                break;
            default:
                break;
        }

        for (int i = 0; i < groupCount; i++)
        {
            var card = new Cards();
            // Range's int form excludes its maximum, so type is 0 to 2.
            card.type = UnityEngine.Random.Range(0, 3);
            card.count = groupCards[i];
            card.color = groupColors[i];

            // Higher colors draw from fewer indexes: color 0 gets 0 to 3, color 1 gets 0 to 2,
            // color 2 gets 0 to 1, and color 3 always gets 0.
            switch (card.color)
            {
                case 0:
                    {
                        card.index = UnityEngine.Random.Range(0, 4);
                    }
                    break;
                case 1:
                    {
                        card.index = UnityEngine.Random.Range(0, 3);
                    }
                    break;
                case 2:
                    {
                        card.index = UnityEngine.Random.Range(0, 2);
                    }
                    break;
                case 3:
                    {
                        card.index = UnityEngine.Random.Range(0, 1);
                    }
                    break;
            }

            // Tutorial chests ignore the rolls above: every group becomes one card of type 0,
            // color 1, index 0.
            if (chestType == ChestType.Tutorial)
            {
                card.count = 1;
                card.type = 0;
                card.color = 1;
                card.index = 0;
            }

            chest.ListCards.Add(card);

        }

        return chest;
    }

    public static void ChestListSerialize(List<Chest> list, ChestType type)
    {
        // One file per chest type, named from the enum name, so renaming an enum member leaves
        // earlier saves unread.
        string filePath = Application.persistentDataPath + "/" + "chest_list_" + type.ToString();

        var data = new ChestListData();
        data.chests = list;
        // Rewrites the whole file each time.
        File.WriteAllText(filePath, JsonUtility.ToJson(data));
    }

    public static List<Chest> ChestListDeserialize(ChestType type)
    {
        List<Chest> list = null;
        string filePath = Application.persistentDataPath + "/" + "chest_list_" + type.ToString();

        // Returns null for a missing file, for a parse that throws ArgumentException, or for a
        // null result.
        if (File.Exists(filePath))
        {
            try
            {
                var data = JsonUtility.FromJson<ChestListData>(File.ReadAllText(filePath));
                if (data != null)
                {
                    list = data.chests;
                }
            }
            catch (ArgumentException)
            {
                list = null;
            }
        }

        return list;
    }
}
