using UnityEngine;
using SimpleJSON;

namespace RalbeVex.Public
{
	/// <summary>
	/// Base of the game's app behaviour: the framework reaches the app through it.
	/// </summary>
	public class AY_BaseGameApp : MonoBehaviour
	{
		private static AY_BaseGameApp instance;

		protected virtual void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// The app in the scene, or null before it has woken.
		/// </summary>
		public static AY_BaseGameApp GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Whether notifications are on before the player has chosen.
		/// </summary>
		public static bool GetNotificationEnabled()
		{
			return true;
		}

		/// <summary>
		/// Hands a redeem or mail action that the framework does not handle to the app; true when
		/// the app handled it.
		/// </summary>
		public static bool DealRedeemActionInter(JSONNode action)
		{
			if (instance == null)
			{
				return false;
			}
			return instance.DealRedeemAction(action);
		}

		/// <summary>
		/// The app's handling of an action the framework does not know; none by default.
		/// </summary>
		protected virtual bool DealRedeemAction(JSONNode action)
		{
			Debug.Log("AY_BaseGameApp: action not handled: " + action);
			return false;
		}

		/// <summary>
		/// Called with the source of the notification that opened the app (empty when none);
		/// true when the app handled it.
		/// </summary>
		public virtual bool DealWithNotificationSource(string notificationSource)
		{
			return false;
		}
	}
}
