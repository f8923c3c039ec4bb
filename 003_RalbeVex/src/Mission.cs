/*
 * Holds one collection task: target counts per item key, remaining counts, and parent and child
 * links by ID that are looked up in MissionManager.Instance.allMissions. AddCollection lowers the
 * remaining counts, and CheckState marks the task complete once nothing remains and every child is
 * complete. When IsCompleted changes, the parent rechecks itself and, if it is still incomplete,
 * activates its next child by order; then onComplete fires. Activating a task also activates its
 * lowest-order children, so tasks that share an order start together and the activation runs down
 * the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Mission
{
    /// <summary>
    /// 排序
    /// </summary>
    public int order;
    /// <summary>
    /// 唯一标示
    /// </summary>
    public string ID;
    /// <summary>
    /// 父任务,如果没有则为null
    /// </summary>
    public string parentID;
    /// <summary>
    /// 关卡ID
    /// </summary>
    public int levelID;
    /// <summary>
    /// 任务内容,形状id
    /// </summary>
    public Dictionary<string, int> aimCollections;
    /// <summary>
    /// 剩余任务项目
    /// </summary>
    public Dictionary<string, int> leftCollections;
    /// <summary>
    /// 该任务包含的子任务,如果没有 则为null
    /// </summary>
    public List<string> subMissions;
    /// <summary>
    /// 任务完成状态变化回调
    /// </summary>
    public Action<Mission> onComplete;
    /// <summary>
    /// 任务是否已经完成的标记
    /// </summary>
    bool isComplete;
    /// <summary>
    /// 任务是否已经被系统创建,子任务需要父任务激活
    /// </summary>
    bool isActive;

    public Mission(string id, string parentId, int levelId, int order, Dictionary<string, int> aimCollections)
    {
        ID = id;
        this.parentID = parentId;
        levelID = levelId;
        this.order = order;
        // Kept by reference and not changed here; Reset and the SetAll/Set state methods rebuild
        // leftCollections from it.
        this.aimCollections = aimCollections;
        //初始记录为满
        leftCollections = new Dictionary<string, int>();
        // Copies the entries so lowering leftCollections leaves the targets intact.
        foreach (var item in aimCollections)
        {
            leftCollections.Add(item.Key, item.Value);
        }
    }

    public bool IsCompleted
    {
        get
        {
            return isComplete;
        }
        set
        {
            // Only a real change notifies; assigning the current value does nothing more.
            if (value != isComplete)
            {
                isComplete = value;
                if (this.parentID != null)
                {
                    // The parent ID must be a key in allMissions, or the indexer throws.
                    MissionManager.Instance.allMissions[parentID].CheckState();
                    // A parent that is still incomplete moves on to its next child after this
                    // one's order.
                    if (!MissionManager.Instance.allMissions[parentID].IsCompleted)
                        MissionManager.Instance.allMissions[parentID].ActiveNextSubMission(this.order);
                }
                if (onComplete != null)
                    onComplete(this);

            }
            isComplete = value;
        }
    }

    /// <summary>
    /// 返回形如 "1/3"的字符串(前面的是完成的，否之为null)
    /// </summary>
    /// <returns></returns>
    public string GetSubMissionCompleteInfo()
    {
        // null means no children, so callers can tell there is no count to show.
        if (subMissions == null || subMissions.Count == 0)
            return null;
        int completeNum = 0;
        for (int i = 0; i < subMissions.Count; i++)
        {
            // Reads the field directly; 1 of 3 children complete gives "1/3".
            if (MissionManager.Instance.allMissions[subMissions[i]].isComplete)
                completeNum++;
        }
        return completeNum.ToString() + "/" + subMissions.Count.ToString();
    }

    /// <summary>
    /// 重置为初始状态
    /// </summary>
    public void Reset()
    {
        leftCollections = new Dictionary<string, int>();
        foreach (var item in aimCollections)
        {
            leftCollections.Add(item.Key, item.Value);
        }
        // Clears state without notifying the parent or onComplete, unlike the IsCompleted setter.
        isComplete = false;
        isActive = false;
    }

    /// <summary>
    /// 任务是否已经创建(开启)
    /// </summary>
    public bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            // Activation is one-way: once active, assigning false is ignored, and only Reset
            // clears it.
            if (!isActive)
            {
                //创建(开启)
                if (value)
                {
                    isActive = value;
                    SetActive();
                }
            }
        }
    }

    /// <summary>
    /// 激活下一个子任务
    /// </summary>
    /// <param name="nowOrder"></param>
    private void ActiveNextSubMission(int nowOrder)
    {
        Dictionary<string, Mission> missions = MissionManager.Instance.allMissions;
        // Finds the smallest order above nowOrder among inactive children; with children ordered
        // 1, 2, 2, 3, finishing order 1 gives nextOrder 2 and both order-2 children activate.
        int nextOrder = int.MaxValue;
        for (int i = 0; i < subMissions.Count; i++)
        {
            if (missions[subMissions[i]].order > nowOrder && missions[subMissions[i]].order < nextOrder && !missions[subMissions[i]].IsActive)
            {
                nextOrder = missions[subMissions[i]].order;
            }
        }
        // If no child qualified, nextOrder stays int.MaxValue and only a child with that exact
        // order would activate.
        for (int i = 0; i < subMissions.Count; i++)
        {
            if (missions[subMissions[i]].order == nextOrder)
            {
                missions[subMissions[i]].IsActive = true;
            }
        }
    }

    void SetActive()
    {
        if (subMissions != null && subMissions.Count > 0)
        {
            int shouldActiveOrder = int.MaxValue;
            Dictionary<string, Mission> missions = MissionManager.Instance.allMissions;
            for (int i = 0; i < subMissions.Count; i++)
            {
                // Lowest order among all children, active or not.
                if (missions[subMissions[i]].order < shouldActiveOrder)
                    shouldActiveOrder = missions[subMissions[i]].order;
            }
            for (int i = 0; i < subMissions.Count; i++)
            {
                if (missions[subMissions[i]].order == shouldActiveOrder)
                {
                    // Set through the property, so each activated child in turn activates its own
                    // first children.
                    missions[subMissions[i]].IsActive = true;
                }
            }
        }
    }

    /// <summary>
    /// 收集一个物品，该类型的剩余数量减一。
    /// </summary>
    /// <param name="target">集合类型</param>
    /// <param name="num">集合数量</param>
    public void AddCollection(string target, int num)
    {
        //只处理未完成的
        if (leftCollections.ContainsKey(target))
        {
            // Each call subtracts one; keys absent from leftCollections, including ones already
            // finished, are ignored.
            leftCollections[target] -= 1;
            // Entries are removed at zero, so an empty dictionary means every item is collected;
            // CheckState is not called here.
            if (leftCollections[target] <= 0)
                leftCollections.Remove(target);//删除为0的记录
        }
    }

    /// <summary>
    /// 检查是否完成
    /// </summary>
    public void CheckState()
    {
        // Needs both this task's items and all children to be done.
        if (leftCollections.Count <= 0 && IsSubMissionComplete())
        {
            // The guard skips setting a value that is already true; the else branch can reopen a
            // completed task, which notifies the parent again.
            if (IsCompleted == false)
                IsCompleted = true;
        }
        else
            IsCompleted = false;
    }

    public bool IsSubMissionComplete()
    {
        // A task without children counts as having all children complete.
        if (subMissions == null || subMissions.Count <= 0)
        {
            return true;
        }
        for (int i = 0; i < subMissions.Count; i++)
        {
            if (!MissionManager.Instance.allMissions[subMissions[i]].IsCompleted)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 设置任务的某一个物品是满的还是空的 调用该方法会检查整体状态
    /// </summary>
    public void SetMissionStateFullOrEmpty(string target, bool state)
    {
        if (state)
        {
            if (leftCollections.ContainsKey(target))
            {
                // true restores the item's full target count; target must be a key of
                // aimCollections or this throws.
                leftCollections[target] = aimCollections[target];
            }
            else
            {
                leftCollections.Add(target, aimCollections[target]);
            }
        }
        else
        {
            // false marks the item collected by dropping it.
            if (leftCollections.ContainsKey(target))
                leftCollections.Remove(target);
        }
        CheckState();
    }

    /// <summary>
    /// 设置任务的所有物品是满的还是空的 调用该方法会检查整体状态
    /// </summary>
    public void SetAllMissionStateFullOrEmpty(bool state)
    {
        // false clears everything as collected; true rebuilds a fresh dictionary from the targets.
        if (!state)
            leftCollections.Clear();
        else
        {
            leftCollections = new Dictionary<string, int>();
            foreach (var item in aimCollections)
            {
                leftCollections.Add(item.Key, item.Value);
            }
        }
        CheckState();
    }
}
