/*
 * Sets up a level before it is played: shows the capped level number, the bomb booster choice and
 * the slot-machine reward button, and launches the battle. Bomb and slot button states are stored
 * as which child object is active, named by tags such as NONE, MANY, GOT_BY_PURCHASE and
 * GOT_BY_WATCH; SetBombState switches the child and resets selectedBombCount and bombIsFromWatch.
 * On play, the selected bombs are deducted, the slot item is passed to BattleScreen and cleared
 * from storage, and the screen change is hooked to the dialog's close. A one-time tutorial is
 * loaded from Resources on enter when the top level matches an unlock level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SYVORIX;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using TMPro;
using SelbeRix.Facebook;

public class LevelPlayDialog : AY_DialogView {
    public GameObject fbConnectBtn;
    /// <summary>
    /// Activates only the child whose name equals stateTag and hides the rest; LOCKED and GET also
    /// make the button non-interactable, while other tags leave interactable as it was, so nothing
    /// here turns it back on.
    /// </summary>
    public void SetButtonState(AY_Button button, string stateTag) {
        TextMeshProUGUI tmpText = button.GetComponentInChildren<TextMeshProUGUI>(true);
        for(int i = 0; i < button.transform.childCount; i++) {
            GameObject obj = button.transform.GetChild(i).gameObject;
            if(obj.name == stateTag.ToString()) {
                obj.SetActive(true);
            } else {
                obj.SetActive(false);
            }
        }
        if(stateTag == "LOCKED" || stateTag == "GET") {
            button.interactable = false;
        }
    }

    public GameObject plusBtn;
    public GameObject minusBtn;

    public List<Sprite> btnSpList;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI selectedBombCountText;
    public TextMeshProUGUI leftBombCountText;
    public TextMeshProUGUI leftBombCountTextGot;

    public AY_Button slotBtn;
    public AY_Button addMoveBtn;

    public TextMeshProUGUI slotGetTypeText;

    /// <summary>
    /// Bombs chosen for the next battle; the bomb labels show the owned booster_bomb count minus
    /// this value.
    /// </summary>
    int currentLevel = 0;
    int selectedBombCount = 0;
    /// <summary>
    /// True when the chosen bomb is the watch-earned item, which decides which item OnBtnPlayClick
    /// deducts.
    /// </summary>
    bool bombIsFromWatch = false;

    public GameObject tishi;

    #region Tutorial
    public RectTransform tutorialLayer;
    /// <summary>
    /// StartTutorial sets currentTutorial and tutorial to the same instance; currentTutorial guards
    /// the back button and slot clicks, tutorial is used by CloseTutorial.
    /// </summary>
    BaseTutorialDialog currentTutorial;
    /// <summary>
    /// The TutorialType name is appended to this Resources folder, e.g.
    /// "Prefabs/Tutorials/LevelPlayTutorial".
    /// </summary>
    const string tutorialPath = "Prefabs/Tutorials/";
    BaseTutorialDialog tutorial = null;

    #endregion Tutorial

    public LevelPlayDialog () {
	}

    public override void OnInit ()
	{
		base.OnInit ();
    }

    public override void OnLoad (object args) {
        base.OnLoad (args);
        UpdateBtnAndText ();
        // With selectedBombCount still 0 here, SetChangeBombBtnState disables the minus button;
        // CheckButtons then sets the bomb and slot states from saved data.
        SetChangeBombBtnState ();
        CheckButtons();
    }

    public void CheckButtons() {
        // The slot button is LOCKED below the slot tutorial level; otherwise it is GET when a slot
        // item is saved and NOTGET when none is.
        if(PlayerArchiveDataMngr.Instance.TopLevel >= PersistentConfigData.SlotTutorialLevel) {
            string item = AY_Data.GetString("changeable", "slot_item", string.Empty);
            if(string.IsNullOrEmpty(item)) {
                SetButtonState(this.slotBtn, "NOTGET");
            } else {
                SetButtonState(this.slotBtn, "GET");
                // Sprite and label change only when the sprite table knows the item.
                if(SpriteDataMngr.Instance.allSprites.ContainsKey(item)) {
                    this.slotTarget.sprite = SpriteDataMngr.Instance.allSprites[item];
                    SetSlotBtnTypeText(item);
                }
            }
        } else {
            SetButtonState(this.slotBtn, "LOCKED");
        }

        // A watch-earned bomb wins, then owned boosters give MANY unless the button already shows
        // GOT_BY_PURCHASE, which keeps the current selection; with neither, NONE.
        if(AY_ItemMgr.GetItemCount("item_bomb_by_watch") > 0) {
            SetBombState("GOT_BY_WATCH");
        } else if (AY_ItemMgr.GetItemCount("booster_bomb") > 0) {
            //此处第一张不一定 需要检查购买状态 
            if(GetBombStateTag() != "GOT_BY_PURCHASE") {
                SetBombState("MANY");
            }
        } else {
            SetBombState("NONE");
        }
    }

	public void UpdateBtnAndText() {
		InitText ();
        // Both branches hide the Facebook button, so the login check does not change the result.
        if (FacebookUtils.IsLoggedIn ()) {
            fbConnectBtn.SetActive (false);
        }
        else {
            fbConnectBtn.SetActive (false);	//fb function bypass for iPad
        }

    }
    
    public override void OnEnterEnd ()
	{
		base.OnEnterEnd ();
		CheckTutorial();
	}

	public override void OnUninit () {
		base.OnUninit ();
	}

	void InitText () {
        int topLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
        // The title is capped at the number of defined levels, e.g. topLevel 120 with 100 levels
        // shows Level 100; a missing top level reads as 1.
        int level = topLevel <= LevelsDataMngr.Instance.levelsDic.Count ? topLevel : LevelsDataMngr.Instance.levelsDic.Count;
        SetTMPText(this.titleText, string.Format("Level {0}", level));
        UpdateBombCount();
    }

    void UpdateBombCount() {
        // Both labels show owned minus selected, e.g. 3 owned with 1 selected shows 2.
        this.leftBombCountText.text = string.Format("{0}", GetLeftBombCount());
        this.leftBombCountTextGot.text = this.leftBombCountText.text;
    }

    void OnBtnPlusClick() {
        CloseTutorial();
        // Sets the selection to 1 rather than adding, so repeated presses stay at 1; any running
        // level-play tutorial is closed first.
        selectedBombCount = 1;

        UpdateBombCount();
        SetBtnState(minusBtn, true, btnSpList[2]);
    }

    void OnBtnMinusClick() {
        // Decreases by one; once the count is 0, SetChangeBombBtnState disables minus so this
        // button cannot take it lower.
        selectedBombCount --;

        UpdateBombCount();

        CloseTutorial();
        SetBtnState(plusBtn, true, btnSpList[0]);
        SetChangeBombBtnState();
    }

    /// <summary>
    /// Sprite indexes: 0 is plus enabled, 1 is plus disabled, 2 is minus enabled, 3 is minus
    /// disabled. The count is capped at 3 by disabling plus.
    /// </summary>
    void SetChangeBombBtnState() {
        // Only a count of 0 or 3 changes a button here; other counts leave both as they are.
        if(this.selectedBombCount == 0) {
            SetBtnState(this.minusBtn, false, btnSpList[3]);
        }
        else if (this.selectedBombCount == 3){
            SetBtnState(this.plusBtn, false, btnSpList[1]);
        } 
    }

    void SetBtnState(GameObject btn, bool state, Sprite sp) {
        // A null button is skipped; a non-null one must carry both an AY_Button and an Image.
        if (btn == null) {
            return;
        }
        btn.GetComponent<AY_Button>().interactable = state;
        btn.GetComponent<Image>().sprite = sp;
    }


    int GetLeftBombCount() {
        // Reads the live item count on each call, so labels reflect purchases made since the last
        // refresh.
        int boomCount = AY_ItemMgr.GetItemCount ("booster_bomb");
        return boomCount - selectedBombCount;
    }

    int GetNeedBombCount() {
        return selectedBombCount;
    }

    void PopBuyBombDlg() {
        viewManager.PopupDialogByDef ("BuyPropDialog", "booster_bomb");
        AY_DialogView dlgView = viewManager.GetDialog ("BuyPropDialog");
        // Relies on GetDialog returning the dialog just popped; its close refreshes the bomb
        // labels.
        dlgView.onClose.AddListener ((closeDetail)=>{
            UpdateBombCount();
        });
    }

    void CloseTutorial() {
        // Only a LevelPlayTutorial is closed this way; the slot tutorial is left running.
        if (tutorial != null && tutorial as LevelPlayTutorial != null) {
            (tutorial as LevelPlayTutorial).OnBtnContinueClick();   //关闭教学panel
        }
    }

    void OnBtnPlayClick () {
        // Once the top level is past the last defined level, only the finish prompt is shown and
        // nothing is deducted.
        if(PlayerArchiveDataMngr.Instance.TopLevel > LevelsDataMngr.Instance.levelsDic.Count) {
            viewManager.PopupDialogByDef ("FinishGamePromptDialog", null);
            return;
        }

        int curCount = AY_ItemMgr.GetItemCount("booster_bomb");

        ItemConvert itemConvert = HPMgr.Instance.GetItemConvert("booster_bomb", 0);

        ItemInfo item = new ItemInfo("booster_bomb", selectedBombCount);
        // Purchased bombs are deducted by the item type from HPMgr's booster_bomb convert entry,
        // watch-earned ones as item_bomb_by_watch.
        if(!this.bombIsFromWatch) {
            GoodsManager.DecreaseGoods(selectedBombCount, itemConvert.item.itemType);
        } else {
            GoodsManager.DecreaseGoods(selectedBombCount, "item_bomb_by_watch");
        }

        //写进去
        closeDetail = this.selectedBombCount;
        // closeDetail carries the bomb count to close listeners; hs captures bombNum and the saved
        // slot item for BattleScreen.
        OnBtnCloseDialogClick ();
        Hashtable hs = new Hashtable ();
        hs["bombNum"] = this.selectedBombCount;
        hs["slotSth"] = AY_Data.GetString("changeable", "slot_item", string.Empty);
        // The stored slot item is cleared right after it is copied into hs, so each reward goes to
        // one battle.
        AY_Data.SetString("changeable", "slot_item", string.Empty, isSaveNow:true);
        this.onClose.AddListener((detail)=>{
            // BattleScreen is loaded behind a loading mask from this onClose listener, with hs as
            // its arguments.
            viewManager.LoadingMask (()=> {
                viewManager.GotoScreenForwardNone ("BattleScreen", hs);
	        });
        });
    }

    void OnBtnCloseClick () {
        AY_ScreenView currentScreen = viewManager.GetCurrScreen ();
        // Over a battle, closing returns to HomeScreen behind a loading mask; elsewhere the dialog
        // just closes with the HomeScreen close effect.
        if (currentScreen as BattleScreen) {
            onClose.AddListener ((closeDetail) => {
                viewManager.LoadingMask (() => {
                    viewManager.GotoScreenForwardNone ("HomeScreen", null);
                });
            });
            NormalClose ();
        } else {
            viewManager.CloseDialog (viewName, GetEffectParam ("HomeScreen", viewName, DIALOG_CLOSE));
        }
    }

    protected override void OnAndroidBackClick ()
	{
        if (currentTutorial != null && currentTutorial.gameObject.activeSelf) {
            //tutorial in process, can not close
            return;
        }
		OnBtnCloseClick ();
	}

    void OnBtnFBConnectClick () {
        // "level_before" becomes the scene id of FBConnectDialog's fb_conn_begin event.
        viewManager.PopupDialogByDef("FBConnectDialog", "level_before");
    }

    void CheckTutorial () {
		TutorialType tutorialType = GetTutorialType ();
		if (tutorialType != TutorialType.None) {
			StartTutorial (tutorialType);
		}
	}

	TutorialType GetTutorialType () {
		TutorialType tutorial = TutorialType.None;
		// Each tutorial is shown once, since its eventrecorder flag is saved as soon as it is
		// chosen; the bomb tutorial is checked first.
		int playTopLevel = PlayerArchiveDataMngr.Instance.TopLevel;

		bool hashTookBomb = AY_Data.GetBool ("eventrecorder", TutorialType.LevelPlayTutorial.ToString (), false); //改为本地存档 只在本地记录
		// Fires when the top level is one past bomb_unlock_level, e.g. unlock level 5 gives level
		// 6; a missing setting (-1) gives level 0.
		if (!hashTookBomb && playTopLevel == AY_Data.GetInt("gameparams","bomb_unlock_level",-1) + 1) { //解锁等级的情况下 并且没有看过 弹出
			AY_Data.SetBool ("eventrecorder", TutorialType.LevelPlayTutorial.ToString (), true, isSaveNow:true);
			tutorial = TutorialType.LevelPlayTutorial;
		} else if(playTopLevel == PersistentConfigData.SlotTutorialLevel) {
            if(!AY_Data.GetBool ("eventrecorder", TutorialType.SlotMachineTutorial.ToString (), false)) {
                AY_Data.SetBool ("eventrecorder", TutorialType.SlotMachineTutorial.ToString (), true, isSaveNow:true);
			    tutorial = TutorialType.SlotMachineTutorial;
            }
        }

		return tutorial;
	}

    void StartTutorial (TutorialType tutprialType) {
		// Tutorial marks are collected from this dialog's children before the tutorial is created.
		this.tutorialMarks = new List<AY_TutorialMark> (gameObject.GetComponentsInChildren<AY_TutorialMark> ());
		tutorial = AddTutorial (tutprialType);
		// currentTutorial is the instance AddTutorial just stored, the same one assigned to
		// tutorial.
		currentTutorial.StartWork (0f);
	}

    BaseTutorialDialog AddTutorial (TutorialType type) {
		// Resources.Load returns null for a missing prefab, which Instantiate then rejects.
		GameObject presObj = Resources.Load<GameObject>(tutorialPath + type.ToString ());
		GameObject tutorialObj = GameObject.Instantiate (presObj);
		RectTransform trans = tutorialObj.GetComponent<RectTransform> ();
		// Passing false keeps local values so TransformFullParent can stretch the tutorial over
		// the layer.
		trans.SetParent (tutorialLayer, false);
		AY_ViewUtil.TransformFullParent (trans);

		BaseTutorialDialog tutorial = tutorialObj.GetComponent<BaseTutorialDialog> ();
		// The tutorial's screen is this dialog, so the tutorial can reach back into it.
		tutorial.screen = this;
		tutorial.OnInit ();
		currentTutorial = tutorial;
		return tutorial;
	}

    void OnBtnSlotClick() {
        // During an active slot tutorial the click is reported as eClickTarget and grants the
        // configured reward, also marking the free reward as taken.
        if(currentTutorial != null && currentTutorial as SlotMachineTutorial  != null && currentTutorial.gameObject.activeSelf) {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickTarget);
            string item = PersistentConfigData.SlotTutorialReward;
            AY_Data.SetString("changeable", "slot_item", item, isSaveNow:true);
            AY_Data.SetBool("eventrecorder", "slot_free_reward_got", true, isSaveNow:true);
            viewManager.PopupDialogOnFade("SlotMachine", item);
            return;
        }

        // Outside the tutorial the first click still grants the same free reward once; after that
        // each click opens SlotWatchDialog.
        if(!AY_Data.GetBool("eventrecorder", "slot_free_reward_got", false)) {
            string item = PersistentConfigData.SlotTutorialReward;
            AY_Data.SetString("changeable", "slot_item", item, isSaveNow:true);
            AY_Data.SetBool("eventrecorder", "slot_free_reward_got", true, isSaveNow:true);
            viewManager.PopupDialogOnFade("SlotMachine", item);
            return;
        }

        viewManager.PopupDialogByDef("SlotWatchDialog", null);
    }

    public void OnGetItemBySlotMachine() {
        string item = AY_Data.GetString("changeable", "slot_item", string.Empty);

        // Shows the tishi object and marks the button GET, then takes label and sprite from the
        // stored item.
        tishi.gameObject.SetActive(true);
        SetButtonState(this.slotBtn, "GET");
        SetSlotBtnTypeText(item);

        if(SpriteDataMngr.Instance.allSprites.ContainsKey(item)) {
            this.slotTarget.sprite = SpriteDataMngr.Instance.allSprites[item];
        }
    }

    void SetSlotBtnTypeText(string item) {
        // Only these five ids set a label; any other id leaves the previous text.
        if(item == "booster_shuffle") {
            this.slotGetTypeText.text = "SHUFFLE";
        }

        if(item == "booster_wand") {
            this.slotGetTypeText.text = "WAND";
        }

        if(item == "booster_power") {
            this.slotGetTypeText.text = "MAGIC\nLETTER";
        }

        if(item == "item_add_3_move") {
            this.slotGetTypeText.text = "MOVES";
        }

        if(item == "item_upgrade_hint") {
            this.slotGetTypeText.text = "HINT";
        }
    }

    public Image slotTarget;

    public Transform btnBomb;

    void OnBtnBombClick() {
        // MANY selects one purchased bomb, pressing again returns to MANY with none selected, a
        // watch bomb cannot be toggled, and NONE opens BombWatchDialog.
        string tag = GetBombStateTag();
        if(tag == "GOT_BY_PURCHASE") {
            SetBombState("MANY");
            this.selectedBombCount = 0;
            UpdateBombCount();
        } else if (tag == "GOT_BY_WATCH") {
            return;
        } else if (tag == "NONE") {
            viewManager.PopupDialogByDef("BombWatchDialog", null);
        } else if (tag == "MANY") {
            SetBombState("GOT_BY_PURCHASE");
            // Called after the state change, so the selection stays 1 and any level-play tutorial
            // closes.
            OnBtnPlusClick();
        }
    }

    string GetBombStateTag() {
        // The first active child names the state; with none active the result is empty, which
        // matches no branch in OnBtnBombClick.
        Transform tmp = null;
        for(int i = 0; i < this.btnBomb.childCount; i++) {
            tmp = this.btnBomb.GetChild(i);
            if(tmp.gameObject.activeSelf) {
                return tmp.name;
            }
        }

        return string.Empty;
    }

    public string SetBombState(string tag) {
        Transform tmp = null;
        // Besides switching the child, each known tag resets the selection: purchase and watch
        // select one bomb, NONE and MANY select none; unknown tags only switch children, and the
        // method always returns an empty string.
        for(int i = 0; i < this.btnBomb.childCount; i++) {
            tmp = this.btnBomb.GetChild(i);
            if(tmp.name == tag) {
                tmp.gameObject.SetActive(true);
            } else {
                tmp.gameObject.SetActive(false);
            }
        }

        if(tag == "GOT_BY_PURCHASE") {
            this.selectedBombCount = 1;
            this.bombIsFromWatch = false;
            UpdateBombCount();
        } else if (tag == "GOT_BY_WATCH") {
            this.selectedBombCount = 1;
            this.bombIsFromWatch = true;
        } else if (tag == "NONE") {
            this.selectedBombCount = 0;
            this.bombIsFromWatch = false;
        } else if (tag == "MANY") {
            this.selectedBombCount = 0;
            UpdateBombCount();
            this.bombIsFromWatch = false;
        }

        return string.Empty;
    }    
}
