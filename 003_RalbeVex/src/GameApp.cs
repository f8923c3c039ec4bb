/*
 * Unity component whose Awake starts the game's services in a fixed order. It sets up analytics
 * first, then the data manager, the resource category, the view manager, and the input and
 * frame-rate settings. Audio, goods, localization, notifications, social login, a resume hook,
 * mail and ads follow in that order. It also turns a notification payload, given as a JSON string,
 * into an app-open analytics event. While the view manager is not yet initialised, it retries one
 * frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalbeVex.Public;
using RalbeVex.Private;
using SYVORIX.UIFrame;
using SelbeRix.Analytics.GTA;
using SelbeRix.Analytics;
using SelbeRix.Ads;
using SelbeRix.Facebook;
using SelbeRix.Mail;
using SelbeRix.Utils;
using SelbeRix.App;

using UnityEngine;

public class GameApp : AY_BaseGameApp
{
	public static GameApp Instance;

    public DataManager dataManger;
    public BattleScreen battleScreen;

    public static GTAService gtaService;
    public static RocksGameTrackData trackData;

    public System.DateTime AppStartTime;

    public int TargetFPS = 30;

    protected override void Awake()
    {
        base.Awake();

        // Analytics is set up before everything else, including Instance, so it already exists
        // while the later subsystems initialise.
        InitGtaService();

        Instance = this;
        AppStartTime = System.DateTime.Now;

        // dataManger must already be assigned before Awake, because Init is called on it directly.
        dataManger.Init();
        AY_Data.AddResourceCategory("gameparams", "Data/gameparams");
        AY_ViewManager.main.Init();

        Instance = this;
        Input.multiTouchEnabled = false;
        // Caps the frame rate at TargetFPS, which is 30 unless changed on the component.
        Application.targetFrameRate = TargetFPS;
        AppStartTime = System.DateTime.Now;

        AY_RalbeVex.Init();

        AudioHelper.Init();
        
        //Goods
        GoodsManager.Init();
        
        AY_Localization.InitLanguage();      

        //Notification
        NotifyMgr.Init();
        
        InitGameForMobile();

        AddOnResetCloseTag();

        InitMailServiceDelegate();

        //Ads
        AdsService.Init (new AdClientHeyzap(), new RockAdsDelegate(), true);

    }

    private static void InitGtaService()
    {
        gtaService = new GTAService ();
        trackData = RocksGameTrackData.Instace;
        Debugger.SetLogEnable("gta", BuildSettings.IsDebug);
        GameAnalytics.Init (gtaService, trackData);
    }

    private void InitGameForMobile()
    {
        // The callback runs once SDK init finishes; remote records are fetched only if a user is
        // already logged in.
        FacebookUtils.Init(() => {
            if (FacebookUtils.IsLoggedIn()) {
                FBHelper.GetRemoteRecoder();
            }
        });
    }

    void AddOnResetCloseTag()
    {
        // Receives the pause state; on resume (false), the stored last close tag is set to an
        // empty string.
        Action<bool> action = delegate(bool pauseStatus)
        {
                if (!pauseStatus)
                {
                    AppService.LastCloseTag = string.Empty;
                }
    
        };

        AY_Helper.AddOnSystem(action);
    }

    void InitMailServiceDelegate()
    {
        MailDelegata md = new MailDelegata ();
        MailService.Init (md);
    }

    public override bool DealWithNotificationSource(String notificationSource)
    {
        // Until the view manager reports Inited, the payload is handed to a coroutine that retries
        // it next frame. This repeats each frame until the view manager is ready.
        if(!AY_ViewManager.main.Inited)
        {
            //UI系统没完全启动 延时1帧再尝试启动
            this.StartCoroutine(DelayInitNotification(notificationSource));
        }
        else
        {
            if (!System.String.IsNullOrEmpty(notificationSource))
            {
                SimpleJSON.JSONNode info = null;
                // Parse errors are swallowed, so a malformed payload is ignored, and only a
                // successfully parsed node is tracked.
                try
                {
                    info = SimpleJSON.JSONNode.Parse(notificationSource);
                }
                catch { }
          
                if (info != null) {
                    TrackeventOpenViaNotify(info);
                }
            }
        }
        // Returns false on every path, including the deferred one.
        return false;
    }

    IEnumerator DelayInitNotification(String notificationSource)
    {
        yield return null;
        DealWithNotificationSource(notificationSource);
    }

    public static void TrackeventOpenViaNotify(SimpleJSON.JSONNode notifySourceJson)
    {
        if (notifySourceJson != null) {
            // notify_id is read as an int; both its string form and the category that NotifyMgr
            // gives for it are sent to the analytics service.
            int id = notifySourceJson["notify_id"].AsInt;
            string catg = NotifyMgr.GetNotifySourceStr(id);
            gtaService.LogAppOpenByNotify(id.ToString(), catg);
        }
    }
}
