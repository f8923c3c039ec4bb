/*
 * Exposes game tuning values read from the AY_Data store under the gameparams group, each with a
 * default passed alongside its key, plus per-item reward-claimed flags under the eventrecorder
 * group. Every property and method reads the store again on each call, and nothing is cached here.
 * A few methods interpret structured strings: difficulty ranges mapped to sections, three-number
 * word library parameters, and cumulative percentage tables for slot rewards. Tutorial and daily
 * reward checks compare configured levels with PlayerArchiveDataMngr's TopLevel.
 */
using RalbeVex.Public;
using System;
using System.Globalization;
using UnityEngine;

public static class PersistentConfigData
{
    const string GameParams = "gameparams";
    const string EventRecorder = "eventrecorder";

    public static int GoldenLetterNeedLettersNum
    {
        get
        {
            return AY_Data.GetInt(GameParams, "goldLetter_needNum", 4);
        }
    }
    public static int ShuffleLetterNeedLettersNum
    {
        get
        {
            return AY_Data.GetInt(GameParams, "shuffle_letter_needNum", 5);
        }
    }

    /// <summary>
    /// Scans diff_section0, diff_section1 and so on, once per DifficultySection member, and returns
    /// the first section whose entry matches. One number means an exact match; two or more mean an
    /// inclusive range from the first to the second. Example: diff_section2 = "3,7" gives section 2
    /// for difficulties 3 through 7, unless an earlier section already matched. Empty entries are
    /// skipped, non-numeric range bounds make int.Parse throw, and no match gives eNone.
    /// </summary>
    public static DifficultySection GetDifficultySection(LevelDifficulty diff)
    {
        int num = Enum.GetNames(typeof(DifficultySection)).Length;
        int num1 = Enum.GetNames(typeof(LevelDifficulty)).Length;

        for (int i = 0; i < num; i++)
        {
            string value = AY_Data.GetString(GameParams, $"diff_section{i}", string.Empty);
            if(string.IsNullOrEmpty(value))
            {
                continue;
            }
            // Empty pieces are dropped, so "5," counts as a single exact value.
            string[] split = value.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 1)
            {
                if(split[0]==((int)diff).ToString())
                {
                    return (DifficultySection)i; 
                }
            }
            else
            {
                int beginNum = int.Parse(split[0]);
                int endNum = int.Parse(split[1]);

                if((int)diff >= beginNum && (int)diff <= endNum)
                {
                    return (DifficultySection)i;
                }
            }
        }

