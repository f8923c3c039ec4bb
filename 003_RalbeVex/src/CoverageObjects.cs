/*
 * Base for anything that covers a cell. It holds the owner cell, the layout, an id and a sort
 * priority, and tracks validity. The IsValid setter calls OnValid or OnInvalid only on a real
 * change. Those hooks write the flag and add or remove the GameObject from the owner's covers, so
 * overrides must call the base. Start calls OnInit.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoverageObjects : P_BasicEventTrigger, IComparable<CoverageObjects>
{
    public Image img;

    public int topMostPriority = 0;

    protected bool isValid;
    public bool IsValid
    {
        get { return isValid; }
        set
        {
            if (isValid != value)
            {
                // The setter itself stores nothing, and setting the current value does nothing.
                if (isValid && !value)
                {
                    OnInvalid();
                }
                if (!isValid && value)
                {
                    OnValid();
                }
            }
        }
    }

    public CoverObjectsType objectType;

    public CellLayout cellLayout;

    public ToBeWipedBtnBehaviour owner;

    public string id;

    protected void Start()
    {
        OnInit();
    }

    public virtual void OnInit()
    {

    }

    /// <summary>
    /// 被闯关挑战失败后调用
    /// </summary>
    public virtual void OnLoseFailure(Hashtable args = null)
    {
        IsValid = false;
    }

    /// <summary>
    /// 奖励机制调用
    /// </summary>
    public virtual void OnGetValid()
    {
        IsValid = true;
    }

    /// <summary>
    /// 封装物品去到目标位置
    /// </summary>
    /// <param name="targetPos"></param>
    public virtual void MoveTo(string targetPos)
    {
        // Leaves the current owner first, then joins the cell found by key in
        // cellLayout.cellButtons.
        owner.GuestLeave(this);
        cellLayout.cellButtons[targetPos].GuestComeIn(this);
    }

    protected virtual void OnValid()
    {
        isValid = true;
        owner.AddCovers(gameObject);
    }
    protected virtual void OnInvalid()
    {
        isValid = false;
        owner.RemoveCovers(gameObject);
    }

    /// <summary>
    /// 根据tag校验是否valid
    /// </summary>
    /// <param name="tag"></param>
    public virtual void CheckValidByTag(string tag)
    {

    }

    /// <summary>
    /// 当本体被触发时
    /// </summary>
    public virtual void OnTriggered()
    {

    }

    /// <summary>
    /// 当有新的木材放上请注意Owner的containMats属性是新放上去材料的上一次的containnMat
    /// </summary>
    public virtual void OnNewCollectionPut()
    {

    }

    #region IComparable<CoverageObjects> Members

    /// <summary>
    /// Orders by topMostPriority ascending, so a sorted list ends with the highest priority.
    /// </summary>
    public int CompareTo(CoverageObjects other)
    {
        if (this.topMostPriority > other.topMostPriority)
        {
            return 1;
        }
        else if (this.topMostPriority < other.topMostPriority)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    #endregion
}
