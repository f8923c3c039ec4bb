/*
 * Three-step battle tutorial for the universal booster. Step 0 makes sure the universal button is
 * usable and points at it. Step 1 lets only the letter buttons listed in period2EnabledPos respond
 * and marks one with an effect, and step 2 does the same with period3EnabledPos. Battle tutorial
 * events move it forward through Continue or ContinueToWork, and each step's after-process plays a
 * matching exit sequence; the last one destroys this object and the effect.
 */
using System;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine;
using DG.Tweening;
using TMPro;
using System.Collections.Generic;

public class UniversalTutorial : BaseTutorialDialog
{
	public List<string> period1EnabledPos;
	public List<string> period2EnabledPos;
	public List<string> period3EnabledPos;

	public GameObject effect;

	public CanvasGroup prompt1;
	public CanvasGroup prompt2;
	public CanvasGroup prompt3;
	public CanvasGroup pointer;

	Sequence s1s;
	Sequence s1e;
	Sequence s2s;
	Sequence s2e;
	Sequence s3s;
	Sequence s3e;

	public override void OnInit()
	{
		base.OnInit();
		
		prompt1.gameObject.SetActive(false);
		prompt2.gameObject.SetActive(false);
		prompt3.gameObject.SetActive(false);
		pointer.gameObject.SetActive(false);

		prompt1.alpha = 0;
		prompt2.alpha = 0;
		prompt3.alpha = 0;
		maskCG.alpha = 0;
		mask.SetActive(false);

		InitSequence();
		pointer.alpha = 0;
	}

	protected override void DoWorkIndex(int index)
	{
		base.DoWorkIndex(index);
		// While currentProcessInit is true, none of the step actions below run.
		if (currentProcessInit)
		{
			return;
		}

		if (index == 0)
		{
			var battleScreen = screen as BattleScreen;
			// Energy is filled to UniversalFullEnergy and the button enabled only when the player
			// owns no booster_power item.
			if (AY_ItemMgr.GetItemCount("booster_power") <= 0)
			{
				battleScreen.player.AddUniversalEnergy(PersistentConfigData.UniversalFullEnergy, DataChangeType.eByTutoiral);
				battleScreen.SetButtonState(battleScreen.universal, ButtonState.enabled);
			}
			s1s.PlayForward();
		}

		if (index==1)
		{
			effect.SetActive(true);
			BattleScreen battleScreen = screen as BattleScreen;
			for (int i = 0; i < battleScreen.letterBtnBehaviours.Count; i++)
			{
				if (period2EnabledPos.Contains(battleScreen.letterBtnBehaviours[i].position))
				{
					battleScreen.letterBtnBehaviours[i].SetState(true);
					// worldPositionStays false keeps the effect's local offset; if several buttons
					// match, it ends up under the last one in list order.
					effect.transform.SetParent(battleScreen.letterBtnBehaviours[i].transform,false);
				}
				else
				{
					battleScreen.letterBtnBehaviours[i].SetState(false);
				}
			}
			s2s.PlayForward();
		}

		if (index==2)
		{
			BattleScreen battleScreen = screen as BattleScreen;
			for (int i = 0; i < battleScreen.letterBtnBehaviours.Count; i++)
			{
				if (period3EnabledPos.Contains(battleScreen.letterBtnBehaviours[i].position))
				{
					battleScreen.letterBtnBehaviours[i].SetState(true);
				}
				else
				{
					battleScreen.letterBtnBehaviours[i].SetState(false);
				}
			}
			s3s.PlayForward();
		}
	}

	public override void CheckTutialEvent(TutorialEventType type)
	{
		base.CheckTutialEvent(type);
		if (type==TutorialEventType.eClickUniversal)
		{
			Continue();
		}

		if (type ==TutorialEventType.eAfterSelectUniversal)
		{
			Continue();
		}

		if (type ==TutorialEventType.eOnBecomeUniversal)
		{
			// Becoming universal advances with ContinueToWork; the other three handled events call
			// Continue.
			ContinueToWork();
		}

		if (type==TutorialEventType.eOnDownLetter)
		{
			Continue();
		}
	}

