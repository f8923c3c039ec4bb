/*
 * Shows the weekly daily-reward panel and sets each of its seven day slots to past, today or
 * future. The state comes from the stored sign-in count and the last sign-in date. OnLoad takes an
 * optional bool meaning today's reward has been claimed, and ClaimDailyRewardDialog calls
 * InitDailyGroupStates again after a claim. The panel can also load a tutorial prefab into its
 * tutorial layer and start it.
 */
using SYVORIX.UIFrame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardDialog : AY_DialogView
{
    public RectTransform tutorialLayer;
    BaseTutorialDialog currentTutorial;
    List<DailyItem> dailyGroups;
    public const int DaysInAWeek = 7;
    string tutorialPrefabName = "DailyRewardTutorial";

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        bool todayClaimed = true;
        if (args != null)
        {
            // When no args are passed, todayClaimed stays true.
            todayClaimed = (bool)args;
        }
        InitDailyGroupStates(todayClaimed);
    }

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
    }

    public BaseTutorialDialog CurrentTutorial
    {
        get
        {
            return currentTutorial;
        }
    }

    void AddTutorial()
    {
        GameObject pfb = Resources.Load<GameObject>("Prefabs/Tutorials/" + tutorialPrefabName);
        GameObject go = Instantiate(pfb);
        go.name = go.name.Replace("(Clone)", string.Empty);
        var goRT = go.GetComponent<RectTransform>();
        // Passing false to SetParent keeps the local layout values, and TransformFullParent then
        // fits the tutorial to the layer.
        goRT.SetParent(tutorialLayer, false);
        AY_ViewUtil.TransformFullParent(goRT);
        var tut = go.GetComponent<BaseTutorialDialog>();
        tut.screen = this;
        tut.OnInit();
        go.SetActive(false);
        currentTutorial = tut;
    }

    /// <summary>
    /// 显示这次教学
    /// </summary>
    public void ShowTutorial()
    {
        // A tutorial is created only while none exists. After the tutorial destroys itself,
        // Unity's null comparison makes currentTutorial test as null, so calling this again builds
        // a new one.
        if (currentTutorial == null)
        {
            AddTutorial();
            currentTutorial.StartWork(0);
        }
    }

    void OnBtnOKClick()
    {
        int daysCount = RalbeVex.Public.AY_Data.GetInt("apprecorder", "SIGN_DAYS", 0);
    }


    public void InitDailyGroupStates(bool todayClaimed = true)
    {
        // The slots are matched to days by hierarchy order. Both this list and DailyItemList need
        // at least seven entries.
        dailyGroups = new List<DailyItem>(GetComponentsInChildren<DailyItem>());
        int daysCount = RalbeVex.Public.AY_Data.GetInt("apprecorder", "SIGN_DAYS", 0);
        //出了逻辑问题，但不知道具体的信息，所以修了些奇怪的bug
        daysCount = GetRightSignDays(daysCount);
        // Example: SIGN_DAYS is 3 and the last sign-in was today. GetRightSignDays gives 2, so
        // slots 0 and 1 are Past and slot 2 is the current day. If the last sign-in was yesterday,
        // the index is 3 instead.
        int beginIndex = daysCount % DaysInAWeek;
        for (int i = 0; i < DaysInAWeek; i++)
        {
            if (i < beginIndex)
            {
                //已经领过奖了
                SetDailyState(i, DailyState.Past);
            }
            else if (i == beginIndex)
            {
                //今天的奖励
                if (todayClaimed)
                {
                    SetDailyState(i, DailyState.Now);
                }
                else
                {
                    SetDailyState(i, DailyState.Future);
                }

            }
            else
            {
                //还没领到
                SetDailyState(i, DailyState.Future);
            }
        }
    }

    private int GetRightSignDays(int days)
    {
        string lastSignDate = RalbeVex.Public.AY_Data.GetString("apprecorder", "LastSignDate", string.Empty);
        if (string.IsNullOrEmpty(lastSignDate))
        {
            return days;
        }
        System.DateTime lastTime = System.DateTime.Parse(lastSignDate);
        System.TimeSpan ts = System.DateTime.Now.Date - lastTime.Date;
        int gapDays = ts.Days;
        // If the last sign-in was today, the count is lowered by one. The slot just claimed then
        // stays the current day instead of moving on to the next one.
        if (gapDays > 0)
        {
            return days;
        }
        return days - 1;
    }

    void SetDailyState(int dayth, DailyState state)
    {
        List<ItemInfo> infos = LevelsDataMngr.Instance.DailyItemList;
        ItemInfo iInfo = infos[dayth];
        DailyItem group = dailyGroups[dayth];

        Hashtable h = new Hashtable();
        if (state == DailyState.Now)
        {
            // The current day is titled "Today". Every other slot shows its 1-based day number.
            h["title"] = $"Today";
        }
        else
        {
            h["title"] = $"Day {dayth + 1}";
        }
        h["sprite"] = iInfo.itemSp;
        h["itemCount"] = iInfo.itemCount;
        h["dailyState"] = state;
        group.Init(h);
    }

    protected override void OnBtnCloseDialogClick()
    {
        // When this is the only open dialog, it closes with the HomeScreen close effect. Otherwise
        // it uses NormalClose.
        int dialogCount = viewManager.GetDialogCount();
        if (dialogCount == 1)
        {
            viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
        }
        else
        {
            NormalClose();
        }
    }
    protected override void OnAndroidBackClick()
    {
        OnBtnCloseDialogClick();
    }
}
