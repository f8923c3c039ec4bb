/*
 * Runs a two-step battle tutorial for the magic prop, driven by the base tutorial dialog's step
 * callbacks. OnInit hides the prompts and pointer and builds four DOTween sequences, an intro and
 * an outro for each step. In step 0, if the player holds no magic item, the code fills magic
 * energy and enables the golden button, then shows the mask, pointer and first prompt. Clicking
 * magic advances the step: its outro fades the first prompt and moves straight on to step 1, which
 * shows the second prompt. After a magic is selected, the step 1 outro fades the whole dialog and
 * destroys it.
 */
using UnityEngine;
using DG.Tweening;
using RalbeVex.Public;

public class MagicTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup prompt2;
    public CanvasGroup pointer;
    private Sequence s1s;
    private Sequence s1e;
    private Sequence s2s;
    private Sequence s2e;

    public override void OnInit()
    {
        base.OnInit();

        prompt1.gameObject.SetActive(false);
        prompt2.gameObject.SetActive(false);
        pointer.gameObject.SetActive(false);

        prompt1.alpha = 0;
        prompt2.alpha = 0;
        maskCG.alpha = 0; 

        mask.SetActive(false);

        // Sequences are built once here and are only played later by DoWorkIndex and
        // DoAfterProcess, so OnInit has to run before any step starts.
        InitSequence();
        pointer.alpha = 0;
    }

    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);

        if(currentProcessInit)
            return;

        if (index == 0)
        {  
            BattleScreen battle = screen as BattleScreen;
            // With no magic item, energy is topped up to the full configured value and the golden
            // button is enabled, so the step's click target is usable. With one or more items,
            // nothing is given.
            if (AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_MAGIC) <= 0)
            {
                battle.player.AddMagicEnergy(PersistentConfigData.MagicFullEnergy, DataChangeType.eByTutoiral);
                battle.SetButtonState(battle.golden, ButtonState.enabled);
            }
            
            s1s.PlayForward();
        }
        if (index == 1)
        {
            s2s.PlayForward();
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        if (type == TutorialEventType.eClickMagic)
        {
            Continue();
        }
        if (type == TutorialEventType.eAfterSelectMagic)
        {
            Continue();
        }
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);

        if (index == 0)
        {
            // Fades out prompt1 and the pointer together. The sequence's OnComplete hides both and
            // clears stopped, which DealGameObject had raised.
            s1e.PlayForward();

            // Moves on to step 1 right away without waiting for the fade to finish, so both can
            // run at the same time.
            ContinueToWork();
        }
        if (index == 1)
        {
            gameObject.SetActive(true);
            s2e.PlayForward();

        }
    }

    /// <summary>
    /// Replaces the base handling with a single flag. stopped stays true until the s1e outro
    /// completes.
    /// </summary>
    protected override void DealGameObject()
    {
        stopped = true;
    }

    private void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();

        s2s = DOTween.Sequence();
        s2e = DOTween.Sequence();


        // Step 0 timeline: the mask fades in over 0–0.3 s, then after a 0.2 s gap the pointer
        // fades in over 0.5–0.8 s, then after another 0.2 s gap prompt1 fades in over 1.0–1.3 s.
        // Each OnStart activates its object before its fade runs.
        s1s.Append(maskCG.DOFade(1f,0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1;
            this.gameObject.SetActive(true);
            mask.SetActive(true);
        })).AppendInterval(0.2f).Append(pointer.DOFade(1f, 0.3f).OnStart(() =>
            {
                pointer.gameObject.SetActive(true);
                // The pointer starts at 85% scale and grows to full size over the same 0.3 s as
                // its fade, so it pops in as it appears.
                pointer.transform.localScale = Vector3.one *0.85f;   

                pointer.transform.DOScale(Vector3.one, 0.3f);
            })
            ).AppendInterval(0.2f).Append(prompt1.DOFade(1f,0.3f).OnStart(()=>
            {
                prompt1.gameObject.SetActive(true);
                prompt1.alpha = 0;
                prompt1.transform.localScale = Vector3.one *0.85f;   

                prompt1.transform.DOScale(Vector3.one, 0.3f);
            }));

        s1e.Append(prompt1.DOFade(0f, 0.3f).OnStart(()=>
        {
            pointer.DOFade(0f,0.3f);
        })).OnComplete(() =>
        {
            prompt1.gameObject.SetActive(false);
            pointer.gameObject.SetActive(false);

            pointer.alpha = 0;
            stopped = false;


        });


        s2s.Append(prompt2.DOFade(1f, 0.3f).OnStart(() =>
        {
            prompt2.gameObject.SetActive(true);
            prompt2.alpha = 0;
            prompt2.transform.localScale = Vector3.one *0.85f;   

            prompt2.transform.DOScale(Vector3.one, 0.3f);
        }));

        // The step 1 outro forces the whole group back to alpha 1, fades it to 0 over 0.3 s, and
        // then destroys the tutorial object.
        s2e.Append(wholeCanvasGroup.DOFade(0f, 0.3f).OnStart(()=> 
        {
            wholeCanvasGroup.alpha = 1;
            this.gameObject.SetActive(true);
        })).OnComplete(() => 
        {
            Destroy(this.gameObject);
        });

    }
}
