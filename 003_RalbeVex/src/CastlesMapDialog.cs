/*
 * Shows a scrolling list of castle chapters and runs a one-time map tutorial. OnLoad adjusts
 * insets for screens with a top safe area, fills the grid with one item per chapter and jumps to
 * the player's current chapter with scrolling off. OnEnterEnd re-enables scrolling and item
 * animations, then checks whether the tutorial was already recorded. The tutorial raises the first
 * castle item's mark to the tutorial layer, and CastleMapTutorial calls PopBackMarkTrans to put it
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYVORIX.UIFrame;
using SYVORIX.AY_GridView;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RalbeVex.Public;
using DG.Tweening;
using TMPro;
using SelbeRix.Analytics.GTA;
using SelbeRix.Utils;
using SelbeRix.Common;

public class CastlesMapDialog : AY_DialogView
{
    public RectTransform m_Container;
    public AY_GridView m_GridView;
    public RectTransform tutorialLayer;

    /// <summary>
    /// The tutorial created by AddTutorial and started by StartTutorial.
    /// </summary>
    BaseTutorialDialog currentTutorial;
    private const string tutorialPath = "Prefabs/Tutorials/";
    private const string MarkStr = "MARK_CastleMapTutorial_0";
    /// <summary>
    /// First child of CastleItem_0, set only when the tutorial starts and restored by
    /// PopBackMarkTrans.
    /// </summary>
    Transform markTrans;

    public CastlesMapDialog()
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        m_GridView.Init();
    }

    public override void OnLoad(object args)
    {
        AjustForIphoneX();
        base.OnLoad(args);

        InitGridView();
    }

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        m_GridView.autoItemEnterAnim = true;
        m_GridView.scrollEnabled = true;
        CheckMapTutorial();
    }

    public override void OnUnload()
    {
        base.OnUnload();
    }

    void InitGridView()
    {
        m_GridView.autoItemEnterAnim = false;
        // Item keys start at "0" while chapterIndex starts at 1, and only the last item is flagged
        // isEndChapter. With 3 chapters, the items "0", "1" and "2" carry chapterIndex 1, 2 and 3,
        // and only "2" is the end chapter.
        var chapterMax = LevelsDataMngr.Instance.chapterInfoDic.Count;
        for (int i = 0; i < chapterMax; i++)
        {
            var itemData = new Hashtable();
            itemData["chapterIndex"] = i + 1;
            if (i == chapterMax - 1)
                itemData["isEndChapter"] = true;
            else
                itemData["isEndChapter"] = false;
            m_GridView.AddItem("" + i, null, null, true, itemData);
        }

        // Clamps the top level to maxLevel so a player past the last level still maps to the last
        // chapter. ScrollTo receives chapter.index - 1, matching items whose chapterIndex is their
        // position plus one.
        var lv = PlayerArchiveDataMngr.Instance.TopLevel > LevelsDataMngr.Instance.maxLevel
            ? LevelsDataMngr.Instance.maxLevel
            : PlayerArchiveDataMngr.Instance.TopLevel;
        var chapter = LevelsDataMngr.Instance.GetLevelChapterInfo(lv);
        m_GridView.ScrollTo(chapter.index - 1, false);
        // Scrolling stays disabled until OnEnterEnd turns it back on.
        m_GridView.scrollEnabled = false;
    }

    public void OnPackItemClick(int boardIdx, int packIdx)
    {
        AudioHelper.PlaySound("OnButtonClick");
    }

    /// <summary>
    /// Closes with a fade instead of the base close behaviour; the Android back button does the
    /// same.
    /// </summary>
    protected override void OnBtnCloseDialogClick()
    {
        viewManager.CloseCurrDialogOnFade();
    }

    protected override void OnAndroidBackClick()
    {
        viewManager.CloseCurrDialogOnFade();
    }

    public void AjustForIphoneX()
    {
        // A positive safe-area y switches to a layout where the grid extends past its parent's
        // edges and gets extra top and bottom padding.
        if (AY_SafeArea.GetSafeArea().y > 0)
        {
            (m_GridView.transform as RectTransform).offsetMin = new Vector2(0, -102);
            (m_GridView.transform as RectTransform).offsetMax = new Vector2(0, 132);
            m_GridView.padding.top = 132;
            m_GridView.padding.bottom = 222;
        }
    }

    void StartTutorial(TutorialType tutprialType)
    {
        // Collects every tutorial mark under this dialog before the tutorial is created.
        tutorialMarks = new List<AY_TutorialMark>(gameObject.GetComponentsInChildren<AY_TutorialMark>());
        var tutor = AddTutorial(tutprialType);
        currentTutorial.StartWork(0);
    }

    BaseTutorialDialog AddTutorial(TutorialType type)
    {
        // Loads the prefab named after the tutorial type from Prefabs/Tutorials under Resources
        // and stretches it to fill tutorialLayer. It links the prefab back to this dialog and
        // initialises it before storing it as currentTutorial.
        var tuto = Resources.Load<GameObject>(tutorialPath + type.ToString());
        var go = Instantiate(tuto);
        var rectTrans = go.GetComponent<RectTransform>();
        rectTrans.SetParent(tutorialLayer, false);
        AY_ViewUtil.TransformFullParent(rectTrans);
        var tutorDialog = go.GetComponent<BaseTutorialDialog>();
        tutorDialog.screen = this;
        tutorDialog.OnInit();
        currentTutorial = tutorDialog;
        return tutorDialog;
    }

    void CheckMapTutorial()
    {
        // The eventrecorder flag is written before the tutorial starts. The tutorial is therefore
        // never offered again, even if CastleItem_0 is missing and the method returns early.
        if (AY_Data.GetBool("eventrecorder", TutorialType.CastleMapTutorial.ToString()))
            return;
        AY_Data.SetBool("eventrecorder", TutorialType.CastleMapTutorial.ToString(), true, true);
        var children = GetComponentsInChildren<Transform>();
        List<Transform> result = new List<Transform>(children);
        var tempTrans = result.Find((p) => p.name == "CastleItem_0");
        if (tempTrans == null)
            return;
        markTrans = tempTrans.GetChild(0);
        AY_ViewManager.main.PopupToLayer(markTrans, Layers.DlgTutorial, true, (int)LayerLevel.Normal);
        StartTutorial(TutorialType.CastleMapTutorial);
    }

    public void PopBackMarkTrans()
    {
        // Re-enables the mark's GraphicRaycaster, then moves it back to the layer it had before
        // PopupToLayer.
        markTrans.GetComponent<GraphicRaycaster>().enabled = true;
        AY_ViewManager.main.BackToPreLayer(markTrans);
    }
}
