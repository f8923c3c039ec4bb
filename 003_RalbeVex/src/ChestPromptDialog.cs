/*
 * Shows a prompt explaining how a level or star chest is earned. OnLoad reads the chest type and a
 * count from a Hashtable, picks the sprite and localized texts, and formats the count into the
 * info line. Continue, the close button and the Android back key all close the dialog with the
 * HomeScreen close effect.
 */
using SYVORIX.UIFrame;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestPromptDialog : AY_DialogView
{

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI infoText;
    public Image chestImg;
    public Sprite[] chestSprites;
    ChestType chestType;
    int levelOrStarCount;


    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        InitText(args);
    }

    void InitText(object args)
    {
        Hashtable h = args as Hashtable;
        chestType = (ChestType)System.Enum.Parse(typeof(ChestType), (string)h["ChestType"]);
        // The "levelOrStarCount" entry must be a boxed int, or the cast throws. It fills the {0}
        // placeholder in the localized info text.
        levelOrStarCount = (int)h["levelOrStarCount"];
        if (chestType == ChestType.LevelChest)
        {
            // chestSprites[0] is used for level chests and chestSprites[1] for every other type.
            // SetNativeSize resizes the image to each sprite's own size.
            chestImg.sprite = chestSprites[0];
            chestImg.SetNativeSize();
            titleText.text = AY_Localization.GetViewText(viewName, "LevelTitleText");
            infoText.text = string.Format(AY_Localization.GetViewText(viewName, "LevelInfoText"), levelOrStarCount);
        }
        else
        {
            chestImg.sprite = chestSprites[1];
            chestImg.SetNativeSize();
            titleText.text = AY_Localization.GetViewText(viewName, "StarTitleText");
            infoText.text = string.Format(AY_Localization.GetViewText(viewName, "StarInfoText"), levelOrStarCount);
        }
    }

    void OnBtnContinueClick()
    {
        OnBtnCloseDialogClick();
    }

    protected override void OnBtnCloseDialogClick()
    {
        viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
    }

    protected override void OnAndroidBackClick()
    {
        OnBtnCloseDialogClick();
    }

}
