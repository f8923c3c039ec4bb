/*
 * Lazy singleton: the first access to Instance reads every mission line from the text data at
 * MISSION_PATH and builds Mission objects keyed by ID and grouped by level. It then fills each
 * parent's subMissions list. Static helpers sort a level's missions into depth layers by following
 * parent links, pick the lowest-order top-level missions still waiting to start, and list a
 * level's collectible keys filtered by object type. Some static methods read the instance field
 * directly, so Instance must have been accessed before they run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MissionManager
{
    /// <summary>
    /// 全部任务
    /// </summary>
    public Dictionary<string, Mission> allMissions;

    /// <summary>
    /// 关卡任务
    /// </summary>
    public Dictionary<int, Dictionary<string, Mission>> levelMissions;


    /// <summary>
    /// Path given to DataManager.GetTextAssetAllLines.
    /// </summary>
    public const string MISSION_PATH = "Data/mission";//任务文件

    private MissionManager()
    {
        ReadProjectMissionData();
    }

    private static MissionManager instance;

    /// <summary>
    /// First access triggers the whole data load.
    /// </summary>
    public static MissionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MissionManager();
            }
            return instance;
        }
    }

    private void ReadProjectMissionData()
    {
        allMissions = new Dictionary<string, Mission>();
        levelMissions = new Dictionary<int, Dictionary<string, Mission>>();
        IEnumerable<string> allVales = DataManager.GetTextAssetAllLines(MissionManager.MISSION_PATH);
        foreach (var line in allVales)
        {
            // Fields by index: 0 level ID, 1 mission ID, 2 order, 3 parent ID or the literal
            // "null", 4 onward item|count pairs. Empty fields are dropped, so an empty column
            // shifts the ones after it.
            string[] proper = line.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            string parentID = proper[3];
            parentID = parentID == "null" ? null : parentID;
            int levelID = int.Parse(proper[0]);
            Mission mission = new Mission(proper[1], parentID, levelID, int.Parse(proper[2]), ParseCollections(4, proper));
            // A repeated mission ID throws here.
            allMissions.Add(proper[1], mission);


            //关卡信息对应
            if (!levelMissions.ContainsKey(levelID))
                levelMissions.Add(levelID, new Dictionary<string, Mission>());
            // The same object as in allMissions, so state changes show through both.
            levelMissions[levelID].Add(proper[1], mission);
        }


        //父任务ID设置
        foreach (var entry in allMissions)
        {
            // Runs after all lines are read, so a child may come before its parent in the file; a
            // parent ID not in allMissions throws.
            if (!string.IsNullOrEmpty(entry.Value.parentID))
            {
                if (allMissions[entry.Value.parentID].subMissions == null)
                    allMissions[entry.Value.parentID].subMissions = new List<string>();
                allMissions[entry.Value.parentID].subMissions.Add(entry.Value.ID);
            }
        }
    }

    /// <summary>
    /// 得到剩余的任务内容到target里
    /// </summary>
    /// <param name="fields"></param>
    public Dictionary<string, int> ParseCollections(int startIndex, string[] fields)
    {
        Dictionary<string, int> aimCollections = new Dictionary<string, int>();
        for (int i = startIndex; i < fields.Length; i++)
        {
            // Each field is key|count, so "a|3" gives key a with count 3.
            string[] temp = fields[i].Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // The first occurrence of a key wins; a field without a count, or with a
                // non-numeric one, logs an error and is skipped.
                if (!aimCollections.ContainsKey(temp[0]))
                    aimCollections.Add(temp[0], int.Parse(temp[1]));
            }
            catch (System.Exception)
            {
                Debug.LogError("任务文件格式不对！");
            }

        }
        return aimCollections;
    }

    /// <summary>
    /// 得到某个关卡任务
    /// </summary>
    public List<Mission> GetLevelMissionInfo(int levelID)
    {
        // An unknown level throws; the order follows dictionary enumeration.
        return levelMissions[levelID].Values.ToList();
    }

    /// <summary>
    /// 得到关卡的排序
    /// </summary>
    /// <param name="levelID"></param>
    /// <returns></returns>
    public static Dictionary<int, List<Mission>> GetLevelRankMission(int levelID)
    {
        // Reads the instance field, not Instance, so the data must already be loaded.
        Dictionary<string, Mission> levelMission = instance.levelMissions[levelID];
        return GetLevelRankMission(levelMission);
    }

    /// <summary>
    /// 得到关卡的排序
    /// </summary>
    /// <param name="levelMission"></param>
    /// <returns></returns>
    public static Dictionary<int, List<Mission>> GetLevelRankMission(Dictionary<string, Mission> levelMission)
    {
        Dictionary<int, List<Mission>> saveTo = new Dictionary<int, List<Mission>>();
        // depth is the longest parent chain among these missions; one list is made for each layer
        // 0 to depth-1.
        int depth = GetMissionDepth(levelMission);
        for (int i = 0; i < depth; i++)
        {
            saveTo.Add(i, new List<Mission>());
        }
        foreach (var item in levelMission)
        {
            // Only root missions start the recursion; children land one layer below their parent.
            if (string.IsNullOrEmpty(item.Value.parentID))
            {
                SetRankInfo(item.Value, 0, saveTo);
            }
        }
        return saveTo;
    }

    static void SetRankInfo(Mission mission, int startDepth, Dictionary<int, List<Mission>> saveTo)
    {
        // Children are fetched from allMissions, so a child is placed here even if it is listed
        // under another level.
        saveTo[startDepth].Add(mission);
        if (mission.subMissions != null && mission.subMissions.Count > 0)
        {
            for (int i = 0; i < mission.subMissions.Count; i++)
                SetRankInfo(instance.allMissions[mission.subMissions[i]], startDepth + 1, saveTo);
        }
    }

    public static int GetMissionDepth(Dictionary<string, Mission> target)
    {
        int depth = 0;
        foreach (var item in target)
        {
            int temp = GetMissionDepthFromOne(item.Value);
            if (temp > depth)
                depth = temp;
        }
        return depth;
    }

    static int GetMissionDepthFromOne(Mission target)
    {
        // Counts the mission itself, so a root gives 1 and its child 2.
        int depth = 1;
        while (!string.IsNullOrEmpty(target.parentID))
        {
            target = Instance.allMissions[target.parentID];
            depth += 1;
        }
        return depth;
    }

    /// <summary>
    /// 获取第0层所有应该开启的任务
    /// </summary>
    /// <param name="levelMissions"></param>
    /// <returns></returns>
    public static List<Mission> GetLevelRankZeroShouldActiveMissions(List<Mission> levelMissions)
    {
        List<Mission> result = levelMissions;
        List<Mission> shouldActiveMission = new List<Mission>();
        // OrderBy builds a new list, so the removals below leave the caller's list unchanged.
        result = result.OrderBy(p => p.order).ToList();
        for (int i = 0; i < result.Count; i++)
        {
            if (result[i].IsActive || result[i].IsCompleted)
            {
                // Stepping i back keeps the element that shifted into the removed slot from being
                // skipped.
                result.RemoveAt(i); i--;
            }

        }
        if (result.Count > 0)
        {
            // After sorting, the first remaining mission has the lowest order and the loop
            // collects others with the same order; orders 2, 2, 5 return both order-2 missions.
            Mission mission = result[0];
            shouldActiveMission.Add(mission);
            if (result.Count > 1)
            {
                for (int i = 1; i < result.Count; i++)
                {
                    if (result[i].order == mission.order)
                        shouldActiveMission.Add(result[i]);
                    else
                        break;
                }
            }
        }
        return shouldActiveMission;
    }

    /// <summary>
    /// 得到关卡的所有任务涉及到该关卡的收集品*(去重)
    /// </summary>
    /// <param name="levelID"></param>
    /// <returns></returns>
    public List<string> GetLevelAllCollections(int levelID)
    {
        List<string> results = new List<string>();
        Dictionary<string, Mission> missions = levelMissions[levelID];
        foreach (var item in missions)
        {
            List<string> keys = item.Value.aimCollections.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                if (!results.Contains(keys[i]))
                {
                    // Only these three object types count; results keep the order in which keys
                    // are first seen.
                    ObjectType objType = GameConst.GetType(keys[i]);
                    if (objType == ObjectType.eCandy || objType == ObjectType.eMaterial || objType == ObjectType.eMissionFatherMat)
                        results.Add(keys[i]);
                }
            }
        }
        return results;
    }
}
