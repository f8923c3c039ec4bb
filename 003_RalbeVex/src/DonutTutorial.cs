/*
 * Runs a one-step tutorial that dims the screen and shows, in turn, a pointer, a prompt and a
 * continue button. OnInit hides and zeroes these parts and builds an intro and an outro sequence.
 * Step 0 plays the intro. Either the continue button or an eClickShuffle tutorial event calls
 * Continue. The after-process for step 0 plays the outro, which fades everything out and destroys
 * the tutorial.
 */
using SYVORIX.UIFrame;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DonutTutorial : BaseTutorialDialog
{

    public CanvasGroup prompt1;
    public CanvasGroup pointer;
    public CanvasGroup continue1;

    Sequence s1s, s1e;


    public override void OnInit()
    {
        base.OnInit();
        prompt1.gameObject.SetActive(false);

        continue1.gameObject.SetActive(false);

        pointer.gameObject.SetActive(false);

        prompt1.alpha = 0f;

        continue1.alpha = 0f;

        maskCG.alpha = 0f;
        InitSequence();

        pointer.alpha = 0f;
    }



    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);
        switch (index)
        {

            case 0:
                s1s.PlayForward();
                break;
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        switch (type)
        {
            // Other event types are passed to the base class only and do not advance the tutorial.
            case TutorialEventType.eClickShuffle:
                Continue();
                break;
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

    public void OnBtnContinueClick()
    {
        Continue();
    }
    private void InitSequence()
    {
        // The intro timeline runs 0.3 s for the mask, 0.2 s of pause, 0.3 s for the pointer, 0.2 s
        // of pause, 0.3 s for the prompt, 1.5 s of pause, and 0.3 s for the continue button. That
        // is about 3.1 s in total.
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();
        //s1s
        s1s
        .Append(maskCG.DOFade(1f, 0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1f;
            //维持底层界面原样
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
        }))

        .AppendInterval(0.2f)

        .Append(pointer.DOFade(1f, 0.3f).OnStart(() =>
        {
            // The pointer grows from 0.85 to full scale while it fades in.
            pointer.gameObject.SetActive(true);
            pointer.transform.localScale = Vector3.one * 0.85f;
            pointer.transform.DOScale(1f, 0.3f);
        }))
        .AppendInterval(0.2f)
        .Append(prompt1.DOFade(1f, 0.3f).OnStart(() =>
        {
            prompt1.gameObject.SetActive(true);
            prompt1.alpha = 0f;
            prompt1.transform.localScale = Vector3.one * 0.85f;
            prompt1.transform.DOScale(1f, 0.3f);
        }))
        .AppendInterval(1.5f)
        .Append(continue1.DOFade(1f, 0.3f).OnStart(() =>
        {
            continue1.alpha = 0f;
            continue1.transform.localScale = Vector3.one * 0.85f;
            continue1.transform.DOScale(1f, 0.3f);
            continue1.gameObject.SetActive(true);
        }));
        //s1e
        s1e.Append(wholeCanvasGroup.DOFade(0f, 0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1f;
            gameObject.SetActive(true);
        }))
        .OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
