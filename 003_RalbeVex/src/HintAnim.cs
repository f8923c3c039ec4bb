using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
using SYVORIX.UIFrame;

/// <summary>
/// Lazily created singleton; as a plain class held in a static field it outlives scene loads.
/// </summary>
public class HintAnim
{
    public class HintAnimEvent : UnityEngine.Events.UnityEvent { }
    /// <summary>
    /// 本关卡道具增加 动画
    /// </summary>
    private int hintCount = 0;
    public int HintCount;

    public HintAnimEvent hintAnimEvent = new HintAnimEvent();

    private static HintAnim m_Instance;
    public static HintAnim Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new HintAnim();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Resets the hints gained this level; call at level start.
    /// </summary>
    public void Init()
    {
        hintCount = 0;
    }
    /// <summary>
    /// 增加HintCount 需要播放动画
    /// </summary>
    /// <param name="count"></param>
    /// <param name="animNow">直接播放动画=true 改变HintCount后 再播放 =false</param>
    public void IncreaseHint(int count, bool animNow = true)
    {
        // count is added to the hints gained this level.
        hintCount += count;
        // With animNow false the caller can change the count first and play later through
        // PlayHintTextIncreaseAnim.
        if (animNow)
        {
            hintAnimEvent.Invoke();
        }


    }
    /// <summary>
    /// 播放已经有HintCount前提下 的动画
    /// </summary>
    public void PlayHintTextIncreaseAnim()
    {
        if (hintAnimEvent != null)
        {
            hintAnimEvent.Invoke();
        }
    }
    public void DecreaseHint(int count)
    {
        // Clamped so the gained count never goes below zero.
        hintCount -= count;
        if (hintCount <= 0)
        {
            hintCount = 0;
        }
    }
    /// <summary>
    /// 这一关增加的hint数量
    /// </summary>
    /// <returns></returns>
    public int GetHintIncreaseCount()
    {
        return hintCount;
    }
    public int GetHintBeginCount()
    {
        // Count before the level is current coins minus those gained, e.g. 25 coins with 5 gained
        // gives 20.
        return GoodsManager.coinCount - hintCount;
    }
}
