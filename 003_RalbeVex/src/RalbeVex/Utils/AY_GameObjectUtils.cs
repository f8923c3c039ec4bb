using UnityEngine;

namespace RalbeVex.Utils
{
	public static class AY_GameObjectUtils
	{
		/// <summary>
		/// Makes child a child of parent and lines it up with it: local position and rotation
		/// zero, local scale one.
		/// </summary>
		public static void SetParentAndAlign(GameObject child, GameObject parent)
		{
			if (child == null || parent == null)
			{
				return;
			}
			child.transform.SetParent(parent.transform, false);
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			child.transform.localScale = Vector3.one;
		}
	}
}
