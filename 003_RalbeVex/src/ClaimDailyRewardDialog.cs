/*
 * Grants today's daily reward and shows it in a dialog. Today's item comes from DailyItemList,
 * indexed by the stored SIGN_DAYS count modulo the days in a week. OnLoad first shows that item,
 * then grants it, increments SIGN_DAYS, logs an analytics event and saves today as LastSignDate.
 * Closing refreshes any open DailyRewardDialog so its day slots reflect the claim. A particle
 * effect plays between the end of the enter transition and the start of the exit transition.
 */
using SYVORIX.UIFrame;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SelbeRix.Common;
using RalbeVex.Public;

public class ClaimDailyRewardDialog : AY_DialogView
{
    public ParticleSystem particle;

    ItemInfo itemInfo;
    public ItemInfo ItemInfo
    {
        get
        {
            // The getter recomputes the item on every read, so a value passed to the setter is
            // replaced on the next get. Example: SIGN_DAYS 9 gives index 9 % 7 = 2.
            List<ItemInfo> itemInfoList = LevelsDataMngr.Instance.DailyItemList;
            int rewardDays = AY_Data.GetInt("apprecorder", "SIGN_DAYS", 0);
            int dayIndex = rewardDays % DailyRewardDialog.DaysInAWeek;
            itemInfo = itemInfoList[dayIndex];
            return itemInfo;
        }
        set
        {
            itemInfo = value;
        }
    }


    public Image itemImg;
    public TextMeshProUGUI itemCountText;

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        // InitDailyItem runs before ClaimDaysUp, so both read ItemInfo with the same, not yet
        // incremented, SIGN_DAYS value.
        InitDailyItem();
        ClaimDaysUp();
    }

    void OnClaimDailyReward()
    {
        DailyRewardDialog dialog = FindObjectOfType<DailyRewardDialog>();
        if (dialog)
        {
            dialog.InitDailyGroupStates(true);
        }
    }

    protected override void OnAndroidBackClick()
    {
        OnBtnCloseDialogClick();
    }



    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        StartParticle();
    }

    public override void OnExitBegin()
    {
        base.OnExitBegin();
        StopParticle();
    }

    void OnBtnClaimClick()
    {
        OnBtnCloseDialogClick();
    }

    protected override void OnBtnCloseDialogClick()
    {
        OnClaimDailyReward();
        viewManager.CloseCurrDialogOnFade();
    }

    void ClaimDaysUp()
    {
        GoodsManager.IncreaseGoods(ItemInfo.itemType, ItemInfo.itemCount, AY_ItemMgr.GET_ITEM_SOURCE_DAILY_GIFT, true);

        int signDays = AY_Data.GetInt("apprecorder", "SIGN_DAYS", 0);
        signDays++;
        AY_Data.SetInt("apprecorder", "SIGN_DAYS", signDays, true);
        // GetGapDays must run before LastSignDate is overwritten, because it measures from the
        // previous sign-in.
        int gapDays = GetGapDays();
        AddGtaEvent(signDays, gapDays);
        AY_Data.SetString("apprecorder", "LastSignDate", DateTime.Now.ToString(), true);
    }

    /// <summary>
    /// 上一次签到日期与今日相差的天数
    /// </summary>
    /// <returns></returns>
    private int GetGapDays()
    {
        // Counts the whole calendar days skipped between sign-ins. A last sign-in 3 days ago gives
        // 2. Yesterday, today or no stored date gives 0.
        string lastSignDate = AY_Data.GetString("apprecorder", "LastSignDate", string.Empty);
        if (string.IsNullOrEmpty(lastSignDate))
        {
            return 0;
        }
        DateTime lastTime = DateTime.Parse(lastSignDate);
        TimeSpan ts = DateTime.Now.Date - lastTime.Date;
        int gapDays = ts.Days;
        if (gapDays > 1)
        {
            return gapDays - 1;
        }
        return 0;
    }

    private void AddGtaEvent(int signDays, int gapDays)
    {
        const string formName = "daily_reward";
        var param = new Dictionary<ParamKey, string>()
        {
            {ParamKey.param1,signDays.ToString() },
            {ParamKey.param2,gapDays.ToString() },
        };
        // The event sends the new sign-in count as param1 and the skipped days as param2.
        GameApp.gtaService.LogEvent(formName, param);

    }

    void InitDailyItem()
    {
        itemImg.sprite = ItemInfo.itemSp;
        itemCountText.text = $"x {ItemInfo.itemCount}";
    }

    void StartParticle()
    {
        particle.gameObject.SetActive(true);
        particle.Play();
    }

    void StopParticle()
    {
        particle.Stop();
    }
}
