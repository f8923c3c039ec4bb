/*
 * Castle-tap tutorial step that plays its view animation's "init" during setup and "enter" when
 * work starts. The continue button plays "exit" and continues once that timeline has run, or
 * continues at once if no AY_ViewAnim is attached.
 */
using System;
using SYVORIX.UIFrame;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Random = UnityEngine.Random;

public class TapCastleTutorial : BaseTutorialDialog
{

    private AY_ViewAnim viewAnim;

    protected override void InitPropt()
    {
        tutalName = this.name.Replace("(Clone)", string.Empty);
        base.InitPropt();
        InitAnim();
    }

    private void InitAnim()
    {
        viewAnim = GetComponent<AY_ViewAnim>();
        if (viewAnim)
        {
            viewAnim.Play("init");
        }
    }

    protected override void DoAfterProcess(int index)
    {
        base.DoAfterProcess(index);
    }

    public override void StartWork(float delay)
    {
        StartCoroutine(DoWork(delay));
        if (viewAnim)
        {
            viewAnim.Play("enter");
        }
    }

    public void OnBtnContinueClick()
    {
        if (viewAnim)
        {
            viewAnim.Play("exit");
            // The wait equals the exit timeline's duration, so Continue runs just as the exit
            // animation ends.
            float delay = viewAnim.runningInfo.timeline.duration;
            GameUtils.WaitForSecondsDo(delay, () =>
            {
                Continue();
            });
        }
        else
        {
            Continue();
        }
    }
}
