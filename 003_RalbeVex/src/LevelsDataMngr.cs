using System.Collections.Generic;
using RalbeVex.Public;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 关卡数据: the levels, the chapters (one castle each), the level and star chests, the daily
/// reward list and the gift pack, all read from Data/levels; and the castle prefabs.
/// </summary>
public class LevelsDataMngr
{
    public const string LEVELS_PATH = "Data/levels";//关卡文件
    public const string CASTLE_PATH = "Prefabs/Castles/";//城堡: one per chapter, by namedID
    public const string CASTLE_PREVIEW_PATH = "Prefabs/CastlePreviews/";//城堡预览, by namedID
    public const string CONSTRUCTION_FIELD = "ConstructionField";//欢迎教程里的工地

    /// <summary>
    /// 全部关卡, by levelID
    /// </summary>
    public Dictionary<int, LevelInfo> levelsDic;
    public int maxLevel;

    /// <summary>
    /// 全部章节, by namedID
    /// </summary>
    public Dictionary<string, ChapterInfo> chapterInfoDic;

    /// <summary>
    /// In opening order; "apprecorder" LevelChestTopId and StarChestTopId are the 1-based ids of
    /// the next chest of each kind.
    /// </summary>
    public List<LevelChestInfo> LevelChestInfoList;
    public List<LevelChestInfo> StarChestInfoList;

    /// <summary>
    /// One item a day, for the 7 days of the week strip.
    /// </summary>
    public List<ItemInfo> DailyItemList;
    public List<ItemInfo> GiftPackItemList;

    private static LevelsDataMngr instance;

