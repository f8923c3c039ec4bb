/*
 * Star-chest tutorial step that tells the player how many stars open the chest and runs its view
 * animation through init, enter and exit. On Continue it enables the star chest button on the home
 * screen, if one exists.
 */
using System;
using SYVORIX.UIFrame;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Random = UnityEngine.Random;

public class StarChestTutorial : BaseTutorialDialog
{

    public TextMeshProUGUI infoText;
    private AY_ViewAnim viewAnim;

    protected override void InitPropt()
    {
        tutalName = this.name.Replace("(Clone)", string.Empty);
        base.InitPropt();
        int star = 0;
        int need = 0;
        // Only need is shown; with need = 30 the text reads "Collect 30 stars to open", with "the
        // Star Chest!" on a second line.
        LevelsDataMngr.Instance.GetNeedStarCount(out star, out need);
        infoText.text = string.Format("Collect {0} stars to open\nthe Star Chest!", need.ToString());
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
            // Continue waits for the exit timeline's duration so the exit animation finishes
            // first; without AY_ViewAnim it runs at once.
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

    public override void Continue()
    {
        base.Continue();
        var screen = FindObjectOfType<HomeScreen>();
        if (screen)
        {
            screen.EnableStarChestBtn();
        }
    }

}
