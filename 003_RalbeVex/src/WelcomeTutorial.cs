/*
 * Tutorial dialog that plays optional AY_ViewAnim clips named init, enter and exit around the base
 * tutorial flow.
 */
using UnityEngine;
using System;
using SYVORIX.UIFrame;

public class WelcomeTutorial : BaseTutorialDialog {
    private AY_ViewAnim viewAnim;
    protected override void InitPropt() {
        // Instantiated objects carry a "(Clone)" suffix, and stripping it turns "Foo(Clone)" into
        // "Foo" before base.InitPropt runs.
        tutalName = name.Replace("(Clone)", string.Empty);
        base.InitPropt();

        this.InitAnim();
    }
    private void InitAnim() {
        viewAnim = GetComponent<AY_ViewAnim>();
        if (viewAnim) {
            viewAnim.Play("init");
        }
    }

    protected override void DoAfterProcess(int index) {
        base.DoAfterProcess(index);
    }
    public override void StartWork(float delay) {
        StartCoroutine(DoWork(delay));
        if (viewAnim) {
            viewAnim.Play("enter");
        }
    }
    public void OnBtnContinueClick() {
        if (viewAnim) {
            viewAnim.Play("exit");
            // Continue waits for the exit clip's timeline duration, so the exit animation finishes
            // first.
            float time = viewAnim.runningInfo.timeline.duration;
            GameUtils.WaitForSecondsDo(time, () => {
                this.Continue();
            });
        } else {
            this.Continue();
        }
    }

}
