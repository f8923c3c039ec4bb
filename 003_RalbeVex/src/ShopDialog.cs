/*
 * Runs the shop dialog. It fills price and coin labels from IAP store data, hides the gift pack
 * and no-ads offers once they are bought, starts purchases and reacts to their outcome. Each buy
 * handler disables input, shows an 8-second loading HUD and asks GoodsManager to buy one frame
 * later. The result comes back through GoodsManager.onBuyResult, which OnLoad subscribes to and
 * OnUnload unsubscribes from. A success refreshes the offers and opens ShopSucDialog, and closing
 * that dialog can start a coin-fly animation. While this dialog is open over a BattleScreen, that
 * screen's more-coins button is lifted above it.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopDialog : AY_DialogView
{
    public GameObject noAdsGo;
    public GameObject gitfPack;

    public ScrollRect scrollRect;
    public Transform content;
    public Transform itemContainer;
    public GameObject itemPrefab;

    public CoinsFlyAnim coinFlyAnim;
    public ParticleSystem particle;

    public UnityEngine.UI.Text[] PriceTag;
    public TMPro.TextMeshProUGUI[] PriceTitle;
    public Text giftPackTag;
    public Text noAdsTag;

    /// <summary>
    /// Picks which close effect OnBtnCloseDialogClick uses. It stays true when the dialog opens
    /// with null args; otherwise InitAnimPram sets it from the args.
    /// </summary>
    private bool needDoHomeEnterAnim = true;
    public List<GameObject> noAdsTagList = new List<GameObject>();

    /// <summary>
    /// Subscribing here and unsubscribing in OnUnload stops a closed dialog from handling later
    /// purchase results.
    /// </summary>
    public override void OnLoad(object args)
    {
        InitAnimPram(args);

        base.OnLoad(args);
        UpdateItemState();
        GoodsManager.onBuyResult.AddListener(OnBuyResult);


        if (CoinsFlyAnim.CoinCountText != null)
        {
            // N0 gives a whole number with group separators, e.g. 12345 becomes "12,345" under an
            // English culture.
            CoinsFlyAnim.CoinCountText.text = string.Format("{0:N0}", GoodsManager.coinCount);
        }
    }

    /// <summary>
    /// Ads count as removed when the remove-ads flag is set or the gift pack has been bought. Only
    /// tags that are active in the hierarchy are switched, so tags that are already hidden stay
    /// hidden.
    /// </summary>
    private void UpdateNoAds()
    {
        bool XHasBuyGiftPack = AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false);
        bool HasBoughtRemoveAds = IsRemoveAds() || XHasBuyGiftPack;
        foreach(GameObject go in noAdsTagList)
        {
            if(go != null && go.activeInHierarchy)
            {
                go.SetActive(!HasBoughtRemoveAds);
            }
        }

        if(HasBoughtRemoveAds)
        {
            // DestroyImmediate removes the object at once, so SetContentHeight, which
            // UpdateItemState calls right after, no longer counts it as a child.
            DestroyImmediate(noAdsGo);
        }
    }

    /// <summary>
    /// Args must be a string holding a bool: "true" gives true and "False" gives false. An
    /// unparsable string, or any non-string object (which 'as string' turns into null), gives
    /// false. Null args leave the default true.
    /// </summary>
    private void InitAnimPram(object args)
    {
        if (args != null && !bool.TryParse(args as string, out needDoHomeEnterAnim))
        {
            needDoHomeEnterAnim = false;
        }
    }

    public override void OnUnload()
    {
        GoodsManager.onBuyResult.RemoveListener(OnBuyResult);
        base.OnUnload();
    }

    /// <summary>
    /// Lifts the BattleScreen's more-coins button into the tutorial layer above this dialog. DOFade
    /// with From sets alpha to 0 and tweens back to the 1 set just before, over 0.3 seconds.
    /// OnExitEnd returns the button to its former layer and hides it.
    /// </summary>
    public override void OnEnterEnd()
    {
        base.OnEnterEnd();

        BattleScreen battleScreen = FindObjectOfType<BattleScreen>();
        if(battleScreen)
        {
            GameObject btn = battleScreen.coinFlyAnim.moreCoinBtn.gameObject;
            btn.SetActive(true);
            btn.GetAddComponent<CanvasGroup>().alpha = 1f;
            btn.GetAddComponent<CanvasGroup>().DOFade(0f, 0.3f).From();
            viewManager.PopupToLayer(btn.transform, Layers.DlgTutorial, false, 1, true);
        }
    }

    public override void OnExitEnd()
    {
        base.OnExitEnd();

        BattleScreen battleScreen = FindObjectOfType<BattleScreen>();
        if (battleScreen)
        {
            GameObject btn = battleScreen.coinFlyAnim.moreCoinBtn.gameObject;
            viewManager.BackToPreLayer(btn.transform);
            btn.SetActive(false);
        }
    }

    /// <summary>
    /// The offers are removed before SetContentHeight runs, so the height covers only the children
    /// that remain.
    /// </summary>
    private void UpdateItemState()
    {
        UpdatePriceTag();
        UpdateNoAds();

        // 如果已经买过大礼包不显示 
        bool XHasBuyGiftPack = AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false);
        if (XHasBuyGiftPack)
        {
            DestroyImmediate(gitfPack);
        }
        if (XHasBuyGiftPack) { scrollRect.enabled = false; }
        SetContentHeight();
    }

    /// <summary>
    /// Height is the top and bottom padding summed and then doubled, plus each child's height plus
    /// one spacing per child. For padding 10 and 20, spacing 5 and children of 100 and 150:
    /// (10+20)*2 + 105 + 155 = 320. The width is kept.
    /// </summary>
    private void SetContentHeight()
    {
        float height = 0f;
        Vector2 contentSizeDelta = content.GetComponent<RectTransform>().sizeDelta;
        VerticalLayoutGroup layout = content.GetComponent<VerticalLayoutGroup>();
        height += (layout.padding.bottom + layout.padding.top)*2;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);
            height += child.GetComponent<RectTransform>().sizeDelta.y + layout.spacing; // 加上VerticalLayoutGroup组件的Spacing
        }
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSizeDelta.x, height);
    }

    /// <summary>
    /// True when the stored "is_removeads" value is above zero; a missing value reads as the
    /// default 0.
    /// </summary>
    public static bool IsRemoveAds()
    {
        int is_removeads = AY_Data.GetInt("sys", "is_removeads", 0);
        if (is_removeads > 0)
        {
            return true;
        }    
        return false;
    }

    /// <summary>
    /// Creates one ShopItemView per gift pack item under itemContainer. After SetParent, scale and
    /// position are reset so each copy keeps its prefab size and sits at the container origin.
    /// </summary>
    private void AddItems()
    {
        System.Diagnostics.Stopwatch timeWatch = new System.Diagnostics.Stopwatch();
        timeWatch.Start();

        List<ItemInfo> infoList = LevelsDataMngr.Instance.GiftPackItemList;
        foreach (ItemInfo itemInfo in infoList)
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

        timeWatch.Stop();
        UnityEngine.Debug.LogErrorFormat("add item use time : {0} ms", timeWatch.ElapsedMilliseconds);
    }

    private void StartCoinFly()
    {
        PlayCoinsFlyAnim();
    }

    /// <summary>
    /// Borrows the target, button and particle from the HomeScreen's coin animation, or from the
    /// BattleScreen's when there is no HomeScreen, then plays the animation here. When neither
    /// screen exists, nothing plays.
    /// </summary>
    private void PlayCoinsFlyAnim()
    {
        HomeScreen homeScreen = FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            coinFlyAnim.destTrans = homeScreen.coinFlyAnim.destTrans;
            coinFlyAnim.moreCoinBtn = homeScreen.coinFlyAnim.moreCoinBtn;
            coinFlyAnim.coinParticle = homeScreen.coinFlyAnim.coinParticle;
            coinFlyAnim.PlayCoinsFlyAnim(null);
        }
        else
        {
            BattleScreen battleScreen = FindObjectOfType<BattleScreen>();
            if (battleScreen)
            {
                coinFlyAnim.destTrans = battleScreen.coinFlyAnim.destTrans;
                coinFlyAnim.moreCoinBtn = battleScreen.coinFlyAnim.moreCoinBtn;
                coinFlyAnim.coinParticle = battleScreen.coinFlyAnim.coinParticle;
                coinFlyAnim.PlayCoinsFlyAnim(null);
            }
        }
    }

    #region UI event

    protected override void OnAndroidBackClick()
    {
        OnBtnCloseDialogClick();
    }

    /// <summary>
    /// The two branches differ only in the extra 1 passed to GetEffectParam when
    /// needDoHomeEnterAnim is false. With exactly one open dialog, it is closed with a HomeScreen
    /// effect; otherwise the default close is used.
    /// </summary>
    protected override void OnBtnCloseDialogClick()
    {
        if (needDoHomeEnterAnim)
        {
            if (viewManager.GetDialogCount() == 1)//HomeScreen
            {
                viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
            }
            else
            {
                viewManager.CloseCurrDialogByDef();
            }
        }
        else
        {
            if (viewManager.GetDialogCount() == 1)//HomeScreen
            {
                viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, 1, DIALOG_CLOSE));
            }
            else
            {
                viewManager.CloseCurrDialogByDef();
            }
        }
    }
    private void OnBtnGiftPackClick()
    {
        BuyGiftPack();
    }

    private void OnBtnNoAdsClick()
    {
        BuyNoAds();
    }

    /// <summary>
    /// The HUD and loading instance are capped at 8 seconds. One frame later input is disabled. The
    /// restore callback re-enables everything whatever its success value, then refreshes the no-ads
    /// offer, scrolling and content height.
    /// </summary>
    private void OnBtnRestoreClick()
    {
        AY_ViewManager.SetLoadingHud(true, 8f, false);
        AY_ViewManager.loadingInstance.SetDisable(8f);
        GameUtils.WaitForFramesDo(1, () =>
        {
            viewManager.SetDisable();
            AY_ItemMgr.Restore((success) =>
            {
                viewManager.SetEnable();
                AY_ViewManager.loadingInstance.SetEnable();
                AY_ViewManager.SetLoadingHud(false, 8f, false);

                UpdateNoAds();

                // 如果已经买过大礼包不显示 
                bool XHasBuyGiftPack = AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false);
                if (XHasBuyGiftPack)
                {
                    scrollRect.enabled = false;
                }

                SetContentHeight();
            });
        });
    }

    private void OnBtnBuy6Click()
    {
        StartCoroutine(BuyMessage(6));
    }

    private void OnBtnBuy5Click()
    {
        StartCoroutine(BuyMessage(5));
    }

    private void OnBtnBuy4Click()
    {
        StartCoroutine(BuyMessage(4));
    }

    private void OnBtnBuy3Click()
    {
        StartCoroutine(BuyMessage(3));
    }

    private void OnBtnBuy2Click()
    {
        StartCoroutine(BuyMessage(2));
    }

    private void OnBtnBuy1Click()
    {
        StartCoroutine(BuyMessage(1));
    }

    /// <summary>
    /// Waits 0.15 seconds, then buys coin pack "pkg_coin_" + type; for example, type 3 buys
    /// "pkg_coin_3".
    /// </summary>
    private IEnumerator BuyMessage(int type)
    {
        yield return new WaitForSeconds(0.15f);
        BuyCoin(type);
    }

    #endregion

    /// <summary>
    /// Each PriceTag's object name forms the product id, e.g. a tag named "coin_2" reads
    /// "pkg_coin_2". PriceTitle is indexed in parallel, so it needs at least as many entries as
    /// PriceTag. Missing prices show "$--" and missing coin counts show "--". A non-empty
    /// local_title must be an integer string for int.Parse.
    /// </summary>
    private void UpdatePriceTag()
    {
        string priceValue = AY_IAPMgr.GetIapData("pkg_welcome_1", "localized_price");
        giftPackTag.text = string.IsNullOrEmpty(priceValue) ? "$--" : priceValue;
        string noAdsPriceValue = AY_IAPMgr.GetIapData("noads", "localized_price");
        noAdsTag.text = string.IsNullOrEmpty(noAdsPriceValue) ? "$--" : noAdsPriceValue;

        for (int i = 0; i < PriceTag.Length; i++)
        {
            string goodsId = "pkg_" + PriceTag[i].name;
            string priceText = AY_IAPMgr.GetIapData(goodsId, "localized_price");
            string coinValue = AY_IAPMgr.GetIapData(goodsId, "local_title");
            PriceTag[i].text = string.IsNullOrEmpty(priceText) ? "$--" : priceText;
            if (!string.IsNullOrEmpty(coinValue))
            {
                int CoinNumber = int.Parse(coinValue);
                PriceTitle[i].text = string.Format("{0:N0}", CoinNumber);
            }
            else
            {
                PriceTitle[i].text = "--";
            }
        }
    }

    private int GetShopFailedDlgCount()
    {
        var views = viewManager.GetCurrViews();
        int count = 0;
        for (int i = 0; i < views.Length; i++)
        {
            if (views[i].viewName == "ShopFailedDialog")
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Input and the HUD are restored for every feedback value. 0 is handled as success: the offers
    /// are refreshed and ShopSucDialog opens with the gift pack items, a single coin item, or an
    /// empty list for "noads". 1 opens ShopFailedDialog with buyId for a retry. 2 and any other
    /// value only leave input enabled.
    /// </summary>
    private void OnBuyResult(int feedback, int buyId, string goodsId)
    {
        viewManager.SetEnable();
        AY_ViewManager.SetLoadingHud(false, 8f, false);
        if (feedback == 0)
        {
            UpdateItemState();
            if (goodsId == "pkg_welcome_1")
            {
                List<ItemInfo> itemInfoList = LevelsDataMngr.Instance.GiftPackItemList;
                viewManager.PopupDialogByDef("ShopSucDialog", itemInfoList);
                                            
                AY_DialogView dialog = viewManager.GetDialog("ShopSucDialog");
                dialog.onClose.AddListener((detail) => {
                    StartCoinFly();
                });                
            }
            else if(goodsId != "noads")
            {
                List<ItemInfo> itemInfoList = new List<ItemInfo>();
                // local_title holds the coin count, so "5000" yields one item_coin entry of 5000.
                int coints = int.Parse(AY_IAPMgr.GetIapData(goodsId, "local_title"));
                ItemInfo coinItem = new ItemInfo("item_coin", coints);
                itemInfoList.Add(coinItem);
                viewManager.PopupDialogByDef("ShopSucDialog", itemInfoList);                
                
                AY_DialogView view = viewManager.GetDialog("ShopSucDialog");
                view.onClose.AddListener((detail) => {
                    StartCoinFly();
                });
            }
            else if(goodsId == "noads")
            {
                List<ItemInfo> itemInfoList = new List<ItemInfo>();
                // With an empty list, ShopSucDialog shows its no-ads image and message instead of
                // items.
                viewManager.PopupDialogByDef("ShopSucDialog", itemInfoList);
            }
            if (goodsId != "noads")
            {
                PopShopSucDlg();
            }
        }
        else if (feedback == 1)
        {
            viewManager.SetEnable();
            viewManager.PopupDialogByDef("ShopFailedDialog", buyId);
        }
        else if (feedback == 2)
        {
            viewManager.SetEnable();
        }
    }

    /// <summary>
    /// The dialog is raised into the tutorial layer only when no HomeScreen exists, and it returns
    /// to its former layer when it closes.
    /// </summary>
    private void PopShopSucDlg()
    {
        var homeScreen = FindObjectOfType<HomeScreen>();
        AY_DialogView dialog = viewManager.GetDialog("ShopSucDialog");
        if (homeScreen == null)
        {
            viewManager.PopupToLayer(dialog.transform, Layers.DlgTutorial, true, 1, true);
            dialog.onClose.AddListener((detail) => {
                PopBackSucDlg();
            });
        }
    }
    private void PopBackSucDlg()
    {
        AY_DialogView dialog = viewManager.GetDialog("ShopSucDialog");
        viewManager.BackToPreLayer(dialog.transform);
    }

    /// <summary>
    /// BuyNoAds, BuyGiftPack and BuyCoin follow one pattern: input is disabled and the HUD shown
    /// now, the purchase starts a frame later, and OnBuyResult undoes both.
    /// </summary>
    private void BuyNoAds()
    {
        string goodsId = "noads";
        viewManager.SetDisable();
        AY_ViewManager.SetLoadingHud(true, 8f, false);
        GameUtils.WaitForFramesDo(1, () =>
        {
            GoodsManager.BuyCoin(goodsId, false);
        });
    }

    private void BuyGiftPack()
    {
        string goodsId = "pkg_welcome_1";
        viewManager.SetDisable();
        AY_ViewManager.SetLoadingHud(true, 8f, false);
        GameUtils.WaitForFramesDo(1, () =>
        {
            GoodsManager.BuyCoin(goodsId, false);
        });
    }

    private void BuyCoin(int type)
    {
        string goodsId = "pkg_coin_" + type;
        viewManager.SetDisable();
        AY_ViewManager.SetLoadingHud(true, 8f, false);
        GameUtils.WaitForFramesDo(1, () =>
        {
            GoodsManager.BuyCoin(goodsId, false);
        });
    }
}
