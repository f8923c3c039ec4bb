/*
 * Turns a random letter cell into a donut after a correct answer of at least four wiped letters,
 * but only while donuts are a collection target. DoStepsChangeWork reads BattleScreen.lastContext,
 * picks a cell with GetCanBeColored and passes it to DoColoring. DoColoring animates and, 0.6 s
 * later, changes the cell's collection and lets every BubbleMachineVer2 recheck that cell. A
 * shorter correct answer may instead show the donut hint on the tutorial level until the first
 * donut appears.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 糖果上色
/// </summary>
public class CandyColoringMachine : MachineCoverage
{
    public Animation anim;
    public GameObject effect4Skill;
    public GameObject effect4Touch;

    /// <summary>
    /// Set once the first donut is made; after that CheckShouldPopHint shows nothing.
    /// </summary>
    bool haveGotADonut = false;

    public override void OnInit()
    {
        base.OnInit();
        anim.CrossFade(AnimType.Ani_snail_wait.ToString());
    }

    public override void DoStepsChangeWork()
    {
        base.DoStepsChangeWork();
        if (!BattleScreen.instance.IsCollectionObject(MatItemType.candy_donut.ToString()))
        {
            return;
        }
        var context = BattleScreen.instance.lastContext;
        ToBeWipedBtnBehaviour target = null;
        // Wrong answers change nothing here.
        if (context.isRightAnswer)
        {
            if (context.lastWipeLetters.Length >= 4)
            {
                List<ToBeWipedBtnBehaviour> allCanBeColored = GetCanBeColored();
                // Random.Range with ints excludes its upper bound, so the index falls within a
                // non-empty list.
                int index = UnityEngine.Random.Range(0, allCanBeColored.Count);
                target = allCanBeColored[index];
                DoColoring(target);
            }
            else
            {
                CheckShouldPopHint();
            }
        }
    }

    List<ToBeWipedBtnBehaviour> GetCanBeColored()
    {
        // Three tiers: first, cells that are neither collection targets nor donuts; if none, any
        // non-donut cell; if still none, BattleScreen's letter list, returned as that same list
        // object.
        List<ToBeWipedBtnBehaviour> allCanBeColored = new List<ToBeWipedBtnBehaviour>();
        for (int i = 0; i < BattleScreen.instance.letterBtnBehaviours.Count; i++)
        {
            if (!BattleScreen.instance.IsCollectionObject(BattleScreen.instance.letterBtnBehaviours[i].collectionObject.name) && BattleScreen.instance.letterBtnBehaviours[i].collectionObject.name != MatItemType.candy_donut.ToString())
            {
                allCanBeColored.Add(BattleScreen.instance.letterBtnBehaviours[i]);
            }
        }
        if (allCanBeColored.Count == 0)
        {
            for (int i = 0; i < BattleScreen.instance.letterBtnBehaviours.Count; i++)
            {
                if (BattleScreen.instance.letterBtnBehaviours[i].collectionObject.name != MatItemType.candy_donut.ToString())
                {
                    allCanBeColored.Add(BattleScreen.instance.letterBtnBehaviours[i]);
                }
            }
        }
        if (allCanBeColored.Count == 0)
        {
            allCanBeColored = BattleScreen.instance.letterBtnBehaviours;
        }
        return allCanBeColored;
    }

    /// <summary>
    /// With flag 1 only collection targets are refused. Any other flag also refuses cells that
    /// already hold a donut, matching the first tier of GetCanBeColored.
    /// </summary>
    bool CanBeColord(ToBeWipedBtnBehaviour target, int flag = 2)
    {
        if (BattleScreen.instance.IsCollectionObject(target.collectionObject.name))
        {
            return false;
        }
        if (flag == 1)
        {
            return true;
        }
        var taragetColName = target.collectionObject.name;
        if (taragetColName == MatItemType.candy_donut.ToString())
        {
            return false;
        }
        return true;
    }

    void DoColoring(ToBeWipedBtnBehaviour target)
    {
        anim.CrossFade(AnimType.Ani_snail_skill.ToString());
        AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.snail_skill.ToString());
        allowTouch = false;
        // Board input is disabled for the 0.6 s until the donut appears. This machine's own touch
        // stays locked until the 2 s callback.
        BattleScreen.instance.SetDisable(0.6f);
        effect4Skill.gameObject.SetActive(true);
        GameUtils.WaitForSecondsDo(0.6f, () => {
            AudioHelper.PlaySound(BattleScreen.instance.viewName + "/" + OtherSound.donut_appear.ToString());
            // The cell changes at 0.6 s, and only then is it rechecked and haveGotADonut set.
            target.JustChangeCollection(MatItemType.candy_donut.ToString());
            effect4Skill.gameObject.SetActive(false);
            effect4Skill.gameObject.SetActive(false);
            AfterColoringCheck(target);
            haveGotADonut = true;
        });
        GameUtils.WaitForSecondsDo(2, () => {
            anim.CrossFade(AnimType.Ani_snail_wait.ToString());
            allowTouch = true;
        });
    }

    protected void AfterColoringCheck(ToBeWipedBtnBehaviour target)
    {
        // multiMachines
        foreach (var machine in MachineManager.instance.virtualMachines)
        {
            // Only the ID_BUBBLE_VER2 entry is used. Each of its machines checks just the newly
            // coloured cell, which now holds a donut, itself a collection target, so it can
            // qualify for a bubble.
            if (machine.Key == SimpleMchine.ID_BUBBLE_VER2) //泡泡机
            {
                if (machine.Value != null && machine.Value.Count > 0)
                {
                    for (int i = 0; i < machine.Value.Count; i++)
                    {
                        (machine.Value[i] as BubbleMachineVer2).DoVirtualMachineCheck(target);
                    }
                }
            }
        }
    }

    protected override void OnTouchMe()
    {
        base.OnTouchMe();
        //动画
        if (!allowTouch)
        {
            return;
        }
        allowTouch = false;
        anim.CrossFade(AnimType.Ani_snail_touch.ToString());
        effect4Touch.gameObject.SetActive(true);
        GameUtils.WaitForSecondsDo(1f, () => {
            anim.CrossFade(AnimType.Ani_snail_wait.ToString());
            effect4Touch.gameObject.SetActive(false);
            allowTouch = true;
        });
    }
    
    void CheckShouldPopHint()
    {
        var instance = BattleScreen.instance;
        // Shown only on the level TutorialManager lists for DonutTutorial, and only before any
        // donut was made, with this machine's transform highlighted.
        if (!haveGotADonut && instance.levelInfo.levelID == TutorialManager.instance.GetTutorialLevels(typeof(DonutTutorial).Name))
        {
            instance.myMask.DoDonutHintMask(null, null, new Transform[] { transform });
        }
    }
}
