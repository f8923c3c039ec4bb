using UnityEngine;
using UnityEngine.UI;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	/// <summary>
	/// Safe area. -- sample, in case there is no rect-popup-window !!! or : change from rect to ios-safe-area inside of all popup-window !!!
	/// </summary>
	public class AY_SafeArea : MonoBehaviour
	{
		[SerializeField] private bool alsoForAndroid = true;

		private RectTransform MainPanel;

		public AY_SafeArea()
		{
		}

		/// <summary>
		/// Does not read Screen.safeArea. Only with alsoAndroid and a screen taller than 2:1, it
		/// trims height/30 at the bottom and height/40 at the top. Example: 1080x2400 gives y 80
		/// and height 2260.
		/// </summary>
		public static Rect GetSafeArea(bool alsoAndroid = true)
		{
			// Screen.safeArea - iPhone-X has container for all popup-window, but eg: ad is a exception
			float rectX = 0;
			float rectY = 0;
			float rectWidth = Screen.width;
			float rectHeight = Screen.height;

			if (alsoAndroid && rectHeight/rectWidth > 2f)
			{
				rectY = (int)(Screen.height/30f);
				rectHeight = Screen.height - rectY - (int)(Screen.height/40f);
			}

			return new Rect(rectX, rectY, rectWidth, rectHeight);
		}

		// Use this for initialization
		void Start()
		{
			MainPanel = GetComponent<RectTransform>();
			ApplySafeArea(GetSafeArea(alsoForAndroid), MainPanel);
		}

		/// <summary>
		/// Turns the pixel rect into normalized anchors and leaves offsets unchanged, so the panel
		/// matches the area only when its offsets are zero.
		/// </summary>
		public static void ApplySafeArea(Rect area, RectTransform panel)
		{
			Vector2 anchorMin = area.position;
			Vector2 anchorMax = area.position + area.size;

			anchorMin.x /= Screen.width;
			anchorMin.y /= Screen.height;
			anchorMax.x /= Screen.width;
			anchorMax.y /= Screen.height;

			panel.anchorMin = anchorMin;
			panel.anchorMax = anchorMax;
		}
	}
}
