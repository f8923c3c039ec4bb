/*
 * Shows a single-step build tutorial overlay in which the mask, a pointer, a prompt and a continue
 * button fade in one after another when step 0 starts. The step is finished either by the continue
 * button or by an eClickShuffle tutorial event, both of which call the base Continue.
 * DoAfterProcess for step 0 then plays the exit fade, which destroys the GameObject. The two
 * tweens are built once in OnInit after every part is hidden.
 */
using System.Linq;
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class BuildTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup pointer;
    public CanvasGroup continue1;

    Sequence s1s;
    Sequence s1e;

    public BuildTutorial()
    {

    }

    /// <summary>
    /// Hides every part and zeroes the alphas so the overlay stays invisible until step 0 plays
    /// s1s.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        prompt1.gameObject.SetActive(false);
        continue1.gameObject.SetActive(false);
        pointer.gameObject.SetActive(false);

        prompt1.alpha = 0;
        continue1.alpha = 0;
        maskCG.alpha = 0;
        InitSequence();
        pointer.alpha = 0;
    }

    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);

        if(index == 0)
        {
            s1s.PlayForward();
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        // Clicking shuffle completes the tutorial the same way as the continue button.
        if (type == TutorialEventType.eClickShuffle)
            Continue();
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);
        // Reactivates the object before the exit fade; the sequence's completion callback destroys
        // it.
        if(index == 0)
        { 
            gameObject.SetActive(true);
            s1e.PlayForward();
        }
    }

    public void OnBtnContinueClick()
    {
        Continue();
    }

    void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();
        // Intro timeline: mask 0.3s, pause 0.2s, pointer 0.3s, pause 0.2s, prompt 0.3s, pause
        // 1.5s, continue button 0.3s. The button starts fading in at 2.8s and is fully shown at
        // 3.1s. Each element starts at 0.85 scale and grows to 1 alongside its fade.
        s1s.Append(maskCG.DOFade(1, 0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1;
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
        })).AppendInterval(0.2f)
            .Append(pointer.DOFade(1, 0.3f).OnStart(()=> {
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
            })).AppendInterval(1.5f)
            .Append(continue1.DOFade(1, 0.3f).OnStart(() =>
            {
                continue1.alpha = 0;
                continue1.transform.localScale = Vector3.one * 0.85f;
                continue1.transform.DOScale(1, 0.3f);
                continue1.gameObject.SetActive(true);
            }));

        // Exit timeline: resets the whole canvas to full opacity, fades it to 0 over 0.3s and
        // destroys the tutorial GameObject on completion.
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
