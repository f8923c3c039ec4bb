/*
 * Reads and writes a player's saved progress, all kept in one "archives" data class that the
 * lazily created single instance loads on first use. A fresh, empty save is seeded with common
 * counters, a zero count per item type and an entry for level 1. Common values live as strings
 * under enum-name keys. Per-level values live as JSON objects under the level number and are
 * reached by dotted paths. Setters save by default and call change hooks only when a value
 * differs. The castle methods use the same store to remember, by object name, which chapter
 * buildings have already been shown.
 */
using UnityEngine;
using RalbeVex.Public;
using SimpleJSON;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

/// <summary>
/// 用户的所有游戏存档信息读取和写入的入口
/// </summary>
public class PlayerArchiveDataMngr
{
	static private PlayerArchiveDataMngr instance;
	public DataClass data;

	public ConsumeItemEvent OnConsumeItemEvent = new ConsumeItemEvent();

	public const string defaultJsonValue = "";

	private PlayerArchiveDataMngr()
	{
		data = AY_Data.GetDataClass("archives");

		// An empty or null key list means nothing was ever saved, so defaults are written here;
		// each seeding step calls Save itself.
		string[] allKeys = data.GetAllKeys();
		//判断是否新玩家 从未调出过存档
		if (allKeys == null || allKeys.Length <= 0)
		{
			AddCommonAtribute();
			AddItemAtribute();
			// Seeds level 1 in pack 1 with state eActived, so the first level is playable before
			// anything else runs.
			AddNewLevelInfo(1, 1);
		}
		
	}

	static public PlayerArchiveDataMngr Instance
	{
		get
		{
			if (null == instance)
			{
				instance = new PlayerArchiveDataMngr();
			}
			return instance;
		}
	}


	#region init和reset

	private void AddCommonAtribute()
	{
		// Every value is stored as a string, and all defaults are written before the single Save
		// at the end.
		data.SetString(ArvhiveCommonProps.eCanPlayState.ToString(), "1", true);//默认可玩
		data.SetString(ArvhiveCommonProps.eRecoverSpeed.ToString(), "1", true);//默认恢复速度
		data.SetString(ArvhiveCommonProps.eStrength.ToString(), PersistentConfigData.FullStrengthNum.ToString(), true);//默认拥有上限体力
		data.SetString(ArvhiveCommonProps.eTopLevel.ToString(), "1", true);//默认最高关卡
		data.SetString(ArvhiveCommonProps.eWaitTime.ToString(), "0", true);//默认加体力倒计时
		data.SetString(ArvhiveCommonProps.eTopChapter.ToString(), "1", true);//默认最高章节
		data.SetString(ArvhiveCommonProps.eFinishedLevelNum.ToString(), "0", true);//完成关卡数
		data.SetString(ArvhiveCommonProps.eTotalStarsGained.ToString(), "0", true);//默认获得星星0
		data.SetString(ArvhiveCommonProps.eTotalWordsNumWiped.ToString(), "0", true);//抹去单词个数
		data.SetString(ArvhiveCommonProps.eTotalLetterNumWiped.ToString(), "0", true);//字母个数
		data.SetString(ArvhiveCommonProps.eTotalScoreGained.ToString(), "0", true);//分数
		data.SetString(ArvhiveCommonProps.eBombUnlocked.ToString(), "0", true);//默认炸弹未开启
		data.SetString(ArvhiveCommonProps.eShuffleUnlocked.ToString(), "0", true);
		data.SetString(ArvhiveCommonProps.eMagicUnclocked.ToString(), "0", true);
		data.SetString(ArvhiveCommonProps.eUniversalUnlocked.ToString(), "0", true);
		data.SetString(ArvhiveCommonProps.eUnShownWholeCastleLevel.ToString(), "-1", true);  
		data.SetString(ArvhiveCommonProps.eGlobalDifftOffset.ToString(), "0", true);
		data.Save();
	}

