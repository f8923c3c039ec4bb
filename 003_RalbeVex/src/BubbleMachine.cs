/*
 * Counts steps toward a bubble on the owner cell, then pops it. Each DoStepsChangeWork raises
 * ActiveCount, whose setter lights the matching statesTags. When the count reaches
 * PersistentConfigData.BubbleGenerateSpeed, the inherited IsValid setter runs OnValid, which fades
 * bubbleImg in. Going invalid, through OnTriggered or a tag, runs OnInvalid. That clears the tags
 * and fades the bubble out, and half a second later asks BattleScreen to put candies on the owner.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BubbleMachine : MachineCoverage
{
    public List<GameObject> statesTags;
    public Image bubbleImg;

    int activeCount;

    public override void DoStepsChangeWork()
    {
        // Once the count is full, further steps do nothing until the machine is cleared.
        if (ActiveCount >= PersistentConfigData.BubbleGenerateSpeed)
            return;
        base.DoStepsChangeWork();
        if (activeCount >= 0)
        {
            statesTags[ActiveCount].SetActive(true);
        }
        // With a speed of 3 the count goes 0, 1, 2, 3 over three steps, and the third step sets
        // IsValid. After a clear the count starts at -1, so the first step skips the tag above and
        // a refill takes four steps.
        ActiveCount++;
        if (ActiveCount >= PersistentConfigData.BubbleGenerateSpeed)
        {
            IsValid = true;
        }
    }

    public override void OnInit()
    {
        base.OnInit();
    }

    public override void OnLoseFailure(Hashtable args = null)
    {
        base.OnLoseFailure(args);
    }

    public int ActiveCount
    {
        get { return activeCount; }
        set
        {
            if (activeCount != value)
            {
                activeCount = value;
                UpdateActiveState();
            }
        }
    }

    void UpdateActiveState()
    {
        for (int i = 0; i < statesTags.Count; i++)
        {
            if (i < activeCount)
            {
                statesTags[i].SetActive(true);
            }
            else
            {
                statesTags[i].SetActive(false);
            }
        }
    }

    public void GenerateABubble()
    {
        bubbleImg.DOFade(1f, 0.5f);
    }

    public void RemoveBubble()
    {
        bubbleImg.DOFade(0, 0.5f);
        owner.TransformTo(ToBeWippedType.eGrabbed, null);
        GameUtils.WaitForSecondsDo(0.5f, ()=>{
            BattleScreen.instance.PutCandysOnTheseLetters(new List<ToBeWipedBtnBehaviour>() { owner });
        });
    }

    protected override void OnValid()
    {
        base.OnValid();
        for (int i = 0; i < statesTags.Count; i++)
        {
            // Only the tags below the generate speed are lit, as many as the count assigned just
            // below.
            if (i >= PersistentConfigData.BubbleGenerateSpeed)
                break;
            statesTags[i].SetActive(true);
        }
        // Written to the field rather than the property, so no second UpdateActiveState pass runs
        // after the loop has already lit the tags.
        activeCount = PersistentConfigData.BubbleGenerateSpeed;
        GenerateABubble();
    }

    protected override void OnInvalid()
    {
        base.OnInvalid();
        // With -1 no index is below the count, so UpdateActiveState turns every tag off.
        ActiveCount = -1;
        RemoveBubble();
    }

    public override void CheckValidByTag(string tag)
    {
        base.CheckValidByTag(tag);
        int value;
        // Tag 1 makes the machine valid and 2 makes it invalid. Any other number leaves it as it
        // is, and a non-numeric tag makes it invalid.
        if(int.TryParse(tag, out value))
        {
            if(value == 1)
                IsValid = true;
            if (value == 2)
                IsValid = false;
        }
        else
        {
            IsValid = false;
        }
    }

    public override void OnTriggered()
    {
        base.OnTriggered();
        if (IsValid)
            IsValid = false;

    }
}
