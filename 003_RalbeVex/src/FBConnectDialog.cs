/*
 * Opens the Facebook connect flow and logs its start: OnLoad keeps the string passed as args as
 * the scene tag, and the sync button logs an fb_conn_begin event carrying that tag, starts the
 * connection with a caller label and closes the dialog. LastCloseTag is set to "fbconnect" on that
 * click and cleared whenever the app regains focus.
 */
using System.Collections.Generic;
using UnityEngine;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine.UI;
using TMPro;
using SelbeRix.App;
using SelbeRix.Facebook;
using DG.Tweening;
using Facebook;

public class FBConnectDialog : AY_DialogView {
    private string fromWhere = string.Empty;

	public FBConnectDialog () {
	}
	
	public override void OnLoad (object args) {
		base.OnLoad (args);
		// The cast needs args to be a string or null; LevelPlayDialog passes "level_before".
		this.fromWhere = (string)args;
    }

    void OnBtnDataSyncClick () {	
        AppService.LastCloseTag = "fbconnect";
        TrackFbConnBeginGTA();
        FBHelper.ConnectFBAndDoStackedOperation("FBConnectDlg.BtnDataSync");
        viewManager.CloseDialog(viewName, AY_EffectType.None);
    }
    void TrackFbConnBeginGTA()
    {
        var eventNameStr = "fb_conn_begin";
        var paramsMap = new Dictionary<SelbeRix.Common.ParamKey, string>{
            {SelbeRix.Common.ParamKey.SCENE_ID, this.fromWhere},
        };
        GameApp.gtaService.LogEvent(eventNameStr, paramsMap);
    }

    void OnApplicationFocus(bool hasFocus) {
        if (hasFocus) {
           AppService.LastCloseTag = string.Empty;
        }
    }
}
