/*
 * Runs a one-step tutorial for the daily-reward panel: a mask fades in, then a prompt. Any mouse
 * or touch press advances it. The outro fades the whole tutorial out and destroys it. OnInit
 * deactivates the object, and Unity does not call Update on inactive objects, so presses are only
 * checked after DoWorkIndex activates it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardTutorial : BaseTutorialDialog
{

    public CanvasGroup prompt1;

    Sequence s1s, s1e;

    bool seqInit;

    public override void OnInit()
    {
        base.OnInit();
        gameObject.SetActive(false);

        prompt1.alpha = 0f;

        prompt1.gameObject.SetActive(false);

        mask.gameObject.SetActive(false);

        maskCG.alpha = 0f;
        InitSequence();
    }

    private void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();
        //s1s
        s1s.Append(maskCG.DOFade(1f, 0.3f).OnStart(() =>
           {
               gameObject.SetActive(true);
               mask.gameObject.SetActive(true);
               wholeCanvasGroup.alpha = 1f;
           }))
            .AppendInterval(0.2f)
            .Append(prompt1.DOFade(1f, 0.3f).OnStart(() =>
               {
                   if (prompt1 != null)
                   {
                       prompt1.gameObject.SetActive(true);
                   }
               }));
        //s1e
        s1e.Append(wholeCanvasGroup.DOFade(0f, 0.3f).OnStart(() =>
        {
            // Stops the intro if the player taps before it finishes, so the two fades do not run
            // on the same objects at once.
            if (s1s.IsPlaying())
            {
                s1s.Kill();
            }
        })).OnComplete(() =>
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        });
        seqInit = true;
    }

    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);
        switch (index)
        {
            case 0:
                gameObject.SetActive(true);
                s1s.PlayForward();
                break;
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        if (type == TutorialEventType.eFingerDown)
        {
            Continue();
        }
    }

    private void Update()
    {
        // Mouse button 0 also covers a single touch. Each press becomes an eFingerDown event, and
        // that event calls Continue.
        if (Input.GetMouseButtonDown(0))
        {
            CheckTutialEvent(TutorialEventType.eFingerDown);
        }
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);
        switch (index)
        {
            case 0:
                gameObject.SetActive(true);
                s1e.PlayForward();
                break;
        }
    }
}
