/*
 * Describes one chapter as a range of levels, plus the targets added at stage levels within it.
 * The constructor takes a map from level to target name, takes the last level from its largest
 * key, and counts the levels and entries. Queries then test whether a level lies in the
 * start-to-end range and list the targets already unlocked before a given level.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ChapterInfo {

    public int index;
    public string namedID;
    public Dictionary<int, string> periodLevel; // at what stage we shall add what kind of target

    private int startLevel;
    private int endLevel;
    private int levelNum;
    private int unitNum;

    /// <summary>
    /// periodLevel must hold at least one entry, because Max throws on an empty set. Example:
    /// startLevel 3 and keys {3, 6, 9} give endLevel 9, levelNum 7 and unitNum 3.
    /// </summary>
    public ChapterInfo(int index, string nameId, Dictionary<int, string> peirodLevel, int startLevel)
    {
        this.index = index;
        this.namedID = nameId;
        this.periodLevel = peirodLevel;
        this.startLevel = startLevel;
        this.endLevel = peirodLevel.Max(p => p.Key);
        levelNum = endLevel - startLevel + 1;
        unitNum = peirodLevel.Count;
    }

    public int StartLevel{
        get{
            return startLevel;
        }
    }

    public int EndLevel{
        get{
            return endLevel;
        }
    }

    public int LevelNum{
        get{
            return levelNum;
        }
    }

    public int UnitNum
    {
        get
        {
            return unitNum;
        }
    }

    /// <summary>
    /// Both ends are inclusive, so with levels 3 to 9 both 3 and 9 are in the chapter.
    /// </summary>
    public bool IsLevelInChapter(int levelID)
    {
        bool isInChapter = false;
        if (levelID <= endLevel && levelID >= startLevel)
        {
            isInChapter = true;
        }
        return isInChapter;
    }

    /// <summary>
    /// Returns null for a level outside the chapter, and otherwise the targets whose stage level is
    /// strictly lower. With keys {3, 6, 9}, level 6 yields only the target at 3, and level 3 yields
    /// an empty list.
    /// </summary>
    public List<string> GetGainedPeriodObjects(int levelID)
    {
        List<string> list = new List<string>();
        if(!IsLevelInChapter(levelID))
        {
            return null;
        }

        foreach(var entry in periodLevel)
        {
            if (levelID > entry.Key)
            {
                list.Add(entry.Value);
            }
        }
        return list;
    }

    public List<string> GetAllPeriodObjects()
    {
        List<string> list = new List<string>();
        foreach(var entry in periodLevel)
        {
            list.Add(entry.Value);
        }
        return list;
    }

    public override string ToString()
    {
        string targetTypes = string.Empty;
        // Joins the stage levels, not their target names, each with " | " in front.
        foreach (int level in periodLevel.Keys)
        {
            targetTypes = targetTypes + " | " + level;

        }
        string msg = string.Format("index : {0}, nameId : {1}, start Level : {2}, end Level : {3}, levels : {4}",
            index, namedID, startLevel, endLevel, targetTypes);
        return msg;
    }
}
