/*
 * Holds the running state of one level: score, steps and time left, strength, four energy
 * counters, purchase counts and the level's missions. The constructor takes its limits from
 * LevelInfo, strength from the player archive and mission data from MissionManager, then activates
 * the rank-zero missions and picks the most urgent one. Most change methods update one field and
 * then raise the matching event with the new value, the previous value, a DataChangeType or
 * ScoreSource and an optional Hashtable; RevisePlayingData and the Clear methods raise none.
 * RegisterEvent wires up the listeners and the mission-completion forwarding, and it must run
 * before any mission completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// 数据改变类型
/// </summary>
public enum DataChangeType
{
    /// <summary>
    /// 通过消除产生改变
    /// </summary>
    eByEliminating,
    /// <summary>
    /// 通过赠送改变
    /// </summary>
    eByGiftong,
    /// <summary>
    /// 通过购买改变
    /// </summary>
    eByBuying,
    /// <summary>
    /// 通过使用道具改变
    /// </summary>
    eByUsingProps,
    /// <summary>
    /// 错误的尝试
    /// </summary>
    eErrorTry,
    /// <summary>
    /// 游戏结束时算分
    /// </summary>
    eCount,
    /// <summary>
    /// 体力自动恢复
    /// </summary>
    eReGenerate,
    eByRewardVideo, //看激励视频获得
    eByTutoiral,    //教程赠送
    eByBackDoor     //后门作弊
};
/// <summary>
/// 玩家数据
/// </summary>
public class PlayingData
{
    /// <summary>
    /// 得分
    /// </summary>
    public int score;
    /// <summary>
    /// 还剩下的步数
    /// </summary>
    public int leftSteps;
    /// <summary>
    /// 剩余时间
    /// </summary>
    public float leftTime;
    /// <summary>
    /// 体力
    /// </summary>
    public int strength;
    /// <summary>
    /// 购买计数
    /// </summary>
    public Dictionary<string, int> buyTimes;
    public float timeStart;

    /// <summary>
    /// Private counters exposed read-only through the properties below. They change only through
    /// the Add and Clear energy methods, and only the Add methods raise events.
    /// </summary>
    private int magicEnergy;
    private int universalEnergy;
    private int shuffleEnergy;
    private int bombEnergy;

    /// <summary>
    /// 该关卡的所有任务
    /// </summary>
    public List<Mission> myMission;
    /// <summary>
    /// 这一局游戏的关卡信息
    /// </summary>
    public LevelInfo levelInfo;
    /// <summary>
    /// 当前要消除的最深的任务
    /// </summary>
    public Mission mostUrgentMission;
    /// <summary>
    /// 关卡中所有出现过的可能要被消除的col的忒K
    /// </summary>
    public List<string> allCollectionObjects;
    /// <summary>
    /// Missions grouped by rank, as MissionManager.GetLevelRankMission returns them.
    /// GetMostUrgentMission reads this table by integer keys from Count - 1 down to 0.
    /// </summary>
    private Dictionary<int, List<Mission>> rankMissionInfo;
    /// <summary>
    /// 最新要消除的col的id
    /// </summary>
    public string currentParentCollection;
    /// <summary>
    /// 当前关卡的任务深度
    /// </summary>
    public int missionDepth = 1;

    public PlayingData(LevelInfo levelInfo)
    {
        this.levelInfo = levelInfo;
        leftSteps = levelInfo.limitSteps;
        leftTime = levelInfo.limitTime;
        // 获取体力
        strength = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eStrength, 0);
        // Missions, collections and the rank table must be loaded before StartMission below,
        // because it resets and activates myMission and then searches rankMissionInfo.
        myMission = MissionManager.Instance.GetLevelMissionInfo(levelInfo.levelID);
        allCollectionObjects = MissionManager.Instance.GetLevelAllCollections(levelInfo.levelID);
        rankMissionInfo = MissionManager.GetLevelRankMission(levelInfo.levelID);
        StartMission();
        // MissionManager.Instance.levelMissions is read by indexer, so the level ID must be
        // present there.
        missionDepth = MissionManager.GetMissionDepth(MissionManager.Instance.levelMissions[levelInfo.levelID]);
        buyTimes = new Dictionary<string, int>();
        timeStart = 0;
    }
    #region 与消除步数相关的事件

    public int MagicEnergy
    {
        get { return magicEnergy; }
    }

    public int UniversalEnergy
    {
        get { return universalEnergy; }
    }

    public int ShuffleEnergy
    {
        get { return shuffleEnergy; }
    }

    public int BombEnergy
    {
        get { return bombEnergy; }
    }

    /// <summary>
    /// 剩余步数改变事件
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onStepsChanged;
    /// <summary>
    /// 体力改变事件
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onStrengthChanged;
    /// <summary>
    /// 改变当前的道具个数
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onPropsNumChanged;
    /// <summary>
    /// 剩余时间改变事件
    /// </summary>
    public event Action<float, float, DataChangeType, Hashtable> onLeftTimeChanged;
    /// <summary>
    /// 增加道具
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onAddNewProps;
    /// <summary>
    /// 通过增加消除步数复活
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onRebornByAddSteps;
    /// <summary>
    /// 通过增加时间复活
    /// </summary>
    public event Action<float, float, DataChangeType, Hashtable> onRebornByAddTime;
    /// <summary>
    /// 分数改变事件
    /// </summary>
    public event Action<int, int, ScoreSource, Hashtable> onScoreChanged;
    /// <summary>
    /// 当一个任务完成
    /// </summary>
    public event Action<Mission> onOneMissionComplete;
    /// <summary>
    /// 当炸弹量改变时
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onBombEnergyChanged;
    /// <summary>
    /// 当魔法量改变时
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onMagicEnergyChanged;
    /// <summary>
    /// 当shuffle量改变
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onshuffleEnergyChanged;
    /// <summary>
    /// 当万能量改变
    /// </summary>
    public event Action<int, int, DataChangeType, Hashtable> onUniversalEnergyChanged;
    #endregion
    /// <summary>
    /// 更改游戏数据
    /// </summary>
    public void RevisePlayingData(int deltaSteps)
    {
        // Changes leftSteps without raising onStepsChanged or checking for revival, unlike
        // AddSteps and DecreaseStep. A negative delta lowers the count.
        leftSteps += deltaSteps;
    }
    #region 与消除任务有关的方法
    /// <summary>
    /// 消除到一个id时，添加到任务中
    /// 涉及任务减少
    /// </summary>
    /// <param name="id"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public void AddCollection(string id, int num = 1)
    {
        // Every active, uncompleted mission that lists id among its aimCollections receives the
        // full num, so one elimination can count toward several missions. Inactive or completed
        // missions ignore it.
        for (int i = 0; i < myMission.Count; i++)
        {
            if (myMission[i].IsActive && !myMission[i].IsCompleted && myMission[i].aimCollections.ContainsKey(id))
            {
                myMission[i].AddCollection(id, num);
            }
        }

    }
    /// <summary>
    /// 开始一局游戏时调用可以激活任务
    /// </summary>
    public void StartMission()
    {
        // Every mission is reset before the rank-zero ones are marked active, so the activation
        // and the urgent-mission pick below work on freshly reset missions.
        ResetMission();
        var initlist = MissionManager.GetLevelRankZeroShouldActiveMissions(myMission);
        for (int i = 0; i < initlist.Count; i++)
        {
            initlist[i].IsActive = true;
        }
        SetCurrentMostUrgentMission();
    }
    /// <summary>
    /// 重置任务采集的数据 
    /// </summary>
    public void ResetMission()
    {
        for (int i = 0; i < myMission.Count; i++)
        {
            myMission[i].Reset();
        }
    }
    /// <summary>
    /// 获得一个拥有最大任务深度，且激活，未完成的任务
    /// </summary>
    /// <returns></returns>
    public Mission GetMostUrgentMission()
    {
        // Ranks are scanned from the highest key down to 0, and each list in order, so the first
        // active, uncompleted mission at the highest rank wins. Keys must run 0..Count-1 or the
        // indexer throws. The result is null when every mission is inactive or complete.
        for (int rank = rankMissionInfo.Count - 1; rank >= 0; rank--)
        {
            for (int j = 0; j < rankMissionInfo[rank].Count; j++)
            {
                if (rankMissionInfo[rank][j].IsActive == true && rankMissionInfo[rank][j].IsCompleted == false)
                {
                    return rankMissionInfo[rank][j];
                }
            }
        }
        return null;
    }
    #endregion
    /// <summary>
    /// 注册监听事件
    /// </summary>
    public void RegisterEvent(Action<int, int, DataChangeType, Hashtable> onStepsChanged,
        Action<int, int, DataChangeType, Hashtable> onPropsNumChanged,
        Action<float, float, DataChangeType, Hashtable> onLeftTimeChanged,
        Action<int, int, DataChangeType, Hashtable> onAddNewProps,
        Action<int, int, DataChangeType, Hashtable> onRebornByAddSteps,
        Action<float, float, DataChangeType, Hashtable> onRebornByAddTime,
        Action<int, int, DataChangeType, Hashtable> onStrengthChanged,
        Action<int, int, ScoreSource, Hashtable> onScoreChanged,
        Action<Mission> onMissionComplete,
        Action<int, int, DataChangeType, Hashtable> onBombEnergyChanged,
        Action<int, int, DataChangeType, Hashtable> onMagicEnergyChanged,
        Action<int, int, DataChangeType, Hashtable> onshuffleEnergyChanged,
        Action<int, int, DataChangeType, Hashtable> onUniversalEnergyChanged
        )
    {
        // Non-energy events are added with +=, so calling RegisterEvent a second time attaches
        // these handlers twice.
        this.onScoreChanged += onScoreChanged;
        this.onStepsChanged += onStepsChanged;
        this.onStrengthChanged += onStrengthChanged;
        this.onPropsNumChanged += onPropsNumChanged;
        this.onLeftTimeChanged += onLeftTimeChanged;
        this.onAddNewProps += onAddNewProps;
        this.onRebornByAddSteps += onRebornByAddSteps;
        this.onRebornByAddTime += onRebornByAddTime;
        this.onOneMissionComplete += onMissionComplete;

        // Energy events are assigned rather than added, so each call replaces any earlier energy
        // listener, and passing null removes it.
        this.onBombEnergyChanged = onBombEnergyChanged;
        this.onMagicEnergyChanged = onMagicEnergyChanged;
        this.onUniversalEnergyChanged = onUniversalEnergyChanged;
        this.onshuffleEnergyChanged = onshuffleEnergyChanged;

        this.onUniversalEnergyChanged = onUniversalEnergyChanged;
        this.onMagicEnergyChanged = onMagicEnergyChanged;
        for (int i = 0; i < myMission.Count; i++)
        {
            // onComplete is cleared first, so each mission forwards to this instance once even if
            // RegisterEvent runs again; any handlers attached elsewhere are dropped.
            myMission[i].onComplete = null;
            myMission[i].onComplete += WhenAMissionCompleteDo;
        }


    }
    /// <summary>
    /// 设置当前最紧急任务
    /// </summary>
    public void SetCurrentMostUrgentMission()
    {

        mostUrgentMission = GetMostUrgentMission();
        // When the mission has a parent, currentParentCollection becomes the key in the parent's
        // aimCollections whose value equals this mission's order. The loop has no break, so the
        // last match wins, and with no match the previous value stays. Example: parent
        // aimCollections {x:1, y:2} with order 2 gives y.
        if (mostUrgentMission != null && mostUrgentMission.parentID != null)
        {
            int order = mostUrgentMission.order;
            // allMissions is read by indexer, so parentID must name a mission that MissionManager
            // knows.
            Mission par = MissionManager.Instance.allMissions[mostUrgentMission.parentID];
            foreach (var item in par.aimCollections)
            {
                if (item.Value == order)
                {
                    currentParentCollection = item.Key;
                }
            }
        }
        else
        {
            currentParentCollection = null;
        }
    }
    /// <summary>
    /// 任务完成时要做的，需要手动接入使用
    /// </summary>
    /// <param name="ms"></param>
    public void WhenAMissionCompleteDo(Mission ms)
    {
        // The event is invoked without a null check, so a completion listener must be registered
        // before any mission completes.
        onOneMissionComplete.Invoke(ms);
    }
    /// <summary>
    /// 降低剩余步数
    /// </summary>
    /// <param name="num">数值</param>
    /// <param name="type">变换类型</param>
    public void DecreaseStep(int num, DataChangeType type, Hashtable args = null)
    {
        int lastSteps = leftSteps;
        // Steps are kept when args carries hasUniversal as a boxed int equal to 1, and the cast
        // expects an int there. The event fires either way. Example: with leftSteps 10,
        // DecreaseStep(1, ...) carrying hasUniversal 1 reports (10, 10).
        if (args == null || args["hasUniversal"] == null || (int)args["hasUniversal"] != 1)
        {
            leftSteps -= num;
        }
        if (onStepsChanged != null)
            onStepsChanged(leftSteps, lastSteps, type, args);
    }
    /// <summary>
    /// 增加剩余步数
    /// </summary>
    /// <param name="num">数值</param>
    /// <param name="type">变换类型</param>
    public void AddSteps(int num, DataChangeType type, Hashtable args = null)
    {
        int lastSteps = leftSteps;
        leftSteps += num;
        if (onStepsChanged != null)
        {
            onStepsChanged(leftSteps, lastSteps, type, args);
        }
        // Revival is reported only when steps were exactly 0 before and a prop caused the change,
        // and it fires after onStepsChanged. Example: at 0 steps, AddSteps(5, eByUsingProps)
        // raises steps (5, 0) and then reborn (5, 0); starting from 1 step, no reborn fires.
        if (lastSteps == 0 && type == DataChangeType.eByUsingProps && onRebornByAddSteps != null)
        {
            onRebornByAddSteps(leftSteps, lastSteps, type, args);
        }
    }
    /// <summary>
    /// 降低体力值
    /// </summary>
    /// <param name="num">数值</param>
    /// <param name="type">变换类型</param>
    public void DecreaseStrength(int num, DataChangeType type, Hashtable args = null)
    {
        int lastStrenth = strength;
        // Strength is not clamped, so it can fall below zero; listeners receive (new, old).
        strength -= num;
        if (onStrengthChanged != null)
            onStrengthChanged(strength, lastStrenth, type, args);
    }
    /// <summary>
    /// 增加体力值
    /// </summary>
    /// <param name="num">数值</param>
    /// <param name="type">变换类型</param>
    public void AddStrength(int num, DataChangeType type, Hashtable args = null)
    {
        int lastStrength = strength;
        strength += num;
        if (onStrengthChanged != null)
            onStrengthChanged(strength, lastStrength, type, args);
    }

    /// <summary>
    /// 增加时间
    /// </summary>
    /// <param name="extaTime">时间长度</param>
    /// <param name="type">改变类型</param>
    public void AddTime(float extaTime, DataChangeType type, Hashtable args = null)
    {
        //剩余时间为0，为在游戏中时
        leftTime += extaTime;
        // The previous time is rebuilt as leftTime - extaTime instead of being stored.
        if (onLeftTimeChanged != null)
            onLeftTimeChanged(leftTime, leftTime - extaTime, type, args);
        // Revival needs the rebuilt previous time to equal exactly 0 and a prop as the source.
        // Example: leftTime 0 with AddTime(15, eByUsingProps) reports (15, 0) to both events;
        // starting at leftTime 0.5, no revival fires.
        if (leftTime - extaTime == 0 && type == DataChangeType.eByUsingProps && onRebornByAddTime != null)
        {
            onRebornByAddTime(leftTime, leftTime - extaTime, type, args);
        }
    }
    /// <summary>
    /// 减少剩余时间
    /// </summary>
    /// <param name="reducedTime">减少时间的长度</param>
    /// <param name="type">减少类型</param>
    public void MinusTime(float reducedTime, DataChangeType type, Hashtable args = null)
    {
        // Not clamped, so time can go negative; the reported previous value is leftTime +
        // reducedTime.
        leftTime -= reducedTime;
        if (onLeftTimeChanged != null)
            onLeftTimeChanged(leftTime, leftTime + reducedTime, type, args);
    }
    /// <summary>
    /// 增加分数
    /// </summary>
    /// <param name="extaScore">分数长度</param>
    /// <param name="type">改变类型</param>
    public void AddScore(int extaScore, ScoreSource type, Hashtable args = null)
    {
        // A negative extaScore lowers the score. The old score is rebuilt as score - extaScore.
        score += extaScore;
        if (onScoreChanged != null)
            onScoreChanged(score, score - extaScore, type, args);
    }

    /// <summary>
    /// 加魔法量
    /// </summary>
    /// <param name="exta">exta长度</param>
    /// <param name="type">改变类型</param>
    public void AddMagicEnergy(int exta, DataChangeType type, Hashtable args = null)
    {
        // Unlike AddBombEnergy, magic energy is replaced by exta instead of increased; the event's
        // second value is magicEnergy - exta.
        magicEnergy = exta;
        if (onMagicEnergyChanged != null)
            onMagicEnergyChanged(magicEnergy, magicEnergy - exta, type, args);
    }

    /// <summary>
    /// 加万能量
    /// </summary>
    /// <param name="exta">exta长度</param>
    /// <param name="type">改变类型</param>
    public void AddUniversalEnergy(int exta, DataChangeType type, Hashtable args = null)
    {
        // Replaces universalEnergy with exta instead of adding to it, in the same way as
        // AddMagicEnergy.
        universalEnergy = exta;
        if (onUniversalEnergyChanged != null)
            onUniversalEnergyChanged(universalEnergy, universalEnergy - exta, type, args);
    }
    /// <summary>
    /// 加爆弹量
    /// </summary>
    /// <param name="exta">exta长度</param>
    /// <param name="type">改变类型</param>
    public void AddBombEnergy(int exta, DataChangeType type, Hashtable args = null)
    {
        // Bomb energy accumulates. Example: from 3, AddBombEnergy(2) gives 5 and reports (5, 3).
        bombEnergy += exta;// add
        if (onBombEnergyChanged != null)
            onBombEnergyChanged(bombEnergy, bombEnergy - exta, type, args);
    }

    /// <summary>
    /// 加Shuffle量
    /// </summary>
    /// <param name="exta">exta长度</param>
    /// <param name="type">改变类型</param>
    public void AddShuffleEnergy(int exta, DataChangeType type, Hashtable args = null)
    {
        // Replaces shuffleEnergy with exta instead of adding to it.
        shuffleEnergy = exta;
        if (onshuffleEnergyChanged != null)
            onshuffleEnergyChanged(shuffleEnergy, shuffleEnergy - exta, type, args);
    }

    //每次道具生成后对魔法值进行清空
    public void ClearMagicEnergy()
    {
        // Raises no onMagicEnergyChanged, so listeners are not told of the reset.
        magicEnergy = 0;
    }

    //每次道具生成后对shuffle值进行清空
    public void ClearShuffleEnergy()
    {
        shuffleEnergy = 0;
    }
    //每次道具生成后对Rocket值进行清空
    public void ClearBombEnergy(int leftEnergy = 0)
    {
        // leftEnergy lets a remainder carry over instead of dropping to 0. No event is raised.
        bombEnergy = leftEnergy;
    }
}
