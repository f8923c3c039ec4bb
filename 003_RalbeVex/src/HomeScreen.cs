/*
 * Runs the home screen: it shows the player's level, lives, coins and star and level chest
 * progress, and it plays the celebration after a won level. OnLoad subscribes to goods and HP
 * events and reads the stars just earned from its argument. It then runs Init, which fills the
 * texts and chest buttons and starts a once-per-second RepeatInvoke. After the loading mask,
 * OnEnterEnd either flies the earned stars in, followed by the castle and level-up animations, or
 * goes straight to CheckTutorialAndDlgs. That method pops reward, rate and tutorial dialogs and
 * starts the repeating daily reward check. Button handlers open dialogs, and when a chest dialog
 * closes they refresh the chest and text state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RalbeVex.Public;
using SYVORIX;
using SYVORIX.UIFrame;
using DG.Tweening;
using SelbeRix.Mail;
using SelbeRix.Utils;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

/// <summary>
/// Screen view whose fields are mostly scene references wired in the inspector; button handlers
/// follow the OnBtnXxxClick naming and are not called from code shown here.
/// </summary>
public class HomeScreen : AY_ScreenView
{

    public InputField inputLevel;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI HpTimeText;
    public TextMeshProUGUI HpCount;
    public TextMeshProUGUI CoinCountText;
    public TextMeshProUGUI levelChestInfo;
    public TextMeshProUGUI starChestInfo;
    public Transform EpisodeBtn;
    public GameObject CalendarBtn;
    public GameObject MailBtn;
    public GameObject GiftPackBtn;
    public GameObject[] levelBtnBgs;
    public GameObject[] starBtnBgs;
    public Transform[] Stars;
    public Transform starStart;
    public Transform starDest;
    public AY_Button levelChestBtn;
    public AY_Button starChestBtn;
    public Animation levelChestAnim;
    public Animation starChestAnim;
    public GameObject moreLifeBtn;
    public GameObject moreCoinBtn;
    public CoinsFlyAnim coinFlyAnim;

    /// <summary>
    /// Handles of the delayed chest-animation coroutines started in InitChestBtnState; StopAnimCor
    /// receives them to cancel a pending start.
    /// </summary>
    Coroutine starAnimCor;
    Coroutine levelAnimCor;
    string logTag = "homeScreen";
    public GameObject finishGameFirworks;
    public GameObject triParticle;
    /// <summary>
    /// Stars earned in the level just finished, taken from the OnLoad argument. Zero means the
    /// screen opened without a win, which selects the plain path in OnEnterEnd,
    /// ResetLevelNumOnWinLevel and ResetStarCountOnWin.
    /// </summary>
    int starCount = 0;
    public GameObject freeGate;
    /// <summary>
    /// Static, so it carries over between loads of this screen; because OnLoad ORs it with the
    /// debug flag, once true it stays true.
    /// </summary>
    public static bool showFreeGate = false;

    /// <summary>
    /// Seconds each star takes to fly to the chest; also the delay before its arrival effects and
    /// the wait after the last star in CollectStarsCor.
    /// </summary>
    float flyTime = 1f;
    public MaskProgressBar progressBar;
    /// <summary>
    /// True when the stars just earned cross from one star chest group into the next according to
    /// GapTwoLevels; CheckTutorialAndDlgs clears it.
    /// </summary>
    private bool GapTwoGroups = false;
    /// <summary>
    /// Keeps the magic sound to the first star collected by this screen instance.
    /// </summary>
    private bool magicSoundPlay = false;
    public AY_BreathEffect tirBreath;

    /// <summary>
    /// Time.time at which SetAnim last started the star or level chest animation; GetWaitTime uses
    /// these to find the end of the running loop.
    /// </summary>
    float starBoxAnimStartTime;
    float levelBoxAnimStartTime;

    public TextMeshProUGUI prompt;
    /// <summary>
    /// Cached lazily by OpenPrompt from the prompt object.
    /// </summary>
    Animation prompAnim;

    int animCount;
    string countDownTime;


    /// <summary>
    /// Editor context-menu entry that calls NotifyMgr.TestNotify.
    /// </summary>
    [ContextMenu("TestNotify")]
    void TestNotify()
    {
        NotifyMgr.TestNotify();
    }

    /// <summary>
    /// Editor context-menu entry that moves the stored LastFullLifeTime back one day from now,
    /// logging the stored value before and after.
    /// </summary>
    [ContextMenu("ReduceNotifyDate")]
    void ReduceNotifyDate()
    {
        var lastDate = AY_Data.GetString("apprecorder", "LastFullLifeTime", string.Empty);
        Debug.LogError("1 ==> lastDate : " + lastDate);
        var date = DateTime.Now.AddDays(-1);
        AY_Data.SetString("apprecorder", "LastFullLifeTime", date.ToString(), true);
        lastDate = AY_Data.GetString("apprecorder", "LastFullLifeTime", string.Empty);
        Debug.LogError("2 ==> lastDate : " + lastDate);
        return ;
    }

    #region lifecycle

    /// <summary>
    /// Reads the singleton on every access rather than holding a reference.
    /// </summary>
    public LevelsDataMngr levelsDataMgr =>LevelsDataMngr.Instance;

    /// <summary>
    /// Fireworks show once TopLevel passes the number of levels; for example, with 100 levels a
    /// TopLevel of 101 means every level is finished.
    /// </summary>
    void UpdateFinishGameState()
    {
        bool finish = PlayerArchiveDataMngr.Instance.TopLevel > levelsDataMgr.levelsDic.Count;
        finishGameFirworks.SetActive(finish);
    }
    /// <summary>
    /// Listeners are added here and removed in OnUnload. starCount must be set before InitProgress
    /// and Init, because ResetStarCountOnWin and ResetLevelNumOnWinLevel read it.
    /// </summary>
    public override void OnLoad(System.Object args)
    {
        GoodsManager.onGoodsIncrease.AddListener(OnGoodsChanged);
        GoodsManager.onGoodsDecrease.AddListener(OnGoodsChanged);
        HPMgr.OnHPChange.AddListener(OnChangeHpCount);

        base.OnLoad(args);
        // Debug builds always show the free gate; otherwise the static value from earlier loads is
        // kept.
        showFreeGate = BuildSettings.IsDebug || showFreeGate;
        SetFreeGateState();
        if (args != null)
        {
            // A non-null argument must be a boxed int, or the unboxing cast throws.
            starCount = (int)args;
        }
        InitProgress();
        Init();
        // Runs after Init so that it overwrites the level number InitLevelText just wrote.
        ResetLevelNumOnWinLevel();
        // After a win the fireworks are left alone here; the castle collect dialog's finished
        // state updates them instead.
        if (starCount == 0)
        {
            UpdateFinishGameState();
        }
        return;
    }


    #endregion

    #region init

    /// <summary>
    /// Fills the bar from the current star totals; on a win, ResetStarCountOnWin then rolls it back
    /// to the value before the win.
    /// </summary>
    void InitProgress()
    {
        int nowStarCount;
        int needStarCount;
        levelsDataMgr.GetNeedStarCount(out nowStarCount, out needStarCount);

        SetProgress(nowStarCount, needStarCount);
    }

    /// <summary>
    /// Hides the mail button when no unread mail remains.
    /// </summary>
    public void OnMailUpdated()
    {

        int unread = MailService.GetAllUnreadMail().Count;
        MailBtn.SetActive(unread != 0);
    }

    /// <summary>
    /// After a win the stored top level has already advanced, so the previous number is shown: a
    /// stored 8 displays 7 until LevelUpAnim writes the new number. A missing entry defaults to 1
    /// and would display 0.
    /// </summary>
    void ResetLevelNumOnWinLevel()
    {
        if (starCount > 0)
        {
            int nowSelectLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
            this.SetTMPText(levelText, (nowSelectLevel - 1).ToString());
        }
    }

    /// <summary>
    /// The count and item id are ignored; any goods change goes through OnChangeHpCount, which also
    /// rewrites the coin text through InitText(false) when coins went down.
    /// </summary>
    void OnGoodsChanged(int count, string itemId)
    {
        OnChangeHpCount();
    }

    public void SetFreeGateState()
    {
        freeGate.SetActive(showFreeGate);
    }

    #endregion



    #region UICallback

    /// <summary>
    /// Fades in the home music as the screen begins to enter.
    /// </summary>
    public override void OnEnterBegin()
    {
        base.OnEnterBegin();
        AudioHelper.PlayMusicFadein("MusicGame/1");
    }

    /// <summary>
    /// The follow-up starts 0.3 seconds before the loading mask's change time ends; with a change
    /// time of 1.0 it runs after 0.7 seconds.
    /// </summary>
    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        GameUtils.WaitForSecondsDo(AY_ViewManager.main.lodingMaskChangeTime - 0.3f, () =>
        {
            if (starCount > 0)
            {
                CondCollectStars();
            }
            else
            {
                CheckTutorialAndDlgs();
            }
        });
        Test();
    }

    /// <summary>
    /// Refreshes the gift pack button whenever the base view reports a post-load update.
    /// </summary>
    protected override void OnAfterLoadUpdated()
    {
        base.OnAfterLoadUpdated();
        UpdateGiftPackBtnState();
    }

    void Test()
    {
    }

    /// <summary>
    /// Removes the same three listeners that OnLoad added.
    /// </summary>
    public override void OnUnload()
    {
        base.OnUnload();
        HPMgr.OnHPChange.RemoveListener(OnChangeHpCount);
        GoodsManager.onGoodsIncrease.RemoveListener(OnGoodsChanged);
        GoodsManager.onGoodsDecrease.RemoveListener(OnGoodsChanged);
    }
    #endregion

    #region custom function

    /// <summary>
    /// The order matters. InitText(true) writes a numeric coin label before InitTextState reaches
    /// InitText(false), whose IsCoinCountDecrease parses that label. InitStarState hides the flying
    /// stars before any collection.
    /// </summary>
    void Init()
    {
        InitStarState();
        // HasCastleAnim places a finished castle itself; only when there is none is the current
        // castle built.
        if (!HasCastleAnim())
        {
            SetCastleImg(false);
        }

        InitLevelText();
        InitChestBtnState();
        InitText(true);
        InitTextState();
        ResetStarCountOnWin();

        // Starts the countdown and gift pack refresh immediately and repeats every second while
        // the component runs.
        InvokeRepeating("RepeatInvoke", 0f, 1f);

        CalendarBtn.SetActive(PersistentConfigData.IsDailyRewardUnlocked);
        int unread = MailService.GetAllUnreadMail().Count;
        MailBtn.SetActive(unread != 0);
        return;
    }

    /// <summary>
    /// Clamps the stored top level to the level count, so with 100 levels a stored 101 shows 100.
    /// </summary>
    void InitLevelText()
    {
        int topLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
            topLevel = topLevel <= levelsDataMgr.levelsDic.Count ? topLevel : levelsDataMgr.levelsDic.Count;

        SetTMPText(levelText, topLevel.ToString());

    }

    /// <summary>
    /// Rebuilds the castle, chest buttons and texts, then recomputes the level number from the
    /// TopLevel property with the same clamp as InitLevelText.
    /// </summary>
    public void OnFBConnect()
    {
        SetCastleImg();
        InitChestBtnState();
        InitText(true);

        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel <= levelsDataMgr.levelsDic.Count ? PlayerArchiveDataMngr.Instance.TopLevel : levelsDataMgr.levelsDic.Count;
        levelText.text = topLevel.ToString();
        CalendarBtn.SetActive(PersistentConfigData.IsDailyRewardUnlocked);

        // The episode button is usable only from level 6; OnBtnEpisodeClick shows the castle
        // prompt at level 5 and below.
        bool unlocked = topLevel >= 6;
        EpisodeBtn.GetComponent<AY_Button>().interactable = unlocked;

        return;
    }

    void InitStarState()
    {
        foreach (Transform star in Stars)
        {
            star.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// bgs[0] is the closed background and bgs[1] the open one, so the array needs at least two
    /// entries. The chest animation object is moved under whichever background is active: at
    /// sibling index 1 and shown when open, or at index 0 and hidden when closed.
    /// </summary>
    void SetBtnOpenState(GameObject[] bgs, bool isOpen, Animation anim)
    {
        if (isOpen)
        {
            anim.gameObject.SetActive(true);
            bgs[0].SetActive(false);
            bgs[1].SetActive(true);
            anim.transform.SetParent(bgs[1].transform);
            anim.transform.SetSiblingIndex(1);

        }
        else
        {
            bgs[0].SetActive(true);
            bgs[1].SetActive(false);
            anim.transform.SetParent(bgs[0].transform);
            anim.transform.SetSiblingIndex(0);
            anim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// For each chest, an openable chest gets its looping animation started after a 2-second delay
    /// and its open look. Otherwise any pending start is cancelled, the running loop is let finish,
    /// and the closed look is shown.
    /// </summary>
    void InitChestBtnState()
    {
        if (levelsDataMgr.CanOpenChest(ChestType.StarChest))
        {

            // Each call on an openable chest starts a new delayed coroutine and overwrites the
            // stored handle.
            starAnimCor = StartCoroutine(SetAnimCor(starChestAnim, "Ani_warehouse_add_2"));

            SetBtnOpenState(starBtnBgs, true, starChestAnim);
        }
        else
        {
            StopAnimCor(starChestAnim, starAnimCor);
            SetBtnOpenState(starBtnBgs, false, starChestAnim);
        }
        if (levelsDataMgr.CanOpenChest(ChestType.LevelChest))
        {

            levelAnimCor = StartCoroutine(SetAnimCor(levelChestAnim, "Ani_warehouse_add_2"));

            SetBtnOpenState(levelBtnBgs, true, levelChestAnim);
        }
        else
        {
            StopAnimCor(levelChestAnim, levelAnimCor);
            SetBtnOpenState(levelBtnBgs, false, levelChestAnim);
        }

        // The stored top id starts at 1; once it passes the number of level chests, every chest of
        // that kind has been claimed and the button is disabled. The star chest below follows the
        // same rule.
        int levelChestTopId = AY_Data.GetInt("apprecorder", "LevelChestTopId", 1);
        bool levelInteractable = levelChestTopId > levelsDataMgr.LevelChestInfoList.Count ? false : true;
        levelChestBtn.interactable = levelInteractable;

        int starChestTopId = AY_Data.GetInt("apprecorder", "StarChestTopId", 1);
        bool starInteractable = starChestTopId > levelsDataMgr.StarChestInfoList.Count ? false : true;
        starChestBtn.interactable = starInteractable;

    }

    /// <summary>
    /// Runs every second from RepeatInvoke. The button shows only if the pack was never bought, no
    /// pop-up was recorded today and AdsManager.FirstAdsPoped is true.
    /// </summary>
    void UpdateGiftPackBtnState()
    {
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        bool canPopAdsDlg = AdsManager.FirstAdsPoped;
        bool haveBuy = AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false);
        bool popedToday = false;
        string lastStarterPackPopDateStr =AY_Data.GetString("apprecorder", "LastFullPopStarterPackDate", string.Empty);
        if (!string.IsNullOrEmpty(lastStarterPackPopDateStr))
        {
            // DateTime.Parse throws if the stored string does not parse.
            DateTime lastStarterPackPopDate = DateTime.Parse(lastStarterPackPopDateStr);
            // Compares calendar dates, so a pop at 23:59 yesterday counts as one day ago, not
            // today.
            int days = (DateTime.Now.Date - lastStarterPackPopDate.Date).Days;
            if (days == 0)
            {
                popedToday = true;
            }
        }
        if (!haveBuy && !popedToday && canPopAdsDlg )
        {
            GiftPackBtn.SetActive(true);
        }
        else
        {
            GiftPackBtn.SetActive(false);

        }
    }
    /// <summary>
    /// With updateCoinCount true, the coin text is always written and the star chest text is
    /// skipped. With false, coins are written only when they went down, and the star chest text is
    /// refreshed. The level chest text is refreshed in both cases.
    /// </summary>
    void InitText(bool updateCoinCount = false)
    {

        int levelDescreaseVal = levelsDataMgr.GetLevelChestNextReachedLevel();

        int nowStarCount;
        int needStarCount;
        levelsDataMgr.GetNeedStarCount(out nowStarCount, out needStarCount);
        int topLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
        topLevel = topLevel <= levelsDataMgr.levelsDic.Count ? topLevel : levelsDataMgr.levelsDic.Count;
        if (updateCoinCount || IsCoinCountDecrease())
        {
            // N0 adds group separators, for example 12345 becomes "12,345" where the separator is
            // a comma; IsCoinCountDecrease strips commas before parsing.
            SetTMPText(CoinCountText, string.Format("{0:N0}", GoodsManager.coinCount));
        }
        if (!updateCoinCount)
        {
            SetTMPText(starChestInfo, string.Format("{0}/{1}", nowStarCount, needStarCount));
        }
        SetLevelChestInfo();
    }

    public void UpdateCoinCount()
    {
        SetTMPText(CoinCountText, string.Format("{0:N0}", GoodsManager.coinCount));
    }

    /// <summary>
    /// Reads the previous value back from the label: "1,200" with 1150 coins now returns true. The
    /// label must hold digits with only comma separators, or int.Parse throws.
    /// </summary>
    private bool IsCoinCountDecrease()
    {
        string prev = CoinCountText.text.Replace (",", string.Empty);
        int prevCoins = int.Parse(prev);
        int now = GoodsManager.coinCount;
        return prevCoins > now;
    }

    /// <summary>
    /// Uses 1-based chest ids. Once every level chest is claimed, it projects the next target as
    /// the last chest's level plus the average spacing: 200 levels, 10 chests, last at 200 gives
    /// 220. The chest list must not be empty.
    /// </summary>
    void SetLevelChestInfo()
    {
        int reachLevel;
        List<LevelChestInfo> levelChestInfoList = levelsDataMgr.LevelChestInfoList;
        int levelChestNowTopId = AY_Data.GetInt("apprecorder", "LevelChestTopId", 1);
        if (levelChestNowTopId > levelChestInfoList.Count)
        {
            reachLevel = levelChestInfoList[levelChestInfoList.Count - 1].recheadLevel + (levelsDataMgr.levelsDic.Count / levelChestInfoList.Count);
        }
        else
        {

            levelChestNowTopId = levelChestNowTopId <= levelChestInfoList.Count ? levelChestNowTopId : levelChestInfoList.Count;
            LevelChestInfo chestInfo = levelChestInfoList[levelChestNowTopId - 1];
            reachLevel = chestInfo.recheadLevel;
        }
        SetTMPText(levelChestInfo, string.Format("Reach\nLevel {0}", reachLevel));
    }

    void SetProgress(int nowStarCount, int needStarCount)
    {
        progressBar.SetProgress(nowStarCount, needStarCount);
    }

    /// <summary>
    /// Does nothing until the welcome tutorial flag is stored. With OnCollectClose, the old castle
    /// is removed first. The castle is attached to the episode button at unit scale and zero
    /// offset, and the returned transform must not be null.
    /// </summary>
    void SetCastleImg(bool OnCollectClose = false)
    {
        bool firstFinishedLevel_1 = AY_Data.GetBool("eventrecorder", TutorialType.WelcomeTutorial.ToString(), false);
        if (!firstFinishedLevel_1) return;
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        if (OnCollectClose)
        {
            DeleteEpisodeChildren();
        }
        int unShownWholeCastleLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eUnShownWholeCastleLevel, -1);
        Transform castle = null;
        if (unShownWholeCastleLevel > 0)
        {
            // A pending whole-castle level is played once and then reset to -1 in the archive, so
            // later loads show the current castle instead.
            castle = PlayerArchiveDataMngr.Instance.GetAndPlayCurrentCastleAnim(unShownWholeCastleLevel, CondPopCastleCollectDlg);
            PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eUnShownWholeCastleLevel.ToString(), "-1", false, true);
        }
        else
        {
            castle = PlayerArchiveDataMngr.Instance.GetAndPlayCurrentCastleAnim(-1, CondPopCastleCollectDlg);
        }
        castle.SetParent(EpisodeBtn, false);
        castle.localScale = Vector3.one;
        castle.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Children are copied to a list first, because destroying them while iterating the transform
    /// would change the enumeration. DestroyImmediate removes them at once, so a castle attached
    /// right after is the only child.
    /// </summary>
    void DeleteEpisodeChildren()
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform trans in EpisodeBtn.transform)
        {
            children.Add(trans);
        }
        for (int i = 0; i < children.Count; i++)
        {
            DestroyImmediate(children[i].gameObject);
        }
    }

    /// <summary>
    /// Not just a query: when the archive reports a finished castle, it also replaces the episode
    /// button's children with that castle. It returns whether that happened.
    /// </summary>
    bool HasCastleAnim()
    {
        RectTransform castle = null;
        bool isFinished = false;
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        int unShownWholeCastleLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eUnShownWholeCastleLevel, -1);
        if (unShownWholeCastleLevel > 0)
        {
            isFinished = PlayerArchiveDataMngr.Instance.HasCastleAnim(out castle, unShownWholeCastleLevel);
        }
        else
        {
            isFinished = PlayerArchiveDataMngr.Instance.HasCastleAnim(out castle, -1);
        }
        if (isFinished)
        {
            DeleteEpisodeChildren();
            castle.SetParent(EpisodeBtn, false);
            castle.localScale = Vector3.one;
            castle.localPosition = Vector3.zero;
        }
        return isFinished;
    }

    /// <summary>
    /// Raises the coin and life buttons to the Dialog layer so they appear above an open dialog;
    /// PopBackBtns returns them.
    /// </summary>
    public void PopUpBtns()
    {
        CheckCoinAndLifeBtn();
        viewManager.PopupToLayer(moreCoinBtn.transform, SYVORIX.UIFrame.Layers.Dialog, true, 1, false);
        viewManager.PopupToLayer(moreLifeBtn.transform, SYVORIX.UIFrame.Layers.Dialog, true, 1, false);
    }

    /// <summary>
    /// GameObject.Find only finds active objects by name, so this restores the references only
    /// while those buttons are active.
    /// </summary>
    private void CheckCoinAndLifeBtn()
    {
        if (moreCoinBtn == null)
        {
            moreCoinBtn = GameObject.Find("btn_MoreCoin");
        }
        if (moreLifeBtn == null)
        {
            moreLifeBtn = GameObject.Find("btn_MoreLife");
        }
    }

    public void PopBackBtns()
    {
        viewManager.BackToPreLayer(moreCoinBtn.transform);
        viewManager.BackToPreLayer(moreLifeBtn.transform);
    }

    /// <summary>
    /// Callback from the castle animation. The tap-castle tutorial check is always scheduled 3
    /// seconds later. The collect dialog pops only when the level just completed (TopLevel minus 1)
    /// ends the chapter and that chapter was not shown yet; for example, a chapter ending at 20
    /// with TopLevel 21.
    /// </summary>
    void CondPopCastleCollectDlg(ChapterInfo chapterInfo)
    {
        GameUtils.WaitForSecondsDo(3f, () =>
        {
            CheckTapCastleMapTutorial();
        });

        var player = PlayerArchiveDataMngr.Instance;
        int topLevel = player.TopLevel - 1;
        int popIndex = player.GetChapterPopedIndex();
        if (topLevel == chapterInfo.EndLevel && popIndex < chapterInfo.index)
        {
            GameUtils.WaitForSecondsDo(3f, () =>
                {
                    // The chapter is recorded before the dialog opens, so it cannot pop again for
                    // the same chapter.
                    player.SetChapterPopedIndex(chapterInfo.index);
                    AY_ViewManager.main.PopupDialogByDef("CastleCollectDialog", chapterInfo.index);
                    var view = viewManager.GetDialog("CastleCollectDialog");
                    view.onAnimStateChanged.AddListener((detail) =>
                    {
                        if (detail == AY_DialogView.ANIM_STATE_CLOSE)
                        {
                            // While levels remain, closing the dialog rebuilds the castle for the
                            // next chapter; once the dialog finishes, the fireworks state is
                            // updated.
                            if (topLevel < levelsDataMgr.levelsDic.Count)
                            {
                                SetCastleImg(true);
                            }
                        }
                        else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
                        {
                            UpdateFinishGameState();
                        }
                    });
                });
        }
    }

    /// <summary>
    /// The heart count and timer are refreshed after HPMgr.AddHPCount, so the display reflects
    /// whatever it changed; the prompt starts hidden.
    /// </summary>
    void InitTextState()
    {
        HPMgr.AddHPCount();
        OnChangeHpCount();
        prompt.gameObject.SetActive(false);
    }

    /// <summary>
    /// On a win, the display is rolled back to the total before the win so that stars can be added
    /// one by one: with a total of 30 and 3 earned, it shows progress for 27. When the earned stars
    /// cross a chest group, the star chest is first drawn closed.
    /// </summary>
    void ResetStarCountOnWin()
    {
        if (starCount > 0)
        {
            int totalStarCount = PlayerArchiveDataMngr.Instance.StarCount;
            GapTwoGroups = levelsDataMgr.GapTwoLevels(totalStarCount - starCount, totalStarCount);
            if (GapTwoGroups)
            {
                SetBtnOpenState(starBtnBgs, false, starChestAnim);
            }

            SetStarInfo(0, true);
        }
    }

    /// <summary>
    /// Blocks input on the screen until CollectStarsCor re-enables it.
    /// </summary>
    void CondCollectStars()
    {
        SetDisable();
        StartCoroutine(CollectStarsCor(starCount));
    }

    /// <summary>
    /// Timing with 3 stars and flyTime 1: launches at 0, 0.4 and 0.8 seconds, and the last lands at
    /// 1.8. The loop ends at 1.2, the extra flyTime wait ends at 2.2, then the breath duration
    /// passes before input returns.
    /// </summary>
    IEnumerator CollectStarsCor(int getStarCount)
    {
        foreach (Transform star in Stars)
        {
            star.transform.localScale = Vector3.one * 0.7f;
        }

        yield return null;
        for (int i = 0; i < getStarCount; i++)
        {
            CollectOneStar(Stars, i);
            yield return new WaitForSeconds(0.4f);
        }
        yield return new WaitForSeconds(flyTime);
        if (levelsDataMgr.CanOpenChest(ChestType.StarChest))
        {
            SetAnim(starChestAnim, "Ani_warehouse_add_2");
        }
        yield return new WaitForSeconds(tirBreath.m_Duration);
        SetEnable();
        // Passes true so CheckTutorialAndDlgs skips castle placement, which CollectOneStar already
        // did for the last star.
        CheckTutorialAndDlgs(true);
        yield break;
    }

    /// <summary>
    /// Stars holds the flying stars first and the explosion effects from index 3, so stars[3 +
    /// index] must exist for every collected index.
    /// </summary>
    void CollectOneStar(Transform[] stars, int index)
    {
        if (!magicSoundPlay)
        {
            magicSoundPlay = true;
            AudioHelper.PlaySound("BattleScreen/" + OtherSound.magic_and_universal.ToString(), string.Empty);
        }

        Transform starTrans = stars[index];
        starTrans.gameObject.SetActive(true);
        // Each call moves the star to the given world position and reads its local coordinates,
        // leaving the star at the destination; the next line puts it back at the start.
        Vector3 initPosLocal = GetLocalposByPos(starTrans, starStart.position);
        Vector3 finalPosLocal = GetLocalposByPos(starTrans, starDest.position);
        starTrans.localPosition = initPosLocal;
        starTrans.DOLocalMove(finalPosLocal, flyTime).SetEase(Ease.OutSine);
        // With From, the alpha animates from 0 up to its current value over 0.2 seconds, so the
        // star fades in as it leaves.
        starTrans.gameObject.GetAddComponent<CanvasGroup>().DOFade(0, 0.2f).From();
        WaitForSecondsDo(flyTime, () =>
        {
            AudioHelper.PlaySound("BattleScreen/" + OtherSound.star_fly.ToString(), string.Empty);
            // Adds this landed star to the chest counter and progress bar.
            if (starCount > 0)
            {
                SetStarInfo(index);
            }
            SetAnim(starChestAnim, "Ani_warehouse_add");

            float fadeOutTime = 0.7f;
            starTrans.gameObject.GetAddComponent<CanvasGroup>().DOFade(0, fadeOutTime);
            starTrans.DOScale(1.2f, fadeOutTime);

            ExplodeBombParticle(stars[3 + index]);
            // The last star starts the level-up. If there is no finished castle, it waits 1
            // second. Otherwise it also runs SetCastleImg and waits 3 seconds to leave room for
            // the castle animation.
            if (index + 1 == starCount)
            {
                if (!HasCastleAnim())
                {
                    GameUtils.WaitForSecondsDo(1f, () =>
                    {
                        LevelUpAnim();
                    });
                }
                else
                {
                    SetCastleImg();
                    GameUtils.WaitForSecondsDo(3f, () =>
                    {
                        LevelUpAnim();
                    });
                }
            }
        });
    }

    /// <summary>
    /// The level is clamped like InitLevelText. At three quarters of the breath effect, the
    /// particle and sound play and the new level number replaces the one lowered by
    /// ResetLevelNumOnWinLevel.
    /// </summary>
    void LevelUpAnim()
    {
        int level = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
            level = level <= levelsDataMgr.levelsDic.Count ? level : levelsDataMgr.levelsDic.Count;

        tirBreath.StartOnceBreath();
        GameUtils.WaitForSecondsDo(tirBreath.m_Duration * 0.75f, () =>
        {
            triParticle.SetActive(true);
            AudioHelper.PlaySound("BattleScreen/" + OtherSound.jump_level.ToString(), string.Empty);
            SetTMPText(levelText, level.ToString());
            
        });
    }

    /// <summary>
    /// Plays the view animation clip named onClickRate on this screen; OnCloseQu plays onCloseRate.
    /// </summary>
    public void OnPopQuByClickRate()
    {
        var viewAnim = GetComponent<AY_ViewAnim>();
        viewAnim.Play("onClickRate");
    }

    public void OnCloseQu()
    {
        var viewAnim = GetComponent<AY_ViewAnim>();
        viewAnim.Play("onCloseRate");
    }

    /// <summary>
    /// Computes the star total to display. init gives the total before the win. Otherwise it adds
    /// the stars landed so far: with a total of 30, 3 earned and index 1, it shows 29. The manager
    /// turns that into progress within the current chest, and the chest is shown open when that
    /// total reaches an opening point.
    /// </summary>
    void SetStarInfo(int index = 0, bool init = false)
    {
        int totalStarCountDecrease = 0;
        if (init)
        {
            totalStarCountDecrease = PlayerArchiveDataMngr.Instance.StarCount - starCount;
        }
        else
        {
            totalStarCountDecrease = (PlayerArchiveDataMngr.Instance.StarCount - starCount) + (index + 1);
        }
        int nowStarCount;
        int needStarCount;
        levelsDataMgr.GetNeedStarCountDecrease(totalStarCountDecrease, out nowStarCount, out needStarCount);
        SetTMPText(starChestInfo, string.Format("{0}/{1}", nowStarCount, needStarCount));

        SetProgress(nowStarCount, needStarCount);
        Debugger.Log(logTag, string.Format("{0}/{1}", nowStarCount, needStarCount));
        if (levelsDataMgr.IsStarChestOpenReachedLevel(totalStarCountDecrease, init))
        {
            SetBtnOpenState(starBtnBgs, true, starChestAnim);
        }
    }

    /// <summary>
    /// Cancels a pending delayed start. A playing loop is not cut off; it is stopped when its
    /// current cycle ends, as computed by GetWaitTime.
    /// </summary>
    void StopAnimCor(Animation anim, Coroutine cor)
    {
        if (cor != null)
        {
            StopCoroutine(cor);
        }
        cor = null;
        if (anim.isPlaying)
        {
            float waitTime = GetWaitTime(anim);
            GameUtils.WaitForSecondsDo(waitTime, () =>
            {
                anim.Stop();
            });
        }
    }

    /// <summary>
    /// Steps forward from the recorded start in whole clip lengths until it passes now. With a
    /// start of 10.0, a length of 1.5 and now 13.2, it stops at 14.5 and returns 1.3. The start
    /// time is picked by whether the object name contains "Level".
    /// </summary>
    float GetWaitTime(Animation anim)
    {
        float nowTime = Time.time;
        float times = 0;
        float animStartTime = 0;
        if (anim.name.Contains("Level"))
        {
            animStartTime = levelBoxAnimStartTime;
        }
        else
        {
            animStartTime = starBoxAnimStartTime;
        }

        while (animStartTime + times < nowTime)
        {
            times += anim.clip.length;
        }
        return (animStartTime + times) - nowTime;
    }

    /// <summary>
    /// Waits 2 seconds before starting the chest animation.
    /// </summary>
    IEnumerator SetAnimCor(Animation anim, string animName)
    {
        yield return new WaitForSeconds(2f);
        SetAnim(anim, animName);
    }

    /// <summary>
    /// Restarts the clip from the beginning and records when it started, so StopAnimCor can later
    /// stop on a cycle boundary.
    /// </summary>
    void SetAnim(Animation anim, string animName)
    {
        if (anim.isPlaying)
        {
            anim.Stop();
        }

        if (anim.name.Contains("Level"))
        {
            levelBoxAnimStartTime = Time.time;
        }
        else
        {
            starBoxAnimStartTime = Time.time;
        }
        anim.Play(animName);
    }

    /// <summary>
    /// Places the explosion effect at the chest position and shows it.
    /// </summary>
    void ExplodeBombParticle(Transform starTrans)
    {
        Vector3 initPosLocal = GetLocalposByPos(starTrans, starDest.position);
        starTrans.localPosition = initPosLocal;
        starTrans.gameObject.SetActive(true);
    }

    /// <summary>
    /// Has a side effect: the transform is left at the given world position.
    /// </summary>
    Vector3 GetLocalposByPos(Transform starTrans, Vector3 pos)
    {
        starTrans.position = pos;
        return starTrans.localPosition;
    }

    /// <summary>
    /// Booster reward dialogs pop first. When a rating is due, the questionnaire shows until QuCmpl
    /// is stored as true, and the rate dialog shows after that.
    /// </summary>
    void CondPopDlgs()
    {
        CondPopProtertyClaimedDlg();

        if (RateHelper.RequireShowRate())
        {
            bool quComplete = AY_Data.GetBool("apprecorder", "QuCmpl", false);
            if (!quComplete)
            {
                PopupQuestionDlg();
            }
            else
            {
                viewManager.PopupDialogByDef("RateDialog");
            }
        }
    }

    /// <summary>
    /// When the questionnaire has opened, it moves to the tutorial layer and the coin and life
    /// buttons are raised. On close it returns to its layer, and when finished the buttons go back.
    /// </summary>
    void PopupQuestionDlg()
    {
        viewManager.PopupDialogByDef("QuestionnaireDialog");
        var view = viewManager.GetDialog("QuestionnaireDialog");
        view.onAnimStateChanged.AddListener((detail) =>
        {
            if (detail == AY_DialogView.ANIM_STATE_OPENED)
            {
                viewManager.PopupToLayer(view.transform, Layers.DlgTutorial, true, 0);
                PopUpBtns();
            }
            else if (detail == AY_DialogView.ANIM_STATE_CLOSE)
            {
                viewManager.BackToPreLayer(view.transform);
            }
            else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
            {
                PopBackBtns();
            }
        });

    }

    /// <summary>
    /// Input stays disabled until the coin animation reports completion through the callback.
    /// </summary>
    public void PlayCoinFlyAnim()
    {
        viewManager.SetDisable();
        System.Action animFinished = () =>
        {
            viewManager.SetEnable();
        };
        coinFlyAnim.PlayCoinsFlyAnim(animFinished);
    }

    void CheckDailyRewardDlg()
    {
        if (PlayerArchiveDataMngr.Instance.FinishedAllLevels)
        {
            return;
        }
        if (CanPopDailyRewardDlg())
        {
            // If the daily reward dialog is already open, the claim dialog pops now. Otherwise it
            // waits for the daily dialog to close, unless today was claimed meanwhile. This runs
            // every second until a level starts, because of the repeating invoke.
            if (HasDailyRewardDlg())
            {
                viewManager.PopupDialog("ClaimDailyRewardDialog", GetEffectParam("ClaimDailyRewardDialog", null, DIALOG_OPEN), null);
            }
            else
            {
                PopUpClaimDailyDlg();
                // The listener is attached to whatever GetDialog returns right after the pop-up
                // request, and it evaluates CanPopDailyRewardDlg at close time.
                var view = viewManager.GetDialog("DailyRewardDialog");
                view.onAnimStateChanged.AddListener((detail) =>
                {

                    if (detail == AY_DialogView.ANIM_STATE_CLOSE && CanPopDailyRewardDlg())
                    {
                        viewManager.PopupDialog("ClaimDailyRewardDialog", GetEffectParam("ClaimDailyRewardDialog", null, DIALOG_OPEN), null);
                    }
                });
            }
        }
    }

    /// <summary>
    /// With no dialog open, the dialog uses this screen's open effect; otherwise it pops through
    /// its default definition.
    /// </summary>
    void PopUpClaimDailyDlg()
    {
        int count = viewManager.GetDialogCount();
        if (count <= 0)
        {
            viewManager.PopupDialog("DailyRewardDialog", GetEffectParam("DailyRewardDialog", viewName, DIALOG_OPEN), false);
        }
        else
        {
            viewManager.PopupDialogByDef("DailyRewardDialog");
        }
    }

    bool HasDailyRewardDlg()
    {
        var view = viewManager.GetDialog("DailyRewardDialog");
        return view != null;
    }

    /// <summary>
    /// Each of the four boosters whose tutorial may pop queues its own reward dialog granting 3 of
    /// that item, so one call can open several dialogs.
    /// </summary>
    void CondPopProtertyClaimedDlg()
    {
        string[] types = { "booster_bomb", "booster_wand", "booster_shuffle", "booster_power" };
        foreach (string type in types)
        {
            if (PersistentConfigData.CanPopTutorial(type))
            {
                var str = "Get a reward ";
                ItemInfo itemInfo = new ItemInfo(type, 3);
                var data = new System.Collections.Hashtable();
                data["info"] = str;
                data["itemInfo"] = itemInfo;
                viewManager.PopupDialogByDef("PropertyRewardDialog", data);
            }
        }

    }

    /// <summary>
    /// True when daily rewards are unlocked and either no sign date is stored or the last sign was
    /// on an earlier calendar day. Signing at 23:00 and checking at 00:10 gives 1 day. An
    /// unparseable stored date gives false.
    /// </summary>
    bool CanPopDailyRewardDlg()
    {
        if (!PersistentConfigData.IsDailyRewardUnlocked)
        {
            return false;
        }
        bool can = false;
        string lastSignTimeStr = AY_Data.GetString("apprecorder", "LastSignDate", string.Empty);
        if (string.IsNullOrEmpty(lastSignTimeStr))
        {
            can = true;
        }
        else
        {
            DateTime lastSignTime;
            if (DateTime.TryParse(lastSignTimeStr, out lastSignTime))
            {
                TimeSpan diff = DateTime.Now.Date - lastSignTime.Date;
                if (diff.Days >= 1)
                {
                    can = true;
                }
            }
        }
        return can;
    }
    #endregion

    #region event method
    /// <summary>
    /// Level shortcut from the input field. Without hearts it shows the out-of-lives dialog.
    /// Otherwise it stops the daily reward polling, then accepts only 1 through the level count,
    /// and int.Parse throws on non-numeric text.
    /// </summary>
    void OnBtnStartClick()
    {
        if (HPMgr.GetItemHeartCount() <= 0)
        {
            viewManager.PopupDialog("OutOfLivesDialog", GetEffectParam("OutOfLivesDialog", viewName, DIALOG_OPEN), null);
            return;
        }
        CancelInvoke("CheckDailyRewardDlg");
        if (string.IsNullOrEmpty(inputLevel.text))
        {
            return;
        }
        int levelInteger = int.Parse(inputLevel.text);
        if (LevelsDataMngr.Instance.levelsDic.Count >= levelInteger && levelInteger > 0)
        {
            // Sets TopLevel directly to the typed level, replacing the stored progress.
            PlayerArchiveDataMngr.Instance.TopLevel = levelInteger;
            BattleScreen.currentSelectedLevel = levelInteger;
            viewManager.LoadingMask(() =>
            {
                viewManager.GotoScreenForwardNone("BattleScreen");
            });
        }
    }

    /// <summary>
    /// The localized text is put into the prompt before the branch. With full lives it opens the
    /// out-of-lives dialog; otherwise it shows the prompt.
    /// </summary>
    void OnBtnMoreLifeClick()
    {
        string text = AY_Localization.GetViewText(viewName, "moreLife");
        prompt.text = text;
        HPMgr.LifeType type = HPMgr.GetLifeType();
        if (type == HPMgr.LifeType.Full)
        {
            viewManager.PopupDialog("OutOfLivesDialog", GetEffectParam("OutOfLivesDialog", viewName, DIALOG_OPEN), null);
        }
        else
        {
            OpenPrompt();
        }
    }

    /// <summary>
    /// Rewinds a running prompt animation so that repeated taps restart it from the start.
    /// </summary>
    void OpenPrompt()
    {
        if (prompAnim == null)
        {
            prompAnim = prompt.GetComponent<Animation>();
        }
        if (prompAnim != null)
        {
            prompt.gameObject.SetActive(true);
            if (prompAnim.isPlaying)
            {
                prompAnim.Rewind();
            }
            prompAnim.Play(AnimType.Ani_text.ToString());
        }
    }

    /// <summary>
    /// Opens the shop and adds the layer listener that raises the coin and life buttons while the
    /// shop is open.
    /// </summary>
    void OnBtnMoreCoinClick()
    {
        viewManager.PopupDialog("ShopDialog", GetEffectParam("ShopDialog", viewName, DIALOG_OPEN), "true");
        AddViewListener();
    }

    /// <summary>
    /// When the mail dialog closes, the mail button follows the unread count and the coin fly
    /// animation plays.
    /// </summary>
    void OnBtnMailClick()
    {
        viewManager.PopupDialog("MailDialog", GetEffectParam("MailDialog", viewName, DIALOG_OPEN), null);
        AY_DialogView view = viewManager.GetDialog("MailDialog");
        view.onClose.AddListener((closeDetail) =>
        {
            int unread = MailService.GetAllUnreadMail().Count;
            MailBtn.SetActive(unread == 0 ? false : true);
            PlayCoinFlyAnim();
        });
    }

    /// <summary>
    /// Uses the shared layer listener with the starter pack name, and rechecks the gift pack button
    /// as soon as the dialog begins closing.
    /// </summary>
    void OnBtnGiftPackClick()
    {
        viewManager.PopupDialog("StarterPackDialog", GetEffectParam("StarterPackDialog", viewName, DIALOG_OPEN), "true");
        AddViewListener("StarterPackDialog");

        var view = viewManager.GetDialog("StarterPackDialog");
        view.onBeginClose.AddListener((detail) =>
        {
            UpdateGiftPackBtnState();
        });
    }

    void OnBtnSettingClick()
    {
        viewManager.PopupDialog("SettingDialog", GetEffectParam("SettingDialog", viewName, DIALOG_OPEN), null);
    }

    void OnBtnShopClick()
    {
        viewManager.PopupDialog("ShopDialog", GetEffectParam("ShopDialog", viewName, DIALOG_OPEN), "true");
        AddViewListener();
    }

    /// <summary>
    /// When the dialog has opened, it goes to the tutorial layer and the coin and life buttons are
    /// raised above it. On close it returns to its layer. When finished, the buttons are returned
    /// and every listener on that event is removed, not only this one.
    /// </summary>
    void AddViewListener(string viewName = "ShopDialog")
    {
        var view = viewManager.GetDialog(viewName);
        view.onAnimStateChanged.AddListener((detail) =>
        {
            if (detail == AY_DialogView.ANIM_STATE_OPENED)
            {
                viewManager.PopupToLayer(view.transform, Layers.DlgTutorial, true, 0);
                PopUpBtns();
            }
            else if (detail == AY_DialogView.ANIM_STATE_CLOSE)
            {
                viewManager.BackToPreLayer(view.transform);
            }
            else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
            {
                PopBackBtns();
                view.onAnimStateChanged.RemoveAllListeners();
            }
        });
    }

    void OnBtnCalendarClick()
    {
        viewManager.PopupDialog("DailyRewardDialog", GetEffectParam("DailyRewardDialog", viewName, DIALOG_OPEN), null);
    }
    /// <summary>
    /// Closes an active tutorial first. At level 5 and below it only shows the castle prompt.
    /// Otherwise it opens the map, 0.3 seconds later when a tutorial was just closed.
    /// </summary>
    void OnBtnEpisodeClick()
    {
        int levelNumber = PlayerArchiveDataMngr.Instance.TopLevel;
        bool close = OnCloseTutorial(TutorialType.TapCastleTutorial);
        if (levelNumber <= 5)
        {
            prompt.text = AY_Localization.GetViewText(viewName, "castlePrompt");
            OpenPrompt();
        }
        else
        {
            GameUtils.WaitForSecondsDo(close ? 0.3f : 0f, () =>
            {
                viewManager.PopupDialogOnFade("CastlesMapDialog");
            });
        }
    }
    /// <summary>
    /// Finished players get the finish prompt and players without hearts the out-of-lives dialog.
    /// Otherwise the level is clamped to maxLevel. The intro dialog shows once TopLevel exceeds
    /// bomb_unlock_level; its default of -1 means it always shows when that value is missing.
    /// </summary>
    void OnBtnPlayClick()
    {
        if (PlayerArchiveDataMngr.Instance.TopLevel > levelsDataMgr.levelsDic.Count)
        {
            viewManager.PopupDialogByDef("FinishGamePromptDialog");
        }
        else if (HPMgr.GetItemHeartCount() <= 0)
        {
            viewManager.PopupDialog("OutOfLivesDialog", GetEffectParam("OutOfLivesDialog", viewName, DIALOG_OPEN), null);
        }
        else
        {
            var topLevel = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTopLevel, 1);
            BattleScreen.currentSelectedLevel = topLevel > levelsDataMgr.maxLevel? levelsDataMgr.maxLevel :topLevel;
            bool showIntro = PlayerArchiveDataMngr.Instance.TopLevel > AY_Data.GetInt("gameparams", "bomb_unlock_level", -1);
            if (showIntro)
            {
                viewManager.PopupDialog("LevelPlayDialog", GetEffectParam("LevelPlayDialog", viewName, DIALOG_OPEN), null);
            }
            else
            {
                viewManager.LoadingMask(() =>
                {
                    viewManager.GotoScreenForwardNone("BattleScreen");
                });
            }
        }
    }

    void OnBtnLevelChestClick()
    {
        LevelChestInfo chestInfo;
        var data = new Hashtable();
        // Both branches read chestInfo, so CanOpenChest must supply it even when the chest cannot
        // be opened; the prompt shows its required level.
        if (levelsDataMgr.CanOpenChest(ChestType.LevelChest, out chestInfo))
        {
            data["ChestType"] = ChestType.LevelChest.ToString();
            data["chestInfo"] = chestInfo.itemInfoList;
            viewManager.PopupDialogOnFade("ChestOpenDialog", data);
        }
        else
        {
            data["ChestType"] = ChestType.LevelChest.ToString();
            data["levelOrStarCount"] = chestInfo.recheadLevel;
            viewManager.PopupDialog("ChestPromptDialog", GetEffectParam("ChestPromptDialog", viewName, DIALOG_OPEN), data);
        }
        // The lookup runs on both paths; on the prompt path it only finds a ChestOpenDialog that
        // is already open. On close, the chest buttons, texts and hearts are refreshed and the
        // coin fly plays.
        var view = viewManager.GetDialog("ChestOpenDialog");
        if (view != null)
        {
            view.onClose.AddListener((detail) =>
            {
                InitChestBtnState();
                InitText();
                InitTextState();
                PlayCoinFlyAnim();
            });
        }
    }

    /// <summary>
    /// Closes the star-chest-open tutorial first and then runs the same open-or-prompt flow as the
    /// level chest. The prompt gets the stars needed, and on close InitText runs before
    /// InitChestBtnState.
    /// </summary>
    void OnBtnStarChestClick()
    {

        OnCloseTutorial(TutorialType.StarChestOpenTutorial);
        System.Action chestOpen = () =>
        {
            LevelsDataMngr mgr = LevelsDataMngr.Instance;
            LevelChestInfo chestInfo;
            var data = new Hashtable();
            if (mgr.CanOpenChest(ChestType.StarChest, out chestInfo))
            {
                data["ChestType"] = ChestType.StarChest.ToString();
                data["chestInfo"] = chestInfo.itemInfoList;
                viewManager.PopupDialogOnFade("ChestOpenDialog", data);

            }
            else
            {
                int nowStarCount;
                int needStarCount;
                levelsDataMgr.GetNeedStarCount(out nowStarCount, out needStarCount);
                data["ChestType"] = ChestType.StarChest.ToString();
                data["levelOrStarCount"] = needStarCount;
                viewManager.PopupDialog("ChestPromptDialog", GetEffectParam("ChestPromptDialog", viewName, DIALOG_OPEN), data);
            }
            var view = viewManager.GetDialog("ChestOpenDialog");
            if (view != null)
            {
                view.onClose.AddListener((detail) =>
                {
                    InitText();
                    InitTextState();
                    InitChestBtnState();
                    PlayCoinFlyAnim();
                });
            }
        };

        chestOpen();
    }

    /// <summary>
    /// The quit dialog appears only while the screen accepts input.
    /// </summary>
    void OnAndroidBackClick()
    {
        if (interactable)
        {
            viewManager.PopupDialog("QuitGameDialog", GetEffectParam("QuitGameDialog", viewName, DIALOG_OPEN), null);
        }
    }
    /// <summary>
    /// Leaves the text unchanged when lives are full.
    /// </summary>
    void UpdateHPTimeText()
    {
        if (HPMgr.GetLifeType() == HPMgr.LifeType.Full)
        {
            return;
        }
        HpTimeText.text = HPMgr.GetCountDownTime();
    }

    /// <summary>
    /// Editor context-menu entry that consumes one heart.
    /// </summary>
    [ContextMenu("DecreaseItem")]
    void DecreaseItem()
    {

        HPMgr.ConsumeHP(1);
    }

    #endregion

    /// <summary>
    /// Also refreshes the coin and chest texts through InitText(false). The timer is shown when
    /// lives are not full, and otherwise its text becomes "Full".
    /// </summary>
    void OnChangeHpCount()
    {
        InitText(false);
        int count = HPMgr.GetItemHeartCount();
        HpCount.text = count.ToString();
        if (HPMgr.GetLifeType() != HPMgr.LifeType.Full)
        {
            HpTimeText.gameObject.SetActive(true);
        }
        else
        {
            HpTimeText.text = "Full";
        }
    }
    /// <summary>
    /// Called every second by the InvokeRepeating started in Init.
    /// </summary>
    void RepeatInvoke()
    {
        UpdateTimeText();
        UpdateGiftPackBtnState();
    }

    /// <summary>
    /// At five or more hearts it returns early and leaves the last text in place; below that, it
    /// writes the countdown every second.
    /// </summary>
    void UpdateTimeText()
    {
        if(HPMgr.GetItemHeartCount() >= 5)
        {
            return;
        }
        HpTimeText.text = HPMgr.GetCountDownTime();
        if (HPMgr.GetLifeType() != HPMgr.LifeType.Full)
        {
            HpTimeText.gameObject.SetActive(true);
        }
        else
        {
            HpTimeText.text = "Full";
        }
    }

    #region Tutorial

    /// <summary>
    /// Parent under which tutorial prefabs are instantiated.
    /// </summary>
    public RectTransform tutorialLayer;
    /// <summary>
    /// AddTutorial sets this to the newest tutorial, and StartTutorial stores the same instance in
    /// tutorialView, which OnCloseTutorial checks.
    /// </summary>
    private BaseTutorialDialog currentTutorial;
    private BaseTutorialDialog tutorialView;

    /// <summary>
    /// Resources path prefix; each prefab is named after its TutorialType, for example
    /// Prefabs/Tutorials/WelcomeTutorial.
    /// </summary>
    const string tutorialPath = "Prefabs/Tutorials/";

    /// <summary>
    /// Returns false when no tutorial is showing. It presses continue only if the showing tutorial
    /// matches the requested type, but returns true for any active tutorial; OnBtnEpisodeClick uses
    /// that result to delay the map.
    /// </summary>
    bool OnCloseTutorial(TutorialType tutorialType)
    {
        if (tutorialView == null || !tutorialView.gameObject.activeSelf)
        {
            return false;
        }
        if (tutorialType == TutorialType.StarChestOpenTutorial)
        {
            StarChestOpenTutorial tutorial = null;
            tutorial = tutorialView as StarChestOpenTutorial;
            if (tutorial != null)
            {
                tutorial.OnBtnContinueClick();
            }
        }
        else if (tutorialType == TutorialType.TapCastleTutorial)
        {
            TapCastleTutorial tutorial = null;
            tutorial = tutorialView as TapCastleTutorial;
            if (tutorial != null)
            {
                tutorial.OnBtnContinueClick();
            }
        }
        return true;
    }

    /// <summary>
    /// The star chest button stays disabled during the star chest tutorial until EnableStarChestBtn
    /// is called. The tutorial marks are collected from this screen's children before the prefab is
    /// added.
    /// </summary>
    void StartTutorial(TutorialType tutprialType)
    {
        if (tutprialType == TutorialType.StarChestTutorial)
        {
            starChestBtn.interactable = false;
        }
        tutorialMarks = new List<AY_TutorialMark>(gameObject.GetComponentsInChildren<AY_TutorialMark>());
        tutorialView = AddTutorial(tutprialType);
        currentTutorial.StartWork(0);
    }

    public void EnableStarChestBtn()
    {
        starChestBtn.interactable = true;
    }

    /// <summary>
    /// The prefab keeps its local layout under tutorialLayer, gets a reference back to this screen,
    /// is initialized, and is recorded as the current tutorial.
    /// </summary>
    BaseTutorialDialog AddTutorial(TutorialType type)
    {
        var obj = Resources.Load<GameObject>(tutorialPath + type.ToString());
        var newObj = GameObject.Instantiate(obj);
        var newRectTrans = newObj.GetComponent<RectTransform>();
        newRectTrans.SetParent(tutorialLayer, false);
        newRectTrans.TransformFullParent();
        var newTutorial = newObj.GetComponent<BaseTutorialDialog>();
        newTutorial.screen = this;
        newTutorial.OnInit();
        currentTutorial = newTutorial;
        return newTutorial;
    }


    /// <summary>
    /// At level 12 or above, the notification request runs once: its flag is stored first, and the
    /// rest runs as its callback. Otherwise the rest runs immediately. The rest pops dialogs,
    /// checks the three tutorials in order, and starts the per-second daily reward check.
    /// </summary>
    void CheckTutorialAndDlgs(bool showOnStarCollectEnd = false)
    {
        System.Action<int> afterNotification = (detail) =>
        {
            if (!showOnStarCollectEnd)
            {
                if (HasCastleAnim())
                {
                    SetCastleImg();
                }
            }
            GapTwoGroups = false;
            CondPopDlgs();
            CheckWelcomeTutorial();
            CheckChestTutorial();
            CheckChestOpenTutorial();

            InvokeRepeating("CheckDailyRewardDlg", 0f, 1f);
        };

        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        if (topLevel >= 12 && !AY_Data.GetBool("eventrecorder", "NotificationRequestPop", false))
        {
            AY_Data.SetBool("eventrecorder", "NotificationRequestPop", true, true);
            AY_Notification.RegisterLocal(afterNotification);
        }
        else
        {
            afterNotification(1);
        }
    }

    /// <summary>
    /// Only on level 1 and only once; the flag is stored before the tutorial starts, which also
    /// lets SetCastleImg work afterwards. Input is disabled for 3 seconds.
    /// </summary>
    void CheckWelcomeTutorial()
    {
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        if (!AY_Data.GetBool("eventrecorder", TutorialType.WelcomeTutorial.ToString(), false) && topLevel == 1)
        {
            AY_Data.SetBool("eventrecorder", TutorialType.WelcomeTutorial.ToString(), true, true);
            SetDisable(3f);
            StartCoroutine(WelcomeTutorialCor());
        }
    }

    /// <summary>
    /// Waits a frame, replaces the episode button contents with the construction field and plays
    /// its appear animation, then starts the tutorial 2.5 seconds later.
    /// </summary>
    IEnumerator WelcomeTutorialCor()
    {
        yield return null;
        DeleteEpisodeChildren();
        GameObject go = levelsDataMgr.GetConstructionField4Ttl();
        go.transform.SetParent(EpisodeBtn);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        levelsDataMgr.PlayConstructionAppearAnim(go);
        yield return new WaitForSeconds(2.5f);
        TutorialType tutorialType = TutorialType.WelcomeTutorial;
        StartTutorial(tutorialType);
    }

    /// <summary>
    /// Runs only at exactly level 6, and once, because its flag is stored when it starts.
    /// </summary>
    void CheckTapCastleMapTutorial()
    {
        TutorialType type;
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        if (topLevel == 6)
        {
            if (!AY_Data.GetBool("eventrecorder", TutorialType.TapCastleTutorial.ToString(), false))
            {
                AY_Data.SetBool("eventrecorder", TutorialType.TapCastleTutorial.ToString(), true, true);
                type = TutorialType.TapCastleTutorial;
                StartTutorial(type);
            }
        }
    }

    void CheckChestTutorial()
    {
        TutorialType tutorialType = GetChestTutorial();
        if (tutorialType != TutorialType.None)
        {
            StartTutorial(tutorialType);
        }
    }

    void CheckChestOpenTutorial()
    {
        TutorialType tutorialType = GetChestOpenTutorial();
        if (tutorialType != TutorialType.None)
        {
            StartTutorial(tutorialType);
        }
    }

    /// <summary>
    /// Chooses the star chest tutorial only at exactly level 2 and stores its flag as it does, so
    /// this getter changes state.
    /// </summary>
    TutorialType GetChestTutorial()
    {
        TutorialType type = TutorialType.None;
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        if (topLevel == 2)
        {
            if (!AY_Data.GetBool("eventrecorder", TutorialType.StarChestTutorial.ToString(), false))
            {
                AY_Data.SetBool("eventrecorder", TutorialType.StarChestTutorial.ToString(), true, true);
                type = TutorialType.StarChestTutorial;
            }
        }
        return type;

    }

    /// <summary>
    /// Only below level 10, while the flag is unset and a star chest can be opened; choosing it
    /// stores the flag.
    /// </summary>
    TutorialType GetChestOpenTutorial()
    {
        int topLevel = PlayerArchiveDataMngr.Instance.TopLevel;
        if (AY_Data.GetBool("eventrecorder", TutorialType.StarChestOpenTutorial.ToString(), false) || topLevel >= 10)
        {
            return TutorialType.None;
        }
        TutorialType type = TutorialType.None;
        LevelChestInfo chestInfo;
        var data = new Hashtable();
        if (levelsDataMgr.CanOpenChest(ChestType.StarChest, out chestInfo))
        {
            if (!AY_Data.GetBool("eventrecorder", TutorialType.StarChestOpenTutorial.ToString(), false))
            {
                AY_Data.SetBool("eventrecorder", TutorialType.StarChestOpenTutorial.ToString(), true, true);
                type = TutorialType.StarChestOpenTutorial;
                return type;
            }
        }
        return type;
    }

    #endregion
}
