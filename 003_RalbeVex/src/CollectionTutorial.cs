/*
 * Runs a one-step tutorial that dims the battle screen, fades in a prompt and then a continue
 * button, and highlights certain cells. OnInit hides and zeroes the prompt parts and builds two
 * DOTween sequences. Step 0 plays the intro sequence. Its after-process plays the outro, which
 * fades the whole tutorial out and destroys it. SetMyTargets collects the cells to mark from the
 * BattleScreen state.
 */
using SYVORIX.UIFrame;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开始时的教学面板
/// </summary>
public class CollectionTutorial : BaseTutorialDialog
{

    public CanvasGroup prompt1;
    public CanvasGroup continue1;

    Sequence s1s, s1e;


    public override void OnInit()
    {
        base.OnInit();
        prompt1.gameObject.SetActive(false);

        continue1.gameObject.SetActive(false);

        prompt1.alpha = 0f;

        continue1.alpha = 0f;

        maskCG.alpha = 0f;
        InitSequence();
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

    public override void SetMyTargets()
    {
        base.SetMyTargets();
        BattleScreen battleScreen = screen as BattleScreen;
        if (battleScreen != null)
        {
            // Only cells at the default letter positions whose collection object name appears in
            // the player's collection list get a tutorial mark. The Contains check keeps each mark
            // from being added twice.
            for (int i = 0; i < battleScreen.defaultLetterPosMatPos.Count; i++)
            {
                ToBeWipedBtnBehaviour toBeWiped = battleScreen.cellLayout.cellButtons[battleScreen.defaultLetterPosMatPos[i]];
                if (battleScreen.player.allCollectionObjects.Contains(toBeWiped.collectionObject.name))
                {
                    AY_TutorialMark item = toBeWiped.gameObject.GetAddComponent<AY_TutorialMark>();
                    if (!currentTarget.Contains(item))
                    {
                        currentTarget.Add(item);
                    }
                }
            }
        }
    }

    private void InitSequence()
    {
        // The intro timeline runs 0.3 s for the mask fade, 0.2 s of pause, 0.3 s for the prompt
        // fade with its scale from 0.85, 1.5 s of pause, and 0.3 s for the continue fade. That is
        // about 2.6 s in total.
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
        .Append(prompt1.DOFade(1f, 0.3f).OnStart(() =>
        {
            prompt1.gameObject.SetActive(true);
            // Alpha is reset when the tween starts, so the fade always runs from fully
            // transparent.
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
            // Destroying the tutorial when the outro ends removes it, so it does not stay hidden
            // under the screen.
            Destroy(gameObject);
        });
    }
}
