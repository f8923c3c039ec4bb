/*
 * Keeps a static list of every started QuakeObject, and for each one a countdown from 6 seconds
 * that any left mouse press resets.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Image), typeof(UnityEngine.Animation))]
public class QuakeObject : MonoBehaviour
{
	public static List<QuakeObject> allQuakedObject;

	public const float timeInternal = 6f;

	private float leftTimeToQuake = timeInternal;

	private void Start()
	{
		if (QuakeObject.allQuakedObject == null)
		{
			QuakeObject.allQuakedObject = new List<QuakeObject>();
		}
		QuakeObject.allQuakedObject.Add(this);
	}

	private void OnDestroy()
	{
		if (QuakeObject.allQuakedObject != null)
		{
			QuakeObject.allQuakedObject.Remove(this);
		}
	}

	private void Update()
	{
		// Nothing clamps this, so after 6 seconds without a click it keeps falling below zero.
		this.leftTimeToQuake -= Time.deltaTime;
		if (Input.GetMouseButtonDown(0))
		{
			this.leftTimeToQuake = timeInternal;
		}
	}
}
