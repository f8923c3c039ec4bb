/*
 * Loads a CSV of level numbers and tutorial names from Resources in Awake, exposes the manager
 * through a static instance, and answers lookups in both directions.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public const string TUTORIAL_DATA_PATH = "Data/tutorials";
    public const string TUTORIAL_PREFAB_PATH = "Prefabs/Tutorials/";
    public Dictionary<int, string> tutorialLevels;
    public static TutorialManager instance = null;

    public bool IsTutorialLevel(int level)
    {
        return tutorialLevels.ContainsKey(level);
    }

    public void Awake()
    {
        instance = this;
        LoadTutorialsInfo();
    }

    /// <summary>
    /// Lines are split on CR and LF with blank ones dropped, and fields are split on commas with
    /// empty ones removed, so "3,,intro" still yields level 3. The first field must parse as an
    /// integer, and the first entry for a repeated level wins.
    /// </summary>
    private void LoadTutorialsInfo()
    {
        tutorialLevels = new Dictionary<int, string>();

        TextAsset csvAsset = Resources.Load<TextAsset>(TUTORIAL_DATA_PATH);

        // 再读csv文件
        string strText = csvAsset.text;

        string[] lineArray = strText.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < lineArray.Length; ++i)
        {
            string[] dataArray = lineArray[i].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (dataArray.Length >= 2)
            {
                int level = int.Parse(dataArray[0]);
                if (!tutorialLevels.ContainsKey(level))
                {
                    tutorialLevels.Add(level, dataArray[1]);
                }
            }
        }
    }

    /// <summary>
    /// Reverse lookup: returns the first level whose name matches, or 0 when the name is absent.
    /// </summary>
    public int GetTutorialLevels(string tutorialName)
    {
        if (tutorialLevels.ContainsValue(tutorialName))
        {
            foreach (var vp in tutorialLevels)
            {
                if (vp.Value == tutorialName)
                {
                    return vp.Key;
                }
            }
        }
        return 0;
    }
}
