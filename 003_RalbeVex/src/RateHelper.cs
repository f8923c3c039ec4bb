/*
 * Decides when to prompt for a rating or a questionnaire, using stored flags in "apprecorder" and
 * parameters in "gameparams" and "appparams", and records clicks so prompts stop afterwards.
 */
using RalbeVex.Public;
using System.Collections.Generic;
using UnityEngine;

public class RateHelper
{
	private static List<int> _requireRatePacks = new List<int>();

	private static bool paramInited = false;

	private static List<int> _requireRatePacksOnSublevel = new List<int>();

	private static bool paramInitedOnSublevel = false;

	private static List<int> requireRateLevels {
		get {
			// Parsed once per run and then cached. An entry that does not parse is added as 0.
			if (!paramInited) {
				string requireRateLevelsStr = AY_Data.GetString ("gameparams", ParamsUtils.REQ_RATE_LEVELS, ParamsUtils.GetDefault<string> (ParamsUtils.REQ_RATE_LEVELS));
				string[] splited = requireRateLevelsStr.Split (new char[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries);
				_requireRatePacks.Clear ();
				foreach (var item in splited) {
					int levelVal;
					int.TryParse (item, out levelVal);
					_requireRatePacks.Add (levelVal);
				}
				paramInited = true;
			}
			return _requireRatePacks;
		}
	}

    static int _requireRatFromPack = -1;
    public static int RequireRatFromPack
    {
        get
        {
            // -1 marks "not loaded yet". A stored value that fails to parse caches 0, so every
            // level passes the threshold.
            if (_requireRatFromPack == -1)
            {
				string requireRatFromPack = AY_Data.GetString ("gameparams", ParamsUtils.REQ_RATE_PACK_FROM, ParamsUtils.GetDefault<string> (ParamsUtils.REQ_RATE_PACK_FROM));
                int.TryParse(requireRatFromPack, out _requireRatFromPack);
            }
            return _requireRatFromPack;
        }
    }

    public static bool RequireShowQuestionnaire(int mainlevel){
        int isQuEnable = AY_Data.GetInt("appparams", ParamsUtils.QU_ENABLE, ParamsUtils.GetDefault<int>(ParamsUtils.QU_ENABLE));

        if (isQuEnable < 1) return false;
        if (AY_Data.GetBool("apprecorder", "QuCmpl", false)) return false;
        // Shown only when enabled (value 1 or more), not yet completed, and the main level has
        // reached the threshold.
        return mainlevel >= RequireRatFromPack;
    }

	public static void HandleQuestionnaireCmpl(){
		int rewardCoins = AY_Data.GetInt ("appparams", ParamsUtils.QU_REWARD, ParamsUtils.GetDefault<int> (ParamsUtils.QU_REWARD));
		// Once completed, RequireShowQuestionnaire always returns false.
		AY_Data.SetBool("apprecorder", "QuCmpl", true, true);
	}

    public static bool RequireShowRate(){
		int firstRateLevel = 10;
		int secondRateLevel = 22;

		// Clicking rate or email-with-rate suppresses all further rating prompts.
		if (AY_Data.GetBool ("apprecorder", "HaveClickRate", false) || AY_Data.GetBool("apprecorder", "HaveClickEmailWithRate", false)) return false;
		int topLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
		bool finishedRateOptInSetting = AY_Data.GetBool ("apprecorder", "HaveClickRateOnSeting", false);
		// Top level 10 prompts unless the player already opted in from settings, and level 22
		// prompts regardless. Each prompt's flag is set before returning true, so each one shows
		// at most once.
		if ((topLevel == firstRateLevel && (!finishedRateOptInSetting))
			|| topLevel == secondRateLevel) {
			if (topLevel == firstRateLevel) {
				if (!AY_Data.GetBool ("apprecorder", "HaveShowRateOnLevel18", false)) {
					AY_Data.SetBool ("apprecorder", "HaveShowRateOnLevel18", true, true);
					return true;
				}
			} else {
				if (!AY_Data.GetBool ("apprecorder", "HaveShowRateOnLevel33", false)) {
					AY_Data.SetBool ("apprecorder", "HaveShowRateOnLevel33", true, true);
					return true;
				}
			}
		}

        return false;
    }

    public static void HandleRateBtnClicked(string fromViewName, string fromBtnName){
		GameApp.gtaService.LogRate (fromViewName, fromBtnName);
        // Sets the flag RequireShowRate checks first, before opening the store rating.
        AY_Data.SetBool("apprecorder", "HaveClickRate", true, true);

        AY_RalbeVex.RateApp();
    }

	public static void HandleEmailBtnClickedWithRate(){
		AY_Data.SetBool ("apprecorder", "HaveClickEmailWithRate", true, true);
		AY_WebView.ShowSupport ();
	}
}
