/*
 * Drives a two-step bubble tutorial overlay on top of BaseTutorialDialog. Step 0 completes at
 * once. Step 1 plays an intro tween that fades in the mask, then a prompt, then a continue button.
 * Steps move through the DoWorkIndex and DoAfterProcess overrides of the base class. An
 * eBubbleAdded tutorial event resumes work only while this object is inactive. Both tweens are
 * built once in OnInit and started with PlayForward, and the exit tween destroys the dialog's
 * GameObject when it finishes.
 */
using System.Linq;
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class BubbleTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup continue1;

    Sequence s1s;
    Sequence s1e;

    public BubbleTutorial()
    {

    }

    /// <summary>
    /// Every part starts hidden and transparent, so only the intro sequence's OnStart callbacks
    /// make the overlay visible.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        InitSequence();
        prompt1.gameObject.SetActive(false);
        continue1.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
        wholeCanvasGroup.alpha = 0;
        maskCG.alpha = 0;
    }

    void InitSequence()
    {
        // Intro timeline: mask fade 0.5s, pause 0.2s, prompt fade-and-scale 0.3s, pause 1.5s, then
        // the continue button, which starts appearing at 2.5s and is fully shown at 2.8s. Each
        // OnStart resets alpha or scale just before its fade begins.
        s1s = DOTween.Sequence()
            .Append(maskCG.DOFade(1, 0.5f).OnStart(() =>
            {
                mask.gameObject.SetActive(true);
                gameObject.SetActive(true);      
                maskCG.alpha = 0;
                wholeCanvasGroup.alpha = 1;
            })).AppendInterval(0.2f)
            .Append(prompt1.DOFade(1, 0.3f).OnStart(() =>
            {
                prompt1.transform.localScale = Vector3.one * 0.85f;
                prompt1.alpha = 0;
                prompt1.transform.DOScale(1, 0.3f);
                prompt1.gameObject.SetActive(true);
            })).AppendInterval(1.5f)
            .Append(continue1.DOFade(1, 0.3f).OnStart(() =>
            {
                continue1.transform.localScale = Vector3.one * 0.85f;
                continue1.transform.DOScale(1, 0.3f);
                continue1.gameObject.SetActive(true);
            }));

        // Exit timeline: forces full opacity and activates the object, fades the whole canvas to 0
        // over 0.3s, then destroys the tutorial GameObject.
        s1e = DOTween.Sequence()
            .Append(wholeCanvasGroup.DOFade(0, 0.3f).OnStart(() =>
            {
                wholeCanvasGroup.alpha = 1;
                gameObject.SetActive(true);
            })).OnComplete(() =>
            {
                Destroy(gameObject);
            });
    }

    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);

        // Step 0 has no visuals: it marks itself processed and goes straight to DoAfterProcess,
        // which returns at once for index 0.
        if (index == 0)
        {
            processStates[index] = true;
            DoAfterProcess(index);
        }
        // Step 1 shows the intro; it ends when OnBtnContinueClick calls the base Continue.
        if(index == 1)
        {
            s1s.PlayForward();
        }

    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        // Only eBubbleAdded matters here; while the overlay is active the event is ignored, so a
        // bubble added during the visible step does not advance the tutorial.
        if (type == TutorialEventType.eBubbleAdded)
            if (gameObject.activeSelf)
                return;
            else
                ContinueToWork();
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);
        if (index == 0)
        {
            return;
        }
        // The object is reactivated before the exit fade so the fade runs on a visible overlay;
        // the fade's completion destroys it.
        if (index == 1)
        {
            gameObject.SetActive(true);
            s1e.PlayForward();
        }
    }

    public void OnBtnContinueClick()
    {
        Continue();
    }
}
