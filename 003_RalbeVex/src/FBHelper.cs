/*
 * Links the player's Facebook login to a remote progress record and reconciles that record with
 * the local save. ConnectFBAndDoStackedOperation drives the flow. FBConnector.ConnectFB shows the
 * loading hud, checks the network and logs in. GetRemoteRecoder then reloads the local save into
 * localRecoder and fetches Level, StarCount and the two chest ids for the user. Each Sync method
 * keeps the higher of the local and remote values, writing it back locally or posting it.
 * ConnectCallback finally pops the success or failure dialog. remoteRecoder and localRecoder are
 * static and shared by every step, so the Sync methods depend on InitLocalRecorder having run
 * first.
 */
using UnityEngine;
using UnityEngine.Events;
using SimpleJSON;
using Facebook.Unity;
using RalbeVex.Public;
using System.Collections.Generic;
using SelbeRix.Utils;
using SelbeRix.Facebook;
using SelbeRix.Common;
using SYVORIX.UIFrame;

public class FBHelper
{
    public const string logTag = "FBHelper";

    #region Local player data variable
    /// <summary>
    /// Holds the values read from or pushed to the server; the Post methods send fields of
    /// remoteRecoder, so each Sync method sets it to the merged value before posting.
    /// </summary>
    static PlayerRecorder remoteRecoder = new PlayerRecorder();
    /// <summary>
    /// Refreshed from the save by InitLocalRecorder at the start of every GetRemoteRecoder call.
    /// </summary>
    static PlayerRecorder localRecoder = new PlayerRecorder();
    /// <summary>
    /// Field defaults of 1 for level and chest ids and 0 for stars match the defaults
    /// InitLocalRecorder uses when nothing is saved.
    /// </summary>
    public class PlayerRecorder
    {
        public int topLevel = 1;
        public int starChestTopId = 1;
        public int levelChestTopId = 1;
        public int starCount;
    }
    #endregion

    public static UnityEvent onFBConnect = new UnityEvent();
    public static UnityEvent onFBDisconnect = new UnityEvent();

    /// <summary>
    /// Last step of the login flow; the loading hud is hidden in both branches before a dialog is
    /// shown.
    /// </summary>
    public static void ConnectCallback(bool success)
    {
        if (success)
        {
            AY_ViewManager.SetLoadingHud(false);
            AY_ViewManager.main.PopupDialogByDef("FBSuccessDialog");

            AY_DialogView connectSuccDialog = AY_ViewManager.main.GetDialog("FBSuccessDialog");
            // The screen refresh waits until the dialog reports it has finished opening; a new
            // listener is added on each successful connect.
            connectSuccDialog.onAnimStateChanged.AddListener(delegate (int detail)
            {
                if (detail == AY_DialogView.ANIM_STATE_OPENED)
                {
                    UpdateProgress();
                }
            });
        }
        else
        {
            AY_ViewManager.SetLoadingHud(false);
            AY_ViewManager.main.PopupDialogByDef("FBFailedDialog");
        }
    }

    /// <summary>
    /// FindObjectOfType returns only an active instance, so screens that are not open are skipped.
    /// </summary>
    private static void UpdateProgress()
    {
        HomeScreen homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            homeScreen.OnFBConnect();
        }

        SettingDialog settingDialog = GameObject.FindObjectOfType<SettingDialog>();
        if (settingDialog)
        {
            settingDialog.UpdateConnectBtnState();
        }

