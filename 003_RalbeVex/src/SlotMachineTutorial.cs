/*
 * Step 0 activates the tutorial and plays a fade-in of the mask, pointer and prompt. A target
 * click or the Android back button advances it, and the after-step fades everything out and
 * destroys the object. It starts inactive and becomes visible only through DoWorkIndex or the
 * start sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineTutorial : BaseTutorialDialog
{
    public CanvasGroup pointer;

    private Sequence s1s;//start
    private Sequence s1e;//end
    private bool seqInit;

    public CanvasGroup prompt1;
    public CanvasGroup continue1;

    public override void OnInit()
    {
        base.OnInit();
        gameObject.SetActive(false);
        pointer.alpha = 0f;
        pointer.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
        maskCG.alpha = 0f;

        InitSequence();
        prompt1.alpha = 0f;
        // The prompt starts at 0.85 scale so the start sequence's DOScale can grow it to 1.
        prompt1.transform.localScale = Vector3.one * 0.85f;
        prompt1.gameObject.SetActive(false);
    }

    private void InitSequence()
    {
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();

        s1s.Append(maskCG.DOFade(1f, 0.3f).OnStart(() =>
        {
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
            wholeCanvasGroup.alpha = 1f;
        })).AppendInterval(0.2f).Append(pointer.DOFade(1f, 0.3f).OnStart(() =>
        {
            if (pointer != null)
            {
                pointer.gameObject.SetActive(true);
            }
        })).AppendInterval(0.2f).Append(prompt1.DOFade(1f, 0.3f).OnStart(() =>
        {
            prompt1.gameObject.SetActive(true);
            prompt1.transform.DOScale(1f, 0.3f);
        }));

        // If the player advances before the fade-in ends, the start sequence is killed without
        // completing, so none of its remaining steps run during the 0.3-second fade-out that ends
        // in Destroy.
        s1e.Append(wholeCanvasGroup.DOFade(0f, 0.3f).OnStart(() =>
        {
            if (s1s.IsPlaying())
            {
                s1s.Kill(false);
            }
        })).OnComplete(() =>
        {
            Destroy(gameObject);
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
        // The Android back button advances the tutorial exactly like a click on the target.
        if (type == TutorialEventType.eClickTarget || type == TutorialEventType.eOnAndroidBackClick)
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
