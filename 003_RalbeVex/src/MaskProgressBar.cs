/*
 * Drives a UI progress bar by resizing one of two mask images to a fraction of a background's
 * size. It can also swap in a warning sprite with a pulsing alpha and play countdown alarm sounds.
 * Init caches the background size and picks the mask to resize from changeType, and both
 * SetProgress overloads call it if it has not run yet. The three-argument Init also creates
 * per-second alarm flags, which CheckAlarming reads each frame (via Update, while allow2Warn is
 * on) so each second's sound plays once. SetSprite, SetWarning and CheckAlarming share the
 * isWarning flag with the Warn coroutine, which keeps animating only while that flag stays true.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MaskProgressBar : MonoBehaviour, IInitializePotentialDragHandler
{
    /// <summary>
    /// Read only in Init, so changing it after Init has run does not change which mask is resized.
    /// </summary>
    public MaskChangeType changeType = MaskChangeType.scale;
    public enum MaskChangeType
    {
        scale,
        cut
    }

    [SerializeField]
    RectTransform bgRectTF;//蒙版的背景是一个大图
    [SerializeField]
    Image ScaleMaskImg;//按照蒙版缩小或者增加
    [SerializeField]
    Image cutMaskImg;//按照蒙版切割方式填充
    [SerializeField]
    Image completeImg, imcompleteImg;
    [SerializeField]
    Sprite initialSprite;//初始, 不报警图标
    [SerializeField]
    Sprite warnSprite;//变红预警色
    public AnimationCurve warnCurve;
    /// <summary>
    /// Picked in Init; SetProgress resizes this image, while sprite and colour changes always go to
    /// ScaleMaskImg.
    /// </summary>
    Image actionMaskImg; //当前操作的satart

    /// <summary>
    /// Fraction at or below which SetProgress shows warnSprite; with 0.1 the warning starts at 10%
    /// and clears at anything above.
    /// </summary>
    public float leftPecentToWarn = 0.1f;
    public float totalTime;
    /// <summary>
    /// Highest whole second at which CheckAlarming plays a tick; the three-argument Init also uses
    /// it as the length of alarmingSeconds.
    /// </summary>
    public int lastScondAlarming = 0;
    public bool allow2Warn = false;
    bool inited = false;
    [SerializeField]
    TextMeshProUGUI displayProgressText;
    [SerializeField]
    Text displayTitleText;
    float m_progress;
    public float progress
    {
        get
        {
            return m_progress;
        }
        set
        {
            SetProgress(value);
        }
    }

    /// <summary>
    /// Smallest mask width, in the background's units, that SetProgress(int, int, true) keeps for
    /// nonzero progress.
    /// </summary>
    float minMaskWidth = 66;
    float width;
    Vector2 sizeDelta;

    public void Init()
    {
        // width and sizeDelta are snapshots; if the background is resized later, masks still scale
        // from these values.
        width = bgRectTF.rect.width;
        sizeDelta = bgRectTF.sizeDelta;
        // Falls back to the scale mask's current sprite so there is something to restore after a
        // warning.
        if (initialSprite == null && ScaleMaskImg != null)
            initialSprite = ScaleMaskImg.sprite;
        inited = true;
        switch (changeType)
        {
            case MaskChangeType.scale:
                actionMaskImg = ScaleMaskImg;
                break;
            case MaskChangeType.cut:
                actionMaskImg = cutMaskImg;
                break;
        }
    }

    private void Update()
    {
        if (allow2Warn)
            CheckAlarming();
    }

    void CheckAlarming()
    {
        if (isWarning)
        {
            // progress is a 0–1 fraction, so totalTime 30 at progress 0.1 gives leftTime 3 and
            // leftSecond 3.
            float leftTime = totalTime * progress;
            int leftSecond = Mathf.FloorToInt(leftTime);
            if (leftSecond <= lastScondAlarming)
            {
                // 时间变化了
                if (leftTime > lastLeftTime)
                {
                    // Time went back up (bar refilled), so alarms for the seconds below the new
                    // value are cleared and can sound again; a bar set up without alarms has none.
                    for (int i = 0; alarmingSeconds != null && i < leftSecond; i++)
                        alarmingSeconds[i] = false;//重置设置该时间的报警
                }
                // Keeps the index leftSecond - 1 below inside the array.
                if (alarmingSeconds != null && leftSecond <= alarmingSeconds.Length)
                {
                    // Fires only within 1/12.5 = 0.08 of a whole second, once per second until
                    // reset; leftTime 3.05 with lastScondAlarming 5 plays the tick and marks index
                    // 2.
                    if (leftSecond != 0 && leftSecond <= lastScondAlarming && Mathf.Abs(leftTime - leftSecond) < (1 / 12.5f) && !alarmingSeconds[leftSecond - 1])
                    {
                        AudioHelper.PlaySound("TimeAlarming/" + 1);
                        alarmingSeconds[leftSecond - 1] = true;
                    }
                    // At exactly zero a different sound plays and isWarning is cleared, which
                    // stops further alarms and ends the Warn pulse.
                    if (leftSecond == 0 && progress == 0)
                    {
                        AudioHelper.PlaySound("TimeAlarming/2/" + 1);
                        isWarning = false;
                    }
                }
                // Kept so the next frame can tell whether the time rose.
                lastLeftTime = leftTime;
            }
        }
    }
    /// <summary>
    /// Index n-1 records that second n has already sounded; it stays null unless the three-argument
    /// Init runs.
    /// </summary>
    bool[] alarmingSeconds;

    /// <summary>
    /// 初始化需要报警
    /// </summary>
    /// <param name="leftTimeAlarm">几秒起开始</param>
    /// <param name="leftPerctToWarn">总时间的百分比</param>
    public void Init(float ttTime, int leftTimeAlarm, float leftPerctToWarn)
    {
        // The basic Init runs first so the mask and sizes are ready before the alarm state is set.
        Init();
        totalTime = ttTime;
        lastScondAlarming = leftTimeAlarm;
        leftPecentToWarn = leftPerctToWarn;
        // One flag per alarmable second, all starting false.
        alarmingSeconds = new bool[leftTimeAlarm];
        ScaleMaskImg.sprite = initialSprite;
    }

    public void SetProgress(float progress)
    {
        if (!inited)
            Init();
        // Out-of-range input is clamped rather than rejected, and the clamped value is what
        // m_progress stores.
        progress = Mathf.Clamp01(progress);
        RectTransform rectTF = actionMaskImg.transform as RectTransform;
        // Only the x size scales: a 400×40 background at 0.25 gives a 100×40 mask.
        rectTF.sizeDelta = Vector2.Scale(sizeDelta, new Vector2(progress, 1));
        if (allow2Warn)
        {
            // The two checks are exclusive around leftPecentToWarn, and the sprite comparison
            // keeps a warning from starting another coroutine on every call.
            if (warnSprite != null && progress <= leftPecentToWarn)
            {
                if (ScaleMaskImg.sprite != warnSprite)
                    SetSprite(warnSprite);
            }
            if (initialSprite != null && progress > leftPecentToWarn)
            {
                if (ScaleMaskImg.sprite != initialSprite)
                    SetSprite(initialSprite, false);
            }
            //处理完成信息
            if (completeImg != null && imcompleteImg != null)
            {
                // Exact equality; after clamping, any input of 1 or more counts as complete.
                bool currComplete = progress == 1;
                completeImg.gameObject.SetActive(currComplete);
                imcompleteImg.gameObject.SetActive(!currComplete);
            }
        }
        this.m_progress = progress;
    }

    /// <summary>
    /// 设置标题
    /// </summary>
    /// <param name="title"></param>
    public void SetTitle(string title)
    {
        displayTitleText.text = title;
    }

    /// <summary>
    /// 设置进度，并且设置文字信息
    /// </summary>
    /// <param name="curNum"></param>
    /// <param name="tagNum"></param>
    /// <param name="fixDistortion">防止变的太细，固定最小半径</param>
    public void SetProgress(int curNum, int tagNum, bool fixDistortion = false)
    {
        if (!inited)
            Init();
        // The text shows the raw counts even when the bar fraction is lifted or clamped.
        displayProgressText.text = curNum + "/" + tagNum;
        // A tagNum of 0 gives infinity here, which SetProgress clamps to 1; 0/0 is taken as 0.
        float targetValue = curNum == 0 ? 0 : curNum / (float)tagNum;
        if (targetValue > 0 && fixDistortion)
        {
            // Raises small nonzero fractions to the minimum width: with width 400, 1/20 = 0.05
            // becomes 66/400 = 0.165. Zero stays zero.
            targetValue = Mathf.Clamp(targetValue, minMaskWidth / width, 1);
        }
        // Goes through the property, so the clamping and warning handling of SetProgress(float)
        // apply.
        progress = targetValue;
    }

    /// <summary>
    /// 设置当前为什么样式
    /// </summary>
    /// <param name="sp"></param>
    /// <param name="doWarn"></param>
    void SetSprite(Sprite sp, bool doWarn = true)
    {
        ScaleMaskImg.sprite = sp;
        if (doWarn)
            OnWarning();
        else
        {
            isWarning = false;
            // Resets alpha to opaque because Warn may have left it partway along its curve.
            ScaleMaskImg.color = new Color(1, 1, 1, 1);
        }
    }

    bool isWarning = false;
    void OnWarning()
    {
        isWarning = true;
        // Each call starts a new coroutine; SetProgress avoids repeats by checking the sprite
        // first.
        StartCoroutine(Warn());
    }

    /// <summary>
    /// Setting false stops a running Warn loop on its next frame and silences CheckAlarming.
    /// </summary>
    public void SetWarning(bool allowWarn)
    {
        isWarning = allowWarn;
    }
    IEnumerator Warn()
    {
        float time = 0;
        // time goes back to 0 on reaching 2, so the curve repeats in 2-second cycles until
        // isWarning turns false.
        while (time < 2 && isWarning)
        {
            time += Time.deltaTime;

            // The curve is sampled over 0–1, so it defines alpha across one 2-second pulse.
            ScaleMaskImg.color = new Color(1, 1, 1, warnCurve.Evaluate(time / 2));
            if (time >= 2)
                time = 0;
            yield return null;
        }
        yield return null;
    }
    float lastLeftTime = 0;

    [ContextMenu("设置进度")]
    public void SetPercent()
    {
        // Context-menu helper that steps by 0.1 and relies on SetProgress clamping at 1.
        SetProgress(progress + 0.1f);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
    }
}
