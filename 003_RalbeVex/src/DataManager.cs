/*
 * Holds the data managers and starts them. Init registers the archive path with AY_Data as
 * persistent data, then fetches each manager's singleton if its flag is set. When loadAllMachines
 * is set, it calls Init on the MachineManager already held in machnMngr, which Init itself never
 * fetches. Managers whose flag is off keep whatever reference they had.
 */
using System;
using RalbeVex;
using RalbeVex.Public;
using UnityEngine;

/// <summary>
/// RawData文件下的音效统一交由AudioManger管理、图片由SpriteDataMngr管理， 程序使用的数据存放：resources -- dataes文件夹
/// </summary>
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// An ordinary field set by Init, not a static one, so it is reached only through a reference
    /// to this component.
    /// </summary>
    public DataManager instance;
    /// <summary>
    /// 各种单词
    /// </summary>
    public WordsLibManager wordsLib;
    /// <summary>
    /// 各种任务
    /// </summary>
    public MissionManager missionMngr;
    /// <summary>
    /// 关卡信息
    /// </summary>
    public LevelsDataMngr levelMngr;
    /// <summary>
    /// 玩家存档
    /// </summary>
    public PlayerArchiveDataMngr archiveMngr;
    /// <summary>
    /// 所有图片
    /// </summary>
    public SpriteDataMngr spritesMngr;
    /// <summary>
    /// 所有机械
    /// </summary>
    public MachineManager machnMngr;

    public const string ARCHIVE_DATA_PATH = "archives";
    public const string PROP_DATA_PATH = "props";

    /// <summary>
    /// 可以选择是否初始化词库
    /// </summary>
    public bool initWordLib = true;

    /// <summary>
    /// 可以选择不读取任务数据
    /// </summary>
    public bool readMissions = true;
    /// <summary>
    /// 可以选择不读取关卡数据
    /// </summary>
    public bool readLevels = true;
    /// <summary>
    /// 可以选择不读存档
    /// </summary>
    public bool readArchives = true;

    public bool readPropArchives = true;

    public bool loadAllSprites = true;
    
    public bool loadAllMachines = true;

    [ContextMenu("生成词库")]
    public void GenerateWordsLib()
    {
        wordsLib.GetAndSaveSortedLibWithAnswer();
    }

    public void Init()
    {
        instance = this;
        AY_Data.AddDataClass(ARCHIVE_DATA_PATH, DataType.Persistent, ARCHIVE_DATA_PATH, null);
        if (initWordLib)
        {
            wordsLib = WordsLibManager.Instance;
        }
        if (readMissions)
        {
            missionMngr = MissionManager.Instance;
        }
        if (readLevels)
        {
            levelMngr = LevelsDataMngr.Instance;
        }
        if (readArchives)
        {
            archiveMngr = PlayerArchiveDataMngr.Instance;
        }
        if (loadAllSprites)
        {
            spritesMngr = SpriteDataMngr.Instance;
        }
        if (loadAllMachines)
        {
            machnMngr.Init();
        }
    }

    public static string[] GetTextAssetAllLines(string pathUnderResources) // 路径就是文件名
    {
        // A missing asset makes textAsset null, and the next line then throws.
        TextAsset textAsset = Resources.Load(pathUnderResources, typeof(TextAsset)) as TextAsset;
        string assetContent = textAsset.text;
        // Splitting on both CR and LF with empty entries removed drops blank lines and treats CRLF
        // as one break: a, CRLF, CRLF, b yields just a and b.
        return assetContent.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries); // 多次换行按一次换行处理
    }

}
