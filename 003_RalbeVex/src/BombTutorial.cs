/*
 * Drives a three-step bomb tutorial on the battle screen, with four sequences built once in OnInit
 * and replayed with PlayForward. Step 0 finishes at once. Step 1 disables the cherry bomb button,
 * records the bomb as unlocked and plays s1s; when the bomb energy event arrives, its after-step
 * fills the bomb energy and fades the overlay out through s1e. Step 2 plays s2s and ends on a
 * bomb-over or bomb-click event, fading out through s2e, which also destroys the object.
 */
using RalbeVex.Public;
using UnityEngine;
using DG.Tweening;

public class BombTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup prompt2;
    public CanvasGroup pointer;

    public CanvasGroup continue1;
    public CanvasGroup continue2;

    private Sequence s1s;
    private Sequence s1e;
    private Sequence s2s;
    private Sequence s2e;
    
    /// <summary>
    /// Puts every prompt, the pointer and both continue buttons into their pre-animation state:
    /// invisible, inactive and scaled to 0.85, so the sequences can grow them to 1.
    /// </summary>
    protected override void InitPropt()
    {
        base.InitPropt();
        
        prompt1.alpha = 0;
        prompt1.transform.localScale = Vector3.one * 0.85f;
        prompt1.gameObject.SetActive(false);
        
        prompt2.alpha = 0;
        prompt2.transform.localScale = Vector3.one * 0.85f;
        prompt2.gameObject.SetActive(false);
        
        pointer.alpha = 0;
        pointer.transform.localScale = Vector3.one * 0.85f;
        pointer.gameObject.SetActive(false);

        continue1.transform.localScale = Vector3.one * 0.85f;
        continue2.transform.localScale = Vector3.one * 0.85f;

        continue1.alpha = 0;
        continue2.alpha = 0;
        continue1.gameObject.SetActive(false);
        continue2.gameObject.SetActive(false);
    }

    public override void OnInit()
    {
        base.OnInit();
        InitSequence();
    }

    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);
        if (currentProcessInit) return;
        
        if (index == 0)
        {
            // Step 0 has no visuals, so it is marked done and its after-step, which adds nothing
            // beyond the base call, runs right away.
            processStates[index] = true;
            DoAfterProcess(index);
        }
        if(index == 1)
        {
            (screen as BattleScreen).SetButtonState((screen as BattleScreen).cherryBomb,ButtonState.disabled);
            
            // Stores the unlock flag under the eBombUnlocked key as the string "1" before the
            // intro plays.
            PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eBombUnlocked.ToString(), "1", true, true);
            s1s.PlayForward();
        }
        if(index == 2)
        {
            s2s.PlayForward();
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        
        // Each event only counts while its matching step is current. Step 1 moves on with
        // ContinueToWork alone, while step 2 calls Continue before ContinueToWork.
        if (type == TutorialEventType.eAddBombEnergy && currentProcessIndex == 1)
        {
            ContinueToWork();
        }
        
        if (type == TutorialEventType.eAddBombOver && currentProcessIndex == 2)
        {
            Continue();
            ContinueToWork();
        }

        if (type == TutorialEventType.eClickBomb && currentProcessIndex == 2)
        {
            Continue();
            ContinueToWork();
        }
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);
        // The step 1 branch tops the bomb up to PersistentConfigData.BombFullEnergy, tagged as a
        // tutorial change, before fading the overlay out; step 2 only fades out.
        if (index == 0)
        {
            
        }
        else if (index == 1)
        {
            (screen as BattleScreen).AddBombDirectly(PersistentConfigData.BombFullEnergy, DataChangeType.eByTutoiral);
            gameObject.SetActive(true);
            s1e.PlayForward();
        }
        else if (index == 2)
        {
            gameObject.SetActive(true);
            s2e.PlayForward();
        }
    }

    public void OnBtnContinueClick()
    {
        Continue();
    }

    void InitSequence()
    {
        s1s = DOTween.Sequence();
        // This OnStart is attached to the whole sequence, so the mask is reset to alpha 0 and the
        // dialog activated just before the 0.3 s mask fade begins.
        s1s.Append(maskCG.DOFade(1, 0.3f)).OnStart(()=>
        {
            maskCG.alpha = 0;
            wholeCanvasGroup.alpha = 1;
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
        });
        s1s.AppendInterval(0.2f).Append(pointer.DOFade(1, 0.3f).OnStart(()=>
        {
            pointer.alpha = 0;
            pointer.transform.localScale = Vector3.one * 0.85f;
            pointer.transform.DOScale(1, 0.3f);
            pointer.gameObject.SetActive(true);
        }));
        s1s.AppendInterval(0.2f).Append(prompt1.DOFade(1, 0.3f).OnStart(()=>
        {
            prompt1.transform.DOScale(1, 0.3f);
            prompt1.gameObject.SetActive(true);
        }));
        // Timeline: mask 0–0.3 s, pointer 0.5–0.8 s, prompt1 1.0–1.3 s, then a 1.5 s wait, so
        // continue1 fades in from 2.8 s to 3.1 s.
        s1s.AppendInterval(1.5f).Append(continue1.DOFade(1, 0.3f).OnStart(() =>
        {
            continue1.gameObject.SetActive(true);
            continue1.alpha = 0;
            continue1.transform.localScale = Vector3.one * 0.85f;
            continue1.transform.DOScale(1, 0.3f);
        }));

        s1e = DOTween.Sequence();
        // Turning ignoreParentGroups off makes continue1 take its parent groups' alpha again, so
        // it fades out along with them.
        s1e.Append(wholeCanvasGroup.DOFade(0, 0.3f).OnStart(()=>continue1.ignoreParentGroups=false));
        s1e.OnComplete(() =>
        {
            // Hides the overlay and the step-1 elements but keeps the object alive, because step 2
            // reuses it.
            gameObject.SetActive(false);
            if (mask != null)
            {
                mask.gameObject.SetActive(false);
            }
            prompt1.gameObject.SetActive(false);
            pointer.gameObject.SetActive(false);
        });

        s2s = DOTween.Sequence();
        s2s.Append(maskCG.DOFade(1, 0.3f)).OnStart(()=>
        {
            maskCG.alpha = 0;
            maskCG.gameObject.SetActive(true);
            wholeCanvasGroup.alpha = 1;
        });
        s2s.AppendInterval(0.2f).Append(pointer.DOFade(1, 0.3f).OnStart(()=>
        {
            pointer.alpha = 0;
            pointer.gameObject.SetActive(true);
            pointer.transform.localScale = Vector3.one * 0.85f;
            pointer.transform.DOScale(1, 0.3f);
        }));
        s2s.AppendInterval(0.2f).Append(prompt2.DOFade(1, 0.3f).OnStart(()=>
        {
            prompt2.alpha = 0;
            prompt2.transform.DOScale(1, 0.3f);
            prompt2.gameObject.SetActive(true);
        }));
        s2s.AppendInterval(1.5f).Append(continue2.DOFade(1, 0.3f).OnStart(()=>
        {
            continue2.gameObject.SetActive(true);
            continue2.transform.DOScale(1, 0.3f);
        }));
        
        s2e = DOTween.Sequence();
        s2e.Append(wholeCanvasGroup.DOFade(0,0.3f).OnStart(()=>
        {
            // Kill(false) stops the step-2 intro without completing it if the player acts before
            // the continue button has finished appearing.
            if(s2s.IsPlaying())
                s2s.Kill(false);
            continue2.ignoreParentGroups=false;

        }));
        s2e.OnComplete(()=>
        {
            gameObject.SetActive(false);
            if (mask != null)
            {
                mask.gameObject.SetActive(false);
            }
            prompt2.gameObject.SetActive(false);
            // Unlike s1e, this completion destroys the tutorial object, ending the tutorial after
            // step 2.
            DestroyObject(gameObject);
        });
    }
}
