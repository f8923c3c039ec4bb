/*
 * Runs a three-step battle tutorial driven by the base tutorial's step index: DoWorkIndex shows
 * the prompt for a step and plays its intro DOTween sequence, and DoAfterProcess plays the
 * matching outro. Step 0 starts a simulated word wipe on the BattleScreen, and steps 1 and 2
 * advance when the screen reports a move change. The continue button and the screen's onStopSim
 * event both call Continue. InitPropt hides every prompt at zero alpha and 85% scale, the state
 * the intros fade and scale up from.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using DG.Tweening;
using TMPro;
using SelbeRix.App;

public class HandTutorial : BaseTutorialDialog
{
	public CanvasGroup prompt1;
	public CanvasGroup prompt2;
	public CanvasGroup prompt3;
    public CanvasGroup continue2;
	public CanvasGroup continue3;
    public CanvasGroup pointerCG;

	public string simuAnswer;

	public GameObject pointer;
	
	/// <summary>
	/// Paired start and end sequences for each of the three steps, built once in InitSequence and
	/// started with PlayForward.
	/// </summary>
	private Sequence s1s;
	private Sequence s1e;
	private Sequence s2s;
	private Sequence s2e;
	private Sequence s3s;
	private Sequence s3e;

	/// <summary>
	/// Set when step 0 starts the simulated wipe and cleared in DoAfterProcess(0), so a repeated
	/// step-0 call cannot start a second simulation.
	/// </summary>
	public bool simulating;

	public HandTutorial () {
	}

	protected override void InitPropt ()
	{
		base.InitPropt ();

		this.prompt1.alpha = 0f;
		this.prompt1.transform.localScale = Vector3.one * 0.85f;
		this.prompt1.gameObject.SetActive (false);

		this.prompt2.alpha = 0f;
		this.prompt2.transform.localScale = Vector3.one * 0.85f;
		this.prompt2.gameObject.SetActive (false);

		this.prompt3.alpha = 0f;
		this.prompt3.transform.localScale = Vector3.one * 0.85f;
		this.prompt3.gameObject.SetActive (false);

		this.continue2.alpha = 0f;
		this.continue2.transform.localScale = Vector3.one * 0.85f;
		this.continue2.gameObject.SetActive (false);

		this.continue3.alpha = 0f;
		this.continue3.transform.localScale = Vector3.one * 0.85f;
		this.continue3.gameObject.SetActive (false);

        this.pointerCG.alpha = 0f;
	}

	public override void OnInit ()
	{
		// After base init the screen's onStopSim is routed to the continue handler, so the end of
		// the simulation advances the tutorial like a button press; screen must be a BattleScreen
		// for this cast.
		base.OnInit ();
		(this.screen as BattleScreen).onStopSim += this.OnBtnContinueClick;

		this.InitSequence ();
	}

	private void InitSequence ()
	{
		this.s1s = DOTween.Sequence ();
		// Each intro makes the whole group visible, fades the mask in over 0.3s, waits 0.2s, then
		// fades the prompt in while it scales from 0.85 to 1 over the same 0.3s.
		this.s1s.Append (maskCG.DOFade (1f, 0.3f)).OnStart(() => {
			wholeCanvasGroup.alpha = 1;
		}).AppendInterval(0.2f).Append (this.prompt1.DOFade (1f, 0.3f).OnStart (() => {
			this.prompt1.transform.DOScale (1, 0.3f);
		}));

		this.s1e = DOTween.Sequence ();
		// Each outro fades the whole group out over 0.3s, then deactivates this object, the mask
		// if present and the step's prompt.
		this.s1e.Append (wholeCanvasGroup.DOFade (0f, 0.3f)).OnComplete (() => {
			this.gameObject.SetActive(false);
            if(mask != null) {
                mask.gameObject.SetActive(false);
            }
			this.prompt1.gameObject.SetActive (false);
		});

        this.s2s = DOTween.Sequence ();
		this.s2s.Append (maskCG.DOFade (1f, 0.3f)).OnStart(() => {
			// maskCG is reset to 0 because an earlier intro left it at 1, so the fade replays from
			// transparent; steps 2 and 3 also fade in a continue prompt 1.5s after their text.
			this.maskCG.alpha = 0;
			this.wholeCanvasGroup.alpha = 1;
		}).AppendInterval(0.2f).Append (this.prompt2.DOFade (1f, 0.3f).OnStart (() => {
			this.prompt2.transform.DOScale (1, 0.3f);
		})).AppendInterval (1.5f).Append (this.continue2.DOFade (1f, 0.3f).OnStart (() => {
			this.continue2.transform.DOScale (1, 0.3f);
			this.continue2.gameObject.SetActive (true);
		}));

		this.s2e = DOTween.Sequence ();
		this.s2e.Append (wholeCanvasGroup.DOFade (0f, 0.3f).OnStart (() => {
			// With ignoreParentGroups off, the continue prompt fades out together with the whole
			// group.
			this.continue2.ignoreParentGroups = false;
		})).OnComplete (() => {
			this.gameObject.SetActive(false);
            if(mask != null) {
                mask.gameObject.SetActive(false);
            }
			this.prompt2.gameObject.SetActive (false);
		});

		this.s3s = DOTween.Sequence ();
		this.s3s.Append (maskCG.DOFade (1f, 0.3f)).OnStart(() => {
			this.maskCG.alpha = 0;
			this.wholeCanvasGroup.alpha = 1;
		}).AppendInterval(0.2f).Append(this.pointerCG.DOFade(1, 0.3f)).AppendInterval(0.2f).Append (this.prompt3.DOFade (1f, 0.3f).OnStart (() => {
			this.prompt3.transform.DOScale (1, 0.3f);
            this.prompt3.gameObject.gameObject.SetActive (true);
		})).AppendInterval (1.5f).Append (this.continue3.DOFade (1f, 0.3f).OnStart (() => {
			this.continue3.transform.DOScale (1, 0.3f);
			this.continue3.gameObject.SetActive (true);
		}));

		this.s3e = DOTween.Sequence ();
		this.s3e.Append (wholeCanvasGroup.DOFade (0f, 0.3f).OnStart (() => {
			this.continue3.ignoreParentGroups = false;
		})).OnComplete (() => {
			// The last outro destroys the tutorial object instead of only hiding it.
			UnityEngine.Object.DestroyObject (this.gameObject);
		});
	}

	protected override void DoWorkIndex (int index)
	{
		base.DoWorkIndex (index);
		// Index 0 shows prompt 1 and starts a simulated wipe of simuAnswer; index 1 re-shows the
		// mask and prompt 2; index 2 shows the pointer and mask for step 3.
		if (index == 0 && !simulating) {
			this.prompt1.gameObject.SetActive (true);
			s1s.PlayForward ();
			(screen as BattleScreen).SimuWipeAWord (this.simuAnswer, true, 1f);
			simulating = true;
		}
		if (index == 1) {
			this.prompt2.gameObject.SetActive (true);
            if(mask != null) {
                mask.gameObject.SetActive(true);
            }
			s2s.PlayForward ();
		}
        if (index == 2) {
			pointer.SetActive (true);
			if (mask != null) {
				mask.gameObject.SetActive (true);
			}
			s3s.PlayForward ();
		}
	}

	//检查什么情况继续进行
	public override void CheckTutialEvent (TutorialEventType type)
	{
		base.CheckTutialEvent (type);
		//玩家有自己的操作
		if (type == TutorialEventType.eStepsChange && this.currentProcessIndex == 1) {
			// A move change during step 1 continues the tutorial; if the last wipe had more than
			// four letters it waits 1.5s first, e.g. a five-letter wipe waits and a four-letter
			// one continues at once.
			if ((this.screen as BattleScreen).lastContext.lastWipeLetters.Length > 4) {
				GameUtils.WaitForSecondsDo (1.5f, () => {
					ContinueToWork ();
				});
			} else {
				this.ContinueToWork ();
			}
		}
        // Step 2 follows the same delay rule but first disables the battle screen for 2s.
        if (type == TutorialEventType.eStepsChange && this.currentProcessIndex == 2) {
            (this.screen as BattleScreen).SetDisable (2f);
			if ((this.screen as BattleScreen).lastContext.lastWipeLetters.Length > 4) {
				GameUtils.WaitForSecondsDo (1.5f, () => {
					ContinueToWork ();
				});
			} else {
				this.ContinueToWork ();
			}
		}
	}
	//dosth after proccess destoryed?this can be override to open another dialog 
	protected override void DoAfterProcess (int index)
	{
		base.DoAfterProcess (index);
		// Ending step 0 clears simulating so the flag is ready again; each step then plays its own
		// outro.
		if (index == 0) {
			Debug.Log (GameDebug.GetStackTraceModelName ());
			this.simulating = false;
			this.s1e.PlayForward();
		}

		if (index == 1) {
			this.s2e.PlayForward();
		}
        if (index == 2) {
			this.s3e.PlayForward();
		}
	}
	protected override void DealGameObject ()
	{
		// Does not call the base; it only sets stopped, leaving hiding and destruction to the
		// outro sequences.
		this.stopped = true;
	}

    //功能型按钮
    public void OnBtnContinueClick () {
        // Also subscribed to the screen's onStopSim in OnInit.
        Continue();   
    }
	
}
