/*
 * Fills one chapter cell of a grid. OnCommitData reads chapterIndex and isEndChapter from the
 * item's Hashtable args and parents that chapter's preview object under container.
 * InitTextByChapterIndex then fills the titles and the per-level markers. Each level's state comes
 * from comparing the player's TopLevel with the chapter's StartLevel and with each level id, and
 * the same lock test picks the title text, colour and background objects.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using SYVORIX.AY_GridView;
using System.Collections.Generic;

public class CastleItemView : AY_GridItemViewBase {

    public GameObject lineContainer;
    public Transform container;
    public TextMeshProUGUI chapterTitleText;
    public TextMeshProUGUI levelTitleTextLock;
    public TextMeshProUGUI levelTitleTextUnlock;
    public TextMeshProUGUI[] levelInfoTexts;
    public LevelInfoItemView[] levelInfoItemViews;
    public GameObject[] bg1Gos;
    public GameObject[] bg2Gos;
    public Color[] levelTitleColors;

    protected override void OnCommitData(GridItem item)
    {
        base.OnCommitData(item);

        Hashtable argsTables = item.args as Hashtable;
        // The args values must be a boxed int and a boxed bool, because any other type throws on
        // unboxing.
        int chapterIndex = (int)argsTables["chapterIndex"];
        bool isEndChapter = (bool)argsTables["isEndChapter"];
        lineContainer.SetActive(!isEndChapter);
        GameObject go = LevelsDataMngr.Instance.GetChapterPreviewPrefabByChapter(chapterIndex);
        go.transform.SetParent(container);
        // Scale and position are set after parenting, so they are relative to container.
        go.transform.localScale = Vector3.one * 0.8f;
        go.transform.localPosition = Vector3.zero;

        InitTextByChapterIndex(chapterIndex);
    }
    private void InitTextByChapterIndex(int chapterIndex)
    {
        Dictionary<string, ChapterInfo> dic = LevelsDataMngr.Instance.chapterInfoDic;
        List<ChapterInfo> chapterInfoList = new List<ChapterInfo>(dic.Values);
        // A linear search over the dictionary's values for the chapter whose index field matches.
        ChapterInfo info = chapterInfoList.Find(p => p.index == chapterIndex);
        levelTitleTextLock.text = string.Format("Level {0}-{1}", info.StartLevel, info.EndLevel);
        levelTitleTextUnlock.text = levelTitleTextLock.text;
        chapterTitleText.text = string.Format("Episode {0}", chapterIndex);

        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        List<int> lvids = new List<int>(info.periodLevel.Keys);
        // levelInfoTexts and levelInfoItemViews need at least as many entries as periodLevel has
        // keys, and the keys are taken in the dictionary's enumeration order.
        for (int i = 0; i < lvids.Count; i++)
        {
            levelInfoTexts[i].text = string.Format("Level {0}", lvids[i]);
            // Example with StartLevel 10, TopLevel 12 and levels 10 to 13: levels 10, 11 and 12
            // get state 1 and level 13 gets state 2, while with TopLevel 10 every level gets state
            // 0.
            if (topLevel <= info.StartLevel)
            {//关卡未解锁 
                levelInfoItemViews[i].Init(0);
            } else if (topLevel < lvids[i])
            {
                levelInfoItemViews[i].Init(2);
            } else
            {
                levelInfoItemViews[i].Init(1);
            }

        }
        if (topLevel <= info.StartLevel)
        {//关卡未解锁
            levelTitleTextUnlock.gameObject.SetActive(false);
            levelTitleTextLock.gameObject.SetActive(true);
            // Index 0 of levelTitleColors and of each background array is the locked look, and
            // index 1 is the unlocked look.
            levelTitleTextLock.color = levelTitleColors[0];
            bg1Gos[0].SetActive(true);
            bg1Gos[1].SetActive(false);
            bg2Gos[0].SetActive(true);
            bg2Gos[1].SetActive(false);
        } else
        {
            levelTitleTextUnlock.gameObject.SetActive(true);
            levelTitleTextLock.gameObject.SetActive(false);
            levelTitleTextUnlock.color = levelTitleColors[1];
            bg1Gos[0].SetActive(false);
            bg1Gos[1].SetActive(true);
            bg2Gos[0].SetActive(false);
            bg2Gos[1].SetActive(true);
        }
    }
}
