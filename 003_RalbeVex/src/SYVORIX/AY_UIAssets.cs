using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX{
	public class AY_UIAssets{
		public enum SpriteEffect{ None, Shadow, InnerShadow }

		/// <summary>
		/// Loads "SYVORIX/rect_r{radius}" with no effect, else appends the lowercased effect name, so
		/// radius 8 with Shadow loads "SYVORIX/rect_r8_shadow".
		/// </summary>
		public static Sprite GetRoundRect(int radius, SpriteEffect effect= SpriteEffect.None){
			if (effect == SpriteEffect.None) {
				return Resources.Load<Sprite> ("SYVORIX/rect_r" + radius);
			} else {
				return Resources.Load<Sprite> ("SYVORIX/rect_r" + radius +"_"+effect.ToString().ToLower());
			}
		}

		public static Sprite GetItemIcon(){
			return Resources.Load<Sprite> ("SYVORIX/item_icon");
		}

		public static GameObject GetGridViewItem(){
			return Resources.Load<GameObject> ("SYVORIX/Prefabs/AY_GridItem");
		}

		public static Sprite GetMask(){
			return Resources.Load<Sprite>("SYVORIX/mask");
		}


	}
}