	private void AddItemAtribute()
	{
		// Writes "0" for every member of ArchiveItemType, so later int.Parse reads of item counts
		// find a number.
		foreach (ArchiveItemType type in Enum.GetValues(typeof(ArchiveItemType)))
		{
			data.SetString(type.ToString(), "0", true);
		}
		data.Save();
	}

	public int GetRemainedItemCount(ArchiveItemType itemType)
	{
		// Returns a fixed 3 whatever itemType is passed; it does not read the stored count.
		return 3;
	}

	public int GetItemUseCoin(ArchiveItemType itemType)
	{
		return 2;
	}

	/// <summary>
	/// A missing item key reads as "0". A request larger than the stored count only logs, changing
	/// nothing and raising no event. E.g. stored "5", itemCount 2 writes "3" and raises the event
	/// with (itemType, 2). No Save is called here.
	/// </summary>
	public void ConsumeItem(ArchiveItemType itemType, int itemCount)
	{
		int currentItemCount = int.Parse(data.GetString(itemType.ToString(), "0"));
		if (currentItemCount < itemCount)
		{
			Debug.LogError("not enough item .. ");
			return;
		}
		currentItemCount -= itemCount;
		data.SetString(itemType.ToString(), currentItemCount.ToString(), true);
		OnConsumeItemEvent.Invoke(itemType, itemCount);
	}

	//新关卡数据
	private void AddNewLevelInfo(int levelID, int packId)
	{
		// Every counter starts at "0" and the state at eActived. Assigning under levelID replaces
		// any existing entry for that level before saving.
		JSONClass detail = new JSONClass();
		detail[ArvhiveLevelProps.ePackID.ToString()] = packId.ToString();
		detail[ArvhiveLevelProps.eScore.ToString()] = "0";
		detail[ArvhiveLevelProps.eStar.ToString()] = "0";
		detail[ArvhiveLevelProps.eState.ToString()] = ArvhiveLevelState.eActived.ToString();
		detail[ArvhiveLevelProps.eTryTimes.ToString()] = "0";
		detail[ArvhiveLevelProps.eUsedSteps.ToString()] = "0";
		detail[ArvhiveLevelProps.eCoinsConsumed.ToString()] = "0";
		detail[ArvhiveLevelProps.eL6Times.ToString()] = "0";
		detail[ArvhiveLevelProps.eL5Times.ToString()] = "0";
		detail[ArvhiveLevelProps.eL4Times.ToString()] = "0";
		detail[ArvhiveLevelProps.eL3Times.ToString()] = "0";
		detail[ArvhiveLevelProps.eCurrentDifft.ToString()] = "0";
		detail[ArvhiveLevelProps.eGeneratedBombNum.ToString()] = "0";
		detail[ArvhiveLevelProps.eUsedBombNum.ToString()] = "0";
		detail[ArvhiveLevelProps.eWordL6.ToString()] = "0";
		detail[ArvhiveLevelProps.eWordL5.ToString()] = "0";
		detail[ArvhiveLevelProps.eWordL4.ToString()] = "0";
		detail[ArvhiveLevelProps.WordRandomMakeup.ToString()] = "0";

		data.persistentJsonNode[levelID.ToString()] = detail;

		data.Save();
	}

	#endregion

	public bool FinishedAllLevels
	{
		get
		{
			// True once TopLevel is past the last level, e.g. maxLevel 100 and TopLevel 101.
			return TopLevel > LevelsDataMngr.Instance.maxLevel;
		}
	}

	#region 常用params

