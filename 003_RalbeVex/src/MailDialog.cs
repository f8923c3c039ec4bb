/*
 * Shows the newest unread mail, with its message text and a row of reward items, then marks it
 * read and applies its rewards. On load it takes the last entry of the unread list and marks it
 * read. It then builds item views from the mail's JSON actions and runs each action through the
 * redeem handlers. The actions string is parsed twice: once to list items for display and once to
 * apply them. While open, the dialog lifts itself to the tutorial layer when its animation reports
 * state 1, and returns to its previous layer at state 4.
 */
using UnityEngine;
using System.Collections;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using TMPro;
using SimpleJSON;
using System.Collections.Generic;
using SelbeRix.Mail;

public class MailDialog : AY_DialogView {
    public TextMeshProUGUI infoText;
    public Transform itemContainer;
    public GameObject itemPrefab;

    void OnBtnOKClick () 
    {
        OnBtnCloseDialogClick ();
    }

    /// <summary>
    /// Left empty, so the Android back button does nothing while this dialog is open; only the OK
    /// button closes it.
    /// </summary>
    protected override void OnAndroidBackClick ()
    {

    }

    public override void OnLoad (object args)
    {
        base.OnLoad (args);
        InitAndReadMail ();
        // Paired with the removal in OnUnload, so the handler does not stay on the event after the
        // dialog is gone.
        this.onAnimStateChanged.AddListener (OnAnimStateChange);
    }

    void InitAndReadMail ()
    {      
        List<AY_MailData> list = MailService.GetAllUnreadMail ();
       
        // The last element of the unread list is taken as the mail to show, so the list must hold
        // at least one mail.
        AY_MailData mailData = list [list.Count - 1];
        // The mail is marked read before ReadMail applies its rewards.
        MailService.MarkMailAsRead (mailData);


        AddItems (mailData);
        ReadMail (mailData);
    }

    public override void OnUnload ()
    {
        base.OnUnload ();
        this.onAnimStateChanged.RemoveListener (OnAnimStateChange);
    }

    private void AddItems(AY_MailData mailData)
    {
        infoText.text = mailData.message;
        List<ItemInfo> itemList = GetItemList (mailData);
        // When no entry qualifies as an item, no views are created and the message text is moved
        // to local y 80 instead.
        if (itemList.Count > 0) {
            foreach (ItemInfo itemInfo in itemList) {
                
                GameObject go = GameObject.Instantiate (itemPrefab);
                go.transform.SetParent (itemContainer);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                ShopItemView shopView = go.GetComponent<ShopItemView> ();
                Hashtable para = new Hashtable ();
                para ["itemInfo"] = itemInfo;
                shopView.Init (para);
            }
        } else
            infoText.transform.SetLocalPosY(80);
    }

    private void OnAnimStateChange (int detail)
    {
        if (detail == 1) {
            viewManager.PopupToLayer (transform, SYVORIX.UIFrame.Layers.DlgTutorial, true, 1);
        } else if (detail == 4) {
            viewManager.BackToPreLayer (transform);
        }      
    }

    public static void ReadMail (AY_MailData mailData)
    {
        // actions is expected to be JSON whose children are action objects. A parse error is
        // logged, and no action is applied.
        if (mailData != null && !string.IsNullOrEmpty (mailData.actions)) {
            SimpleJSON.JSONNode parsedAction = null;
            try {
                parsedAction = SimpleJSON.JSONNode.Parse (mailData.actions);
            } catch (System.Exception ex) {
                Debug.LogError ("MarkMailAsRead Parse Error: " + ex.Message);
            }

            if (parsedAction != null && parsedAction.Count > 0) {
                // Every action in the mail is redeemed with the same fixed reward rank of 5.
                int rewardRank = 5;

                foreach (JSONNode actionJson in parsedAction.Childs) {
                    string action = actionJson ["action"].Value;
                    int ret = 0;
                    // Each action is tried first with AY_Redeem. Only when that returns false is
                    // it passed on to AY_BaseGameApp.DealRedeemActionInter.
                    ret = (AY_Redeem.DealRedeemAction(actionJson, rewardRank) == true) ? 0 : 1;

                    if (ret != 0) {
                        ret = AY_BaseGameApp.DealRedeemActionInter(actionJson) ? 0 : 1;
                    }
                }
            }
        }
    }

    List<ItemInfo> GetItemList (AY_MailData mailData)
    {
        List<ItemInfo> result = new List<ItemInfo>();
        if (mailData != null && !string.IsNullOrEmpty (mailData.actions)) {
            SimpleJSON.JSONNode parsedAction = null;
            try {
                parsedAction = SimpleJSON.JSONNode.Parse (mailData.actions);
            } catch (System.Exception ex) {
                Debug.LogError ("MarkMailAsRead Parse Error: " + ex.Message);
            }

            if (parsedAction != null && parsedAction.Count > 0) {
                foreach (JSONNode actionJson in parsedAction.Childs) {
                    string action;
                    string itemName = actionJson ["item_name"].Value;
                    
                    int itemCount;
                    // Only entries that pass the format check become items. For example, action
                    // get_item with a known prop name and value "3" yields an ItemInfo with a
                    // count of 3.
                    if(IsCorrectGotItemFormat(actionJson,out action, out itemName, out itemCount))
                    {
                        ItemInfo itemInfo = new ItemInfo(itemName,itemCount);
                        result.Add(itemInfo);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// All three checks run without stopping early, so every out value is assigned. action must be
    /// get_item, item_name must be in GameConst.GetAllProps(), and value must parse as an int; when
    /// value does not parse, itemCount ends as 0.
    /// </summary>
    private bool IsCorrectGotItemFormat(JSONNode actionJson, out string action, out string itemName, out int itemCount)
    {
        List<string> allProps = GameConst.GetAllProps();
        bool result = true;
        action = actionJson["action"].Value;
        itemName = actionJson["item_name"].Value;
        string itemStr = actionJson["value"].Value;
        
        if (action != "get_item")
            result = false;
        if (!allProps.Contains(itemName))
            result = false;
        itemCount = 0;
        if (!int.TryParse(itemStr, out itemCount))
            result = false;

            return result;
    }
}