        return DifficultySection.eNone;
    }

    /// <summary>
    /// Returns the first three comma-separated numbers of diff_section{n}_Lib, parsed with the
    /// invariant culture so a dot is the decimal separator on every device locale. eNone, an empty
    /// entry or fewer than three numbers give null, and extra numbers are ignored.
    /// </summary>
    public static float[] GetDifficultySectionLibInfo(DifficultySection diff)
    {
        if(diff == DifficultySection.eNone)
        {
            return null;
        }

        //相应难度区间内的单词库的等级分布参数
        string value = AY_Data.GetString(GameParams, $"diff_section{(int)diff}_Lib", string.Empty);
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }
        string[] values = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (values.Length >= 3)
        {
            float[] info = new float[3];
            for (int i = 0; i < info.Length; i++)
            {
                info[i] = float.Parse(values[i], CultureInfo.InvariantCulture);
            }

            return info;
        }
        return null;
    }

    public static int CherryBombNeedLettersNum
    {
        get
        {
            return AY_Data.GetInt(GameParams, "cherry_bomb_needNum", 6);
        }
    }
    /// <summary>
    /// Returned unparsed; the default holds two numbers joined by '|'.
    /// </summary>
    public static string ColoringMachinePos
    {
        get
        {
            return AY_Data.GetString(GameParams, "coloringMachine_pos", "4|4");
        }
    }

    public static int FullStrengthNum
    {
        get
        {
            return AY_Data.GetInt(GameParams, "full_strength", 5);
        }
    }


    public static int BubbleGenerateSpeed
    {
        get
        {
            return AY_Data.GetInt(GameParams, "bubble_speed", 3);
        }
    }

    /// <summary>
    /// The ExtraEnergyFor properties below read the extra_bomb_energy keys, one per 3L to 6L
    /// suffix.
    /// </summary>
    public static int ShuffleFullEnergy
    {
        get
        {
            return AY_Data.GetInt(GameParams, "shuffle_energy", 5);
        }
    }
    public static int BombFullEnergy
    {
        get
        {
            return AY_Data.GetInt(GameParams, "bomb_energy", 5);
        }
    }
    public static int MagicFullEnergy
    {
        get
        {
            return AY_Data.GetInt(GameParams, "magic_energy", 5);
        }
    }
    public static int UniversalFullEnergy
    {
        get
        {
            return AY_Data.GetInt(GameParams, "universal_energy", 5);
        }
    }

    public static int ExtraEnergyFor3L
    {
        get
        {
            return AY_Data.GetInt(GameParams, "extra_bomb_energy3L", 5);
        }
    }
    public static int ExtraEnergyFor4L
    {
        get
        {
            return AY_Data.GetInt(GameParams, "extra_bomb_energy4L", 10);
        }
    }
    public static int ExtraEnergyFor5L
    {
        get
        {
            return AY_Data.GetInt(GameParams, "extra_bomb_energy5L", 20);
        }
    }
    public static int ExtraEnergyFor6L
    {
        get
        {
            return AY_Data.GetInt(GameParams, "extra_bomb_energy6L", 35);
        }
    }

    public static int HardLevelLeastTryTimes
    {
        get
        {
            return AY_Data.GetInt(GameParams, "hard_level_trytimes_flag", 5);
        }
    }

    /// <summary>
    /// Each score source has its own key and default; any source not listed here scores 0.
    /// </summary>
    public static int GetScoreNum(ScoreSource type)
    {
        switch (type)
        {
            case ScoreSource.e3L:
                return AY_Data.GetInt(GameParams, "score_per_letter3L", 100);
            case ScoreSource.e4L:
                return AY_Data.GetInt(GameParams, "score_per_letter4L", 300);
            case ScoreSource.e5L:
                return AY_Data.GetInt(GameParams, "score_per_letter5L", 700);
            case ScoreSource.e6L:
                return AY_Data.GetInt(GameParams, "score_per_letter6L", 1000);
            case ScoreSource.eGoldenLetter:
                return AY_Data.GetInt(GameParams, "score_per_letter_magic", 200);
            case ScoreSource.eMovesBonus:
                return AY_Data.GetInt(GameParams, "score_per_step_bonus", 300);
            case ScoreSource.eBomb:
                return AY_Data.GetInt(GameParams, "score_per_letter_bomb", 700);
            case ScoreSource.eUniversalLetter:
                return AY_Data.GetInt(GameParams, "score_per_letter_universal", 0);
            default:
                return 0;
        }
    }

    //糖果总数的难度控制参数。CandyNumParamA - diff 再乘以 A类或者B类比例系数。得到A类或者B类糖果的生成数量
    public static float CandyNumParamA
    {
        get
        {
            return AY_Data.GetFloat(GameParams, "CandyNumParamA", 11f);
        }
    }
    public static float CandyNumARatio
    {
        get
        {
            return AY_Data.GetFloat(GameParams, "CandyNumARatio", 8f);
        }
    }
    public static float CandyNumBRatio
    {
        get
        {
            return AY_Data.GetFloat(GameParams, "CandyNumBRatio", 6f);
        }
    }
    /// <summary>
    /// Example with the defaults: difficulty 3 and type 1 give (11 - 3) * 8 = 64, and type 2 gives
    /// (11 - 3) * 6 = 48. Any type other than 1 uses the B ratio, and difficulties above 11 give a
    /// negative result.
    /// </summary>
    public static float GetCandyTwoNumPossibility(LevelDifficulty diff , int type)
    {
        return (CandyNumParamA - (int)diff) * (type == 1 ? CandyNumARatio : CandyNumBRatio);
    }

    /// <summary>
    /// Unlock levels share a default of -1; CanPopTutorial reads the same keys directly.
    /// </summary>
    public static int CherryBombUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "bomb_unlock_level", -1);
        }
    }
    public static int ShuffleUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "shuffle_unlock_level", -1);
        }
    }
    public static int MagicUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "magic_unlock_level", -1);
        }
    }
    public static int UniversalUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "universal_unlock_level", -1);
        }
    }

    /// <summary>
    /// Unlocked once TopLevel reaches the configured level; with the default of -1, any TopLevel of
    /// -1 or more counts as unlocked.
    /// </summary>
    public static bool IsDailyRewardUnlocked
    {
        get
        {
            int dailyunlocklevel = AY_Data.GetInt(GameParams, "dailyreward_unlock_level", -1);
            bool unlocked = PlayerArchiveDataMngr.Instance.TopLevel >= dailyunlocklevel;
            return unlocked;
        }
    }

    /// <summary>
    /// Flag keys are the item type string plus this suffix in the eventrecorder group, so the
    /// getter and setter below share one flag per item type.
    /// </summary>
    static string rewardClaim = "_RewardClaimed";
    static bool IsPropertyUnlockedRewardClaimed(string itemType)
    {
        string key = itemType + rewardClaim;
        return AY_Data.GetBool(EventRecorder, key, false);
    }
    public static void SetItemTypeRewardClaimed(string itemType)
    {
        string key = itemType + rewardClaim;
        AY_Data.SetBool(EventRecorder, key, true, true);
    }
    /// <summary>
    /// Returns true only on the exact level that unlocks the item, and only while its reward flag
    /// is unset. The bomb is checked one level after its unlock level and the other three on the
    /// unlock level itself: with both unlock levels at 10, the bomb tutorial can show at TopLevel
    /// 11 and the wand at 10, and neither shows once TopLevel moves past. Any other item string
    /// gives false.
    /// </summary>
    public static bool CanPopTutorial(string itemTypeStr)
    {
        PlayerArchiveDataMngr pm = PlayerArchiveDataMngr.Instance;
        int topLevel = pm.TopLevel;

        bool alreadyClaimed = IsPropertyUnlockedRewardClaimed(itemTypeStr);
        if (alreadyClaimed)
        {
            return false;
        }

        if (itemTypeStr == PropertyType.booster_bomb.ToString())
        {
            int unlockLevel = AY_Data.GetInt(GameParams, "bomb_unlock_level", -1);
            if (topLevel == unlockLevel + 1)
            {
                return true;
            }
        }
        else if (itemTypeStr == PropertyType.booster_wand.ToString())
        {
            int unlockLevel = AY_Data.GetInt(GameParams, "magic_unlock_level", -1);
            if (topLevel == unlockLevel)
            {
                return true;
            }
        }
        else if (itemTypeStr == PropertyType.booster_shuffle.ToString())
        {
            int unlockLevel = AY_Data.GetInt(GameParams, "shuffle_unlock_level", -1);
            if (topLevel == unlockLevel)
            {
                return true;
            }
        }
        else if (itemTypeStr == PropertyType.booster_power.ToString())
        {
            int unlockLevel = AY_Data.GetInt(GameParams, "universal_unlock_level", -1);
            if (topLevel == unlockLevel)
            {
                return true;
            }
        }

        return false;
    }


    public static int RewardVideoSteps
    {
        get
        {
            return AY_Data.GetInt(GameParams, "reward_video_steps", 3);
        }
    }

    public static int RewardVideoHeart
    {
        get
        {
            return AY_Data.GetInt(GameParams, "reward_video_heart", 1);
        }
    }

    public static int RewardVideoTimesPerDay
    {
        get
        {
            return AY_Data.GetInt(GameParams, "reward_video_times_per_day", 5);
        }
    }

    public static int RewardVideoIntevalTime
    {
        get
        {
            return AY_Data.GetInt(GameParams, "reward_video_interval_time", 1800);
        }
    }

    public static int UpgradeHintUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "upgrade_hint_unlock_level", 6);
        }
    }

    public static int AddMoveUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "add_move_unlock_level", 8);
        }
    }

    public static int RewardVideoHintUnlockLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "reward_video_hint_unlock_level", 5);
        }
    }

    /// <summary>
    /// Shares the slotLevel1 key with the first slot tier in GetItem.
    /// </summary>
    public static int SlotTutorialLevel
    {
        get
        {
            return AY_Data.GetInt(GameParams, "slotLevel1", 0);
        }
    }

    /// <summary>
    /// Picks a slot reward id from the level and randomIntLess100. The tier is the highest
    /// slotLevelN threshold the level has reached, assuming the three thresholds ascend; below
    /// slotLevel1 there is no reward. Example: thresholds 5, 10 and 20 put level 4 at none, 7 at
    /// slotLevel1, 15 at slotLevel2 and 25 at slotLevel3.
    /// </summary>
    public static string GetItem(int level,int randomIntLess100)
    {
        int slotLv1 = AY_Data.GetInt(GameParams, "slotLevel1", 0);
        int slotLv2 = AY_Data.GetInt(GameParams, "slotLevel2", 0);
        int slotLv3 = AY_Data.GetInt(GameParams, "slotLevel3", 0);

        string key = level < slotLv1 ? string.Empty : (
            level < slotLv2 ? "slotLevel1" : (
            level < slotLv3 ? "slotLevel2" : "slotLevel3"
            ));

        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        // The _P entry is a cumulative table: the first threshold greater than the roll selects
        // the id at the same index. Example: _P = "50,80,100" with a roll of 65 skips 50 and stops
        // at 80, returning the second id; a roll at or above the last threshold returns null. _id
        // needs an entry for every index reached, and non-numeric thresholds make int.Parse throw.
        string[] ps = AY_Data.GetString(GameParams, key + "_P", string.Empty).Split(new char[] { ','}, StringSplitOptions.RemoveEmptyEntries);
        string[] ids = AY_Data.GetString(GameParams, key + "_id", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0;i<ps.Length;i++)
        {
            if(randomIntLess100 < int.Parse(ps[i]))
            {
                return ids[i];
            }
        }

        return null;
    }

    public static string SlotTutorialReward
    {
        get
        {
            return AY_Data.GetString(GameParams, "slot_tutorial_reward", string.Empty);
        }
    }
}
