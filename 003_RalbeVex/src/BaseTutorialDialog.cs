/*
 * Runs a tutorial as ordered steps, where each false entry in processStates is a step still to do.
 * OnInit must run first: it takes the marks from the screen, localizes tagged texts and builds a
 * CONTAINER child into which each step's marked targets are raised. DoWork walks the steps from
 * currentProcessIndex, calls DoWorkIndex once per step and polls until Continue sets
 * currentStateTag. DoAfterProcess then logs the step, pulls the targets back and hides this
 * object, which ends the running coroutine. ContinueToWork later starts a fresh DoWork that
 * resumes at the next unfinished step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;
using SYVORIX;
using SelbeRix.Common;
using TMPro;

public class BaseTutorialDialog : MonoBehaviour
{
	public List<string> posIndex = new List<string>{ "1|1", "1|4", "4|1", "4|7", "7|1", "7|4" };
	public List<string> posCandies;
	public List<string> posLetters;
	/// <summary>
	/// True marks a finished step; DoWork skips these, so a step runs at most once.
	/// </summary>
	public List<bool> processStates;
	public int currentProcessIndex;
	public AY_UIView screen;
	public List<AY_TutorialMark> allMarks;
	public bool currentStateTag;
	public string tutalName;
	public bool currentProcessInit;
	public GameObject mask;
	protected CanvasGroup maskCG;
	Transform container;
		
	[NonSerialized]
	public CanvasGroup wholeCanvasGroup;

	protected bool stopped = true;
	public List<AY_TutorialMark> currentTarget;

	public virtual void OnInit ()
	{
		InitPropt ();
		allMarks = screen.tutorialMarks;
		// The name is the view key passed to AY_Localization in InitLanguageTexts, so "(Clone)"
		// must not be part of it.
		this.gameObject.name = this.gameObject.name.Replace ("(Clone)", string.Empty);
		InitLanguageTexts ();
		GameObject container = new GameObject ("CONTAINER");
		this.container = container.AddComponent<RectTransform>();
		this.container.SetParent (this.transform,false);
		CanvasGroup newCG = container.AddComponent<CanvasGroup> ();
		// ignoreParentGroups keeps the raised targets free of the settings on this dialog's own
		// CanvasGroup.
		newCG.ignoreParentGroups = true;
		maskCG=mask.GetAddComponent<CanvasGroup> ();
		wholeCanvasGroup=this.gameObject.GetAddComponent<CanvasGroup> ();
	}

	void InitLanguageTexts ()
	{
		UnityEngine.Object[] texts = GetLanguageTexts ();
		for (int tmIndex = 0; tmIndex < texts.Length; tmIndex++) {
			// Text and TextMeshProUGUI are both looked up under this view by their own object
			// names.
			if (texts [tmIndex] is Text) {
				(texts [tmIndex] as Text).text
				= AY_Localization.GetViewText (
					name,
					(texts [tmIndex] as Text).name);
			}
			if (texts [tmIndex] is TextMeshProUGUI) {
				(texts [tmIndex] as TextMeshProUGUI).text
				= AY_Localization.GetViewText (
					name,
					(texts [tmIndex] as TextMeshProUGUI).name);
			}

		}
	}

	protected virtual UnityEngine.Object[] GetLanguageTexts ()
	{
		UnityEngine.Object[] _txts1
		= GetComponentsInChildren<Text> (true);
		UnityEngine.Object[] _txts2
		= GetComponentsInChildren<TextMeshProUGUI> (true);
		List<UnityEngine.Object> _txtObjs
		= new List<UnityEngine.Object> ();
		_txtObjs.AddRange (_txts1);
		_txtObjs.AddRange (_txts2);
		List<UnityEngine.Object> _localizeTxts
		= new List<UnityEngine.Object> ();
		for (int txtIndex = 0; txtIndex < _txtObjs.Count; txtIndex++) {
			string txtTag
			= (_txtObjs [txtIndex] as Component).tag;
			if (!string.IsNullOrEmpty (txtTag)) {
				// Only objects tagged simtext or langtext, in any letter case, are localized.
				if (txtTag.ToLower () == "simtext" || txtTag.ToLower () == "langtext") {
					_localizeTxts.Add (_txtObjs [txtIndex]);
				}
			}
		}
		return _localizeTxts.ToArray ();
	}

	/* Default Event*/
	public virtual void StartWork (float delay)
	{
		if (!this.gameObject.activeSelf) {
			this.gameObject.SetActive (true);
		}
		StartCoroutine (DoWork (delay));
	}
	

	public void ContinueToWork ()
	{
		// Only a hidden dialog is restarted; a new DoWork resumes from currentProcessIndex.
		if (this.gameObject.activeSelf)
			return;
		this.gameObject.SetActive (true);
		StopCoroutine (DoWork (0));
		StartCoroutine (DoWork (0));
	}

	protected IEnumerator DoWork (float delay)
	{
		screen.SetDisable (delay);
		yield return new WaitForSeconds (delay);
		stopped = false;
		for (int i = currentProcessIndex; i < processStates.Count; i++) {
			// Finished steps are skipped, so a restart goes straight to the first unfinished one.
			if (processStates[i])
				continue;
			currentStateTag = processStates [i];
			currentProcessInit = false;
			while (stopped) {
				yield return null;//仍保持计时
			}
			// Polled each frame until Continue sets currentStateTag; DoWorkIndex runs once thanks
			// to currentProcessInit.
			while (!currentStateTag) {
				if (!currentProcessInit) {
					DoWorkIndex (i);
					currentProcessInit = true;
				}
				yield return null;
			}

			processStates [i] = true;
			DoAfterProcess (i);
			yield return null;
		}
	}
	

	/* Event */
	public virtual void CheckTutialEvent (TutorialEventType type)
	{
		
	}

	protected virtual void DoWorkIndex (int index)
	{
		currentProcessIndex = index;
		screen.SetEnable ();
			
		// DoWork calls this before setting currentProcessInit, so from there the targets are
		// always raised.
		if (currentProcessInit)
			return;
		SetMyTargets ();
		for (int i = 0; i < currentTarget.Count; i++) {
			RaiseUpLayerAffair.RaiseUpTo(container, new Transform[]{currentTarget[i].transform});
		}
	}

		
	protected virtual void DoAfterProcess (int index)
	{
		// Event name is the tutorial name plus step index, e.g. "intro" and 2 give "intro2".
		TrackFinishTutorial (tutalName + index.ToString ());
		for (int i = 0; i < currentTarget.Count; i++) {
			RaiseUpLayerAffair.PullBack (currentTarget [i].transform);
		}
		currentProcessIndex++;
		currentProcessInit = false;
		DealGameObject ();
	}

	protected virtual void DealGameObject ()
	{
		stopped = true;
		// Deactivating the object ends DoWork, so the next step waits for ContinueToWork or
		// StartWork.
		this.gameObject.SetActive (false);
	}

	protected virtual void InitPropt ()
	{
	}
	public virtual void Continue ()
	{
		currentStateTag = true;
	}

	#region 根据tag取mark
	public virtual void SetMyTargets () //每个下标改变的时候调用,找出autoClick的组件
	{
		currentTarget=new List<AY_TutorialMark> ();
		// Example: tutalName "intro" at step 2 gives "MARK_intro_2"; every mark whose list holds
		// it becomes a target.
		string markIdentify = string.Format ("MARK_{0}_{1}", tutalName, currentProcessIndex);
		for (int i = 0; i < allMarks.Count; i++) {
			if (allMarks [i].marks.Contains (markIdentify)) {
				currentTarget.Add (allMarks [i]);
			}
		}
	}
	#endregion

	public void TrackFinishTutorial (string tutorialName)
	{
		var type = "guide_finish";
		Dictionary<ParamKey, string> dic = new Dictionary<ParamKey, string> ();
		dic.Add (ParamKey.level, tutorialName);
		// The step name is logged under ParamKey.level.
		GameApp.gtaService.LogEvent (type, dic);
	}
}