	protected override void DoAfterProcess(int index)
	{
		base.DoAfterProcess(index);
		if (index==0)
		{
			s1e.PlayForward();
			// Step 0 moves on right after starting its exit fade, without waiting for it to
			// finish.
			ContinueToWork();
		}

		if (index==1)
		{
			gameObject.SetActive(true);
			effect.SetActive(false);
			s2e.PlayForward();
		}

		if (index==2)
		{
			gameObject.SetActive(true);
			s3e.PlayForward();
		}
	}

	void InitSequence()
	{
		s1s = DOTween.Sequence();
		s1e = DOTween.Sequence();
		s2s = DOTween.Sequence();
		s2e = DOTween.Sequence();
		s3s = DOTween.Sequence();
		s3e = DOTween.Sequence();

		s1s.Append(maskCG.DOFade(1, 0.3f).OnStart(() => { wholeCanvasGroup.alpha = 1; gameObject.SetActive(true); mask.SetActive(true); }))
			.AppendInterval(0.2f)
			.Append(pointer.DOFade(1, 0.3f).OnStart(() =>
			{
				pointer.gameObject.SetActive(true);
				pointer.transform.localScale = Vector3.one * 0.85f;
				pointer.transform.DOScale(1, 0.3f);
			}))
			.AppendInterval(0.2f)
			.Append(prompt1.DOFade(1, 0.3f).OnStart(() =>
			{
				prompt1.gameObject.SetActive(true);
				prompt1.alpha = 0;
				prompt1.transform.localScale = Vector3.one * 0.85f;
				prompt1.transform.DOScale(1, 0.3f);
			}));
		// The pointer fade starts in OnStart rather than being appended, so it runs alongside
		// prompt1's 0.3-second fade-out.
		s1e.Append(prompt1.DOFade(0, 0.3f).OnStart(() =>
		{
			pointer.DOFade(0, 0.3f);

		})).OnComplete(() => { prompt1.gameObject.SetActive(false); pointer.gameObject.SetActive(false); pointer.alpha = 0; stopped = false; });

		s2s.AppendInterval(0.2f).Append(prompt2.DOFade(1, 0.3f).OnStart(() =>
		{
			prompt2.gameObject.SetActive(true);
			prompt2.alpha = 0;
			prompt2.transform.localScale = Vector3.one * 0.85f;
			prompt2.transform.DOScale(1, 0.3f);
		}));
		// On completion maskCG goes back to 0, so the mask fade in s3s starts from transparent
		// again.
		s2e.Append(wholeCanvasGroup.DOFade(0, 0.3f).OnStart(() => { wholeCanvasGroup.alpha = 1; gameObject.SetActive(true); }))
			.OnComplete(() => { prompt2.gameObject.SetActive(false); gameObject.SetActive(false); maskCG.alpha = 0; });
		// s3s takes 0.3 + 0.2 + 0.3 = 0.8 seconds, against 1.3 for s1s and 0.5 for s2s.
		s3s.Append(maskCG.DOFade(1, 0.3f).OnStart(() => { wholeCanvasGroup.alpha = 1; gameObject.SetActive(true); mask.SetActive(true); }))
		.AppendInterval(0.2f)
		.Append(prompt3.DOFade(1, 0.3f).OnStart(() =>
		{
			prompt3.gameObject.SetActive(true);
			prompt3.alpha = 0;
			prompt3.transform.localScale = Vector3.one * 0.85f;
			prompt3.transform.DOScale(1, 0.3f);
			wholeCanvasGroup.alpha = 1; gameObject.SetActive(true);
		}));
		// The effect is destroyed separately because step 1 moved it under a letter button,
		// outside this object.
		s3e.Append(wholeCanvasGroup.DOFade(0, 0.3f).OnStart(() => { wholeCanvasGroup.alpha = 1; gameObject.SetActive(true); }))
		.OnComplete(() => { Destroy(gameObject);Destroy(effect); });
	}
}
