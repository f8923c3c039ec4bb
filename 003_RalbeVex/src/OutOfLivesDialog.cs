/*
 * Shown when the player has no hearts. It offers a coin refill, a rewarded ad for one heart, and a
 * shop, while counting down to the next heart. OnLoad records whether the dialog was opened inside
 * a level or outside, and that choice picks the ad tag, the logged level id and the close effect.
 * A once-per-second timer refreshes the countdown and closes the dialog, along with any open shop,
 * as soon as the heart count rises above zero. A second timer, started after the enter animation,
 * checks the network for the ad. While the shop is open, the home screen's coin and life buttons
 * are lifted into the dialog layer.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using TMPro;
using UnityEngine.UI;
using SelbeRix.Common;
using System.Collections.Generic;
using SelbeRix.Ads;
using RalbeVex.Public;

public class OutOfLivesDialog : AY_DialogView {
    public TextMeshProUGUI countDownText;
	public TextMeshProUGUI coinCountText;
	public GameObject FillBtn;
    public GameObject ShopBtn;
    public GameObject btnWatch;
    bool doHomeExitAnim = false;
    string fromWhere;
    public BadNet badNetBehaviour;

    public override void OnLoad (object args)
    {
        base.OnLoad (args);
        
        fromWhere = args as string;
        
        if(string.IsNullOrEmpty(fromWhere))
        {
            // A null or empty argument means the dialog was opened outside a level. Any other
            // string, whatever its content, means inside.
            fromWhere = "level_outside";
        }
        else
            fromWhere = "level_inside";
        
        // When no rewarded ad can be shown yet, the watch button stays hidden until AdsManager
        // raises OnRewardTimeUp; OnTimeUp answers that by showing the button.
        if(AdsManager.CanWatchRewardNow() == false)
        {           
            btnWatch.SetActive(false);
            AdsManager.OnRewardTimeUp += OnTimeUp;
            AdsManager.StartInvokeRewardCount();
        }
        else
        {           
            btnWatch.SetActive(true);
        }      

        
        Init ();    
    }

    public override void OnEnterEnd ()
    {
        base.OnEnterEnd ();

        // Calls CheckNet immediately and then every second, handing the bad-network view to
        // AdsManager on each tick.
        InvokeRepeating ("CheckNet", 0, 1);
    }

    private void CheckNet()
    {
        AdsManager.CheckNet (badNetBehaviour);  
    }


    public override void OnUnload ()
    {
        base.OnUnload ();
        // Sets the whole OnRewardTimeUp event to null, which drops the OnTimeUp subscription made
        // in OnLoad.
        if(AdsManager.OnRewardTimeUp != null)
            AdsManager.OnRewardTimeUp = null;
    }
    
    private void LogBuyItemGTA(string id, int num)
    {
        Dictionary<ParamKey, string> dict = new Dictionary<ParamKey, string>();
        dict.Add(ParamKey.item_id, id);
        dict.Add(ParamKey.item_num, num.ToString());
        
        // Inside a level, the logged level id is read from the archive entry for the current
        // battle level. Outside a level, it is read from the entry for the top level reached.
        if(fromWhere == "level_inside")
            dict.Add (ParamKey.level_id, PlayerArchiveDataMngr.Instance.GetLevelData (BattleScreen.instance.levelInfo.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        else
            dict.Add (ParamKey.level_id, PlayerArchiveDataMngr.Instance.GetLevelData (PlayerArchiveDataMngr.Instance.TopLevel.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        
        dict.Add(ParamKey.type, fromWhere);
        GameApp.gtaService.LogEvent("item_buywithcoin",dict);
    } 
	
    void Init ()
    {
        UpdateText ();  
        UpdateBtnState ();
        // Runs UpdateTimeText at once and then every second, until UpdateTimeText cancels itself
        // once a heart is available.
        InvokeRepeating ("UpdateTimeText", 0, 1);
    }

	void UpdateText ()
    {
        int refillCost = HPMgr.Instance.GetItemConvert(GameConst.ITEM_PROP_HEART).coinCount;
		SetTMPText (coinCountText,refillCost.ToString());

    }
	
    void UpdateBtnState ()
    {
        FillBtn.gameObject.SetActive (true);
    }
	

    void OnBtnRefillClick ()
    {       
        ItemConvert itemConvert = HPMgr.Instance.GetItemConvert (GameConst.ITEM_PROP_HEART);
        // With fewer coins than the heart refill costs, the shop opens instead. For example, a
        // cost of 900 with 800 coins goes to the shop, while 900 coins is enough.
        if (AY_ItemMgr.GetItemCount("item_coin") < itemConvert.coinCount)
        {
            PopShopDialog();
        }
        else
        {
            GoodsManager.DecreaseCoin(itemConvert.coinCount);
            HPMgr.IncreaseItem (itemConvert.item.itemType, itemConvert.item.itemCount, 101);
            
            // closeDetail 3 is set after hearts are gained, and the close button sets 2. Outside a
            // level the dialog closes with the home-screen effect; inside, it uses the normal
            // close.
            closeDetail = 3;
            if(fromWhere == "level_outside")
                viewManager.CloseDialog(viewName, GetEffectParam(ConstDefineGM2.ScreenName_HomeScreen, viewName, DIALOG_CLOSE));
            else
                NormalClose();
            LogBuyItemGTA("item_heart",itemConvert.item.itemCount);
        }
   
    }

    void OnBtnWatchClick()
    {
        AdsManager.ShowRewardAds (fromWhere == "level_outside"? AdsTag.LiveOutside : AdsTag.LiveInside, RewardCallBack);
    }

    private void RewardCallBack(RewardVideoStatus state)
    {
        if (state == RewardVideoStatus.Successed)
        {
            // A successful ad restarts the reward timer and grants one heart. Any other status
            // leaves the dialog open and unchanged.
            AdsManager.ResetRewardTimer();
            closeDetail = 3;
            HPMgr.IncreaseItem ("item_heart", 1, 110);
            if(fromWhere == "level_outside")
                viewManager.CloseDialog(viewName, GetEffectParam(ConstDefineGM2.ScreenName_HomeScreen, viewName, DIALOG_CLOSE));
            else
                NormalClose();

        }
    }   

    void OnTimeUp()
    {
        
        btnWatch.gameObject.SetActive(true);
    }
   
    
    void PopShopDialog ()
    {
        AY_ViewManager.main.PopupDialogByDef ("ShopDialog", "false");
        AY_DialogView dialogView = viewManager.GetDialog("ShopDialog");
        // Whenever the shop closes, the refill button is set active again.
        dialogView.onClose.AddListener ((int detail) => {
            UpdateBtnState ();          
        });
        dialogView.onAnimStateChanged.AddListener ((int animState) => {
            // Shop animation state 1 lifts the home buttons above the dialogs, and state 4 returns
            // them to their previous layer.
            if (animState == 1) {    
                PopUpBtns ();
            } else if (animState == 4) {
                PopBackBtns ();
            }
        });
    }

    private void OnQuAction(bool isPopQu)
    {
        // Nothing happens when the scene has no HomeScreen. true calls OnPopQuByClickRate. false
        // calls OnCloseQu only while two or more dialogs are open.
        var home = GameObject.FindObjectOfType<HomeScreen>();
        if(home)
        {
            if(isPopQu)
                home.OnPopQuByClickRate();
            else if(viewManager.GetDialogCount() >= 2)
                home.OnCloseQu();
        }
    }

    public void PopUpBtns ()
    {
        var home = GameObject.FindObjectOfType<HomeScreen>();
        if(home)
        {
            // Both home buttons are raised to the Dialog layer, so they stay visible above the
            // open shop.
            viewManager.PopupToLayer (home.moreCoinBtn.transform, SYVORIX.UIFrame.Layers.Dialog, true, 1,false);
            viewManager.PopupToLayer (home.moreLifeBtn.transform, SYVORIX.UIFrame.Layers.Dialog, true, 1,false);
        }
        OnQuAction(true);
    }

    public void PopBackBtns()
    {
        var home = GameObject.FindObjectOfType<HomeScreen>();
        if(home)
        {
            viewManager.BackToPreLayer (home.moreCoinBtn.transform);
            viewManager.BackToPreLayer (home.moreLifeBtn.transform);
        }
        OnQuAction(false);
    }

    void OnBtnShopClick ()
    {
        PopShopDialog ();
    }
        
    protected override void OnBtnCloseDialogClick ()
    {
        closeDetail = 2;
        // In battle the normal close is used; anywhere else, the dialog closes with the
        // home-screen effect.
        BattleScreen battle = viewManager.GetCurrScreen () as BattleScreen;
        
        if (battle) {
            NormalClose();
        } else {
            viewManager.CloseDialog (viewName, GetEffectParam (ConstDefineGM2.ScreenName_HomeScreen, viewName, DIALOG_CLOSE));
        }

        
    }
    
    void UpdateTimeText ()
    {       
        // Once any heart is available, the dialog closes itself. If the shop is open it is closed
        // first, and this dialog follows from the shop's onClose; outside battle that close waits
        // a further 0.3 s.
        if (HPMgr.GetItemHeartCount () > 0) {
            
            BattleScreen heart2Home_battle = viewManager.GetCurrScreen () as BattleScreen;
            ShopDialog shop = viewManager.GetDialog ("ShopDialog") as ShopDialog;

            if (shop) {
                               
                viewManager.CloseDialog (shop, GetEffectParam (null, null, DIALOG_CLOSE));
                shop.onClose.AddListener ((int detail) => {
                    if (heart2Home_battle != null) {
                        closeDetail = 3;
                        viewManager.CloseDialog (viewName, AY_EffectType.None);
                    } else {
                        GameUtils.WaitForSecondsDo (.3f, () => {
                            viewManager.CloseDialog (viewName, GetEffectParam (ConstDefineGM2.ScreenName_HomeScreen, viewName, DIALOG_CLOSE));
                        });
                    }
                });
            } else {
                if (heart2Home_battle != null) {
                    closeDetail = 3;
                    viewManager.CloseDialog (viewName, AY_EffectType.None);
                } else {
                    viewManager.CloseDialog (viewName, GetEffectParam (ConstDefineGM2.ScreenName_HomeScreen, viewName, DIALOG_CLOSE));
                }
            }
            
            // Stops the repeating call, so the closing logic runs only once.
            CancelInvoke ("UpdateTimeText");

        } else {          
			countDownText.text = HPMgr.GetCountDownTime ();
            // While lives are not full the countdown stays shown; when they are full, the text
            // reads Full instead of a time.
            if(HPMgr.GetLifeType() != HPMgr.LifeType.Full)
               countDownText.gameObject.SetActive(true);
            else
            {
                countDownText.text = "Full";
            }
            
        }
        
        
    }
    
    protected override void OnAndroidBackClick ()
    {
        OnBtnCloseDialogClick ();
    }


}
