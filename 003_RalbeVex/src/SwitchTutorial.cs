/*
 * Single-step battle tutorial that marks the board's switch cells as targets and fades in a mask,
 * a prompt and a continue button. When the step ends, it fades the whole tutorial out and destroys
 * it. Both DOTween sequences are built once in OnInit and played at step 0.
 */
using System;
using SYVORIX.UIFrame;
using UnityEngine;
using DG.Tweening;

public class SwitchTutorial : BaseTutorialDialog
{
	public CanvasGroup prompt1;
	public CanvasGroup continue1;
	Sequence s1s;
	Sequence s1e;
	public override void OnInit()
	{
		base.OnInit();
		prompt1.gameObject.SetActive(false);
		continue1.gameObject.SetActive(false);
		prompt1.alpha = 0;
		continue1.alpha = 0;
		maskCG.alpha = 0;
		InitSequence();
	}

	protected override void DoWorkIndex(int index)
	{
		base.DoWorkIndex(index);
		if (index == 0)
		{
			// s1s takes 0.3 + 0.2 + 0.3 + 1.5 + 0.3 = 2.6 seconds, so the continue button appears
			// last.
			s1s.PlayForward();
		}
	}

	protected override void DoAfterProcess(int index)
	{
		base.DoAfterProcess(index);
		if (index == 0)
		{
			gameObject.SetActive(true);
			s1e.PlayForward();
		}
	}

	public void OnBtnContinueClick()
	{
		Continue();
	}

	public override void SetMyTargets()
	{
		base.SetMyTargets();
		// When screen is not a BattleScreen, the cast gives null and only the base targets remain.
		BattleScreen battleScreen = screen as BattleScreen;
		if (battleScreen!=null)
		{
			for (int i = 0; i < battleScreen.defaultLetterPosMatPos.Count; i++)
			{
				string cellId = battleScreen.defaultLetterPosMatPos[i];
				ToBeWipedBtnBehaviour objCell = battleScreen.cellLayout.cellButtons[cellId];
				SwitchBox switchBox = objCell.GetComponentInChildren<SwitchBox>();
				if (switchBox != null)
				{
					AY_TutorialMark mark = objCell.gameObject.GetAddComponent<AY_TutorialMark>();
					// The mark is added to the cell if missing, and it is listed only once even if
					// a cell id repeats.
					if (!currentTarget.Contains(mark))
					{
						currentTarget.Add(mark);
					}
				}
			}
		}
	}

	void InitSequence()
	{
		s1s = DOTween.Sequence();
		s1e = DOTween.Sequence();

		s1s.Append(maskCG.DOFade(1, 0.3f).OnStart(() => { wholeCanvasGroup.alpha = 1; gameObject.SetActive(true); mask.gameObject.SetActive(true); }))
			.AppendInterval(0.2f)
			.Append(prompt1.DOFade(1, 0.3f).OnStart(() =>
			{
				prompt1.gameObject.SetActive(true);
				prompt1.alpha = 0;
				prompt1.transform.localScale = Vector3.one * 0.85f;
				prompt1.transform.DOScale(1, 0.3f);
			}))
			.AppendInterval(1.5f)
			.Append(continue1.DOFade(1, 0.3f).OnStart(() =>
			{
				continue1.alpha = 0f;
				continue1.transform.localScale = Vector3.one * 0.85f;
				continue1.transform.DOScale(1, 0.3f);
				continue1.gameObject.SetActive(true); })
			);
		// Alpha is reset to 1 at start so the 0.3-second fade always begins fully visible; the
		// object is destroyed when the fade completes.
		s1e.Append(wholeCanvasGroup.DOFade(0, 0.3f).OnStart(() => { wholeCanvasGroup.alpha = 1; gameObject.SetActive(true); }))
		.OnComplete(() => { Destroy(gameObject); });
	}
}
