/*
 * Guides the player to press Shuffle. Step 0 fades in a mask, a pointer and a prompt. The shuffle
 * click event advances the tutorial, and the after-step fades the whole tutorial out and destroys
 * it. Both DOTween sequences are built once in OnInit and only played forward later.
 */
using RalbeVex.Public;
using DG.Tweening;
using UnityEngine;

public class ShuffleTutorial : BaseTutorialDialog
{
    public CanvasGroup prompt1;
    public CanvasGroup pointer;
    public CanvasGroup continue1;

    private Sequence s1s;//start
    private Sequence s1e;//end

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

    /// <summary>
    /// Returns early while currentProcessInit is set. If the player has no shuffle boosters,
    /// shuffle energy is filled to ShuffleFullEnergy and the button is enabled, so the click the
    /// tutorial waits for can happen.
    /// </summary>
    protected override void DoWorkIndex(int index)
    {
        base.DoWorkIndex(index);
        if (currentProcessInit)
        {
            return;
        }
        if (index == 0)
        {
            BattleScreen battleScreen = screen as BattleScreen;
            if(AY_ItemMgr.GetItemCount("booster_shuffle") <=0)
            {
                battleScreen.player.AddShuffleEnergy(PersistentConfigData.ShuffleFullEnergy, DataChangeType.eByTutoiral, null);
                battleScreen.SetButtonState(battleScreen.shuffle, ButtonState.enabled);
            }

            s1s.PlayForward();
        }
    }

    public override void CheckTutialEvent(TutorialEventType type)
    {
        base.CheckTutialEvent(type);
        if (type == TutorialEventType.eClickShuffle)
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

    private void InitSequence()
    {
        // Start timing: mask fade 0.3 s, pause 0.2 s, pointer fade with scale 0.85 to 1 over 0.3
        // s, pause 0.2 s, then prompt fade and scale over 0.3 s, 1.3 s in all.
        s1s = DOTween.Sequence();
        s1e = DOTween.Sequence();

        s1s.Append(maskCG.DOFade(1f, 0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1f;
            gameObject.SetActive(true);
            mask.gameObject.SetActive(true);
        })).AppendInterval(0.2f).Append(pointer.DOFade(1f, 0.3f).OnStart(() =>
        {
            pointer.gameObject.SetActive(true);
            pointer.transform.localScale = Vector3.one * 0.85f;
            pointer.transform.DOScale(1f, 0.3f);
        })).AppendInterval(0.2f).Append(prompt1.DOFade(1f, 0.3f).OnStart(()=>
        {
            prompt1.gameObject.SetActive(true);
            prompt1.alpha = 0f;
            prompt1.transform.localScale = Vector3.one * 0.85f;
            prompt1.transform.DOScale(1f, 0.3f);
        }));
            

        // The end sequence fades the whole group from 1 to 0 over 0.3 seconds, then destroys the
        // tutorial object.
        s1e.Append(wholeCanvasGroup.DOFade(0f, 0.3f).OnStart(() =>
        {
            wholeCanvasGroup.alpha = 1f;
            gameObject.SetActive(true);
        })).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
