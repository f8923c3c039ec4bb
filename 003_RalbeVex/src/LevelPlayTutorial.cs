/*
 * Wraps the base tutorial flow with AY_ViewAnim clips named init, enter and exit when that
 * component exists. On continue it waits for the exit timeline's duration before calling Continue,
 * and without the component it continues at once.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine.UI;
using TMPro;
using SelbeRix.App;

public class LevelPlayTutorial : BaseTutorialDialog
    {

    AY_ViewAnim viewAnim;

    protected override void InitPropt()
    {
        // tutalName is set before base.InitPropt runs, without the clone suffix.
        tutalName = name.Replace("(Clone)", string.Empty);
        base.InitPropt();
        InitAnim();
    }

    void InitAnim()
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
            // Read just after Play, e.g. a 0.5s exit delays Continue by 0.5s.
            float time = viewAnim.runningInfo.timeline.duration;
            
            GameUtils.WaitForSecondsDo(time, () =>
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
