/*
 * Dialog that spins two strips that take turns and stops them on the item passed to OnLoad. DoWork
 * moves both groups up each frame at standardSpeed scaled by the current curve; whenever they have
 * moved one group height, the leading group jumps to the trailing start and the two swap. Turn
 * counts from GetParams end the speed-up, stable and slow-down phases, and a phase ends only after
 * its period has elapsed, otherwise every boundary moves one turn later. It then tweens to the
 * target height, waits three seconds, closes and tells LevelPlayDialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVORIX.UIFrame;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using SYVORIX;

public class SlotMachine : AY_DialogView
{

	public float speedUpTime = 2;
	public float speedStableUpTime = 2;
	public float speedDownTime = 3;
	public float stopTime = 2;
	public float sampleElementHeight = 200;
	public float space = 5;
	public float minSlideDistance = 500;
	public float totalTime = 8;
	public string[] items;
	public RectTransform groupUp;
	public RectTransform groupDown;
	public float standardSpeed;
	public float currentSpeed;
	public AnimationCurve speedUpCurve;
	public AnimationCurve statbleUpCurve;
	public AnimationCurve speedDownCurve;
	public AnimationCurve stopCurve;
	public float currentPeriodTime;
	public RectTransform group1;
	public RectTransform group2;
	int currentIndex;
	public float sampleGroupHeight;
	Vector3 startPosUp;
	Vector3 startPosDown;
	RectTransform tmp;
	public Animator anim;
	public AY_Button spin;
	string item;
	public AnimationCurve currentCurve;

	public override void OnLoad (object args)
	{
		base.OnLoad (args);
		if (args != null) {
			item = args.ToString ();
		}
	}

	void OnBtnSpinClick ()
	{
		StartCoroutine (DoWork ());
	}

	// Use this for initialization
	void Start ()
	{
		// Start positions are captured once, before any spin moves the groups.
		startPosUp = groupUp.localPosition;
		startPosDown = groupDown.localPosition;
	}

	IEnumerator DoWork ()
	{
		spin.interactable = false;
		// A previous spin may have swapped the two groups, so they are reset to group1 and group2.
		groupUp = group1;
		groupDown = group2;
		currentPeriodTime = speedUpTime;
		Vector4 moveParams = GetParams (item);
		anim.SetTrigger ("play");
		yield return new WaitForSeconds (0.3f);
		AudioHelper.PlayLongSound (viewName + "/1");
		groupUp.localPosition = startPosUp;
		groupDown.localPosition = startPosDown;
		float time = 0;
		float sumMoveY = 0;
		int turns = 0;
		currentCurve = speedUpCurve;
		while (true) {
			time += Time.deltaTime;
			Vector3 delta = new Vector3 (0, 0, 0);
			// Example: standardSpeed 1000 and a curve value of 0.5 give 500 units per second.
			currentSpeed = standardSpeed * currentCurve.Evaluate (time / currentPeriodTime);
			delta.y = currentSpeed * Time.deltaTime;
			groupUp.localPosition += delta;
			groupDown.localPosition += delta;
			sumMoveY += delta.y;
			yield return null;
			//一个单元滚动完了之后------------开始
			if (sumMoveY >= sampleGroupHeight) {
				sumMoveY = 0;
				// The group that has scrolled off goes back to the lower start position, then the
				// references swap.
				groupUp.localPosition = startPosDown;
				//交换上下2货币
				tmp = groupUp;
				groupUp = groupDown;
				groupDown = tmp;
				turns++;
				if (turns >= moveParams.x && turns < moveParams.y) {
					//加速阶段中--------当完成了一个滚动周期后
					//在这个阶段 一定要转_turnCount圈以上，即额外加速_turnCount个滚动完成
					if (time < currentPeriodTime) {
						// Adds only to x, y and z, leaving the target in w; e.g. (1,1,2,w) at turn
						// 1 before the period ends becomes (2,2,3,w).
						moveParams += new Vector4 (1, 1, 1);
					} else {
						//加速完成
						currentCurve = statbleUpCurve;
						currentPeriodTime = speedStableUpTime;
						time = 0;
					}
				} else if (turns >= moveParams.y && turns < moveParams.z) {
					//在这个阶段 一定要转_turnCount圈以上，即额外加速_turnCount个滚动完成
					if (time < currentPeriodTime) {
						moveParams += new Vector4 (1, 1, 1);
					} else {
						//加速完成
						currentCurve = speedDownCurve;
						currentPeriodTime = speedDownTime;
						time = 0;
					}
				} else if (turns >= moveParams.z) {
					//在这个阶段 一定要转_turnCount圈以上，即额外加速_turnCount个滚动完成
					if (time < currentPeriodTime) {
						moveParams += new Vector4 (1, 1, 1);
					} else {
						//减速到
						groupDown.DOLocalMoveY (moveParams.w, stopTime)
						.OnComplete (() => {
							AudioHelper.StopSound ();
							AudioHelper.PlaySound (viewName + "/2");
						});
						// The upper group stays one group height plus space above it.
						groupUp.DOLocalMoveY (moveParams.w + sampleGroupHeight + space, stopTime);
						break;
					}
				}
			}
			//一个单元滚动完了之后----------------结束
		}
		yield return new WaitForSeconds (3f);
		viewManager.CloseDialog (viewName);
		LevelPlayDialog lpd = viewManager.GetDialog ("LevelPlayDialog") as LevelPlayDialog;
		if (lpd != null) {
			lpd.OnGetItemBySlotMachine ();
		}
	}

	/// <summary>
	/// Replaces the base back handling with nothing.
	/// </summary>
	protected override void OnAndroidBackClick ()
	{
	}


	Vector4 GetParams (string item)
	{
		int index = -1;
		for (int i = 0; i < items.Length; i++) {
			if (items [i] == item) {
				index = i;
				break;
			}
		}

		// Random.Range(1, 1) gives 1, and with turnCount 0 the result is (1, 1, 2, targetY).
		int firstDistance = UnityEngine.Random.Range (1, 1);
		float firstMoveY = firstDistance * sampleGroupHeight;

		int turnCount = 0;
		float secondMoveY = turnCount * sampleGroupHeight;
		int finalTurns = UnityEngine.Random.Range (1, 1);
		float finalMoveY = finalTurns * sampleGroupHeight;
		// Example: index 2, element height 200 and space 5 give startPosUp.y + 410; an unlisted
		// item leaves index -1, giving startPosUp.y - 205.
		float targetY = startPosUp.y + (index * sampleElementHeight + index * space);

		return new Vector4 (firstDistance, firstDistance + turnCount, firstDistance + turnCount + finalTurns, targetY);
	}

}