    public static LevelsDataMngr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LevelsDataMngr();
            }
            return instance;
        }
    }

    /// <summary>
    /// Reading the data file happens once, when Instance is first used.
    /// </summary>
    private LevelsDataMngr()
    {
        TextAsset textAsset = Resources.Load<TextAsset>(LEVELS_PATH);
        JSONNode root = JSON.Parse(textAsset.text);
        ReadChapters(root["chapters"]);
        ReadLevels(root["levels"]);
        LevelChestInfoList = ReadChests(root["levelChests"], "level");
        StarChestInfoList = ReadChests(root["starChests"], "stars");
        DailyItemList = new List<ItemInfo>();
        foreach (JSONNode day in root["dailyRewards"].Childs)
        {
            DailyItemList.AddRange(ReadItems(day));
        }
        GiftPackItemList = ReadItems(root["giftPack"]);
    }

    /// <summary>
    /// Chapters follow each other: the first starts at level 1, each next one after the end of the
    /// last, and their indexes count from 1.
    /// </summary>
    private void ReadChapters(JSONNode chapters)
    {
        chapterInfoDic = new Dictionary<string, ChapterInfo>();
        int startLevel = 1;
        foreach (JSONNode node in chapters.Childs)
        {
            Dictionary<int, string> periodLevel = new Dictionary<int, string>();
            foreach (string level in node["periodLevel"].Keys)
            {
                periodLevel.Add(int.Parse(level), node["periodLevel"][level].Value);
            }
            ChapterInfo chapter = new ChapterInfo(chapterInfoDic.Count + 1, node["namedID"].Value, periodLevel, startLevel);
            chapterInfoDic.Add(chapter.namedID, chapter);
            startLevel = chapter.EndLevel + 1;
        }
    }

    /// <summary>
    /// A level's chapter and pack are the chapter whose levels hold it.
    /// </summary>
    private void ReadLevels(JSONNode levels)
    {
        levelsDic = new Dictionary<int, LevelInfo>();
        foreach (JSONNode node in levels.Childs)
        {
            int levelID = node["levelID"].AsInt;
            ChapterInfo chapter = GetLevelChapterInfo(levelID);

            Dictionary<int, int> starsAndScores = new Dictionary<int, int>();
            foreach (string star in node["starsAndScores"].Keys)
            {
                starsAndScores.Add(int.Parse(star), node["starsAndScores"][star].AsInt);
            }
            Dictionary<string, bool> candys = new Dictionary<string, bool>();
            foreach (JSONNode candy in node["candys"].Childs)
            {
                candys.Add(candy.Value, true);
            }
            Dictionary<string, string> matPos = new Dictionary<string, string>();
            foreach (string pos in node["matPos"].Keys)
            {
                matPos.Add(pos, node["matPos"][pos].Value);
            }
            Dictionary<string, List<string>> machines = new Dictionary<string, List<string>>();
            foreach (string pos in node["machines"].Keys)
            {
                machines.Add(pos, new List<string>());
                foreach (JSONNode machine in node["machines"][pos].Childs)
                {
                    machines[pos].Add(machine.Value);
                }
            }

            levelsDic.Add(levelID, new LevelInfo(node["wordBox"].Value, node["difficulty"].AsInt, levelID, node["tryTimesTag"].AsInt,
                chapter.index, chapter.namedID, node["limitSteps"].AsInt, node["limitTime"].AsInt, starsAndScores, candys, matPos, machines));
            maxLevel = Mathf.Max(maxLevel, levelID);
        }
    }

    private List<LevelChestInfo> ReadChests(JSONNode chests, string reachKey)
    {
        List<LevelChestInfo> list = new List<LevelChestInfo>();
        foreach (JSONNode node in chests.Childs)
        {
            list.Add(new LevelChestInfo(node[reachKey].AsInt, ReadItems(node["items"])));
        }
        return list;
    }

    /// <summary>
    /// Items are written as {"itemType": itemCount, ...}.
    /// </summary>
    private List<ItemInfo> ReadItems(JSONNode items)
    {
        List<ItemInfo> list = new List<ItemInfo>();
        foreach (string itemType in items.Keys)
        {
            list.Add(new ItemInfo(itemType, items[itemType].AsInt));
        }
        return list;
    }

    #region 关卡与章节

    /// <summary>
    /// A copy the battle may change (difficulty, word box) without touching the loaded level.
    /// </summary>
    public LevelInfo GetClonedLevelInfo(int level)
    {
        LevelInfo info = levelsDic[level];
        Dictionary<string, List<string>> machines = new Dictionary<string, List<string>>();
        foreach (var item in info.machines)
        {
            machines.Add(item.Key, new List<string>(item.Value));
        }
        return new LevelInfo(info.Queue, (int)info.difficulty, info.levelID, info.tryTimesTag, info.packID, info.chapterID, info.limitSteps, info.limitTime,
            new Dictionary<int, int>(info.starsAndScores), new Dictionary<string, bool>(info.allowedCandys), new Dictionary<string, string>(info.matPos), machines);
    }

    /// <summary>
    /// Null for a level outside every chapter.
    /// </summary>
    public ChapterInfo GetLevelChapterInfo(int level)
    {
        foreach (ChapterInfo chapter in chapterInfoDic.Values)
        {
            if (chapter.IsLevelInChapter(level))
            {
                return chapter;
            }
        }
        return null;
    }

    /// <summary>
    /// A new copy of the castle of the level's chapter.
    /// </summary>
    public GameObject GetChapterBuildingPrefab(int level)
    {
        return GetChapterBuildingPrefab(GetLevelChapterInfo(level).namedID);
    }

    /// <summary>
    /// A new copy of the castle prefab of that name (a chapter's namedID, or "ConstructionPlant").
    /// </summary>
    public GameObject GetChapterBuildingPrefab(string name)
    {
        return Object.Instantiate(Resources.Load<GameObject>(CASTLE_PATH + name));
    }

    /// <summary>
    /// A new copy of the preview of the chapter with that (1-based) index; null for no such chapter.
    /// </summary>
    public GameObject GetChapterPreviewPrefabByChapter(int chapterIndex)
    {
        foreach (ChapterInfo chapter in chapterInfoDic.Values)
        {
            if (chapter.index == chapterIndex)
            {
                return Object.Instantiate(Resources.Load<GameObject>(CASTLE_PREVIEW_PATH + chapter.namedID));
            }
        }
        return null;
    }

    public GameObject GetConstructionField4Ttl()
    {
        return GetChapterBuildingPrefab(CONSTRUCTION_FIELD);
    }

    public void PlayConstructionAppearAnim(GameObject go)
    {
        Animation anim = go.GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play();
        }
    }

    #endregion

    #region 宝箱

    /// <summary>
    /// chestInfo is the next chest of that kind, so a closed chest can tell what it needs; null
    /// once every chest of the kind is open. A level chest opens when TopLevel reaches its level, a
    /// star chest when the star count reaches its count.
    /// </summary>
    public bool CanOpenChest(ChestType type, out LevelChestInfo chestInfo)
    {
        List<LevelChestInfo> list = type == ChestType.LevelChest ? LevelChestInfoList : StarChestInfoList;
        int topId = GetChestTopId(type);
        chestInfo = topId <= list.Count ? list[topId - 1] : null;
        if (chestInfo == null)
        {
            return false;
        }
        PlayerArchiveDataMngr player = PlayerArchiveDataMngr.Instance;
        int reached = type == ChestType.LevelChest ? player.TopLevel : player.StarCount;
        return reached >= chestInfo.recheadLevel;
    }

    public bool CanOpenChest(ChestType type)
    {
        LevelChestInfo chestInfo;
        return CanOpenChest(type, out chestInfo);
    }

    /// <summary>
    /// Opens the next chest of that kind if it can open: the chest id moves on first, then its
    /// items are given, so each chest gives its items once.
    /// </summary>
    public void ChestLevelUp(ChestType type)
    {
        LevelChestInfo chestInfo;
        if (!CanOpenChest(type, out chestInfo))
        {
            return;
        }
        AY_Data.SetInt("apprecorder", GetChestTopIdKey(type), GetChestTopId(type) + 1, true);
        int source = type == ChestType.LevelChest ? AY_ItemMgr.GET_ITEM_SOURCE_LEVEL_CHEST : AY_ItemMgr.GET_ITEM_SOURCE_STAR_CHEST;
        foreach (ItemInfo item in chestInfo.itemInfoList)
        {
            GoodsManager.IncreaseGoods(item.itemType, item.itemCount, source);
        }
    }

    /// <summary>
    /// The level the next level chest needs; after the last chest, the last one's.
    /// </summary>
    public int GetLevelChestNextReachedLevel()
    {
        int topId = Mathf.Min(GetChestTopId(ChestType.LevelChest), LevelChestInfoList.Count);
        return LevelChestInfoList[topId - 1].recheadLevel;
    }

    public void GetNeedStarCount(out int nowStarCount, out int needStarCount)
    {
        GetNeedStarCountDecrease(PlayerArchiveDataMngr.Instance.StarCount, out nowStarCount, out needStarCount);
    }

    /// <summary>
    /// Progress of starCount towards the next star chest: needStarCount is the stars between the
    /// chest before it and this one, nowStarCount how many of them starCount has (0 to
    /// needStarCount). After the last chest it is measured against the last one.
    /// </summary>
    public void GetNeedStarCountDecrease(int starCount, out int nowStarCount, out int needStarCount)
    {
        int topId = Mathf.Min(GetChestTopId(ChestType.StarChest), StarChestInfoList.Count);
        int from = topId > 1 ? StarChestInfoList[topId - 2].recheadLevel : 0;
        needStarCount = StarChestInfoList[topId - 1].recheadLevel - from;
        nowStarCount = Mathf.Clamp(starCount - from, 0, needStarCount);
    }

    /// <summary>
    /// Whether starCount opens the next star chest: on init any count at or past its count, while
    /// stars are being added only the count that reaches it.
    /// </summary>
    public bool IsStarChestOpenReachedLevel(int starCount, bool init)
    {
        int topId = GetChestTopId(ChestType.StarChest);
        if (topId > StarChestInfoList.Count)
        {
            return false;
        }
        int need = StarChestInfoList[topId - 1].recheadLevel;
        return init ? starCount >= need : starCount == need;
    }

    /// <summary>
    /// Whether going from one star count to a higher one passes a star chest's count, that is
    /// whether the two counts lie in different star chest groups.
    /// </summary>
    public bool GapTwoLevels(int fromStarCount, int toStarCount)
    {
        foreach (LevelChestInfo chest in StarChestInfoList)
        {
            if (fromStarCount < chest.recheadLevel && chest.recheadLevel <= toStarCount)
            {
                return true;
            }
        }
        return false;
    }

    private int GetChestTopId(ChestType type)
    {
        return AY_Data.GetInt("apprecorder", GetChestTopIdKey(type), 1);
    }

    private string GetChestTopIdKey(ChestType type)
    {
        return type == ChestType.LevelChest ? "LevelChestTopId" : "StarChestTopId";
    }

    #endregion
}
