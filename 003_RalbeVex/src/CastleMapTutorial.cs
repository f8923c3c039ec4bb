/*
 * Runs the castle map tutorial with an optional AY_ViewAnim, playing init on setup, enter when
 * work starts and exit on continue. Continuing returns the marked castle item to its earlier layer
 * through CastlesMapDialog and calls the base Continue. When an animation exists, this waits for
 * the exit timeline's duration first.
 */
using System;
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class CastleMapTutorial: BaseTutorialDialog
{
    AY_ViewAnim viewAnim;

    public CastleMapTutorial()
    {

    }

    protected override void InitPropt()
    {
        // The tutorial name is the instance name without the "(Clone)" suffix that Instantiate
        // adds, set before the base setup runs.
        tutalName = name.Replace("(Clone)", string.Empty);
        base.InitPropt();
        InitAnim();
    }

    void PopBackTrans()
    {
        var castleMapScreen = GameObject.FindObjectOfType<CastlesMapDialog>();
        castleMapScreen.PopBackMarkTrans();
    }

    void InitAnim()
    {
        viewAnim = GetComponent<AY_ViewAnim>();
        if (viewAnim)
            viewAnim.Play("init");
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);
    }

    public override void StartWork(float delay)
    {
        StartCoroutine(DoWork(delay));
        if (viewAnim)
            viewAnim.Play("enter");
    }

    public void OnBtnContinueClick()
    {
        if (viewAnim)
        {
            viewAnim.Play("exit");
            var duration = viewAnim.runningInfo.timeline.duration;
            GameUtils.WaitForSecondsDo(duration, () => {
                PopBackTrans();
                Continue();
            });
        }
        else
        {
            PopBackTrans();
            Continue();
        }
    }
}
