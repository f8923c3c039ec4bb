/*
 * Shows what a successful purchase granted. Args must be a List<ItemInfo>, and each entry becomes
 * a ShopItemView; an empty list switches to a no-ads message instead. When no HomeScreen exists,
 * animation events lift the dialog above other layers. On the HomeScreen, the coin-fly animation
 * starts once this dialog finishes closing as the last open dialog.
 */
using TMPro;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using RalbeVex.Public;
using SYVORIX.UIFrame;

public class ShopSucDialog : AY_DialogView
{
    public Transform itemContainer;
    public GameObject itemPrefab;
    public GameObject noAdsImg;
    public TextMeshProUGUI info;

    /// <summary>
    /// With two or more open dialogs a normal close is used; with exactly one, a HomeScreen close
    /// effect is used; with none, nothing happens.
    /// </summary>
    protected override void OnBtnCloseDialogClick()
    {
        var dialogCount = viewManager.GetDialogCount();
        if (viewManager.GetDialogCount()>=2)
        {
            NormalClose();
        }
        else if (dialogCount == 1)
        {
            viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
        }
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        AddItems(args);
        ChangeItemContainerScale(args);
        onAnimStateChanged.AddListener(OnAnimStateChange);
    }

    public override void OnUnload()
    {
        base.OnUnload();
        onAnimStateChanged.RemoveListener(OnAnimStateChange);
    }

    private void AddItems(object args)
    {
        // If args is null or not a list, infoLists is null and Count throws.
        var infoLists = args as List<ItemInfo>;
        noAdsImg.SetActive(infoLists.Count<=0);
        if(infoLists.Count <= 0)
        {
            info.text = "Purchase succeed!\nEnjoy your game with\nNO ADs!";
        }
        foreach (ItemInfo itemInfo in infoLists)
        {
            GameObject go = Instantiate(itemPrefab);
            go.transform.SetParent(itemContainer);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            ShopItemView view = go.GetComponent<ShopItemView>();

            Hashtable param = new Hashtable();
            param["itemInfo"] = itemInfo;
            view.Init(param);
        }
    }

    private void ChangeItemContainerScale(object args)
    {
        var infoLists = args as List<ItemInfo>;
        if(infoLists.Count <= 1)
        {
            // One reward, or none, is enlarged to 1.5 times its size.
            itemContainer.localScale = Vector3.one * 1.5f;
        }
    }

    private void OnAnimStateChange(int detail)
    {
        var homeScreen = FindObjectOfType<HomeScreen>();
        if (homeScreen == null)
        {
           
            if (detail == AY_DialogView.ANIM_STATE_OPEN)
            {
                viewManager.PopupToLayer(this.transform, Layers.DlgTutorial, true, 1, true);
            }
            else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
            {
                viewManager.BackToPreLayer(this.transform);
            }
        }

        if(homeScreen != null)
        {
            int dialogCount = viewManager.GetDialogCount();
            // Coins fly only when this dialog finishes closing and exactly one dialog is counted.
            // The animation runs on the HomeScreen one frame later.
            if (detail == AY_DialogView.ANIM_STATE_FINISHED && dialogCount == 1)
            {
                StartCoinFly();
            }
        }
    }

    private void StartCoinFly()
    {
        PlayCoinsFlyAnim();
    }

    private void PlayCoinsFlyAnim()
    {
        HomeScreen homeScreen = FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            GameUtils.WaitForFramesDo(1, () =>
            {
                homeScreen.PlayCoinFlyAnim();
            });
        }
    }
}
