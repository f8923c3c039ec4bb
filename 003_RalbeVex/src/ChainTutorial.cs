/*
 * Shows a single-step tutorial about chained cells on the battle screen. Step 0 turns on the mask
 * and fades in a prompt and a continue button. Continue from the button leads to DoAfterProcess,
 * which plays the exit fade and destroys the GameObject. SetMyTargets marks each cell listed in
 * defaultLetterPosMatPos that contains a ChainsMachine as a tutorial target. The two tweens are
 * built once in OnInit after every part is hidden.
 */
using System;
using System.Linq;
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ChainTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup continue1;

    Sequence s1s;
    Sequence s1e;

    public ChainTutorial()
    {

    }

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
            // The mask object is activated here, just before the intro plays.
            mask.gameObject.SetActive(true);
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

    /// <summary>
    /// Acts only when the owning screen is a BattleScreen. The mark comes from GetAddComponent on
    /// the cell, and the Contains check keeps a cell from being listed twice in currentTarget.
    /// </summary>
    public override void SetMyTargets()
    {
        base.SetMyTargets();
        var bs = screen as BattleScreen;
        if (bs != null)
        {
            for (int i = 0; i < bs.defaultLetterPosMatPos.Count; i++)
            {
                var cell = bs.cellLayout.cellButtons[bs.defaultLetterPosMatPos[i]];
                var chainsMachine = cell.GetComponentInChildren<ChainsMachine>();
                if(chainsMachine != null)
                {
                    var tutorialTarget = cell.gameObject.GetAddComponent<AY_TutorialMark>();
                    if(!currentTarget.Contains(tutorialTarget))
                        currentTarget.Add(tutorialTarget);
                }
            }
        }
    }

    void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();
        // Intro timeline: mask 0.3s, pause 0.2s, prompt 0.3s, pause 1.5s, then the continue
        // button, which starts at 2.3s and is fully shown at 2.6s. The prompt and button start at
        // 0.85 scale and grow to 1 while fading.
        s1s
            .Append(maskCG.DOFade(1, 0.3f).OnStart(() =>
            {
                wholeCanvasGroup.alpha = 1;
                gameObject.SetActive(true);
            })).AppendInterval(0.2f)
            .Append(prompt1.DOFade(1, 0.3f).OnStart(() =>
            {
                prompt1.gameObject.SetActive(true);
                prompt1.alpha = 0;
                prompt1.transform.localScale = Vector3.one * 0.85f;
                prompt1.transform.DOScale(1, 0.3f);
            })).AppendInterval(1.5f)
            .Append(continue1.DOFade(1, 0.3f).OnStart(() =>
            {
                continue1.alpha = 0;
                continue1.transform.localScale = Vector3.one * 0.85f;
                continue1.transform.DOScale(1, 0.3f);
                continue1.gameObject.SetActive(true);
            }));

        // Exit timeline: resets full opacity, fades to 0 over 0.3s and destroys the GameObject
        // when done.
        s1e.Append(wholeCanvasGroup.DOFade(0, 0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1;
            gameObject.SetActive(true);
        })).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
