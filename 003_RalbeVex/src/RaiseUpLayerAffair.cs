/*
 * Moves Transforms under another parent for a while and later returns each one to its old parent
 * and sibling position. RaiseUpTo records the original parent and sibling index in a static
 * dictionary shared by all callers, and PullBack restores that entry and removes it. A Transform
 * that is already raised is skipped, so its first recorded position is kept.
 */
using System.Collections.Generic;
using UnityEngine;


public class RaiseUpLayerAffair
{
    static public Dictionary<Transform, OldInfo> raisedInfo;
    public RaiseUpLayerAffair() { }
    static public void RaiseUpTo(Transform targetParent, params Transform[] toBeRaised)
    {
        if (raisedInfo == null)
        {
            raisedInfo = new Dictionary<Transform, OldInfo>();
        }
        for (int i = 0; i < toBeRaised.Length; i++)
        {
            if (!raisedInfo.ContainsKey(toBeRaised[i]))
            {
                raisedInfo.Add(toBeRaised[i], new OldInfo(toBeRaised[i].parent, toBeRaised[i].GetSiblingIndex()));
                // With worldPositionStays set to true, the world placement stays the same across
                // the reparenting.
                toBeRaised[i].SetParent(targetParent, true);
            }
        }

    }
    static public void PullBack(Transform target)
    {
        if (raisedInfo != null && raisedInfo.ContainsKey(target))
        {
            target.SetParent(raisedInfo[target].parent, true);
            target.SetSiblingIndex(raisedInfo[target].siblingIndex);
            raisedInfo.Remove(target);
        }
    }

    public class OldInfo
    {
       public Transform parent;
        public int siblingIndex;
        public OldInfo(Transform parent,int siblingIndex)
        {
            this.parent = parent;
            this.siblingIndex = siblingIndex;
        }
    }
}
