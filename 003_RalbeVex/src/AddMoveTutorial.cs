/*
 * Runs a one-step tutorial overlay. On init it hides itself and builds an intro and an outro
 * DOTween sequence. Step 0 plays the intro (mask, then pointer), and a target click or Android
 * back press continues the tutorial. The after-step for index 0 then plays the outro, which
 * destroys the overlay and opens AddMoveWatchDialog.
 */
using RalbeVex.Public;
using DG.Tweening;
using UnityEngine;

public class AddMoveTutorial : BaseTutorialDialog
{
    public CanvasGroup pointer;

    private Sequence s1s;
    private Sequence s1e;

    private bool seqInit = false;

    public override void OnInit()
    {
        base.OnInit();
        gameObject.SetActive(false);
        pointer.alpha = 0;
        pointer.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
        maskCG.alpha = 0;

        // The sequences are built once here and replayed with PlayForward, so OnInit has to run
        // before DoWorkIndex or DoAfterProcess use s1s or s1e.
        InitSequence();
    }

    void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1s.Append(maskCG.DOFade(1, 0.3f).OnStart(()=>
        {
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
            wholeCanvasGroup.alpha = 1;
        }));
        // Intro timeline: the mask fades from 0 to 0.3 s, then a pause runs to 0.5 s, then the
        // pointer fades from 0.5 to 0.8 s.
        s1s.AppendInterval(0.2f).Append(pointer.DOFade(1, 0.3f).OnStart(()=>{if(pointer!=null)pointer.gameObject.SetActive(true);}));

        s1e = DOTween.Sequence();
        s1e.Append(wholeCanvasGroup.DOFade(0,0.3f).OnStart(()=>
        {
            // Kill(false) stops an intro that is still running without jumping it to its end, so
            // the pointer cannot keep fading in while the outro fades out.
            if(s1s.IsPlaying())
                s1s.Kill(false);
        }));
        s1e.OnComplete(()=>
        {
            if(gameObject!=null)
                GameObject.Destroy(gameObject);
            
            SYVORIX.UIFrame.AY_ViewManager.main.PopupDialogByDef("AddMoveWatchDialog",null);
        });

        seqInit = true;
    }

    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);
        if (index == 0)
        {
            gameObject.SetActive(true);
            s1s.PlayForward();
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        if (type == TutorialEventType.eClickTarget ||
            type == TutorialEventType.eOnAndroidBackClick)
        {
            Continue();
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
}