        LevelPlayDialog levelPlayDialog = GameObject.FindObjectOfType<LevelPlayDialog>();
        if (levelPlayDialog)
        {
            levelPlayDialog.UpdateBtnAndText();
        }
    }

    #region remote date operation
    /// <summary>
    /// Only raises onFBConnect for its subscribers.
    /// </summary>
    public static void SetFBConnectData()
    {
        onFBConnect.Invoke();
    }

    private static void PopupFailedDialog()
    {
        AY_ViewManager.main.PopupDialogByDef("FBFailedDialog");
    }
    #endregion

    #region FBConnector operation
    public class FBConnector
    {
        /// <summary>
        /// True when Unity reports any network, carrier or local area, as reachable.
        /// </summary>
        static bool ifNetReachable
        { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

        public static bool CheckConnected()
        {
            return FacebookUtils.IsLoggedIn();
        }

        public static bool CheckConnectedAndReach()
        {
            return FacebookUtils.IsLoggedIn();
        }

        /// <summary>
        /// onFBDisconnect fires from the logout callback, so subscribers run after FacebookUtils
        /// finishes the logout.
        /// </summary>
        public static void DisConnectFB()
        {
            FacebookUtils.LogOut(delegate
            {
                onFBDisconnect.Invoke();
            });
        }

        /// <summary>
        /// The main view stays disabled and the hud stays up until the cancel listener, the
        /// no-network branch or the login callback runs.
        /// </summary>
        public static void ConnectFB(string tag, System.Action<bool> callback = null)
        {
            AY_ViewManager.SetLoadingHud(true);
            LoadingHud loadinghud = AY_ViewManager.loadingInstance as LoadingHud;
            // If the user cancels the hud, the failure dialog is shown and the view is re-enabled;
            // the listener clears itself first so it runs once.
            loadinghud.onCanceledDo.AddListener(delegate
            {
                loadinghud.onCanceledDo.RemoveAllListeners();

                PopupFailedDialog();
                AY_ViewManager.main.SetEnable();
            });

            AY_ViewManager.main.SetDisable();
            // Without a network, login is never attempted, so the hud, the listener and the
            // disabled view are undone here before reporting false.
            if (!ifNetReachable)
            {
                loadinghud.onCanceledDo.RemoveAllListeners();
                AY_ViewManager.SetLoadingHud(false);
                AY_ViewManager.main.SetEnable();
                // 没有网络
                callback(false);
                return;
            }

            // Success needs a logged-in session, a live hud and no cancel; a login that finishes
            // after the user cancelled still reports false.
            FacebookDelegate<ILoginResult> finallyLogin = loginResult =>
            {
                LoadingHud instance = AY_ViewManager.loadingInstance as LoadingHud;

                // Removing the cancel listener here stops a later cancel from popping the failure
                // dialog after login has returned.
                if (instance != null)
                    instance.onCanceledDo.RemoveAllListeners();

                if (FB.IsLoggedIn && instance != null && !instance.IsCancelled())
                {
                    callback(true);
                }
                else
                {
                    callback(false);
                }

            };

            FacebookUtils.LogIn(finallyLogin, tag);
        }
    }
    #endregion

    #region Login opertaion
    /// <summary>
    /// The token refresh is requested with no callback, so login starts without waiting for it.
    /// </summary>
    public static void ConnectFBAndDoStackedOperation(string tag = "")
    {
        // refresh token
        FB.Mobile.RefreshCurrentAccessToken(null);

        // If the hud was cancelled, neither branch runs, because the cancel listener has already
        // shown the failure dialog.
        FBConnector.ConnectFB(tag, delegate (bool success)
        {
            // 有 connect 过
            if (success && (AY_ViewManager.loadingInstance as LoadingHud) != null && !(AY_ViewManager.loadingInstance as LoadingHud).IsCancelled())
            {
                GetRemoteRecoder(ConnectCallback);
            }
            else if ((AY_ViewManager.loadingInstance as LoadingHud) != null && !(AY_ViewManager.loadingInstance as LoadingHud).IsCancelled())
            {
                ConnectCallback(false);
            }
        });
    }
    #endregion

    #region Get user recorder operation
    /// <summary>
    /// Reloads the local record first, so the merge compares against the current save. With no user
    /// id, a failed end event is tracked and false is reported.
    /// </summary>
    public static void GetRemoteRecoder(System.Action<bool> callback = null)
    { 
        InitLocalRecorder();

        if (!string.IsNullOrEmpty(FacebookUtils.GetUserId()))
        {
            List<string> userIds = new List<string>()
            {
                FacebookUtils.GetUserId()
            };

            List<string> keys = new List<string>()
            {
                "Level",
                "StarCount",
                "StarChestTopId",
                "LevelChestTopId",
            };

            AY_Api.GetFBData(userIds, keys, delegate (string JsnString)
            {
                if (string.IsNullOrEmpty(JsnString)) // 获取的数据失败
                {
                    callback(false);

                    TrackFbConnEndGTA(false);
                    return;
                }

                // Each Sync method reads response, then the user id, then its key. SyncLevel runs
                // first and tracks the success event.
                JSONNode node = JSONNode.Parse(JsnString);
                Debugger.Log(logTag, FacebookUtils.GetUserId() + " : " + node.ToString());

                SyncLevel(node);

                SyncStarCount(node);

                SyncTopChestId(node);

                if (callback != null)
                {
                    callback(true);
                }
            });
        }
        else
        {
            TrackFbConnEndGTA(false);
            callback(false);
        }
    }

    private static void SyncLevel(JSONNode aNode)
    {
        // Example: local 12 and remote 9 gives remote 12, which is posted; local 5 and remote 9
        // sets local and the archive to 9. Equal values still post.
        remoteRecoder.topLevel = aNode["response"][FacebookUtils.GetUserId()]["Level"].AsInt;

        if (localRecoder.topLevel < remoteRecoder.topLevel)
        {
            localRecoder.topLevel = remoteRecoder.topLevel;
            PlayerArchiveDataMngr.Instance.TopLevel = remoteRecoder.topLevel;
        }
        else if (localRecoder.topLevel >= remoteRecoder.topLevel)
        {
            remoteRecoder.topLevel = localRecoder.topLevel;
            PostLevelRecoderToRemote("fb_login");
        }

        // The success event carries the merged level and the user id, with friends count passed as
        // 0.
        TrackFbConnEndGTA(true, localRecoder.topLevel, FacebookUtils.GetUserId(), 0);
    }

    private static void SyncStarCount(JSONNode aNode)
    {
        // Unlike the level, equal star counts post nothing; only the side holding the lower count
        // is updated.
        remoteRecoder.starCount = aNode["response"][FacebookUtils.GetUserId()]["StarCount"].AsInt;

        if (localRecoder.starCount < remoteRecoder.starCount)
        {
            localRecoder.starCount = remoteRecoder.starCount;
            PlayerArchiveDataMngr.Instance.StarCount = remoteRecoder.starCount;
        }
        else if (localRecoder.starCount > remoteRecoder.starCount)
        {
            remoteRecoder.starCount = localRecoder.starCount;
            PostStarRecoderToRemote("fb_login");
        }
    }

    /// <summary>
    /// Each chest id takes the higher of the two sides. A higher remote value is saved to
    /// "apprecorder" locally. Both ids are posted at the end whichever side changed.
    /// </summary>
    private static void SyncTopChestId(JSONNode aNode)
    {
        remoteRecoder.levelChestTopId = aNode["response"][FacebookUtils.GetUserId()]["LevelChestTopId"].AsInt;

        if (localRecoder.levelChestTopId < remoteRecoder.levelChestTopId)
        {
            localRecoder.levelChestTopId = remoteRecoder.levelChestTopId;
            AY_Data.SetInt("apprecorder", "LevelChestTopId", localRecoder.levelChestTopId, true);
        }
        else if (localRecoder.levelChestTopId > remoteRecoder.levelChestTopId)
        {
            remoteRecoder.levelChestTopId = localRecoder.levelChestTopId;
        }

        remoteRecoder.starChestTopId = aNode["response"][FacebookUtils.GetUserId()]["StarChestTopId"].AsInt;

        if (localRecoder.starChestTopId < remoteRecoder.starChestTopId)
        {
            localRecoder.starChestTopId = remoteRecoder.starChestTopId;
            AY_Data.SetInt("apprecorder", "StarChestTopId", localRecoder.starChestTopId, true);
        }
        else if (localRecoder.starChestTopId > remoteRecoder.starChestTopId)
        {
            remoteRecoder.starChestTopId = localRecoder.starChestTopId;
        }

        PostChestRecoderToRemote("fb_login");
    }
    #endregion

    #region TrackEvent
    /// <summary>
    /// Sends "fb_conn_end" with every value as a string; the defaults -1 and "" appear on the
    /// failure paths, which pass only success.
    /// </summary>
    private static void TrackFbConnEndGTA(bool success, int sysnLevel = -1, string fbId = "", int friendsCount = -1)
    {
        string eventId = "fb_conn_end";
        IDictionary<ParamKey, string> evenParam = new Dictionary<ParamKey, string>
        {
            {ParamKey.Param_1, success ? "true" : "false"},
            {ParamKey.Param_2, sysnLevel.ToString()},
            {ParamKey.Param_3, fbId},
            {ParamKey.Param_4, friendsCount.ToString()}
        };

        GameApp.gtaService.LogEvent(eventId, evenParam);
    }
    #endregion

    #region Init local recorde
    /// <summary>
    /// Level and stars come from the archive manager and chest ids from AY_Data "apprecorder".
    /// Defaults are 1, 0, 1 and 1 when nothing is stored.
    /// </summary>
    private static void InitLocalRecorder()
    {
        localRecoder.topLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
        localRecoder.starCount = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTotalStarsGained, 0);
        localRecoder.starChestTopId = AY_Data.GetInt("apprecorder", "StarChestTopId", 1);
        localRecoder.levelChestTopId = AY_Data.GetInt("apprecorder", "LevelChestTopId", 1);
    }
    #endregion

    #region Post user recorder
    // Level
    private static void PostLevelRecoderToRemote(string tag = "levelend")
    {
        // Posts the merged remote level as "Level", plus the local level in JSON keyed by user id.
        if (FacebookUtils.GetUserId() != null)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("Level", remoteRecoder.topLevel.ToString());

            AY_Api.SetFBData(FacebookUtils.GetUserId(), data, tag, GetRecoardJson("local_Level", localRecoder.topLevel));
        }
    }

    // StarCount
    private static void PostStarRecoderToRemote(string tag = "levelend")
    {
        if (FacebookUtils.GetUserId() != null)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("StarCount", remoteRecoder.starCount.ToString());

            AY_Api.SetFBData(FacebookUtils.GetUserId(), data, tag, GetRecoardJson("local_StarCount", localRecoder.starCount));
        }
    }

    // chest id
    private static void PostChestRecoderToRemote(string tag = "levelend")
    {
        // Both chest ids go in one call.
        if (FacebookUtils.GetUserId() != null)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("StarChestTopId", remoteRecoder.starChestTopId.ToString());
            data.Add("LevelChestTopId", remoteRecoder.levelChestTopId.ToString());

            AY_Api.SetFBData(FacebookUtils.GetUserId(), data, tag, GetRecoardJson("local_StarCount", localRecoder.starCount));
        }
    }

    // cheat
    public static void PostCheatRecoderToRemote(string tag = "cheat")
    {
        // Overwrites the remote record with the starting values: level 1, stars 0, both chest ids
        // 1.
        if (FacebookUtils.GetUserId() != null)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("Level", "1");
            data.Add("StarCount", "0");
            data.Add("LevelChestTopId", "1");
            data.Add("StarChestTopId", "1");

            AY_Api.SetFBData(FacebookUtils.GetUserId(), data, tag, string.Empty);
        }
    }
    #endregion

    #region JSON string
    /// <summary>
    /// The inner object is stored under userID as its serialized text, so the result nests a string
    /// rather than an object. Example: ("u1", "local_Level", 7) maps u1 to the text of an object
    /// holding local_Level "7".
    /// </summary>
    public static string GetUserRecoardJson(string userID, string title, int level)
    {
        JSONNode root = JSON.Parse("{}");
        JSONNode node1 = JSON.Parse("{}");
        string key1 = userID;
        node1[title] = level.ToString();
        root[key1] = node1.ToString();

        return root.ToString();
    }

    /// <summary>
    /// Same shape as GetUserRecoardJson, keyed by the current Facebook user id.
    /// </summary>
    public static string GetRecoardJson(string title, int level)
    {
        JSONNode root = JSON.Parse("{}");
        JSONNode node1 = JSON.Parse("{}");
        string key1 = FacebookUtils.GetUserId();
        node1[title] = level.ToString();
        root[key1] = node1.ToString();

        return root.ToString();
    }

    /// <summary>
    /// Stores content as given instead of a number's text.
    /// </summary>
    public static string GetRecoardJson(string title, string content)
    {
        JSONNode root = JSON.Parse("{}");
        JSONNode node1 = JSON.Parse("{}");
        string key1 = FacebookUtils.GetUserId();
        node1[title] = content;
        root[key1] = node1.ToString();

        return root.ToString();
    }
    #endregion

    /// <summary>
    /// Reruns the whole connect and sync flow.
    /// </summary>
    public static void TryAgain(string tag = "")
    {
        ConnectFBAndDoStackedOperation(tag);
    }
}
