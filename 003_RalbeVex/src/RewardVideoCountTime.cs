/*
 * Shows a reward-video button once an ad is ready; StartCount locks it for 60 seconds, polled each
 * second, then shows it again. The first showing waits a random 10 to 15 seconds from Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardVideoCountTime : MonoBehaviour
{

	public const int TOTAL_WAIT_TIME = 6 * 10;
	public DateTime nextAllowTime;
	bool counting = false;
	public Animation anims;
	public GameObject rewardBtnObj;
	public SYVORIX.AY_Button btn;

	public bool isCounting { get { return counting; } }

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (WaitShow (UnityEngine.Random.Range (10, 16)));
	}
	
	public  void StartCount ()
	{
		anims.Play (AnimType.Ani_freehint_03.ToString ());
		btn.interactable = false;
		nextAllowTime = DateTime.Now.AddSeconds (TOTAL_WAIT_TIME);
		counting = true;
		// CheckTime also runs on focus changes, so time spent in the background is noticed at
		// once.
		InvokeRepeating ("CheckTime", 0f, 1);
	}

	void CheckTime ()
	{
		if (counting) {
			if (DateTime.Now > nextAllowTime) {
				counting = false;
				StartCoroutine (WaitShow ());
			}
		}
	}

    public void Show()
    {
        StartCoroutine(WaitShow());
    }

	IEnumerator WaitShow (float time = 0f)
	{
		yield return new WaitForSeconds (time);
		// Blocks here until a reward video is available, however long that takes.
		yield return new WaitUntil (() => AdsManager.IsRewardVideoReady ());
		rewardBtnObj.SetActive (true);
		anims.Play (AnimType.Ani_freehint_01.ToString ());
		// The button stays locked for four seconds while the intro animation plays.
		btn.interactable = false;
		GameUtils.WaitForSecondsDo (4, () => {
			anims.CrossFade (AnimType.Ani_freehint_02.ToString ());
			btn.interactable = true;
		});
	}

	void OnApplicationFocus (bool isFocus)
	{
		CheckTime ();
	}


}
