/*
 * Switches a button between a bad-network and a good-network look: OnBadNet fades it to half
 * alpha, disables it and spins the wifi icon each frame, and OnGoodNet undoes all of this.
 */
using System.Collections;
using System.Collections.Generic;
using SYVORIX;
using DG.Tweening;
using UnityEngine;

public class BadNet : MonoBehaviour
{
	public AY_Button targetButton;

	public CanvasGroup btn;

	public CanvasGroup wifi;

	private bool flickering;

	private Vector3 deltaRot;

	private float speed = 60f;

	private Coroutine flicker;

	public bool Flickering
	{
		get
		{
			return this.flickering;
		}
	}

	private void Awake()
	{
		if (this.wifi != null)
		{
			this.wifi.gameObject.SetActive(false);
			this.wifi.alpha = 1f;
		}
		// At speed 60 this is 0.06 × 60 = 3.6 degrees about z, added once per frame.
		this.deltaRot = new Vector3(0f, 0f, 0.06f * this.speed);
	}

	public void OnBadNet()
	{
		// Flicker sets this flag before its first yield, so it is already true when StartCoroutine
		// returns; without a wifi icon it is never set.
		if (this.flickering)
		{
			return;
		}
		if (this.wifi != null)
		{
			this.wifi.gameObject.SetActive(true);
		}
		this.btn.DOFade(0.5f, 0.5f);
		this.targetButton.interactable = false;
		if (this.wifi != null)
		{
			this.flicker = base.StartCoroutine(this.Flicker());
		}
	}

	public void OnGoodNet()
	{
		if (this.wifi != null)
		{
			this.wifi.gameObject.SetActive(false);
		}
		this.btn.DOFade(1f, 0.5f);
		this.targetButton.interactable = true;
		if (this.wifi != null && this.flicker != null)
		{
			base.StopCoroutine(this.flicker);
		}
		// The stopped coroutine can no longer leave its loop, so the flag is reset here.
		this.flickering = false;
	}

	private IEnumerator Flicker()
	{
		this.flickering = true;
		while (this.flickering)
		{
			this.wifi.transform.eulerAngles += this.deltaRot;
			yield return null;
		}
		yield break;
	}
}
