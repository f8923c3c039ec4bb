/*
 * Has no behaviour of its own; both enter hooks only call the base implementations.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine.UI;
using TMPro;
using SelbeRix.App;
using SelbeRix.Facebook;
using DG.Tweening;

public class FBSuccessDialog : AY_DialogView {

	public FBSuccessDialog () {
	}

	public override void OnEnterBegin () {
		base.OnEnterBegin ();
	}

	public override void OnEnterEnd () {
		base.OnEnterEnd ();
	}
}
