/*
 * On connect, retries the Facebook connection with a caller label and closes itself by its literal
 * dialog name; both enter hooks only call the base implementations.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine.UI;
using TMPro;
using SelbeRix.App;
using SelbeRix.Facebook;
using DG.Tweening;
using Facebook;

public class FBFailedDialog : AY_DialogView {
	public FBFailedDialog () {
	}

	public override void OnEnterBegin () {
		base.OnEnterBegin ();
	}

	public override void OnEnterEnd () {
		base.OnEnterEnd ();
	}

	void OnBtnConnectClick () {
        FBHelper.TryAgain("FBFailedDlg.BtnTryAgain");
		viewManager.CloseDialog ("FBFailedDialog", AY_EffectType.None);
	}
}
