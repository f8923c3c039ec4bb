/*
 * Runs a one-step battle tutorial that highlights every cell holding a pot cover and waits for the
 * player to press continue. SetMyTargets walks the battle's default letter positions and marks
 * each cell button that has a PotCoverMachine among its children. Step 0 fades in the mask, then
 * the prompt, and after a pause the continue button. Pressing continue advances the step, and the
 * after-process fades the whole dialog out and destroys it.
 */
using UnityEngine;
using System;
using DG.Tweening;
using RalbeVex.Public;


public class PotCoverTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup continue1;
    private Sequence s1s;
    private Sequence s1e;
  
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

        BattleScreen battle = screen as BattleScreen;

        if (battle != null)
        {
            for (int i = 0; i < battle.defaultLetterPosMatPos.Count; i++)
            {
                // Each default letter position indexes into cellButtons. Cells without a pot cover
                // in their children are skipped.
                ToBeWipedBtnBehaviour btnbhv = battle.cellLayout.cellButtons[battle.defaultLetterPosMatPos[i]];
                PotCoverMachine potcover = btnbhv.GetComponentInChildren<PotCoverMachine>();
                if (potcover != null)
                {
                    AY_TutorialMark mark = btnbhv.gameObject.GetAddComponent<AY_TutorialMark>();
                    // The Contains check keeps each mark in currentTarget only once, even if
                    // SetMyTargets runs more than once.
                    if (!currentTarget.Contains(mark))
                    {
                        currentTarget.Add(mark);
                    }
                }
            }                   
        }

    }

    private void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();


        // Timeline: the mask fades in over 0–0.3 s, and prompt1 fades and grows from 85% scale
        // over 0.5–0.8 s. After a 1.5 s pause, continue1 appears over 2.3–2.6 s, so the button
        // shows well after the prompt.
        s1s.Append(maskCG.DOFade(1f, 0.3f).OnStart(() =>{
            wholeCanvasGroup.alpha = 1;
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
        })).AppendInterval(0.2f).Append(prompt1.DOFade(1f, 0.3f).OnStart(() =>
        {
            prompt1.gameObject.SetActive(true);
            prompt1.alpha = 0;
            prompt1.transform.localScale = Vector3.one *0.85f;   
            
            prompt1.transform.DOScale(Vector3.one, 0.3f);
        })).AppendInterval(1.5f).Append(continue1.DOFade(1f, 0.3f).OnStart(() =>
        {
            continue1.alpha = 0;
            continue1.transform.localScale = Vector3.one *0.85f;   
            
            continue1.transform.DOScale(Vector3.one, 0.3f);
            continue1.gameObject.SetActive(true);
        }));


        // Forces the whole group to alpha 1, fades it to 0 over 0.3 s, and then destroys the
        // tutorial object.
        s1e.Append(wholeCanvasGroup.DOFade(0f, 0.3f).OnStart(()=>
        {
            wholeCanvasGroup.alpha = 1;
            gameObject.SetActive(true);
        })).OnComplete(() =>
        {
            Destroy(gameObject);
                       
        });

    }
}