	public int TopLevel
	{
		get { return GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1); }
		set {
			{
				// Each unlock flag below is recomputed from the stored TopLevel, so lowering it
				// also clears flags. E.g. with a threshold of 5, setting 7 writes "1" and later
				// setting 3 writes "0". Each SetCommonData call saves, so one assignment saves
				// five times.
				SetCommonData(ArvhiveCommonProps.eTopLevel.ToString(), value.ToString());
				//魔法解锁以后
				if (TopLevel >= PersistentConfigData.ShuffleUnlockLevel)
				{
					SetCommonData(ArvhiveCommonProps.eShuffleUnlocked.ToString(), "1");
				}
				else
				{
					SetCommonData(ArvhiveCommonProps.eShuffleUnlocked.ToString(), "0");
				}

				if (TopLevel >= PersistentConfigData.MagicUnlockLevel)
				{
					SetCommonData(ArvhiveCommonProps.eMagicUnclocked.ToString(), "1");
				}
				else
				{
					SetCommonData(ArvhiveCommonProps.eMagicUnclocked.ToString(), "0");
				}
				if (TopLevel >= PersistentConfigData.UniversalUnlockLevel)
				{
					SetCommonData(ArvhiveCommonProps.eUniversalUnlocked.ToString(), "1");
				}
				else
				{
					SetCommonData(ArvhiveCommonProps.eUniversalUnlocked.ToString(), "0");
				}

				if (TopLevel >= PersistentConfigData.CherryBombUnlockLevel)
				{
					SetCommonData(ArvhiveCommonProps.eBombUnlocked.ToString(), "1");
				}
				else
				{
					SetCommonData(ArvhiveCommonProps.eBombUnlocked.ToString(), "0");
				}
			}
		}
	}

	public int StarCount
	{
		get { return GetCommonDataAsInt(ArvhiveCommonProps.eTotalStarsGained, 0); }
		set
		{
			SetCommonData(ArvhiveCommonProps.eTotalStarsGained.ToString(), value.ToString());
		}
	}

	#endregion

	#region json数据存取


	//游戏内，获得关卡的信息
	public virtual string GetLevelData(string levelID, string key, string defaultValue = defaultJsonValue)
	{
		// The key may itself be a dotted path. E.g. levelID "12" and key "eScore" split into
		// ["12","eScore"], and empty pieces from doubled dots are dropped.
		key = levelID + "." + key;
		string[] allkeys = key.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		JSONNode jsonPart = data.GetJsonNode(allkeys[0]);
		JSONNode jsonTemp = null;

		//如果没有次结点，则进这个关卡的时候插入新数据。【首次出现的时候，不能判断空，否则先调出版本，开玩家，玩通38、39、43，不玩41、42的话，后面做开就是空，之前插入了】
		if (jsonPart == null)
		{
			// Reading an unknown level creates and saves a default entry for it in pack 1. levelID
			// must therefore parse as an int.
			AddNewLevelInfo(int.Parse(levelID), 1);

			jsonPart = data.GetJsonNode(allkeys[0]);
		}

		for (int i = 1; i < allkeys.Length; i++)
		{
			jsonTemp = jsonPart[allkeys[i]];
			if (null != jsonTemp)
			{
				jsonPart = jsonTemp;
			}
			else
			{
				// A missing key returns defaultValue.
				return defaultValue;
			}
		}
		// Returns the leaf's string Value; for the level node itself, when key is empty, this is
		// its Value as SimpleJSON gives it.
		if (null != jsonPart)
		{
			return jsonPart.Value;
		}
		else
		{
			return defaultValue;
		}
	}

	public ArvhiveLevelState GetLevelState(string levelID, string key, string defaultValue = defaultJsonValue)
	{
		// The stored or default string must name an ArvhiveLevelState member, because Enum.Parse
		// throws otherwise.
		string result = GetLevelData(levelID, key, defaultValue);
		return (ArvhiveLevelState)Enum.Parse(typeof(ArvhiveLevelState), result);
	}


	public virtual JSONNode GetLevelDataNode(string levelID, string key)
	{
		key = levelID + "." + key;
		string[] allkeys = key.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		// Unlike GetLevelData, this never creates a missing level. When a step is missing it
		// returns the missing node, which a value set on it adds under its key.
		JSONNode jsonPart = data.GetJsonNode(allkeys[0]);
		JSONNode jsonTemp = null;
		for (int i = 1; i < allkeys.Length; i++)
		{
			jsonTemp = jsonPart[allkeys[i]];
			if (null != jsonTemp)
			{
				jsonPart = jsonTemp;
			}
			else
			{
				return jsonTemp;
			}
		}
		if (null != jsonPart)
		{
			return jsonPart;
		}
		else
		{
			return null;
		}
	}


	/// <summary>
	/// 如果key值为空，则内部value都为""
	/// </summary>
	/// <param name="levelID"></param>
	/// <param name="key"></param>
	public virtual void SetLevelData(string levelID, string key, string value, bool updateViewNow = true, bool saveNow = true)
	{
		//缓存旧的值
		string oldValue = GetLevelData(levelID, key, string.Empty);

		JSONNode node = GetLevelDataNode(levelID, key);
		node.Value = value;

		if (saveNow)
		{
			data.Save();
		}

		// The Save comes before the hook, so hook code sees the new value already persisted when
		// saveNow is true.
		if (oldValue != value)
		{
			OnLevelDataChanged(levelID, key, value, oldValue, updateViewNow);
		}
	}

	/// <summary>
	/// The stored value must parse as an int, e.g. "3" with del -1 becomes "2", and a missing one
	/// counts as "0". It saves when saveNow is set. The hook runs for any non-zero del.
	/// </summary>
	public void AddLevelData(string levelID, string key, int del, bool updateViewNow = true, bool saveNow = true)
	{
		//缓存旧的值
		string oldValue = GetLevelData(levelID, key, "0");

		// As in SetLevelData, the read above has already created a missing level, so this lookup
		// finds it.
		JSONNode node = GetLevelDataNode(levelID, key);
		node.Value = (int.Parse(oldValue) + del).ToString();

		if (saveNow)
		{
			data.Save();
		}

		if (del!=0)
		{
			OnLevelDataChanged(levelID, key, node.Value, oldValue, updateViewNow);
		}
	}

	public string GetLevelArchiveInfo(int levelID)
	{
		// Joins ten values with commas in a fixed order: generated and used bombs, L3 to L6 times,
		// L4 to L6 words, then WordRandomMakeup. A missing key gives "-1". A default new level
		// yields ten "0"s. Each read may create the level entry.
		string s = GetLevelData(levelID.ToString(), ArvhiveLevelProps.eGeneratedBombNum.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eUsedBombNum.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eL3Times.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eL4Times.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eL5Times.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eL6Times.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eWordL4.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eWordL5.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.eWordL6.ToString(), "-1");
		s += ",";
		s += GetLevelData(levelID.ToString(), ArvhiveLevelProps.WordRandomMakeup.ToString(), "-1");
		return s;
	}
	#endregion

	#region COMMONDATA json数据获取修改
	//游戏外，获得公共信息
	public void SetCommonData(string key, string value, bool updateViewNow = true, bool saveNow = true)
	{
		//缓存旧的值
		string oldValue = data.GetString(key, null);

		data.SetString(key, value, true);

		if (saveNow)
		{
			data.Save();
		}

		if (oldValue != value)
		{
			OnCommonDataChanged(key, value, oldValue, updateViewNow);
		}
	}

	public int GetCommonDataAsInt(ArvhiveCommonProps type, int defaultValue = 0)
	{
		// Both a missing key and a non-numeric stored value come back as defaultValue.
		string text = data.GetString(type.ToString(), defaultValue.ToString());
		int result;
		if (int.TryParse(text, out result))
		{
			return result;
		}
		return defaultValue;
	}
	#endregion

	//数据修改时总会触发的时间
	public void OnLevelDataChanged(string levelID, string key, string value, string oldValue, bool updateUINow)
	{
	}

	public void OnCommonDataChanged(string key, string value, string oldValue, bool updateUINow)
	{
	}

	#region 段落动画相关
	
	public RectTransform GetAndPlayCurrentCastleAnim(int referenceLevel = -1, Action<ChapterInfo> callBack = null)
	{
		// referenceLevel of zero or less means the player's TopLevel. Levels past maxLevel are
		// clamped to maxLevel for the chapter lookup.
		int startLevel = referenceLevel <= 0 ? TopLevel : referenceLevel;
		ChapterInfo chapterInfo = null;
		if (startLevel > LevelsDataMngr.Instance.maxLevel)
		{
			chapterInfo = LevelsDataMngr.Instance.GetLevelChapterInfo(LevelsDataMngr.Instance.maxLevel);
		}
		else
		{
			chapterInfo = LevelsDataMngr.Instance.GetLevelChapterInfo(startLevel);
		}
		//获得该段落所有建筑
		List<string> objectNames = (referenceLevel <= 0 && startLevel <= LevelsDataMngr.Instance.maxLevel)? chapterInfo.GetGainedPeriodObjects(startLevel) : chapterInfo.GetAllPeriodObjects();

		GameObject castle = null;
		if (null == objectNames || objectNames.Count == 0)
		{
			// With no objects, the building named "ConstructionPlant" is returned and the callback
			// still runs.
			castle = LevelsDataMngr.Instance.GetChapterBuildingPrefab("ConstructionPlant");
			if (null != callBack)
			{
				callBack(chapterInfo);
			}
			return castle.transform as RectTransform;
		}
		
		castle = LevelsDataMngr.Instance.GetChapterBuildingPrefab(startLevel > LevelsDataMngr.Instance.maxLevel? LevelsDataMngr.Instance.maxLevel : startLevel);
		// The true argument includes inactive children, so buildings that are still hidden are
		// found as well.
		Animation [] animations = castle.GetComponentsInChildren<Animation>(true);
		List<string> unshownObjectNames = new List<string>();
		for (int i = 0; i < objectNames.Count; i++)
		{//首先设置成最终状态，将需要动起来的设置默认值

			// The shown flag for a building is stored in the same archive under the building's own
			// name; a missing name counts as "0", not shown.
			string shownFlag = data.GetString(objectNames[i], "0");
			if (shownFlag == "0")
			{
				Debug.Log("应该显示而没显示过的" + objectNames[i]);
				unshownObjectNames.Add(objectNames[i]);
			}
			else
			{
				for (int j = 0; j < animations.Length; j++)
				{
					GameObject anim = animations[j].gameObject;
					if (objectNames[i] == anim.name)
					{
						animations[j].playAutomatically = false;
						anim.SetActive(true);
						// Shown buildings jump straight to their "<clip>_end" state with zero
						// fade, so only new buildings visibly animate.
						animations[j].CrossFade(animations[j].clip.name + "_end", 0, PlayMode.StopAll);
					}
				}
			}
		}

		//依次播放没出现过的建筑动画
		for (int i = 0; i < animations.Length; i++)
		{
			GameObject anim = animations[i].gameObject;
			// Matching is by GameObject name, so every animation whose name is in the unshown list
			// plays a sound, activates and is flagged.
			if (unshownObjectNames.Contains(anim.name))
			{
				AudioHelper.PlaySound("BattleScreen/" + OtherSound.castle_build.ToString());
				anim.gameObject.SetActive(true);
				//需要把烟雾也贴上去
				for (int j = 0; j < anim.transform.parent.childCount; j++)
				{
					// Turns on the sibling named "<name>_smoke" under the same parent as the
					// building.
					Transform trans = anim.transform.parent.GetChild(j);
					if (trans.name == anim.name + "_smoke")
					{
						trans.gameObject.SetActive(true);
					}
				}
				Debug.Log(anim.name + " saved");
				data.SetString(anim.name, "1");
			}
		}
		// One Save persists all the flags set in the loop above.
		data.Save();

		if (null != callBack)
		{
			callBack(chapterInfo);
		}

		if (castle == null)
		{
			return null;
		}
		// The "as" cast yields null when the building's transform is not a RectTransform.
		return castle.transform as RectTransform;
	}

	/// <summary>
	/// Runs the same selection and the same pass that sets shown buildings to their end state as
	/// GetAndPlayCurrentCastleAnim. It neither plays new buildings nor writes flags. It returns
	/// true when at least one gained object has never been shown.
	/// </summary>
	public bool HasCastleAnim(out RectTransform castleTrans, int referenceLevel = -1)
	{
		bool used = false;
		int startLevel = referenceLevel <= 0 ? TopLevel : referenceLevel;
		ChapterInfo chapterInfo = null;
		if (startLevel > LevelsDataMngr.Instance.maxLevel)
		{
			chapterInfo = LevelsDataMngr.Instance.GetLevelChapterInfo(LevelsDataMngr.Instance.maxLevel);
		}
		else
		{
			chapterInfo = LevelsDataMngr.Instance.GetLevelChapterInfo(startLevel);
		}
		//获得该段落所有建筑
		List<string> objectNames = (referenceLevel <= 0 && startLevel <= LevelsDataMngr.Instance.maxLevel)? chapterInfo.GetGainedPeriodObjects(startLevel) : chapterInfo.GetAllPeriodObjects();
		
		GameObject castle = null;
		if (null == objectNames || objectNames.Count == 0)
		{
		}
		else
		{
			castle = LevelsDataMngr.Instance.GetChapterBuildingPrefab(startLevel > LevelsDataMngr.Instance.maxLevel? LevelsDataMngr.Instance.maxLevel:startLevel);
			Animation [] animations = castle.GetComponentsInChildren<Animation>(true);
			List<string> unshownObjectNames = new List<string>();
			for (int i = 0; i < objectNames.Count; i++)
			{//首先设置成最终状态，将需要动起来的设置默认值
				
				string shownFlag = data.GetString(objectNames[i], "0");
				if (shownFlag == "0")
				{
					Debug.Log("应该显示而没显示过的" + objectNames[i]);
					unshownObjectNames.Add(objectNames[i]);
				}
				else
				{
					for (int j = 0; j < animations.Length; j++)
					{
						GameObject anim = animations[j].gameObject;
						if (objectNames[i] == anim.name)
						{
							animations[j].playAutomatically = false;
							anim.SetActive(true);
							animations[j].CrossFade(animations[j].clip.name + "_end", 0, PlayMode.StopAll);
						}
					}
				}
			}
			if (unshownObjectNames.Count > 0)
			{
				used = true;
			}
		}
		if (used)
		{
			castleTrans = castle.transform as RectTransform;
		}
		else
		{
			// When there is nothing new to show, the building is destroyed and the out value is
			// set to null.
			UnityEngine.Object.Destroy(castle);
			castleTrans = null;
		}
		return used;
	}
	
	private void ChangeChapter()
	{
	}
	
	public int GetChapterPopedIndex()
	{
		// Kept in the separate "apprecorder" data class, not in the archives store, and reads 0
		// until first set.
		return RalbeVex.Public.AY_Data.GetInt("apprecorder", "CastleCollectChapterIndex", 0);
	}
	
	public void SetChapterPopedIndex(int chapterIndex = 1)
	{
		RalbeVex.Public.AY_Data.SetInt("apprecorder", "CastleCollectChapterIndex", chapterIndex, true);
	}
	#endregion

	#region
	/// <summary>
	/// 道具解锁逻辑全部在这儿统一判定
	/// </summary>
	public static bool IsBombUnlocked
	{
		get
		{
			// These read the flags that the TopLevel setter writes. They go through the instance
			// field directly, so Instance must have been read at least once before.
			return instance.GetCommonDataAsInt(ArvhiveCommonProps.eBombUnlocked) > 0;
		}
	}

	public static bool IsShuffleUnlocked
	{
		get
		{
			return instance.GetCommonDataAsInt(ArvhiveCommonProps.eShuffleUnlocked) > 0;
		}
	}

	public static bool IsMagicUnlocked
	{
		get
		{
			return instance.GetCommonDataAsInt(ArvhiveCommonProps.eMagicUnclocked) > 0;
		}
	}

	public static bool IsUniversalUnlocked
	{
		get
		{
			return instance.GetCommonDataAsInt(ArvhiveCommonProps.eUniversalUnlocked) > 0;
		}
	}
	#endregion

	/// <summary>
	/// Listeners receive the item type and the count consumed, once for each successful ConsumeItem
	/// call.
	/// </summary>
	public class ConsumeItemEvent: UnityEvent<ArchiveItemType, int>
	{

	}

}
