/*
 * Tutorial step driven by its view animation: "init" plays at setup, "enter" when work starts and
 * "exit" on the continue button. The tutorial continues only after the exit timeline's duration
 * has passed, or at once when no AY_ViewAnim is attached.
 */
using System;
using SYVORIX.UIFrame;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Random = UnityEngine.Random;

public class StarChestOpenTutorial : BaseTutorialDialog
{

    private AY_ViewAnim viewAnim;

    protected override void InitPropt()
    {
        // Unity appends "(Clone)" to instantiated copies, so "StarChestOpenTutorial(Clone)"
        // becomes "StarChestOpenTutorial".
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
