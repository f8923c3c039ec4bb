/*
 * Holds scene references for a loading mask; it has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingMask : MonoBehaviour
{
	public GameObject logo;

	public Image img;

	public GameObject loadingTex;

	public Transform targetHole;
}
