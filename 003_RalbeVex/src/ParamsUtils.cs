/*
 * Holds remote parameter key names and their built-in fallback values, which callers pass as
 * defaults when reading stored parameters.
 */
using UnityEngine;
using RalbeVex.Public;
using System.Collections.Generic;

public abstract class ParamsUtils
{
	public const string QU_ENABLE = "qu_enable";
	public const string QU_REWARD = "qu_reward";
	public const string WATCH_VIDEO_REWARD = "watch_video_reward";
	public const string REQ_RATE_LEVELS = "req_rate_levels";
	public const string REQ_RATE_PACK_FROM = "req_rate_pack_from";

    static Dictionary<string, string> defaultVal;

	static ParamsUtils(){
		//dafult values
		defaultVal = new Dictionary<string, string> {
			{ REQ_RATE_LEVELS, "18,33" },
			{ QU_ENABLE, "1" },
			{ QU_REWARD, "1000" },
			{ WATCH_VIDEO_REWARD, "500" },
		};
	}

	protected ParamsUtils ()
	{
	}

	/// <summary>
	/// Throws for a key with no entry. A value that fails to parse yields 0 for float and int, and
	/// any other T gets the raw string, so T must be string there or the cast fails.
	/// </summary>
	public static T GetDefault<T>(string key){
		string defaultValStr = defaultVal[key];
		if (typeof(T) == typeof(float)) {
			float floatVal;
			float.TryParse (defaultValStr, out floatVal);
			return (T)(object)floatVal; 
		} else if (typeof(T) == typeof(int)) {
			int intVal;
			int.TryParse (defaultValStr, out intVal);
			return (T)(object)intVal;
		} else { //return string
			return (T)(object)defaultValStr;
		}
	}
}
