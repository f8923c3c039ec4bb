/*
 * Offers extra moves when a level runs out of them. The player can buy them with coins, at a price
 * looked up by the offer count passed in as the load argument. Watching a rewarded ad is offered
 * only when that count is 1 and no move ad has been watched in the current battle. Each way of
 * closing sets a different closeDetail: 1 after a purchase, 3 after an ad reward, and 2 when
 * declined.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using TMPro;
using System;
using System.Collections.Generic;
using SelbeRix.Common;
using SelbeRix.Ads;

public class OutOfMovesDialog : AY_DialogView {  
	public TextMeshProUGUI coinCountText;
	public TextMeshProUGUI moveCountText;
    public GameObject btnRefill;  
    public GameObject btnWatch;

    private int times;
    public BadNet badNetBehaviour;

    public override void OnInit ()
    {
        base.OnInit ();

    }

	public override void OnLoad (object args)
	{
        base.OnLoad (args);

        // Without an argument, times keeps its value, which is 0 on a first load; that also hides
        // the watch button.
        if (args != null)
            times = (int)args;
        if (times != 1 || BattleScreen.instance.MoveRewardWatched)
        {
            btnWatch.gameObject.SetActive(false);
        }
		InitText ();     
	}
	
	public override void OnUninit ()
	{
        base.OnUninit ();

	}
    public override void OnEnterEnd ()
    {
        base.OnEnterEnd ();

        InvokeRepeating ("CheckNet", 0, 1);
    }

    private void CheckNet()
    {
        AdsManager.CheckNet (badNetBehaviour);  
    }

	private void InitText ()
	{
		// The price comes from GetItemConvert keyed on times. The displayed move count is the
		// fixed value 3, not the item's count.
		int addCost = HPMgr.Instance.GetItemConvert (GameConst.ITEM_PROP_ADD_MOVE, times).coinCount;
        SetTMPText (coinCountText, string.Format ("{0}", addCost));

        int addCount = 3;
        SetTMPText (moveCountText, string.Format ("{0}", addCount));
	}

	void OnBtnRefillClick ()
	{
		ItemConvert itemConvert = HPMgr.Instance.GetItemConvert (GameConst.ITEM_PROP_ADD_MOVE, times);
		// The check is less-than-or-equal, so exactly enough coins is enough. Otherwise the shop
		// opens and this dialog stays up.
		if (itemConvert.coinCount <= GoodsManager.coinCount) {
			GoodsManager.DecreaseCoin (itemConvert.coinCount);
			GoodsManager.IncreaseGoods (itemConvert.item.itemType, itemConvert.item.itemCount, 101, true);
            LogBuyItemGTA(GameConst.ITEM_PROP_ADD_MOVE,itemConvert.item.itemCount,times);
			
            closeDetail = 1;
			viewManager.CloseDialog (viewName, AY_EffectType.None);
						
		} else {
			AY_ViewManager.main.PopupDialogByDef ("ShopDialog");
		}
		
	}

    private void LogBuyItemGTA(string id, int num, int times)
    {
        Dictionary<ParamKey, string> dict = new Dictionary<ParamKey, string>();
        dict.Add(ParamKey.item_id, id);
        dict.Add(ParamKey.item_num, num.ToString());
        dict.Add (ParamKey.level_id, PlayerArchiveDataMngr.Instance.GetLevelData (BattleScreen.instance.levelInfo.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        // use_times is added only for the add-move item, recording which offer this purchase was.
        if(id == GameConst.ITEM_PROP_ADD_MOVE)
            dict.Add (ParamKey.use_times, times.ToString());
       
        GameApp.gtaService.LogEvent("item_buywithcoin",dict);
    }
    
    private void OnBtnWatchClick()
    {
        AdsManager.ShowRewardAds(
            AdsTag.outOfMove,
            new Action<RewardVideoStatus>(CallBack)
        );
    }
    
    private void CallBack(RewardVideoStatus state)
    {
        // Only a successful ad closes the dialog. This callback just closes with closeDetail 3 and
        // adds no moves itself.
        if (state == RewardVideoStatus.Successed)
        {
            closeDetail = 3;
            viewManager.CloseDialog (viewName, AY_EffectType.None);
        }
    }
    
    void OnBtnCloseClick ()
	{
		closeDetail = 2;
		NormalClose ();
	}
	
    protected override void OnAndroidBackClick ()
    {

        OnBtnCloseClick ();
    }


}
