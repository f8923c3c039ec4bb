/*
 * Sends a redeem code to a fixed server as a JSON form field with device and app details, then
 * applies the actions that come back. The actions arrive as a JSON string that is parsed again:
 * get_item goes to AY_ItemMgr, other actions go to the game app, and actions named in superActions
 * go to both. Every outcome ends in an alert dialog whose button callback reports 0 on success, 1
 * for an empty id, 2 when the request is not done, 3 when it has an error and 4 when the result is
 * not 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using SimpleJSON;
using System.Text;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	public class AY_Redeem
	{
		/// <summary>
		/// Actions named here are passed to both DealRedeemAction and the game app.
		/// </summary>
		internal static List<string> superActions = new List<string>{ "super" };

		private const string logTag = "redeem";
		private const string serverUrl = "https://redeem.example/r/";
		private const int connectTimeout = 8;

		public AY_Redeem()
		{
		}

		public static void FetchRedeem(string redeemId, Action<int> callback = null)
		{
			string alertTitle = AY_LocalizationForAY.localizationInfo.RedeemErrorTitle;
			string alertMessage = AY_LocalizationForAY.localizationInfo.RedeemErrorMsgNet;
			string okLabel = AY_LocalizationForAY.localizationInfo.BtnOK;
			// Starts at 1, the code for an empty id; the network callback overwrites it.
			int ret = 1;

			if(string.IsNullOrEmpty(redeemId))
			{
				alertMessage = AY_LocalizationForAY.localizationInfo.RedeemErrorMsgNullId;
				AY_Utils.OpenAlertDialog(alertTitle, alertMessage, okLabel, () =>
					{
						if(callback != null)
						{
							callback(ret);
						}
					});
				return;
			}

			WWWForm www = new WWWForm();

			JSONNode tj = JSONNode.Parse("{}");
			tj["target"].AsInt = AY_Utils.GetTargetType();
			tj["device_model"] = SystemInfo.deviceModel; // device, eg: iPad2,1
			tj["device_type"].AsInt = AY_Utils.GetDeviceType();
			// Device id with every hyphen removed.
			tj["did"] = AY_Utils.GetDeviceId().Replace("-", string.Empty);
			tj["aid"] = AY_Data.GetString("appcfg", "aid", string.Empty); // package name
			tj["ver"] = AY_Data.GetString("appcfg", "ver", string.Empty); // app version, eg: 1.0.1
			tj["redeem_id"] = redeemId;

			Debugger.Log(logTag, "FetchRedeem: " + tj.ToString());
			www.AddField("fetchredeem", tj.ToString());

			AY_Helper.NetworkHelper(serverUrl, connectTimeout, www, (w) =>
				{
					if(w.isDone)
					{
						Debugger.Log(logTag, "FetchRedeem: " + w.text);
						if(string.IsNullOrEmpty(w.error))
						{
							JSONNode json = JSONNode.Parse(w.text);
							// Success requires result to be 1; a missing result falls to code 4,
							// and the server's error_msg replaces the message when present.
							if(json["result"] != null && json["result"].AsInt == 1)
							{
								ret = 0;
								alertTitle = AY_LocalizationForAY.localizationInfo.RedeemSuccessTitle;
								alertMessage = AY_LocalizationForAY.localizationInfo.RedeemSuccessMsg;
								if(json["redeem_data"] != null)
								{
									if(json["redeem_data"]["complete_msg"] != null && !string.IsNullOrEmpty(json["redeem_data"]["complete_msg"].Value))
									{
										alertMessage = json["redeem_data"]["complete_msg"].Value;
									}
									if(json["redeem_data"]["actions"] != null)
									{
										// The actions field holds a JSON string, so its Value is
										// parsed a second time instead of being used as a node.
										JSONNode actions = JSONNode.Parse(json["redeem_data"]["actions"].Value);
										if(actions != null)
										{
											foreach(JSONNode tmpNode in actions.Childs)
											{
												// A super action goes through both handlers whatever
												// the local result; any other action reaches the
												// game app only when DealRedeemAction did not handle
												// it.
												if(superActions.Contains(tmpNode["action"].Value))
												{
													DealRedeemAction(tmpNode); // unity can't support super-action base dictionary
													AY_BaseGameApp.DealRedeemActionInter(tmpNode); // for app-redeem-super-action
												}
												else
												{
													if(!DealRedeemAction(tmpNode))
													{
														AY_BaseGameApp.DealRedeemActionInter(tmpNode);
													}
												}
											}
										}
									}
								}
							}
							else
							{
								ret = 4;
								if(json["error_msg"] != null && !string.IsNullOrEmpty(json["error_msg"].Value))
								{
									alertMessage = json["error_msg"].Value;
								}
							}
						}
						else
						{
							ret = 3;
						}
					}
					else
					{
						ret = 2;
					}

					AY_Utils.OpenAlertDialog(alertTitle, alertMessage, okLabel, () =>
						{
							if(callback != null)
							{
								callback(ret);
							}
						});
				});
		}

		// -- internal --

		internal static bool DealRedeemAction(JSONNode actionJson, int getItemSource = AY_ItemMgr.GET_ITEM_SOURCE_REDEEM)
		{
			// Returns true for any get_item action, even when item_name or value is missing and no
			// item is granted; other or missing actions return false so the caller can pass them
			// on.
			bool handled = false;
			if(actionJson != null && actionJson["action"] != null)
			{
				string action = actionJson["action"].Value;
				if(action == "get_item")
				{
					if(actionJson["item_name"] != null && actionJson["value"] != null)
					{
						AY_ItemMgr.ReceiveItem(actionJson["item_name"].Value, actionJson["value"].AsInt, getItemSource);
					}
					handled = true;
				}
			}
			return handled;
		}
	}
}
