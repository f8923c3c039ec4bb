/*
 * Shows a preview of one chapter's castle. OnLoad takes the chapter index as an int and attaches
 * that chapter's preview prefab to castleContainer, centred at 0.8 scale; the collect button just
 * closes the dialog.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RalbeVex.Public;
using DG.Tweening;

public class CastleCollectDialog: AY_DialogView
{
    public Transform castleContainer;
    public CastleCollectDialog()
    {
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        var chapterIndex = (int)args;
        AddCastleMap(chapterIndex);
    }

    void AddCastleMap(int chapterIndex)
    {
        var map = LevelsDataMngr.Instance.GetChapterPreviewPrefabByChapter(chapterIndex);
        map.transform.SetParent(castleContainer);
        map.transform.localScale = Vector3.one * 0.8f;
        map.transform.localPosition = Vector3.zero;
    }

    void OnBtnCollectClick()
    {
        OnBtnCloseDialogClick();
    }
}
