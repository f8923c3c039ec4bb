/*
 * Runs one level of a word-swipe puzzle. Six letter cells sit on a cell grid, and the player drags
 * across them to spell a word. A right word hits those cells, collects their candies and materials
 * for the level's missions, spends a step, charges bomb energy and rebuilds the letter box from
 * word libraries. OnLoad reads the level options, InitCurrentLevel builds the level and its
 * panels, OnEnterEnd runs the intro, and Update handles finger release, the idle free hint and
 * play time. Shared state lives in player (steps, score, energy, missions), lastContext (per-move
 * scratch data), levelInfo.Queue and a five-entry queue of recent boxes that keeps boxes from
 * repeating. After every move CheckMission waits for the collection flights, then checks for a win
 * (leading to bomb and leftover-step bonuses, archive updates and the win dialog) or for running
 * out of moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalbeVex.Public;
using SelbeRix.Ads;
using SelbeRix.Common;
using UnityEngine;
using SYVORIX;
using SYVORIX.UIFrame;
using DG.Tweening;
using SelbeRix.Analytics;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;

/// <summary>
/// Screen view for play; OnInit stores it in the static instance, which OnCollect uses to reach
/// PlayCandyParticle.
/// </summary>
public class BattleScreen : AY_ScreenView
{
    public BadNet badNetBehaviour;
    public CoinsFlyAnim coinFlyAnim;
    public GameObject moreCoinBtn;

    public TextMeshProUGUI CoinCountText;
    // 飞行终点
    public RectTransform centerPoint;
    // 候选UI 按钮点下去发生的事
    public UnityEvent<GameObject> onletterBtnClick;
    public RectTransform letterBtnsContainer;
    public GameObject letterPrefab;
    /// <summary>
    /// Rebuilt by SetLetterContent with one entry per letter cell, in defaultLetterPos order.
    /// Bombs, shuffles, hints, the demo hand and the leftover-step bonus all walk this list.
    /// </summary>
    public List<ToBeWipedBtnBehaviour> letterBtnBehaviours;

    public TextMeshProUGUI pressedStrText;
    /// <summary>
    /// Draws the swipe trace through the pressed cells; SetTraceTarget makes it follow the tutorial
    /// hand during a demo.
    /// </summary>
    public BezierPathGraphic lineRenderMngr;

    /// <summary>
    /// Replaced by a new PlayingData for every level in InitPlayerData; it holds steps, score,
    /// energy and missions, and it raises the events wired up in RegisterPlayerEvent.
    /// </summary>
    public PlayingData player;
    public CellLayout cellLayout;

    /// <summary>
    /// Keys into cellLayout.cellButtons for the six letter cells. Entry i pairs with
    /// defaultLetterPosMatPos[i] and with character i of levelInfo.Queue. IsLetterPos tests exact
    /// membership in this list.
    /// </summary>
    public List<string> defaultLetterPos = new List<string> {
        "1|1", "4|1", "7|1",
        "1|4", "4|7", "7|4",
    };
    /// <summary>
    /// Material cell keys, paired by index with the letter cells. SetLetterContent splits each
    /// entry on ',' into the cell's relativeMatsPos; these entries hold no comma, so each cell gets
    /// a single key. IsMatPos reports true when any entry contains the target string.
    /// </summary>
    public List<string> defaultLetterPosMatPos = new List<string> {
        "2|2", "4|2", "6|2",
        "2|4", "4|6", "6|4",
    };

    /// <summary>
    /// Combo animations, cross-faded 1.5 s after a right word of five or six letters (see
    /// DealRewardAffairs).
    /// </summary>
    public Animation fiveComb;
    public Animation sixComb;

    private UnityEvent OnPressedStrChanged;
    private UnityEvent OnPressedStrClear;
    private UnityEvent OnAddPressedLetter;
    private UnityEvent OnRemovePressedLetter;

    // ui
    public LevelInfo levelInfo;
    /// <summary>
    /// The step counter's text is also read back as data: ShowTime compares it with
    /// player.leftSteps to detect granted moves, DealLeftStepReward parses it, and the analytics
    /// logs include it.
    /// </summary>
    public TextMeshProUGUI leftSteps;
    public TextMeshProUGUI leftStepsWarn;
    /// <summary>
    /// Radial fill. InitStarsPosition places the star icons along its arc, and OnScoreChanged
    /// tweens fillAmount.
    /// </summary>
    public Image starProgress;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    // mask mngr
    public MaskMngr myMask;
    /// <summary>
    /// Non-null while a booster waits for the player to pick a letter cell. OnDownLetterBtn then
    /// passes the tap to OnSelectTarget instead of starting a swipe, and CheckFreeHint keeps
    /// resetting its timer.
    /// </summary>
    public ChoseThingsAffsir currentSelectionAffair;

    // candys random machine
    public MachineManager machnMngr;

    /// <summary>
    /// Set in OnInit; OnCollect calls PlayCandyParticle through it.
    /// </summary>
    public static BattleScreen instance = null;

    /// <summary>
    /// Level id to build; OnLoad passes it to InitCurrentLevel, and GetLevelDiffInfo4GTA reads the
    /// base difficulty with it.
    /// </summary>
    public static int currentSelectedLevel;

    public RectTransform chapterBuilding;

    /// <summary>
    /// Seconds of idle play before CheckFreeHint shows a free word. leftTimeToHint counts down from
    /// this value and returns to it on any mouse activity.
    /// </summary>
    public const float hintTimeInternal = 10f; 
	private float leftTimeToHint = hintTimeInternal;
    public CanvasGroup pressedHint;
    public CanvasGroup pressedHintStr;
    public Animation pressedHintAnim;
    public GameObject completeHint;
    // 新手通过候选生成例外
    private Dictionary<string, string> exceptionCandies;
    /// <summary>
    /// Keyed by cell position from the tutorial's posIndex. CheckTutorial fills them before
    /// InitData places letters and candies, and both are consulted only when they are non-null.
    /// </summary>
    private Dictionary<string, string> exceptionLettes;

    [NonSerialized] public bool isTutorialLevels;
    public Image tutorialHand;
    public RectTransform tutorialLayer;
    private BaseTutorialDialog currentTutorial;
    public RectTransform collectionHint;

    private bool moveRewardWatched;
    /// <summary>
    /// Shortest word length the free hint searches from: 3 normally, and 4 when the upgrade-hint
    /// option is on. The value also picks the hint colour in CheckFreeHint.
    /// </summary>
    private int freenHintLength = 3;
    private bool useAddMove;
    /// <summary>
    /// Makes ShowTime play the upgrade-hint banner and mark the slot as used.
    /// </summary>
    private bool useUpgradeHint;
    private string slotItem;
    public Transform slotBtn;
    public GameObject slotItemEffect;
    public GameObject btnRewardHintVideo;
    /// <summary>
    /// Gates CountTime. It is turned on at the end of ShowTime, follows application focus, and is
    /// turned off when the level is won.
    /// </summary>
    private bool allowCountTime;
    public Color upgradedHintColor;
    public RectTransform fillAmountTag;

    // 其他要保存的信息
    public bool MoveRewardWatched { get; set; }

    public BaseTutorialDialog CurrentTutorial
    {
        get { return currentTutorial; }
    }

    /// <summary>
    /// Runs once when the view is created. The static instance is set before base init.
    /// IndexCellBox must fill cellButtons before RegisterCellBoxEvent subscribes every cell to
    /// OnCollect and OnTriggerMachine.
    /// </summary>
    public override void OnInit()
    {
        instance = this;
        base.OnInit();
        if (!alreadyLoadDebug)
        {
            alreadyLoadDebug = true;
        }
        SendMsg("RalbeVexSettings Debug:" + SelbeRix.Utils.BuildSettings.IsDebug);
        myMask.Init();
        myMask.name = base.viewName;
        cellLayout.IndexCellBox();
        RegisterCellBoxEvent();
    }

    /// <summary>
    /// Sets both static cheat flags together. cheatPlay drives the debug answer list and SendMsg
    /// output; showCheat lets the menu show its cheat button.
    /// </summary>
    public static void SetCheatMode(bool show)
    {
        showCheat = show;
        cheatPlay = show;
    }

    /// <summary>
    /// args is an optional Hashtable with the keys bombNum, deltaSteps, upgradeHint and slotSth.
    /// InitCurrentLevel writes leftSteps.text before player.RevisePlayingData runs with the extra
    /// moves, so any step change it makes appears as a mismatch that ShowTime then animates.
    /// </summary>
    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        // When BuildSettings.IsDebug is true cheat mode is forced on; otherwise a cheatPlay flag
        // that is already set stays on.
        SetCheatMode(SelbeRix.Utils.BuildSettings.IsDebug || cheatPlay);
        OnCheatChange();
        Hashtable data = args as Hashtable;
        int addMoveNum = 0;
        string slotEffect = string.Empty;
        if (data != null)
        {
            if (data["bombNum"] != null)
            {
                // The bomb count lives only as this text. OnUseCherryBomb, CheckButtons and others
                // parse it back with int.Parse, so it must hold a whole number.
                cherryBombText.text = data["bombNum"].ToString();
            }
            if (data["deltaSteps"] != null)
            {
                // Unboxed with a cast, so the value must be a boxed int. Only a positive value
                // sets useAddMove.
                addMoveNum = (int) data["deltaSteps"];
                if (addMoveNum > 0)
                {
                    useAddMove = true;
                }
            }

            // Any value above 0 raises the free hint to four letters and turns on the upgrade
            // banner.
            if (data["upgradeHint"] != null && (int)data["upgradeHint"]>0)
            {
                freenHintLength = 4;
                useUpgradeHint = true;
            }

            // The slot id picks which child of slotBtn is shown, and two ids also act now:
            // item_add_3_move sets addMoveNum to 3 (replacing any deltaSteps value) and
            // item_upgrade_hint lengthens the free hint. Booster ids act only when the slot button
            // is tapped.
            if (data["slotSth"] != null)
            {
                string sth = data["slotSth"].ToString();
                slotEffect = sth;
                SetSlotSthBtn(sth);
                if (sth == "item_add_3_move")
                {
                    addMoveNum = 3;
                }
                else if (sth == "item_upgrade_hint")
                {
                    freenHintLength = 4;
                    useUpgradeHint = true;
                }
            }
            else
            {
                // A data table without slotSth shows the LOCK child. When args is not a Hashtable
                // at all, the slot button is left as it was.
                SetSlotSthBtn(string.Empty);
            }
        }
        InitCurrentLevel(currentSelectedLevel);
        player.RevisePlayingData(addMoveNum);
        // Below the reward-video unlock level, the countdown component is removed and the video
        // hint button is hidden.
        if (PlayerArchiveDataMngr.Instance.TopLevel < PersistentConfigData.RewardVideoHintUnlockLevel)
        {
            Destroy(GetComponent<RewardVideoCountTime>());
            btnRewardHintVideo.gameObject.SetActive(false);
        }
        // One HP is consumed on every level load, before the start is logged.
        HPMgr.ConsumeHP(1);
        LogLevelBegin(slotEffect);
    }

    /// <summary>
    /// Shows only the slotBtn child named after the item, or LOCK for null or empty, and hides
    /// every other child. USED then hides the whole slot button. For example, "booster_wand" shows
    /// just the booster_wand child.
    /// </summary>
    private void SetSlotSthBtn(string sth)
    {
        string effect = string.IsNullOrEmpty(sth) ? "LOCK" : sth;
        if (!string.IsNullOrEmpty(effect))
        {
            for (int i = 0; i < slotBtn.childCount; i++)
            {
                Transform child = slotBtn.GetChild(i);
                if (child.name == effect)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        // slotItem keeps the raw argument, so it stays null or empty while the slot is locked.
        slotItem = sth;
        if (effect == "USED")
        {
            slotBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the item from the first active child of slotBtn, not from slotItem. LOCK shows the
    /// unlock mask; the two passive items do nothing on tap because they act at level start; each
    /// booster id runs its free slot version, which ends with SetSlotSthBtn("USED").
    /// </summary>
    private void OnBtnSlotSthClick()
    {
        string show = string.Empty;
        for (int i = 0; i < slotBtn.childCount; i++)
        {
            Transform child = slotBtn.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                show = child.gameObject.name;
                break;
            }
        }
        if (show == "LOCK" || show== "item_add_3_move" || show== "item_upgrade_hint")
        {
            if (show == "LOCK")
            {
                myMask.DoProUnlockedMask("slot", null,
                    null, slotBtn.transform);
            }
            return;
        }
        if (show == "booster_shuffle")
        {
            OnClonedBtnShuffleClick();
        }
        else if (show == "booster_wand")
        {
            OnBtnMagicClick();
        }
        else if (show == "booster_power")
        {
            OnBtnUniversalClickClone();
        }
    }

    /// <summary>
    /// Shows or hides the one-key win button and the answer list. When OnLoad calls this before a
    /// level exists, ComputeAnswer returns without work because levelInfo is still null.
    /// </summary>
    public void OnCheatChange()
    {
        if (cheatPlay)
        {
            onekey.gameObject.SetActive(true);
            answersBox.gameObject.SetActive(true);
            answerScroll.gameObject.SetActive(true);
            ComputeAnswer();
        }
        else
        {
            onekey.gameObject.SetActive(false);
            answersBox.gameObject.SetActive(false);
            answerScroll.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Level-start analytics. Keys are reused loosely: LEFT_BOMB carries the starting bomb text and
    /// EXTRA_INFO the slot item id.
    /// </summary>
    private void LogLevelBegin(string sourceInfo)
    {
        Dictionary<ParamKey, string> param = new Dictionary<ParamKey, string>();
        param.Add(ParamKey.LEVEL, levelInfo.levelID.ToString());
        param.Add(ParamKey.COIN_COUNT, GoodsManager.coinCount.ToString());
        param.Add(ParamKey.LIFE, HPMgr.GetItemHeartCount().ToString());
        param.Add(ParamKey.BOOSTER, AY_ItemMgr.GetItemCountInfo());
        param.Add(ParamKey.LEVEL_INFO, GetLevelDiffInfo4GTA());
        param.Add(ParamKey.LEFT_BOMB,cherryBombText.text);
        param.Add(ParamKey.EXTRA_INFO, sourceInfo);
        GameApp.gtaService.LogLevelBegin(param);
    }

    /// <summary>
    /// result 1 is a win. A win uses the snapshot taken in OnLevelUp, because the end bonuses have
    /// since counted down the step and bomb texts; a loss uses the live texts. LEFT_BOMB packs
    /// "steps,bombs,score,stars", and EXTRA_INFO is the play time cut to whole seconds.
    /// </summary>
    public void LogLevelEnd(int result)
    {
        Dictionary<ParamKey, string> param = new Dictionary<ParamKey, string>();
        param.Add(ParamKey.COIN_COUNT, GoodsManager.coinCount.ToString());
        param.Add(ParamKey.LIFE, HPMgr.GetItemHeartCount().ToString());
        param.Add(ParamKey.BOOSTER, AY_ItemMgr.GetItemCountInfo());
        param.Add(ParamKey.LEVEL_INFO, GetLevelDiffInfo4GTA());
        if (result == 1)
        {
            param.Add(ParamKey.LEFT_BOMB, lastContext.leftSteps + "," + lastContext.leftBomb + "," + player.score + "," +
                                           GetNowStarNum());
        }
        else
        {
            param.Add(ParamKey.LEFT_BOMB, leftSteps.text + "," + cherryBombText.text + "," + player.score + "," +
                                           GetNowStarNum());
        }
        param.Add(ParamKey.EXTRA_INFO, ((int) player.timeStart).ToString());
        param.Add(ParamKey.REBORN_TIME,rewardHintGivenTimes.ToString());
        param.Add(ParamKey.ARCHIVE_INFO, PlayerArchiveDataMngr.Instance.GetLevelArchiveInfo(levelInfo.levelID));
        GameApp.gtaService.LogLevelEnd(result, param);
    }

	protected override void OnAfterLoadUpdated()
	{
		base.OnAfterLoadUpdated();
	}

    /// <summary>
    /// For a tutorial level, loads the tutorial prefab and turns its parallel lists into
    /// position-keyed overrides. posIndex[i] pairs with posCandies[i] and with posLetters[i], so
    /// posIndex needs at least as many entries as each list, and a repeated position makes
    /// Dictionary.Add throw.
    /// </summary>
    void CheckTutorial()
    {
        if(TutorialManager.instance.IsTutorialLevel(levelInfo.levelID))
        {
            isTutorialLevels = true;
            BaseTutorialDialog tutorial = AddTutorial(TutorialManager.instance.tutorialLevels[levelInfo.levelID]);
            if (tutorial.posCandies != null && tutorial.posCandies.Count > 0)
            {
                exceptionCandies=new Dictionary<string, string>();
                for (int i = 0; i < tutorial.posCandies.Count; i++)
                {
                    exceptionCandies.Add(tutorial.posIndex[i], tutorial.posCandies[i]);
                }
            }
            if (tutorial.posLetters != null && tutorial.posLetters.Count > 0)
            {
                exceptionLettes = new Dictionary<string, string>();
                for (int i = 0; i < tutorial.posLetters.Count; i++)
                {
                    exceptionLettes.Add(tutorial.posIndex[i], tutorial.posLetters[i]);
                }
            }
        }
    }

    /// <summary>
    /// Unity accepts this message as a coroutine. On regaining focus it waits one frame before the
    /// timer resumes; losing focus stops the timer at once.
    /// </summary>
    private IEnumerator OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            yield return null;
        }
        OnFocus(hasFocus);
    }

    private void OnFocus(bool hasFocus)
    {
        allowCountTime = hasFocus;
    }

    /// <summary>
    /// The last five letter boxes (Queue strings), oldest first; used to keep a new box from
    /// repeating a recent one.
    /// </summary>
    private List<string> boxQueue;

    /// <summary>
    /// Creates the list on first use. QueueLastIndexOf reads boxQueue directly, so it relies on an
    /// earlier push (SetLetterContent makes one) having created the list.
    /// </summary>
    public List<string> BoxQueue
    {
        get
        {
            if (boxQueue == null)
            {
                boxQueue = new List<string>();
            }
            return boxQueue;
        }
    }

    /// <summary>
    /// Keeps at most five entries. When the list is full, each entry shifts one place left and the
    /// new box goes to index 4, so [A,B,C,D,E] plus F becomes [B,C,D,E,F]. Duplicates are stored as
    /// they come.
    /// </summary>
    public void PushInQueue(string target)
    {
        if (BoxQueue.Count >= 5)
        {
            for (int i = 0; i < 4; i++)
            {
                boxQueue[i] = boxQueue[i + 1];
            }
            boxQueue[4] = target;
        }
        else
        {
            boxQueue.Add(target);
        }
    }    
    
    /// <summary>
    /// Searches from the newest entry and returns its index, or -1; callers treat &gt;= 0 as "used
    /// recently".
    /// </summary>
    public int QueueLastIndexOf(string target)
    {
        for (int i = boxQueue.Count - 1; i >= 0; i--)
        {
            if (boxQueue[i] == target)
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Order matters. levelInfo must be replaced before the tutorial and difficulty checks, which
    /// write into it. InitData needs the tutorial overrides and the difficulty before it places
    /// letters and candies. CheckButtons runs last because it reads the bomb text and player
    /// energy.
    /// </summary>
    public void InitCurrentLevel(int level)
    {
        levelInfo = LevelsDataMngr.Instance.GetClonedLevelInfo(level);
        CheckTutorial();
        CheckAndSetDifficultyInfo(levelInfo);
        MachineManager.instance.ClearMachineInstance();
        // A zero-length fade hides the pressed-word bubble at once.
        pressedHint.DOFade(0,0);
        InitStarsPosition();

        InitData();
        CheckButtons();
    }

    /// <summary>
    /// Uses the saved try count for this level. On a later entry the saved difficulty is restored
    /// and may step down; on the first entry the global offset is added instead. The count is then
    /// incremented and saved, so it counts entries, not failures.
    /// </summary>
    private void CheckAndSetDifficultyInfo(LevelInfo level)
    {
        int tryTimes =
            int.Parse(PlayerArchiveDataMngr.Instance.GetLevelData(level.levelID.ToString(),
                ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        if (tryTimes > 0)
        {
            // The difficulty is stored as an int string; "0" applies when nothing was saved.
            levelInfo.difficulty = (LevelDifficulty) int.Parse(PlayerArchiveDataMngr.Instance.GetLevelData(level.levelID.ToString(),
                ArvhiveLevelProps.eCurrentDifft.ToString(), "0"));
            // 谁没事再次进本关，检查该不该把难度降下来
            CheckDownDifft(tryTimes, level);
        }
        else
        {
            CheckGlobalDifftEffect(tryTimes, level);
        }
        PlayerArchiveDataMngr.Instance.SetLevelData(level.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), (tryTimes+1).ToString(), false);
    }

    /// <summary>
    /// Lowers difficulty by one step once earlier entries reach tryTimesTag, never below e1, and
    /// saves it. With tryTimesTag 3 and difficulty e4, the fourth entry (oldTryTimes 3) saves e3,
    /// and each later entry goes one lower until e1.
    /// </summary>
    private void CheckDownDifft(int oldTryTimes, LevelInfo levelinfo)
    {
        if (oldTryTimes >= levelinfo.tryTimesTag && levelinfo.difficulty > LevelDifficulty.e1)
        {
            levelinfo.difficulty = levelinfo.difficulty - 1;
            PlayerArchiveDataMngr.Instance.SetLevelData(levelinfo.levelID.ToString(),
                ArvhiveLevelProps.eCurrentDifft.ToString(), ((int) levelInfo.difficulty).ToString());
        }
    }

    /// <summary>
    /// Called only for a first entry: adds the global offset to the base difficulty, caps the sum
    /// at 10 and saves it so later entries restore it. With base 4 and offset 3 the result is 7;
    /// with base 8 and offset 3 it is 10.
    /// </summary>
    private void CheckGlobalDifftEffect(int oldTryTimes, LevelInfo levelinfo)
    {
        int globalOffset = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset);
        if (oldTryTimes == 0)
        {
            int newDifft = (int)levelinfo.difficulty + globalOffset;
            levelinfo.difficulty = (LevelDifficulty) (newDifft >= 10 ? 10 : newDifft);
        }
        // 新关卡存档中记录难度
        PlayerArchiveDataMngr.Instance.SetLevelData(levelinfo.levelID.ToString(),
            ArvhiveLevelProps.eCurrentDifft.ToString(), ((int)levelInfo.difficulty).ToString());
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Each frame: finish a swipe on release, advance the idle hint timer, then add play time.
        base.Update();
        CheckInput();
        CheckFreeHint();
        CountTime();
    }

    /// <summary>
    /// Adds frame time to player.timeStart, which LogLevelEnd reports in whole seconds.
    /// </summary>
    private void CountTime()
    {
        if (!allowCountTime)
        {
            return;
        }
        player.timeStart += Time.deltaTime;
    }

    /// <summary>
    /// True while the tutorial hand demo runs. Simu polls it to stop, and any letter press calls
    /// StopSim.
    /// </summary>
    private bool isSimulating = false;

    /// <summary>
    /// Maps each character of word to the first matching letter cell not yet taken, and records
    /// that cell's position. A character with no free match is skipped, so the list can be shorter
    /// than word. Simu needs at least two positions, since it starts by moving toward positions[1].
    /// </summary>
    public void SimuWipeAWord(string word, bool loop = true, float internalTime = 1f)
    {
        isSimulating = true;
        List<ToBeWipedBtnBehaviour> temp = new List<ToBeWipedBtnBehaviour>();
        List<Vector3> oridinal = new List<Vector3>();
        for (int i = 0; i < word.Length; i++)
        {
            for (int j = 0; j < letterBtnBehaviours.Count; j++)
            {
                if (word[i].ToString() == letterBtnBehaviours[j].letter.text && !temp.Contains(letterBtnBehaviours[j]))
                {
                    temp.Add(letterBtnBehaviours[j]);
                    oridinal.Add(letterBtnBehaviours[j].transform.position);
                    break;
                }
            }
        }
        StartCoroutine(Simu(oridinal));
    }

    /// <summary>
    /// Loops the hand along the recorded positions. Each leg is a 2 s tween, and on arrival the
    /// point is added to the trace. After the last point the demo waits 1 s, clears the swipe and
    /// the trace, waits 0.5 s and starts over from the first point. Every wait re-checks
    /// isSimulating, so StopSim ends it within a frame.
    /// </summary>
    private IEnumerator Simu(List<Vector3> positions)
    {
        tutorialHand.gameObject.SetActive(true);
        tutorialHand.transform.position = positions[0];
        int nextIndex = 1;
        bool over = false;
        isSimulating = true;
        List<Vector3> wipped = new List<Vector3>();
        wipped.Add(positions[0]);
        lineRenderMngr.SetButtonPositions(wipped);
        lineRenderMngr.SetTraceTarget(tutorialHand.transform);
        bool reached = false;
        while (isSimulating)
        {
            reached = false;
            // The OnComplete callback reads nextIndex when the tween ends; nextIndex does not
            // change while the loop below waits, so the reached point is the one added.
            tutorialHand.transform.DOMove(positions[nextIndex], 2f).OnComplete(() =>
            {
                wipped.Add(positions[nextIndex]);
                lineRenderMngr.SetButtonPositions(wipped);
                reached = true;
            });
            // Waits one frame at a time for the tween. Leaving here does not kill the tween;
            // StopSim does that with DOKill.
            while (!reached)
            {
                if (!isSimulating)
                {
                    lineRenderMngr.SetTraceTarget(null);
                    yield break;
                }
                yield return null;
            }
            if (nextIndex == positions.Count - 1)
            {
                over = true;
            }
            if (over)
            {
                yield return new WaitForSeconds(1f);
                if (!isSimulating)
                {
                    lineRenderMngr.SetTraceTarget(null);
                    yield break;
                }
                tutorialHand.transform.position = positions[0];
                nextIndex = 1;
                wipped.Clear();
                ClearSwiped();
                lineRenderMngr.SetTraceTarget(null);
                yield return new WaitForSeconds(0.5f);
                if (!isSimulating)
                {
                    lineRenderMngr.SetTraceTarget(null);
                    yield break;
                }
                wipped.Add(positions[0]);
                lineRenderMngr.SetTraceTarget(tutorialHand.transform);
                lineRenderMngr.SetButtonPositions(wipped);
                over = false;
            }
            else
            {
                nextIndex++;
            }
        }
    }

    public event System.Action onStopSim;

    /// <summary>
    /// Ends the demo. The coroutine sees isSimulating false at its next check, the hand is hidden
    /// and its tween killed, and any onStopSim listeners are called.
    /// </summary>
    public void StopSim()
    {
        isSimulating = false;
        ClearSwiped();
        lineRenderMngr.SetTraceTarget(null);
        tutorialHand.gameObject.SetActive(false);
        tutorialHand.transform.DOKill();
        if (onStopSim != null)
        {
            onStopSim();
        }
    }

    /// <summary>
    /// Counts idle time toward a free hint. The timer freezes while input is disabled, while a
    /// reward-video hint is active, or while a tutorial dialog shows. It resets while a booster
    /// selection is pending or the level is finished, and on any mouse press, hold or release.
    /// After 10 idle seconds it shows a word built from the current letters.
    /// </summary>
    private void CheckFreeHint()
    {
        if (!interactable)
        {
            return;
        }
        if (lastContext.lastLongestHintValid)
        {
            return;
        }
        if (currentTutorial != null && currentTutorial.gameObject.activeSelf)
        {
            return;
        }
        if (currentSelectionAffair != null || levelFinished)
        {
            leftTimeToHint = hintTimeInternal;
            return;
        }
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0))
        {
            leftTimeToHint = hintTimeInternal;
        }
        leftTimeToHint -= Time.deltaTime;
        if (leftTimeToHint <= 0)
        {
            leftTimeToHint = hintTimeInternal;
            // The hint is shown only when the bubble is empty, so it never replaces text already
            // on screen.
            if (string.IsNullOrEmpty(pressedStrText.text))
            {
                // Can return an empty string when no word of length freenHintLength through 6 is
                // found.
                string word = GetAnFreeAnanswer(freenHintLength);
                pressedStrText.text = word;
                if (freenHintLength == 3)
                {
                    pressedStrText.color = UnityEngine.Color.white;
                }
                else
                {
                    pressedStrText.color = upgradedHintColor;
                }
                pressedHint.gameObject.SetActive(true);
                pressedHint.DOFade(1,0.3f);
            }
        }
    }

    /// <summary>
    /// Places the three star icons on the progress arc. An angle θ maps to (width·sinθ,
    /// −height·cosθ) from the image's anchored position, so θ = 0 points straight down. Star 3 sits
    /// at 1.2217305 rad (70°); stars 1 and 2 sit at their score as a fraction of the three-star
    /// score. With thresholds 100/200/300, star 1 lands near 23° and star 2 near 47°.
    /// </summary>
    private void InitStarsPosition()
    {
        starProgress.fillAmount = 0f;
        star1.gameObject.SetActive(false);
        star2.gameObject.SetActive(false);
        star3.gameObject.SetActive(false);

        RectTransform star2TF = star2.transform.parent.GetComponent<RectTransform>();
        RectTransform star1TF = star1.transform.parent.GetComponent<RectTransform>();
        RectTransform star3TF = star3.transform.parent.GetComponent<RectTransform>();

        float width = starProgress.rectTransform.sizeDelta.x;
        float height = starProgress.rectTransform.sizeDelta.y;
        float maxRadius = 1.2217305f;
        // Despite its name, this angle positions star2 (threshold [2]); the next one positions
        // star1 (threshold [1]).
        float star3Radius = (float)levelInfo.starsAndScores[2] / (float)levelInfo.starsAndScores[3] * maxRadius;
        float star2Radius = (float)levelInfo.starsAndScores[1] / (float)levelInfo.starsAndScores[3] * maxRadius;

        float xMax = width * Mathf.Sin(maxRadius);
        float yMax = -height * Mathf.Cos(maxRadius);
        float x1 = width * Mathf.Sin(star3Radius);
        float y1 = -height * Mathf.Cos(star3Radius);
        float x2 = width * Mathf.Sin(star2Radius);
        float y2 = -height * Mathf.Cos(star2Radius);

        star3TF.anchoredPosition = starProgress.rectTransform.anchoredPosition + new Vector2(xMax, yMax);
        star2TF.anchoredPosition = starProgress.rectTransform.anchoredPosition + new Vector2(x1, y1);
        star1TF.anchoredPosition = starProgress.rectTransform.anchoredPosition + new Vector2(x2, y2);
    }

    /// <summary>
    /// Moves fillAmountTag to the current tip of the fill: full fill is 1.5707964 rad (90°), with
    /// both radii inset by 5 units. Returns the tag's world position.
    /// </summary>
    private Vector3 GetScoreStarFlyTargetLocalPos()
    {
        float width = starProgress.rectTransform.sizeDelta.x - 5;
        float height = starProgress.rectTransform.sizeDelta.y - 5;
        float curRadius = 1.5707964f * starProgress.fillAmount;
        float x = width * Mathf.Sin(curRadius);
        float y = -height * Mathf.Cos(curRadius);
        fillAmountTag.anchoredPosition = starProgress.rectTransform.anchoredPosition + new Vector2(x, y);
        return fillAmountTag.position;
    }

    /// <summary>
    /// Shows the root that matches the number of collection kinds (1 to 3) and hides every slot in
    /// all three layouts; InitCollectionTargetPos shows again the slots it fills. Any other num
    /// leaves the roots as they were.
    /// </summary>
    private void HideBackUpCollectionTrget(int num)
    {
        if (num == 1)
        {
            collectionTargetsRoot1.gameObject.SetActive(true);
            collectionTargetsRoot2.gameObject.SetActive(false);
            collectionTargetsRoot3.gameObject.SetActive(false);
        }
        if (num == 2)
        {
            collectionTargetsRoot1.gameObject.SetActive(false);
            collectionTargetsRoot2.gameObject.SetActive(true);
            collectionTargetsRoot3.gameObject.SetActive(false);
        }
        if (num == 3)
        {
            collectionTargetsRoot1.gameObject.SetActive(false);
            collectionTargetsRoot2.gameObject.SetActive(false);
            collectionTargetsRoot3.gameObject.SetActive(true);
        }
        for (int i = 0; i < collectionTargets1.Count; i++)
        {
            collectionTargets1[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < collectionTargets2.Count; i++)
        {
            collectionTargets2[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < collectionTargets3.Count; i++)
        {
            collectionTargets3[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles every descendant named RIGHT, including inactive ones, and sets all texts under trf
    /// to the opposite state, so a finished target shows its tick instead of its count.
    /// </summary>
    private void SetRightTagState(Transform trf, bool state)
    {
        RectTransform[] tr = trf.GetComponentsInChildren<RectTransform>(true);
        TextMeshProUGUI[] numTexts = trf.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < tr.Length; i++)
        {
            if (tr[i].gameObject.name == "RIGHT")
            {
                tr[i].gameObject.SetActive(state);
            }
        }
        for (int i = 0; i < numTexts.Length; i++)
        {
            numTexts[i].gameObject.SetActive(!state);
        }
    }

    private void SetNumState(Transform trf, bool state)
    {
        TextMeshProUGUI[] numTexts = trf.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < numTexts.Length; i++)
        {
            numTexts[i].gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Preset slot layouts for one, two or three collection kinds. Index i of each image list pairs
    /// with the same index of its Animation list.
    /// </summary>
    public List<Image> collectionTargets1;
    public List<Animation> collectionAnimTargets1;
    public List<Image> collectionTargets2;
    public List<Animation> collectionAnimTargets2;
    public List<Image> collectionTargets3;
    public List<Animation> collectionAnimTargets3;
    public GameObject collectionTargetsRoot1;
    public GameObject collectionTargetsRoot2;
    public GameObject collectionTargetsRoot3;

    /// <summary>
    /// Points at whichever preset list matches the number of kinds.
    /// </summary>
    [NonSerialized]
    public List<Image> collectionTargets;
    [NonSerialized]
    public List<Animation> collectionAnimTargets;
    /// <summary>
    /// Maps a collection id to the count text in its slot. OnCollect flies an item only when its id
    /// is a key here, and UpdateCollectionText writes the remaining count into that text.
    /// </summary>
    private Dictionary<string, TextMeshProUGUI> usedCollectedPos;
    /// <summary>
    /// Built only for one-level missions; the multi-level path leaves it as it was.
    /// </summary>
    private Dictionary<string, Animation> usedCollectedAnim;
    public Image collectionInfoImg1;
    public TextMeshProUGUI collectionInfoImg1Num;
    public Image collectionInfoImg2;
    public TextMeshProUGUI collectionInfoImg2Num;
    public TextMeshProUGUI collectionInfoTitle;
    //two level mission info
    public GameObject collectionBuilding;
    private RectTransform currentChapterBuilding;
    public TextMeshProUGUI completeHintInfo;
    public List<RectTransform> twoDepthMissionObjects;
    public List<Image> twoDepthCollectionImage;
    public List<TextMeshProUGUI> twoDepthCollectionLeftNum;
    public GameObject twoDepthRoot;

    private float bombWaitTimeToBlast = 1f;
    public bool enterEndInvoked;
    public TextMeshProUGUI answersBox;
    public ScrollRect answerScroll;
    public TextMeshProUGUI currentLib;
    public TextMeshProUGUI satisfiedNum;
    public TextMeshProUGUI usedTime;
    public TextMeshProUGUI frameRate;
    public AY_Button cherryBomb;
    public TextMeshProUGUI cherryBombText;
    public AY_Button shuffle;
    public TextMeshProUGUI shuffleText;
    public AY_Button golden;
    public TextMeshProUGUI goldenText;
    public AY_Button universal;
    public TextMeshProUGUI universalText;
    /// <summary>
    /// Per-move scratch state: last pressed letters, hint state, delays and the end-of-level
    /// snapshot. ResetGameContext clears it at the start of each move or booster use.
    /// </summary>
    public GameContext lastContext = new GameContext();

    /// <summary>
    /// Builds the target panel from the mission depth. Depth 1 fills one slot per collection id and
    /// the info panel; any other depth loads the chapter building and the two-depth slots instead.
    /// </summary>
    private void InitCollectionTargetPos()
    {
        HideBackUpCollectionTrget(player.allCollectionObjects.Count);
        int depth = MissionManager.GetMissionDepth(MissionManager.Instance.levelMissions[levelInfo.levelID]);
        if (depth == 1)
        {
            completeHint.SetActive(false);
            twoDepthRoot.gameObject.SetActive(false);
            List<string> collections = player.allCollectionObjects;
            // Counts above 2 pick the third layout. The loop below indexes collections with the
            // slot index, so the chosen layout must not hold more slots than there are kinds.
            collectionTargets = collections.Count == 1 ? collectionTargets1 : (collections.Count == 2 ? collectionTargets2 : collectionTargets3);// 3 is max
            collectionAnimTargets = collections.Count == 1
                ? collectionAnimTargets1
                : (collections.Count == 2 ? collectionAnimTargets2 : collectionAnimTargets3);

            usedCollectedPos = new Dictionary<string, TextMeshProUGUI>();
            usedCollectedAnim = new Dictionary<string, Animation>();
            for (int i = 0; i < collectionTargets.Count; i++)
            {
                // Each slot needs an "<id>_group" sprite, and each item's slot is renamed to its
                // id. The slot was just hidden above, so its label is looked up among inactive objects.
                collectionTargets[i].sprite = SpriteDataMngr.Instance.allSprites[collections[i] + "_group"];
                usedCollectedPos.Add(collections[i], collectionTargets[i].GetComponentInChildren<TextMeshProUGUI>(true));
                // Each slot starts with the remaining count of the most urgent mission.
                usedCollectedPos[collections[i]].text = player.mostUrgentMission.leftCollections[collections[i]].ToString();
                usedCollectedAnim.Add(collections[i], collectionAnimTargets[i]);
                collectionTargets[i].gameObject.SetActive(true);
                SetRightTagState(collectionTargets[i].transform, false);
                SetNumState(collectionTargets[i].transform, true);
                collectionTargets[i].gameObject.name = collections[i];
            }
            // The info panel has two image slots; with three kinds neither is set here.
            if (collections.Count == 1)
            {
                collectionInfoImg1.sprite = SpriteDataMngr.Instance.allSprites[collections[0]];
                collectionInfoImg1Num.text = player.mostUrgentMission.aimCollections[collections[0]].ToString();
                collectionInfoImg2.gameObject.SetActive(false);
            }
            else if (collections.Count == 2)
            {
                collectionInfoImg1.sprite = SpriteDataMngr.Instance.allSprites[collections[0]];
                collectionInfoImg1Num.text = player.mostUrgentMission.aimCollections[collections[0]].ToString();
                collectionInfoImg2.sprite = SpriteDataMngr.Instance.allSprites[collections[1]];
                collectionInfoImg2Num.text = player.mostUrgentMission.aimCollections[collections[1]].ToString();
            }
            collectionBuilding.SetActive(false);
            collectionInfoTitle.text = "Collect all things below";
        }
        else
        {
            completeHint.SetActive(true);
            SetChapterBuildingAndInit();
            InitMultiDepthMissionTarget();
            twoDepthRoot.gameObject.SetActive(true);
            collectionInfoImg1.gameObject.SetActive(false);
            collectionInfoImg2.gameObject.SetActive(false);
            collectionBuilding.SetActive(true);
            collectionInfoTitle.text = "Castle Building Level";
        }
    }

    /// <summary>
    /// Parents the chapter building under chapterBuilding without keeping its world position, then
    /// gathers the stage objects and turns on the background pieces. Both helpers search
    /// currentChapterBuilding, so it must be set first.
    /// </summary>
    public void SetChapterBuildingAndInit()
    {
        GameObject chapterBuildingPrefabs = LevelsDataMngr.Instance.GetChapterBuildingPrefab(levelInfo.levelID);
        currentChapterBuilding = chapterBuildingPrefabs.GetComponent<RectTransform>();
        currentChapterBuilding.SetParent(chapterBuilding, false);
        UpdateTwoDepthMissionCollection();
        SetTwoDepthBgState();
    }

    /// <summary>
    /// Runs when part of a multi-level mission completes. ShowPeriodMissionObjects runs before the
    /// mission switch, so it reveals the stage objects for the part just finished. The next urgent
    /// mission is then picked, the stage list and slots are refreshed, and win or fail is checked.
    /// </summary>
    public void UpdateTwoDepthTargetPos(Mission mission)
    {
        ShowPeriodMissionObjects(mission);
        player.SetCurrentMostUrgentMission();
        if (player.mostUrgentMission != null)
        {
            UpdateTwoDepthMissionCollection();
            UpdateSubMissionCollectionTrget(mission); 
        }
        CheckLevelUpOrFailed();
    }

    /// <summary>
    /// Activates each stage object named after the current parent collection, with the build sound
    /// and its smoke siblings, and then refreshes the completion hint text.
    /// </summary>
    private void ShowPeriodMissionObjects(Mission ms)
    {
        bool stageShown = false;
        for (int i = 0; i < twoDepthMissionObjects.Count; i++)
        {
            if (twoDepthMissionObjects[i].gameObject.name == player.currentParentCollection)
            {
                twoDepthMissionObjects[i].gameObject.SetActive(true);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.castle_build, string.Empty);
                PlaySmoke(twoDepthMissionObjects[i].parent,player.currentParentCollection);
                stageShown = true;
            }
        }
        if (stageShown)
        {
            PlayBuildAnim();
        }
        // No guard here: player.mostUrgentMission and its parentID must be set when this runs.
        completeHintInfo.text = MissionManager.Instance.allMissions[player.mostUrgentMission.parentID].GetSubMissionCompleteInfo();
    }

    /// <summary>
    /// Shows every child of trans whose name starts with preName and ends with "_smoke".
    /// </summary>
    private void PlaySmoke(Transform trans, string preName)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform child = trans.GetChild(i);
            if (child.name.StartsWith(preName) && child.name.EndsWith("_smoke"))
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    private void PlayBuildAnim()
    {

    }

    /// <summary>
    /// Also switches to the three-slot one-level layout with every slot hidden, then hides all
    /// stage objects and every two-depth slot and count.
    /// </summary>
    private void HideTwoDepthObjects()
    {
        HideBackUpCollectionTrget(3);
        for (int i = 0; i < twoDepthMissionObjects.Count; i++)
        {
            twoDepthMissionObjects[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < twoDepthCollectionImage.Count; i++)
        {
            twoDepthCollectionImage[i].transform.parent.gameObject.SetActive(false);
            SetRightTagState(twoDepthCollectionImage[i].transform, false);
        }
        for (int i = 0; i < twoDepthCollectionLeftNum.Count; i++)
        {
            twoDepthCollectionLeftNum[i].gameObject.SetActive(false);
        }
    }

    private void HideTwoDepthSubMissionObjects()
    {
        for (int i = 0; i < twoDepthCollectionImage.Count; i++)
        {
            twoDepthCollectionImage[i].transform.parent.gameObject.SetActive(false);
            SetRightTagState(twoDepthCollectionImage[i].transform, false);
        }
        for (int i = 0; i < twoDepthCollectionLeftNum.Count; i++)
        {
            twoDepthCollectionLeftNum[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the two-depth slots in order with each candy or material id of the urgent mission's
    /// aimCollections, skipping other types, and shows each aim count. usedCollectedPos is
    /// replaced, so collected items fly to these slots. There must be at least as many two-depth
    /// slots as candy and material targets.
    /// </summary>
    private void InitMultiDepthMissionTarget()
    {
        HideTwoDepthObjects();

        Dictionary<string, TextMeshProUGUI> classifiedTargets = new Dictionary<string, TextMeshProUGUI>();
        Mission parentMission = player.GetMostUrgentMission();
        
        List<string> allTargets = parentMission.aimCollections.Keys.ToList();
        int count = 0;
        int index = 0;
        completeHint.GetComponentInChildren<TextMeshProUGUI>().text = MissionManager.Instance.allMissions[player.mostUrgentMission.parentID].GetSubMissionCompleteInfo();
        for (int i = 0; i < allTargets.Count; i++)
        {
            string id = allTargets[i];
            ObjectType type = GameConst.GetType(id);
            if (type == ObjectType.eCandy || type == ObjectType.eMaterial)
            {
                classifiedTargets.Add(id, twoDepthCollectionLeftNum[index]);
                twoDepthCollectionImage[index].gameObject.name = id;
                twoDepthCollectionImage[index].sprite = SpriteDataMngr.Instance.allSprites[id + "_group"];
                if (parentMission != null)
                {
                    twoDepthCollectionLeftNum[index].text = parentMission.aimCollections[id].ToString();
                }
                else
                {
                    twoDepthCollectionLeftNum[index].text = "error";
                }
                twoDepthCollectionImage[index].transform.parent.gameObject.SetActive(true);
                twoDepthCollectionLeftNum[index].gameObject.SetActive(true);
                index++;
            }
        }
        usedCollectedPos = classifiedTargets;
    }

    /// <summary>
    /// Rebuilds twoDepthMissionObjects from every descendant of the building, inactive ones
    /// included, whose name equals the current parent collection id.
    /// </summary>
    private void UpdateTwoDepthMissionCollection()
    {
        twoDepthMissionObjects = new List<RectTransform>();
        RectTransform[] trfs = currentChapterBuilding.GetComponentsInChildren<RectTransform>(true);
        string itemId = player.currentParentCollection;
        string itemBg = itemId + "_bg";
        for (int i = 0; i < trfs.Length; i++)
        {
            if (trfs[i].gameObject.name == itemId)
            {
                twoDepthMissionObjects.Add(trfs[i]);
            }
        }
    }

    /// <summary>
    /// Turns on each "&lt;id&gt;_bg" descendant whose id is an aim collection of the parent
    /// mission; it only turns objects on.
    /// </summary>
    private void SetTwoDepthBgState()
    {
        RectTransform[] trfs = currentChapterBuilding.GetComponentsInChildren<RectTransform>(true);
        for (int i = 0; i < trfs.Length; i++)
        {
            if (trfs[i].gameObject.name.EndsWith("_bg")
                && MissionManager.Instance.allMissions[player.mostUrgentMission.parentID].aimCollections.ContainsKey(trfs[i].gameObject.name.Replace("_bg", string.Empty)))
            {
                trfs[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same slot filling as InitMultiDepthMissionTarget for the newly urgent mission. When that
    /// mission has no parent id it returns early, leaving the slots hidden.
    /// </summary>
    private void UpdateSubMissionCollectionTrget(Mission mission)
    {
        HideTwoDepthSubMissionObjects();

        Dictionary<string, TextMeshProUGUI> classifiedTargets = new Dictionary<string, TextMeshProUGUI>();
        Mission parentMission = player.GetMostUrgentMission();
        if (player.mostUrgentMission.parentID == null)
        {
            return;
        }
        List<string> allTargets = parentMission.aimCollections.Keys.ToList();
        int index = 0;
        for (int i = 0; i < allTargets.Count; i++)
        {
            string id = allTargets[i];
            ObjectType type = GameConst.GetType(id);
            if (type == ObjectType.eCandy || type == ObjectType.eMaterial)
            {
                classifiedTargets.Add(id, twoDepthCollectionLeftNum[index]);
                twoDepthCollectionImage[index].gameObject.name = id;
                twoDepthCollectionImage[index].sprite = SpriteDataMngr.Instance.allSprites[id + "_group"];
                if (parentMission != null)
                {
                    twoDepthCollectionLeftNum[index].text = parentMission.aimCollections[id].ToString();
                }
                else
                {
                    twoDepthCollectionLeftNum[index].text = "error";
                }
                twoDepthCollectionImage[index].transform.parent.gameObject.SetActive(true);
                twoDepthCollectionLeftNum[index].gameObject.SetActive(true);
                index++;
            }
        }
        usedCollectedPos = classifiedTargets;
    }

    #region datainitialization

    /// <summary>
    /// Each cell reports collections to OnCollect and machine triggers to OnTriggerMachine.
    /// </summary>
    private void RegisterCellBoxEvent()
    {
        foreach (var item in cellLayout.cellButtons)
        {
            item.Value.RegisterEvent(OnCollect, OnTriggerMachine);
        }
    }

    /// <summary>
    /// Player data comes first, because candy placement and the target panel read its missions.
    /// Then the cells are filled, the step text is set and the panel is built.
    /// </summary>
    private void InitData()
    {
        InitPlayerData();
        InitCellBoxContent();
        leftSteps.text = player.leftSteps.ToString();
        InitCollectionTargetPos();
    }

    /// <summary>
    /// Each level gets a fresh PlayingData, and its events are registered again to this screen.
    /// </summary>
    private void InitPlayerData()
    {
        player = new PlayingData(levelInfo);
        RegisterPlayerEvent();
    }

    /// <summary>
    /// Also wipes the debug message text.
    /// </summary>
    private void ResetGameContext()
    {
        lastContext.ResetContext();
        mesg.text = string.Empty;
    }

    /// <summary>
    /// Bomb flow: appear effects and the tutorial event now; after bombWaitTimeToBlast the pot
    /// shakes, every letter cell is hit with eBomb, the bomb text drops by one (not below 0), the
    /// box is rebuilt for all six cells and one step is spent. The universal flag is read before
    /// the blast, while the cells still hold their letters.
    /// </summary>
    public void OnUseCherryBomb()
    {
        SetDisable(1f);
        ResetGameContext();
        // The whole current box is recorded as the wiped letters, and the move counts as right.
        lastContext.lastWipeLetters = levelInfo.Queue;
        lastContext.isRightAnswer = true;
        ParticlesMngr.instance.PlayParticleAt(Vector3.zero, ParticleType.fx_Bomb_appear, 1f);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.bomb_appear, string.Empty);
        if (currentTutorial != null)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickBomb);
        }
        bool hasUniversal = HasUniversalLetter();
        PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eUsedBombNum.ToString(), 1);
        GameUtils.WaitForSecondsDo(bombWaitTimeToBlast, () =>
        {
            ShakePotCover();
            ParticlesMngr.instance.PlayParticleAt(Vector3.zero, ParticleType.fx_Bomb_blast, 1f);
            AudioHelper.PlaySound(viewName + "/" + OtherSound.bomb_blast, string.Empty);
            for (int i = 0; i < letterBtnBehaviours.Count; i++)
            {
                letterBtnBehaviours[i].OnHit(HitSource.eBomb);
            }
            // Parsed from the counter text, so that text must hold a whole number.
            int num = int.Parse(cherryBombText.text);
            num = num - 1 <= 0 ? 0 : num - 1;
            cherryBombText.text = num.ToString();
            LogUseItemGTA("booster_bomb",1,num);
            if (cherryBombText.text == "0")
            {
                SetButtonState(cherryBomb, ButtonState.disabled);
            }
            DealWordBoxAffairsByProps(letterBtnBehaviours);
            Hashtable hs = new Hashtable();
            hs["hasUniversal"] = hasUniversal ? 1 : 0;
            GameUtils.WaitForSecondsDo(0f, () =>
            {
                player.DecreaseStep(1, DataChangeType.eByUsingProps, hs);
            });
        });
        // Missions are checked after the blast plus the longest collection flight plus 0.2 s. For
        // example, with a 1 s blast wait, a 0.8 s fly curve and the 0.6 s maximum pre-fly wait,
        // the check comes 2.6 s after the tap.
        CheckMission(bombWaitTimeToBlast + MaxTimeBetweenOnHitAndFlyOver + 0.2f);
    }

    /// <summary>
    /// A universal letter cell shows "*" as its text.
    /// </summary>
    private bool HasUniversalLetter()
    {
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            if (letterBtnBehaviours[i].letter.text == "*")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies a wand hit to one cell: takes one booster_wand from goods, shakes the pot, hits the
    /// cell with eMagic and schedules the mission check.
    /// </summary>
    private void OnUsedGoldLetterNew(string postion)
    {
        ResetGameContext();
        GoodsManager.DecreaseGoods(1, "booster_wand");
        var item = cellLayout.cellButtons[postion];
        ShakePotCover();
        item.OnHit(HitSource.eMagic);
        CheckMission(MaxTimeBetweenOnHitAndFlyOver + 0.2f);
    }

    private void ShakePotCover()
    {
        Animation ani = cellLayout.GetComponent<Animation>();        
        ani.Play(AnimType.Ani_Container.ToString());
    }

    /// <summary>
    /// Maps every cell key to the target string its occupant reports.
    /// </summary>
    private Dictionary<string, string> GetPropAndMachineTrget()
    {
        Dictionary<string, string> specials = new Dictionary<string, string>();
        foreach (var item in cellLayout.cellButtons)
        {
            if (!specials.ContainsKey(item.Key))
            {
                specials.Add(item.Key, string.Empty);
            }
            specials[item.Key] = item.Value.GetMyTargetToBeApplied();
        }
        return specials;
    }

    /// <summary>
    /// Letters must be set first: candy placement walks letterBtnBehaviours, and SetLetterContent
    /// sets each cell's paired material position.
    /// </summary>
    private void InitCellBoxContent()
    {
        SetLetterContent(levelInfo, cellLayout.cellButtons);
        RegisterLetterEvent();
        PutCandysOnAllLetters();
        PutMaterials();
        PutMachins();
        if (GameCheat.showAnswers)
        {
            ComputeAnswer();
        }
    }

    /// <summary>
    /// Tutorial overrides apply only when exactly six candy positions are given; each letter cell's
    /// position must then be a key, or the lookup throws. Otherwise every letter cell draws from
    /// the make-up queue through PutCandyOn.
    /// </summary>
    private void PutCandysOnAllLetters()
    {
        List<string> candysShow = levelInfo.allowedCandys.Keys.ToList();
        if (exceptionCandies != null && exceptionCandies.Count == 6)
        {
            for (int i = 0; i < letterBtnBehaviours.Count; i++)
            {
                PutCandyOn(letterBtnBehaviours[i].position, false, exceptionCandies[letterBtnBehaviours[i].position]);
            }
        }
        else
        {
            for (int i = 0; i < letterBtnBehaviours.Count; i++)
            {
                PutCandyOn(letterBtnBehaviours[i].position);
            }
        }
    }

    /// <summary>
    /// levelInfo.machines maps a cell key to entries of the form "id" or "id|tag". Each id with a
    /// prefab is instantiated, placed in its cell, given the tag for its validity check, and
    /// registered when it is a virtual machine. Ids without a prefab are skipped.
    /// </summary>
    private void PutMachins()
    {
        foreach (var item in levelInfo.machines)
        {
            for (int i = 0; i < item.Value.Count; i++)
            {
                string[] strs = item.Value[i].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                string tagAffiliation = string.Empty;
                string id = string.Empty;
                if (strs.Length >= 2)
                {
                    id = strs[0];
                    tagAffiliation = strs[1];
                }
                else
                {
                    id = item.Value[i];
                }
                bool isVirtualMachine = GameConst.GetAllVirtualMachine().Contains(id);
                if (MachineManager.instance.machinePrefabs.ContainsKey(id))
                {
                    GameObject machine = Instantiate(MachineManager.instance.machinePrefabs[id]);
                    // Cuts the instance name to the id's length, which drops the "(Clone)" suffix
                    // Unity adds when the prefab name equals the id.
                    machine.name = machine.name.Substring(0, id.Length);
                    CoverageObjects coverage = machine.GetComponent<CoverageObjects>();
                    cellLayout.cellButtons[item.Key].GuestComeIn(coverage, false);
                    coverage.cellLayout = cellLayout;
                    coverage.CheckValidByTag(tagAffiliation);
                    coverage.id = id; 
                    if (isVirtualMachine)
                    {
                        MachineManager.instance.AddVirtualMachine(id, coverage as MachineCoverage);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the game music with a fade-in and syncs both toggles to the current mute state.
    /// </summary>
    public override void OnEnterBegin()
    {
        base.OnEnterBegin();
        AudioHelper.PlayMusicFadein("MusicGame/2",string.Empty,true,0.7f);
        music.isOn = !AudioHelper.musicMute;
        sound.isOn = !AudioHelper.soundMute;
    }

    /// <summary>
    /// Clears the machine-check delay, slides the collection hint in and starts the intro.
    /// enterEndInvoked lets the Android back button act from now on.
    /// </summary>
    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        lastContext.lastDelay4CheckMachines = 0f;
        collectionHint.DOAnchorPosX(0, 0.5f);
        StartCoroutine(ShowTime(2f));
        enterEndInvoked = true;
    }

    /// <summary>
    /// Intro: input is off while the collection hint shows, for up to showTime seconds or until the
    /// mouse is held, and then the hint slides out. If the step text lags player.leftSteps, a trail
    /// flies to the counter and OnAfterEffectBySlotItem updates it. The upgrade banner shows for 2
    /// s. Virtual machines are checked next, the tutorial starts after their delay, and play time
    /// starts counting.
    /// </summary>
    private IEnumerator ShowTime(float showTime)
    {
        float time = 0f;
        SetDisable();
        while (!Input.GetMouseButton(0) && time < showTime)
        {
            yield return null;
            time += Time.deltaTime;
        }
        // Re-enables input and then disables it again for just the 0.5 s slide-out.
        SetEnable();
        SetDisable(0.5f);
        collectionHint.DOAnchorPosX(1000, 0.5f);
        yield return new WaitForSeconds(0.5f);
        if (leftSteps.text != player.leftSteps.ToString())
        {
            SetDisable(CurveManager.instance.add_3_move.positionTime);
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(slotBtn.transform, ParticleType.fx_moves_trail, leftSteps.transform.position, OnAfterEffectBySlotItem, leftSteps, CurveManager.instance.add_3_move);
            yield return new WaitForSeconds(CurveManager.instance.add_3_move.positionTime);
            SetSlotSthBtn("USED");
        }
        if (useUpgradeHint)
        {
            SetDisable(2f);
            PressedStr = AY_Localization.GetViewText("BattleScreen", "upgrade_hint");
            slotItemEffect.gameObject.SetActive(true);
            AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
            yield return new WaitForSeconds(2f);
            PressedStr = string.Empty;
            slotItemEffect.gameObject.SetActive(false);
            SetSlotSthBtn("USED");
        }
        collectionHint.gameObject.SetActive(false);
        // DoVirtualMachineCheck returns a delay, and the tutorial waits that long before it
        // starts.
        GameUtils.WaitForSecondsDo(MachineManager.instance.DoVirtualMachineCheck(), () =>
        {
            // 启动教程
            if (currentTutorial != null)
            {
                currentTutorial.StartWork(0);
            }
        });
        allowCountTime = true;
    }

    /// <summary>
    /// Arrival of the add-moves trail: plays the effect and sound, and only now shows the new step
    /// count.
    /// </summary>
    private void OnAfterEffectBySlotItem(UnityEngine.Object obj)
    {
        ParticlesMngr.instance.PlayParticleAt(leftSteps.transform.position, ParticleType.fx_moves_add, 3f);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.add_move, string.Empty);
        leftSteps.text = player.leftSteps.ToString();
    }

    /// <summary>
    /// Only ids with a known sprite are placed; DoStartDo runs on the cell before its collection is
    /// set.
    /// </summary>
    private void PutMaterials()
    {
        foreach (var item in levelInfo.matPos)
        {
            if (SpriteDataMngr.Instance.allSprites.ContainsKey(item.Value))
            {
                cellLayout.cellButtons[item.Key].DoStartDo();
                cellLayout.cellButtons[item.Key].SetCollection(item.Value);
            }
        }
    }

    public bool IsLetterPos(string target)
    {
        return defaultLetterPos.Contains(target);
    }
    public bool IsMatPos(string target)
    {
        for (int i = 0; i < defaultLetterPosMatPos.Count; i++)
        {
            if (defaultLetterPosMatPos[i].Contains(target))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsCollectiontPos(string target)
    {
        return IsMatPos(target) || IsLetterPos(target);
    }

    public void PutCandysOnTheseLetters(List<ToBeWipedBtnBehaviour> targets)
    {
        for (int i = 0; i < targets.Count; i++)
        {
            PutCandyOn(targets[i].position);
        }
    }

    private void PutMaterialOn(string pos, string id)
    {
        cellLayout.cellButtons[pos].SetCollection(id);
    }

    /// <summary>
    /// Takes the candy from one of three sources. A given id (tutorial) is used as is. With
    /// useRandom (after the level is won, see OnCollect) a random level candy is used. Otherwise a
    /// random pick is taken from lastContext.candiesToMakeUp, refilled by GetCandiesToMakeUp only
    /// when empty and shortened by one per placement; the refill must return at least one candy.
    /// </summary>
    private void PutCandyOn(string pos, bool useRandom = false, string specifiedID = null)
    {
        if (string.IsNullOrEmpty(specifiedID))
        {
            if (!useRandom)
            {
                if (lastContext.candiesToMakeUp.Count == 0)
                {
                    lastContext.candiesToMakeUp = GetCandiesToMakeUp();
                }
                int index = UnityEngine.Random.Range(0, lastContext.candiesToMakeUp.Count);
                cellLayout.cellButtons[pos].SetCollection(lastContext.candiesToMakeUp[index]);
                lastContext.candiesToMakeUp.RemoveAt(index);
            }
            else
            {
                int index = UnityEngine.Random.Range(0, levelInfo.candyList.Count);
                cellLayout.cellButtons[pos].SetCollection(levelInfo.candyList[index]);
            }
        }
        else
        {
            cellLayout.cellButtons[pos].SetCollection(specifiedID);
        }
    }

    /// <summary>
    /// OnDown starts a swipe on a cell; OnEnter extends it or backs it up by one. Each handler gets
    /// its own cell as the argument.
    /// </summary>
    private void RegisterLetterEvent()
    {
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            letterBtnBehaviours[i].Add(OnDownLetterBtn,
                letterBtnBehaviours[i], P_EventType.OnDown);
            letterBtnBehaviours[i].Add(OnEnterLetterBtn,
                letterBtnBehaviours[i], P_EventType.OnEnter);
        }
    }

    /// <summary>
    /// Writes the first LetterCount characters of levelInfo.Queue into the letter cells in
    /// defaultLetterPos order, unless a tutorial override exists for that cell. When all six
    /// letters come from overrides, their sorted characters become levelInfo.Letter. The box is
    /// then pushed to the recent queue and every cell restarts.
    /// </summary>
    private void SetLetterContent(LevelInfo levelInfo, Dictionary<string, ToBeWipedBtnBehaviour> allCells)
    {
        letterBtnBehaviours = new List<ToBeWipedBtnBehaviour>();
        List<char> exceptionLetters = new List<char>();
        for (int i = 0; i < levelInfo.LetterCount; i++)
        {
            ToBeWipedBtnBehaviour cell = allCells[defaultLetterPos[i]];
            if (exceptionLettes != null && exceptionLettes.ContainsKey(cell.position))
            {
                cell.letter.text = exceptionLettes[cell.position];
                exceptionLetters.Add(exceptionLettes[cell.position][0]);
            }
            else
            {
                cell.letter.text = levelInfo.Queue[i].ToString();
            }
            cell.name = cell.letter.text;
            letterBtnBehaviours.Add(cell);
            // Moving the cell to last sibling draws it above the other children of its parent.
            cell.transform.SetAsLastSibling();
            cell.relativeMatsPos = defaultLetterPosMatPos[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
        if (exceptionLetters.Count == 6)
        {
            char[] letters =exceptionLetters.ToArray();
            Array.Sort(letters);
            levelInfo.Letter = letters;
        }
        PushInQueue(levelInfo.Queue);
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            letterBtnBehaviours[i].isStarted = false;
            letterBtnBehaviours[i].DoStartDo();
        }
    }

    #endregion

    /// <summary>
    /// Shuffle from the booster button. The free slot version is OnUseShuffleCloned, which leaves
    /// the shuffle stock alone.
    /// </summary>
    public void OnUseShuffle()
    {
        ResetGameContext();
        if (currentTutorial != null)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickShuffle);
        }
        StartCoroutine(ShuffleMove());
    }

    /// <summary>
    /// Picks a box with no leftovers, so all six letters are new, records it and plays effects.
    /// After 0.4 s it writes character i of the box into cell i, except on universal cells. The
    /// counter then drops by one (not below 0), one booster_shuffle is taken from goods, and the
    /// button disables at 0. Input is disabled for 1 s meanwhile.
    /// </summary>
    private IEnumerator ShuffleMove()
    {
        viewManager.SetDisable(1f);
        yield return new WaitForSeconds(0.3f);
        // The new box must hold at least as many characters as there are letter cells.
        string newWordBox = FindNextNewWordBox(string.Empty, levelInfo.difficulty);
        levelInfo.Queue = newWordBox;
        PushInQueue(newWordBox);
        ComputeAnswer();
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            ParticlesMngr.instance.PlayParticleAt(letterBtnBehaviours[i].transform.position, ParticleType.fx_shuffle, 1.5f);
        }
        AudioHelper.PlaySound(viewName + "/" + OtherSound.shuffle, string.Empty);
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            if (letterBtnBehaviours[i].type != ToBeWippedType.eUniversalLetter)
            {
                letterBtnBehaviours[i].letter.text = newWordBox[i].ToString();
                letterBtnBehaviours[i].name = newWordBox[i].ToString();     
            }
        }
        yield return new WaitForSeconds(0.2f);
        int oldNum = int.Parse(shuffleText.text);
        int newNum = oldNum - 1 <= 0 ? 0 : oldNum - 1;
        GoodsManager.DecreaseGoods(1, "booster_shuffle");
        shuffleText.text = newNum.ToString();
        if (newNum == 0)
        {
            SetButtonState(shuffle, ButtonState.disabled);
        }
        LogUseItemGTA("booster_shuffle",1,newNum);
    }

    /// <summary>
    /// Item-use analytics with reused keys: LEVEL is the item id, COIN_COUNT the amount used, LIFE
    /// the try count, BOOSTER the steps left, LEVEL_INFO the items left and LEFT_BOMB the bomb
    /// text.
    /// </summary>
    private void LogUseItemGTA(string id, int useNum, int leftNum)
    {
        Dictionary<ParamKey, string> param = new Dictionary<ParamKey, string>();
        param.Add(ParamKey.LEVEL, id);
        param.Add(ParamKey.COIN_COUNT,useNum.ToString());
        param.Add(ParamKey.LIFE, PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
        param.Add(ParamKey.BOOSTER, leftSteps.text);
        param.Add(ParamKey.LEVEL_INFO, leftNum.ToString());
        param.Add(ParamKey.LEFT_BOMB,cherryBombText.text);
        GameApp.gtaService.LogEvent("item_use", param);
    }

    /// <summary>
    /// The first element is a random cell other than the first one; Random.Range's lower bound of 1
    /// excludes index 0. Randomly chosen remaining cells follow.
    /// </summary>
    private List<ToBeWipedBtnBehaviour> GetShuffleFinalList()
    {
        List<ToBeWipedBtnBehaviour> final = new List<ToBeWipedBtnBehaviour>();
        List<ToBeWipedBtnBehaviour> tempList = new List<ToBeWipedBtnBehaviour>();
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            tempList.Add(letterBtnBehaviours[i]);
        }
        ToBeWipedBtnBehaviour tempFirst = letterBtnBehaviours[UnityEngine.Random.Range(1, letterBtnBehaviours.Count)];
        tempList.Remove(tempFirst);
        final.Add(tempFirst); 
        for (int i = 1; i <= tempList.Count; i++)
        {
            int index = UnityEngine.Random.Range(0, tempList.Count);
            final.Add(tempList[index]);
            tempList.RemoveAt(index);
        }
        return final;
    }


    [ContextMenu("计算答案")]
    public void ComputeAnswer()
    {
        if (cheatPlay && levelInfo != null)
        {
            string[] answers = WordsUtilities.GetWordsOfCombin(levelInfo.Queue, 3, 6, WordsLibManager.Instance.AllWords);
            Array.Reverse(answers);
            answersBox.text = string.Join("\r\n", answers);
            answerScroll.verticalScrollbar.value = 1f;
        }
    }

    /// <summary>
    /// Tries each length from length up to 6 with the last argument true and, only if all of them
    /// return nothing, the same lengths with false. Returns the first non-empty word, or empty.
    /// With length 4 the order is 4, 5, 6 (true), then 4, 5, 6 (false).
    /// </summary>
    private string GetAnFreeAnanswer(int length = 3)
    {
        string one = string.Empty;
        for (int i = length; i <= 6; i++)
        {
            one=WordsUtilities.GetMaxCocaAnswerWordsOfCombin(
                levelInfo.Queue, i, WordsLibManager.Instance.AllWords, true);
            if (string.IsNullOrEmpty(one)) continue;
            else
            {
                return one;
            }
        }
        if (string.IsNullOrEmpty(one))
        {
            for (int i = length; i <= 6; i++)
            {
                one = WordsUtilities.GetMaxCocaAnswerWordsOfCombin(
                    levelInfo.Queue, i, WordsLibManager.Instance.AllWords, false);
                if (string.IsNullOrEmpty(one)) continue;
                else
                {
                    return one;
                }
            }
        }
        return one;
    }

    /// <summary>
    /// Tries lengths 6 down to 3, so the first word found has the longest length that yields one.
    /// </summary>
    private string GetLongestAnanswer()
    {
        string one = string.Empty;
        for (int i = 6; i >= 3; i--)
        {
            one = WordsUtilities.GetMaxCocaAnswerWordsOfCombin(
                levelInfo.Queue, i, WordsLibManager.Instance.AllWords, false);
            if (string.IsNullOrEmpty(one)) continue;
            else
            {
                return one;
            }
        }
        return one;
    }

    /// <summary>
    /// Right-word flow. The box is rebuilt first, so pressed cells know their next letters before
    /// they are hit. Then rewards and hits run, missions are checked after the flights (plus 1.5 s
    /// for words of five or six letters), and one step is spent. The swipe clears after 0.5 s,
    /// which also ends any reward-video hint.
    /// </summary>
    private void OnRightAnswer(List<ToBeWipedBtnBehaviour> pressedBtns, string pressedLetter)
    {
        GameUtils.WaitForSecondsDo(0.5f, () =>
        {
            ClearSwiped();
            if (lastContext.lastLongestHintValid)
            {
                lastContext.lastLongestHintValid = false;
                lastContext.lastLongestHint = string.Empty;
            }
        });
        DealWordBoxAffairsByWipe(pressedBtns, pressedLetter);
        float firstDelay = DealRewardAffairs(pressedBtns, pressedLetter);
        CheckMission( MaxTimeBetweenOnHitAndFlyOver + 0.2f + firstDelay);
        Hashtable hs = new Hashtable();
        // lastWipeLetters was just set to the pressed word in DealWordBoxAffairsByWipe.
        hs["hasUniversal"] = lastContext.lastWipeLetters.Contains("*") ? 1 : 0;
        player.DecreaseStep(1, DataChangeType.eByEliminating, hs);
    }

    /// <summary>
    /// Shows the bomb button and adds energy only when bombs are unlocked; the bar and count then
    /// update in OnEnergyBombChanged.
    /// </summary>
    private void AddCherryBomb(int num)
    {
        if (!cherryBomb.gameObject.activeSelf)
        {
            cherryBomb.gameObject.SetActive(true);
        }
        if (PlayerArchiveDataMngr.IsBombUnlocked)
        {
            player.AddBombEnergy(num, DataChangeType.eByEliminating);
        }
    }

    /// <summary>
    /// Adds bomb energy from outside this screen with input blocked for 1 s; a tutorial receives
    /// eAddBombOver after that second.
    /// </summary>
    public void AddBombDirectly( int num,DataChangeType type)
    {
        viewManager.SetDisable(1f);                
        player.AddBombEnergy(num, type);
        GameUtils.WaitForSecondsDo(1f, () =>
        {
            if (currentTutorial != null)
            {
                currentTutorial.CheckTutialEvent(TutorialEventType.eAddBombOver);
            }
        });
    }

    /// <summary>
    /// Letter cells that are neither golden nor universal.
    /// </summary>
    public List<ToBeWipedBtnBehaviour> GetNormalLetterPos()
    {
        List<ToBeWipedBtnBehaviour> final = new List<ToBeWipedBtnBehaviour>();
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            if (letterBtnBehaviours[i].type != ToBeWippedType.eGoldenLetter &&
                letterBtnBehaviours[i].type != ToBeWippedType.eUniversalLetter)
            {
                final.Add(letterBtnBehaviours[i]);
            }
        }
        return final;
    }

    /// <summary>
    /// Records word-length stats and returns the extra delay before the mission check: 1.5 s for
    /// five or six letters, also stored for the machine checks. It schedules the combo animation,
    /// flies sparks to the bomb when bombs are unlocked, adds bomb energy by word length after 1 s,
    /// and hits each pressed plain or universal letter with eSwipe. Other cell types in the list
    /// are not hit.
    /// </summary>
    private float DealRewardAffairs(List<ToBeWipedBtnBehaviour> pressedBtns, string pressedLetter)
    {
        float firstDelay = 0f;
        ScoreSource firstType = ScoreSource.eNone;
        switch (pressedLetter.Length)
        {
            case 3:
                firstType = ScoreSource.e3L;
                PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eL3Times.ToString(), 1);
                break;
            case 4:
                firstType = ScoreSource.e4L;
                PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eL4Times.ToString(), 1);
                break;
            case 5:
                firstType = ScoreSource.e5L;
                PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eL5Times.ToString(), 1);
                break;
            case 6:
                firstType = ScoreSource.e6L;
                PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eL6Times.ToString(), 1);
                break;
            default:
                firstType = ScoreSource.eNone;
                break;
        }
        if (firstType == ScoreSource.e5L || firstType == ScoreSource.e6L)
        {
            firstDelay = 1.5f;
            lastContext.lastDelay4CheckMachines = 1.5f;
        }
        if (firstType == ScoreSource.e6L)
        {
            GameUtils.WaitForSecondsDo(1.5f, () =>
            {
                sixComb.CrossFade(AnimType.Ani_combo_appear.ToString());
                AudioHelper.PlaySound(viewName + "/" + OtherSound.five_six_comb, string.Empty);
            });
        }
        if (firstType == ScoreSource.e5L)
        {
            GameUtils.WaitForSecondsDo(1.5f, () =>
            {
                fiveComb.CrossFade(AnimType.Ani_combo_appear.ToString());
                AudioHelper.PlaySound(viewName + "/" + OtherSound.five_six_comb, string.Empty);
            });
        }
        if (PlayerArchiveDataMngr.IsBombUnlocked)
        {
            Vector3 end = cherryBomb.transform.position;
            StartCoroutine(PlayAddScoreAnim(end, pressedBtns, 1f));
        }
        // Any length other than 3, 4 or 5 gets the six-letter energy amount.
        GameUtils.WaitForSecondsDo(1f, () =>
        {
            AddCherryBomb(pressedLetter.Length == 3 ? PersistentConfigData.ExtraEnergyFor3L :
                pressedLetter.Length == 4 ? PersistentConfigData.ExtraEnergyFor4L :
                pressedLetter.Length == 5 ? PersistentConfigData.ExtraEnergyFor5L : PersistentConfigData.ExtraEnergyFor6L);
        });
        for (int i = 0; i < pressedBtns.Count; i++)
        {
            switch (pressedBtns[i].type)
            {
                case ToBeWippedType.eLetter:
                    pressedBtns[i].OnHit(HitSource.eSwipe);
                    break;
                case ToBeWippedType.eUniversalLetter:
                    pressedBtns[i].OnHit(HitSource.eSwipe);
                    break;
                default:
                    break;
            }
        }
        return firstDelay;
    }

    /// <summary>
    /// Gives each pressed cell one spark, started after a random 0 to 0.2 s pause. Each arrival
    /// plays a hit at the bomb button and a charge sound.
    /// </summary>
    private IEnumerator PlayAddScoreAnim(Vector3 pos, List<ToBeWipedBtnBehaviour> pressedBtns, float time)
    {
        for (int i = 0; i < pressedBtns.Count; i++)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f));
            ParticlesMngr.instance.PlayFollowFlyParticle(pressedBtns[i].transform, ParticleType.fx_collect, pos, (UnityObject P) =>
            {
                ParticlesMngr.instance.PlayParticleAt(cherryBomb.transform.position, ParticleType.fx_skill_hit, 0.8f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.bomb_charge, string.Empty);
            }, null, CurveManager.instance.collectStar);
        }
    }

    /// <summary>
    /// Sorts the letters left unpressed, stores the move in lastContext and asks for a new box that
    /// keeps them. While the pick is among the last five boxes it retries, up to 10 times; on the
    /// tenth retry it takes the oldest recent box instead. MakeUpBoxLetters then gives the missing
    /// letters to the pressed cells.
    /// </summary>
    private void DealWordBoxAffairsByWipe(List<ToBeWipedBtnBehaviour> pressedBtns, string pressedLetter)
    {
        List<ToBeWipedBtnBehaviour> leftBtns = new List<ToBeWipedBtnBehaviour>();
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            if (!pressedBtns.Contains(letterBtnBehaviours[i]))
            {
                leftBtns.Add(letterBtnBehaviours[i]);
            }
        }
        string sortedLetter = GetSortedQueueFromBtns(leftBtns);
        lastContext.isRightAnswer = true;
        lastContext.lastPressd = pressedBtns.ToList();
        lastContext.sortedLastLeftLetters = sortedLetter;
        lastContext.lastLeft = leftBtns.ToList();
        lastContext.lastWipeLetters = pressedLetter;
        string targetQueue = null;
        targetQueue = FindNextNewWordBox(sortedLetter, levelInfo.difficulty);
        int tryTimes = 0;
        // If every pick repeats, tryTimes runs 1 through 10, and the loop ends with targetQueue
        // set to boxQueue[0], which QueueLastIndexOf still finds.
        while (tryTimes < 10 && QueueLastIndexOf(targetQueue) >= 0)
        {
            targetQueue = FindNextNewWordBox(sortedLetter, levelInfo.difficulty);
            tryTimes++;
            if (tryTimes == 10)
            {
                SendMsg("字母盘重复！不能满足词盘重复性要求");
                targetQueue = boxQueue[0];
            }
        }
        if (targetQueue != null) // if null do nothing
        {
            MakeUpBoxLetters(targetQueue, pressedBtns, leftBtns);
        }
        else
        {
            SendMsg("找不到合适的词盘！");
        }
    }

    /// <summary>
    /// Rebuild after a booster hit. The leftover letters are sorted and "*" is removed. With no
    /// leftovers (a bomb hits all six), a whole new box is chosen; otherwise the library completes
    /// the leftovers. Pressed letter cells take the new characters in order as nextLetter. For
    /// example, leftovers "AEIRS" plus a returned "T" give the hit cell "T" and set
    /// levelInfo.Letter to AEIRST.
    /// </summary>
    private void DealWordBoxAffairsByProps(List<ToBeWipedBtnBehaviour> pressedBtns)
    {
        List<ToBeWipedBtnBehaviour> leftBtns = new List<ToBeWipedBtnBehaviour>();
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            if (!pressedBtns.Contains(letterBtnBehaviours[i]))
            {
                leftBtns.Add(letterBtnBehaviours[i]);
            }
        }
        string sortedLetter = GetSortedQueueFromBtns(leftBtns);
        string sortedLetter2 = sortedLetter.Replace("*", string.Empty);
        string targetQueue = null;
        if (string.IsNullOrEmpty(sortedLetter))
        {
            targetQueue = FindNextNewWordBox(string.Empty, levelInfo.difficulty);
        }
        else
        {
            targetQueue = WordsLibManager.Instance.GetLegalWordBoxLeftLetters(sortedLetter2, null, BoxQueue);
        }
        int j = 0;
        for (int i = 0; i < pressedBtns.Count; i++)
        {
            if (IsLetterPos(pressedBtns[i].position))
            {
                pressedBtns[i].nextLetter = targetQueue[j].ToString();
                j++;
            }
        }
        char[] letters = (sortedLetter2 + targetQueue).ToCharArray();
        Array.Sort(letters);
        levelInfo.Letter = letters;
        PushInQueue(levelInfo.Queue);
        if (GameCheat.showAnswers)
        {
            ComputeAnswer();
        }
    }

    /// <summary>
    /// Strips "*" from the leftovers, has the library complete them, and returns leftovers plus
    /// additions sorted into one string. Each use is counted in the level archive.
    /// </summary>
    public string GetLegalWordBoxByRandomFill(string sortedLeft)
    {
        string ss = sortedLeft.Replace("*", string.Empty);
        string targetQueue2 = WordsLibManager.Instance.GetLegalWordBoxLeftLetters(ss, null, BoxQueue);
        char[] letters = (ss + targetQueue2).ToCharArray();
        Array.Sort(letters);
        string finalTrg = string.Empty;
        for (int k = 0; k < letters.Length; k++)
        {
            finalTrg += letters[k];
        }
        PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.WordRandomMakeup.ToString(), 1);
        return finalTrg;
    }

    public void ResetWordBox()
    {
    }

    public void ShowOrHideAnswer()
    {
        GameCheat.showAnswers = !GameCheat.showAnswers;
    }

    /// <summary>
    /// Asks the library for this difficulty for up to 10 boxes that keep the leftovers. Only the
    /// 6-letter library falls back to the 5-letter one and then the 4-letter one; others give up at
    /// once. With candidates it picks at random, re-picking while the pick is in the recent queue,
    /// and after more than 10 re-picks it uses a random fill. Without candidates it returns a
    /// random fill.
    /// </summary>
    private string FindNextNewWordBox(string sortedLeft, LevelDifficulty difficulty)
    {
        WordsBoxType type = WordsLibManager.Instance.GetAWordsBoxLibByDifficulty(difficulty);
        WordsBoxType realType = type;
        bool result = true;

        // 注意低等级不能全库搜  重要
        List<string> libExists = WordsLibManager.Instance.GetWordsBoxFromLib(type, sortedLeft, true, 10);
        if (libExists.Count == 0)
        {
            if (type == WordsBoxType.eL6_LIB)
            {
                libExists = WordsLibManager.Instance.GetWordsBoxFromLib(WordsBoxType.eL5_LIB, sortedLeft, true, 10);
                if (libExists.Count == 0)
                {
                    libExists = WordsLibManager.Instance.GetWordsBoxFromLib(WordsBoxType.eL4_LIB, sortedLeft, true, 10);
                    if (libExists.Count == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        realType = WordsBoxType.eL4_LIB;
                    }
                }
                else
                {
                    realType = WordsBoxType.eL5_LIB;
                }
            }
            else
            {
                result = false;
            }
        }
        if (result)
        {
            int rIndex = UnityEngine.Random.Range(0, libExists.Count);
            int tryTimes = 0;
            string word = libExists[rIndex];
            // The condition reads libExists[rIndex], not word, so after a random fill the break is
            // what ends the loop.
            while (QueueLastIndexOf(libExists[rIndex]) >= 0)
            {
                rIndex = UnityEngine.Random.Range(0, libExists.Count);
                word = libExists[rIndex];
                tryTimes++;
                if (tryTimes > 10)
                {
                    word = GetLegalWordBoxByRandomFill(sortedLeft);
                    SendMsg("备选词盘数太少，不能满足词盘重复性要求，随机补词");
                    break;
                }
            }
            // The library level that was actually used is counted in the level archive.
            ArvhiveLevelProps eWordNumProp;
            if (realType == WordsBoxType.eL4_LIB)
            {
                eWordNumProp = ArvhiveLevelProps.eWordL4;
            }
            else if (realType == WordsBoxType.eL5_LIB)
            {
                eWordNumProp = ArvhiveLevelProps.eWordL5;
            }
            else
            {
                eWordNumProp = ArvhiveLevelProps.eWordL6;
            }
            PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(),
                eWordNumProp.ToString(), 1);
            return word;
        }
        else
        {
            SendMsg("没找到词库！随机补词");
            string ss = sortedLeft.Replace("*", string.Empty);
            return GetLegalWordBoxByRandomFill(sortedLeft);
        }
    }

    /// <summary>
    /// Removes each leftover cell's letter once from the target's characters; what remains goes to
    /// the pressed cells in order. With target "AEIRST" and leftovers A, R, T, the pressed cells
    /// get E, I, S. There must be at least as many remaining characters as pressed cells. The
    /// remainder is also kept in lettersToFill, and the target becomes the current Queue.
    /// </summary>
    private void MakeUpBoxLetters(string target, List<ToBeWipedBtnBehaviour> pressedBtns, List<ToBeWipedBtnBehaviour> leftBtns)
    {
        // 构造列表
        List<char> chars = target.ToList();
        for (int i = 0; i < leftBtns.Count; i++)
        {
            int removedIndex = chars.IndexOf(leftBtns[i].letter.text[0]);
            if (removedIndex >= 0) chars.RemoveAt(removedIndex);
        }
        for (int i = 0; i < pressedBtns.Count; i++)
        {
            ToBeWipedBtnBehaviour pressBtn = pressedBtns[i];
            char next = chars[i];
            pressBtn.nextLetter = next.ToString();
        }
        lastContext.lettersToFill = chars.ToArray();
        levelInfo.Queue = target;
        PushInQueue(levelInfo.Queue);
        ComputeAnswer();
    }

    /// <summary>
    /// Joins the cells' texts after sorting them with the default string comparer.
    /// </summary>
    private string GetSortedQueueFromBtns(List<ToBeWipedBtnBehaviour> source)
    {
        string[] ss = new string[source.Count];
        for (int i = 0; i < source.Count; i++)
        {
            ss[i] = source[i].letter.text;
        }
        Array.Sort(ss);
        return string.Join(string.Empty, ss);
    }

    /// <summary>
    /// Words of two letters or fewer show TOO SHORT, and longer wrong words keep their text. Either
    /// way the text turns wrongColor, and the swipe clears after 0.5 s.
    /// </summary>
    private void OnWrongAnswer()
    {
        lastContext.isRightAnswer = false;
        if (pressedLetter.Count <= 2)
        {
            pressedStrText.text = "TOO SHORT";
        }
        pressedStrText.color = wrongColor;
        StartCoroutine(ClearWipedCrtn());
    }
   
    [SerializeField]
    private Color wrongColor;
    /// <summary>
    /// True from a press on a letter until release; OnEnterLetterBtn extends the swipe only while
    /// it is set.
    /// </summary>
    public bool isSwiping = false;
    private string pressedStr;
    /// <summary>
    /// Cells in swipe order; pressedLetterObjs mirrors it for the trace.
    /// </summary>
    public List<ToBeWipedBtnBehaviour> pressedLetter;
    public List<GameObject> pressedLetterObjs;
    public Color stepsTextInitColor;
    public Image shuffleFillImg;
    public Image universalFillImg;
    public Image bombFillImg;
    public float fillAmountTime = 1.5f;
    public GameObject bombEnergyEffect;
    public Image magicFillImg;

    private IEnumerator ClearWipedCrtn()
    {
        yield return new WaitForSeconds(0.5f);
        // 防止快速点击之后不小心选中的选项导致清空的不是UI显示的那个字符
        if (!isSwiping)
        {
            ClearSwiped();
        }
        // A hint bought with a reward video is shown again, because the wrong word had replaced it
        // in the bubble.
        if (lastContext.lastLongestHintValid)
        {
            ShowLongestHint();
        }
    }

    /// <summary>
    /// Every assignment, even of the same value, refreshes the bubble and the trace through
    /// OnPressedStringChanged.
    /// </summary>
    private string PressedStr
    {
        get
        {
            return pressedStr;
        }
        set
        {
            pressedStr = value;
            OnPressedStringChanged();
        }
    }

    /// <summary>
    /// Stops the hint fade. During a booster selection the tap picks the target. Otherwise it stops
    /// a running demo, notifies the tutorial and starts a new swipe with fresh lists holding this
    /// cell.
    /// </summary>
    private void OnDownLetterBtn(ToBeWipedBtnBehaviour target)
    {
        pressedHint.DOKill();
        pressedHintStr.alpha = 1;
        if (currentSelectionAffair != null)
        {
            OnSelectTarget(target);
        }
        else
        {
            if (isSimulating)
            {
                StopSim();
            }
            if (currentTutorial != null && currentTutorial.gameObject.activeSelf)
            {
                currentTutorial.CheckTutialEvent(TutorialEventType.eOnDownLetter);
            }
            if (!target.isBreathing)
            {
                target.Breath();
            }
            pressedLetter = new List<ToBeWipedBtnBehaviour>();
            pressedLetterObjs = new List<GameObject>();
            isSwiping = true;
            pressedLetter.Add(target);
            pressedLetterObjs.Add(target.gameObject);
            PressedStr = target.letter.text;
            OnWipedNew(target);
        }
    }

    /// <summary>
    /// Finishes the swipe on mouse release when something has been spelled.
    /// </summary>
    public void CheckInput(bool ignoreInput = false)
    {
        if (!interactable)
        {
            return;
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (!string.IsNullOrEmpty(pressedStr))
            {
                isSwiping = false;
                OnReleaseFinger();
            }
        }
    }

    /// <summary>
    /// Empties the word and both lists, and clears the trace at once.
    /// </summary>
    private void ClearSwiped()
    {
        PressedStr = string.Empty;
        pressedLetterObjs.Clear();
        pressedLetter.Clear();
        lineRenderMngr.ClearLineNow();
    }

    /// <summary>
    /// Adds a new cell to the swipe. Entering the second-to-last cell again removes the last one,
    /// so the finger can back up: C-A-T followed by a return to A gives CA. Entering any older cell
    /// again does nothing.
    /// </summary>
    private void OnEnterLetterBtn(ToBeWipedBtnBehaviour target)
    {
        if (currentSelectionAffair == null && isSwiping)
        {
            if (!pressedLetter.Contains(target))
            {
                if (!target.isBreathing)
                {
                    target.Breath();
                }
                pressedLetter.Add(target);
                pressedLetterObjs.Add(target.gameObject);
                PressedStr += target.letter.text;
                OnWipedNew(target);
            }
            else
            {
                if (pressedLetter.Count >= 2 && pressedLetter.IndexOf(target) == pressedLetter.Count - 2)
                {
                    pressedLetter.RemoveAt(pressedLetter.Count - 1);
                    pressedLetterObjs.RemoveAt(pressedLetterObjs.Count - 1);
                    PressedStr = PressedStr.Substring(0, PressedStr.Length - 1);
                }
            }
        }
    }

    private void OnReleaseFinger()
    {
        ResetGameContext();
        CheckAnswer();
        lineRenderMngr.ClearLineNow();
    }

    /// <summary>
    /// Plays the WipeSound value at index Count − 1, so the sound rises with the swipe length.
    /// </summary>
    private void OnWipedNew(ToBeWipedBtnBehaviour newTarget)
    {
        AudioHelper.PlaySound(viewName + "/" + ((WipeSound)(pressedLetter.Count - 1)).ToString(), string.Empty);
    }

    /// <summary>
    /// Shows the bubble with white text and stops its pulse animation when the word is non-empty;
    /// fades it out when the word is empty.
    /// </summary>
    public void OnPressedStringChanged()
    {
        pressedStrText.text = PressedStr;
        lineRenderMngr.SetButtonPositions(pressedLetterObjs);
        if (!string.IsNullOrEmpty(PressedStr))
        {
            pressedHint.DOFade(1, 0.3f);
            pressedStrText.color = UnityEngine.Color.white;
            if (pressedHintAnim.isPlaying)
            {
                pressedHintAnim.Stop();
            }
        }
        else
        {
            pressedHint.DOFade(0, 0.3f);
        }
    }

    /// <summary>
    /// A copy of the pressed list is passed, so clearing the swipe later does not empty the list
    /// that OnRightAnswer's delayed work holds.
    /// </summary>
    private void CheckAnswer()
    {
        if (WordsLibManager.Instance.IsThisAnAnswer(PressedStr))
        {
            // get right answer
            pressedStrText.color = Color.green;
            OnRightAnswer(pressedLetter.ToList(), pressedStr);
        }
        else
        {
            OnWrongAnswer();
        }
    }

    private LevelDifficulty DecideNextDifficulty(GameContext context)
    {
        return LevelDifficulty.eNone;
    }

    #region RegisterEvents

    /// <summary>
    /// The handlers are passed by position, so their order must match what
    /// PlayingData.RegisterEvent expects.
    /// </summary>
    public void RegisterPlayerEvent()
    {
        player.RegisterEvent(OnStepsChanged, OnPropsNumChanged, OnLeftTimeChanged, OnAddNewProps, OnRebornByAddSteps,
            OnRebornByAddTime, OnStrengthChanged, OnScoreChanged, OnCurrentMissionComplete, OnEnergyBombChanged, OnEnergyMagicChanged,
            OnEnergyShuffleChanged,OnEnergyUniversalChanged);
    }

    /// <summary>
    /// Bought steps update the counter at once. Other changes wait putCandnyDelayTime + 0.1 s (1.2
    /// s), so the new count, the machine check and the tutorial event follow the candy refill. At 5
    /// or fewer the warning copy shows and both texts turn red.
    /// </summary>
    public void OnStepsChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
        if (type == DataChangeType.eByBuying)
        {
            leftSteps.text = newValue.ToString();
            if (newValue <= 5)
            {
                leftStepsWarn.gameObject.SetActive(true);
                leftStepsWarn.text = leftSteps.text;
                leftSteps.color = Color.red;
                leftStepsWarn.color = Color.red;
            }
            else
            {
                leftStepsWarn.gameObject.SetActive(false);
                leftStepsWarn.text = leftSteps.text;
                leftSteps.color = stepsTextInitColor;
                leftStepsWarn.color = stepsTextInitColor;
            }
        }
        else
        {
            GameUtils.WaitForSecondsDo(putCandnyDelayTime + 0.1f, () =>
            {
                leftSteps.text = newValue.ToString();
                MachineManager.instance.CheckMachinesAfterStepChanged();
                if (currentTutorial != null)
                {
                    currentTutorial.CheckTutialEvent(TutorialEventType.eStepsChange);
                }
                if (newValue <= 5)
                {
                    leftStepsWarn.gameObject.SetActive(true);
                    leftStepsWarn.text = leftSteps.text;
                    leftSteps.color = Color.red;
                    leftStepsWarn.color = Color.red;
                }
                else
                {
                    leftStepsWarn.gameObject.SetActive(false);
                    leftStepsWarn.text = leftSteps.text;
                    leftSteps.color = stepsTextInitColor;
                    leftStepsWarn.color = stepsTextInitColor;
                }
            });
        }
    }

    public void OnPropsNumChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {

    }

    public void OnLeftTimeChanged(float newValue, float oldValue, DataChangeType type, Hashtable args)
    {
    }

    public void OnAddNewProps(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
    }

    public void OnRebornByAddSteps(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
    }

    public void OnRebornByAddTime(float newValue, float oldValue, DataChangeType type, Hashtable args)
    {
    }

    public void OnStrengthChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
    }

    /// <summary>
    /// The bar maps fullScore to 7/9 of full: fill = score / (fullScore·9/7), with integer
    /// arithmetic in the divisor. With fullScore 700 the divisor is 900, so a score of 450 fills
    /// 0.5. Full fill is 90° on the arc, so fullScore lands at 70°, where star 3 sits. At the
    /// three-star score the fill is forced to 1, and the stars update when the 0.5 s tween ends.
    /// </summary>
    public void OnScoreChanged(int newValue, int oldValue, ScoreSource type, Hashtable args)
    {
        float filld = (float)newValue / (levelInfo.fullScore*9/7);
        if (newValue >= levelInfo.starsAndScores[3])
        {
            filld = 1;
        }
        starProgress.DOFillAmount(filld, 0.5f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            CheckLightenStar(newValue);
        });
    }

    /// <summary>
    /// Lights the stars up to the threshold reached (starsAndScores[1] through [3]). Each newly lit
    /// star gets an effect and a sound and turns on 4 frames later; stars above the threshold are
    /// hidden. With thresholds 100/200/300, a score of 250 lights stars 1 and 2 and hides star 3.
    /// </summary>
    private void CheckLightenStar(int newValue)
    {
        if (newValue < levelInfo.starsAndScores[1])
        {
            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
        }
        else if (newValue < levelInfo.starsAndScores[2])
        {
            if (!star1.gameObject.activeSelf)
            {
                ParticlesMngr.instance.PlayParticleAt(star1.transform.position, ParticleType.fx_star_add, 1f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
                GameUtils.WaitForFramesDo(4, () =>
                {
                    star1.gameObject.SetActive(true);
                });
            }
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
        }
        else if (newValue < levelInfo.starsAndScores[3])
        {
            if (!star1.gameObject.activeSelf)
            {
                ParticlesMngr.instance.PlayParticleAt(star1.transform.position, ParticleType.fx_star_add, 1f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
                GameUtils.WaitForFramesDo(4, () =>
                {
                    star1.gameObject.SetActive(true);
                });
            }
            if (!star2.gameObject.activeSelf)
            {
                ParticlesMngr.instance.PlayParticleAt(star2.transform.position, ParticleType.fx_star_add, 1f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
                GameUtils.WaitForFramesDo(4, () =>
                {
                    star2.gameObject.SetActive(true);
                });
            }
            star3.gameObject.SetActive(false);
        }
        else
        {
            if (!star1.gameObject.activeSelf)
            {
                ParticlesMngr.instance.PlayParticleAt(star1.transform.position, ParticleType.fx_star_add, 1f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
                GameUtils.WaitForFramesDo(4, () =>
                {
                    star1.gameObject.SetActive(true);
                });
            }
            if (!star2.gameObject.activeSelf)
            {
                ParticlesMngr.instance.PlayParticleAt(star2.transform.position, ParticleType.fx_star_add, 1f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
                GameUtils.WaitForFramesDo(4, () =>
                {
                    star2.gameObject.SetActive(true);
                });
            }
            if (!star3.gameObject.activeSelf)
            {
                ParticlesMngr.instance.PlayParticleAt(star3.transform.position, ParticleType.fx_star_add, 1f);
                AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
                GameUtils.WaitForFramesDo(4, () =>
                {
                    star3.gameObject.SetActive(true);
                });
            }
        }
    }

    /// <summary>
    /// Only multi-level missions react here; one-level progress goes through CheckMission.
    /// </summary>
    public void OnCurrentMissionComplete(Mission mission)
    {
        if (player.missionDepth > 1)
        {
            UpdateTwoDepthTargetPos(mission);
        }
    }

    /// <summary>
    /// The usable count is whole energy units, by integer division; 250 energy at 100 per use gives
    /// 2.
    /// </summary>
    public void OnEnergyShuffleChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
        int shuffleCanUse = newValue / PersistentConfigData.ShuffleFullEnergy;
        if (shuffleCanUse <= 0)
        {
            SetButtonState(shuffle, ButtonState.disabled);
        }
        else
        {
            shuffleText.text = shuffleCanUse.ToString();
            SetButtonState(shuffle, ButtonState.enabled);
        }
    }

    public void OnEnergyUniversalChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
        int universalCanUse = newValue / PersistentConfigData.UniversalFullEnergy;
        if (universalCanUse <= 0)
        {
            SetButtonState(universal, ButtonState.disabled);
        }
        else
        {
            universalText.text = universalCanUse.ToString();
            SetButtonState(universal, ButtonState.enabled);
        }
    }

    /// <summary>
    /// num is the whole bombs in the new energy, and width is the leftover fraction. If the
    /// fraction did not grow, a bomb was just completed: the bar fills to 1, then the bombs are
    /// added, energy drops to the remainder and the bar restarts from 0. With 10 per bomb, the bar
    /// at 0.8 and 13 energy: num 1, width 0.3, the bar goes to 1, one bomb is added, energy becomes
    /// 3, and the bar runs 0 to 0.3.
    /// </summary>
    public void OnEnergyBombChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
        int num = newValue / PersistentConfigData.BombFullEnergy;
        if (type == DataChangeType.eByEliminating && num > 0)
        {
            PlayerArchiveDataMngr.Instance.AddLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eGeneratedBombNum.ToString(),
                num);
        }
        float width = ((float)newValue % PersistentConfigData.BombFullEnergy) / (float)PersistentConfigData.BombFullEnergy;
        float preVal = bombFillImg.fillAmount;
        float overflow = 0;
        if (width <= preVal)
        {
            overflow = width;
        }
        bombFillImg.DOFillAmount(overflow == width ? 1 : width, fillAmountTime).SetEase(Ease.OutSine).OnComplete(() =>
        {
            if (currentTutorial != null)
            {
                currentTutorial.CheckTutialEvent(TutorialEventType.eAddBombEnergy);
            }
            int old = int.Parse(cherryBombText.text);
            cherryBombText.text = (old + num).ToString();
            player.ClearBombEnergy(newValue % PersistentConfigData.BombFullEnergy);
            if (overflow > 0)
            {
                bombFillImg.fillAmount = 0;

                bombFillImg.DOFillAmount(overflow, fillAmountTime);
            }
            else if (bombFillImg.fillAmount == 1)
            {
                bombFillImg.fillAmount = 0;
            }
            if (old + num > 0)
            {
                SetButtonState(cherryBomb, ButtonState.enabled);
            }
            // The glow follows the button state, read back from the active child.
            if (GetButtonState(cherryBomb) == ButtonState.enabled)
            {
                bombEnergyEffect.SetActive(true);
            }
            else
            {
                bombEnergyEffect.SetActive(false);
            }
        });
    }

    public void OnEnergyMagicChanged(int newValue, int oldValue, DataChangeType type, Hashtable args)
    {
        // Same whole-unit rule as shuffle, for the wand button.
        int magicCanUse = newValue / PersistentConfigData.MagicFullEnergy;
        if (magicCanUse <= 0)
        {
            SetButtonState(golden, ButtonState.disabled);
        }
        else
        {
            goldenText.text = magicCanUse.ToString();
            SetButtonState(golden, ButtonState.enabled);
        }
    }

    private void PlayEnergyFullAnim()
    {
    }

    /// <summary>
    /// Runs when a collected item lands. It bumps the slot animation (one-level layout only), plays
    /// the arrival sound once per move, sets the candy-wait animations and a hit effect, and shows
    /// the mission's remaining count, or 0 when the id is no longer tracked. A 0 switches the slot
    /// to its tick.
    /// </summary>
    private void UpdateCollectionText(string id)
    {
        if (usedCollectedAnim != null && usedCollectedAnim.Count>=1)
        {
            usedCollectedAnim[id].Play("Ani_warehouse_add");
            if (!lastContext.lastCandyInAppearEffectPlayed)
            {
                AudioHelper.PlaySound(viewName + "/" + OtherSound.candy_in, string.Empty);
                lastContext.lastCandyInAppearEffectPlayed = true;
            }
        }
        Animation[] anims = usedCollectedPos[id].transform.parent.GetComponentsInChildren<Animation>();
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].CrossFade(AnimType.Ani_Candy_wait.ToString());
        }
        ParticlesMngr.instance.PlayParticleAt(usedCollectedPos[id].transform.parent.position, ParticleType.fx_collection_hit_02, 1f);
        if (player.mostUrgentMission != null)
        {
            if(player.mostUrgentMission.leftCollections.ContainsKey(id))
                usedCollectedPos[id].text = player.mostUrgentMission.leftCollections[id].ToString();
            else
            {
                usedCollectedPos[id].text = "0";
            }
            if (usedCollectedPos[id].text == "0")
            {
                SetRightTagState(usedCollectedPos[id].transform.parent, true);
            }
        }
        if (currentTutorial != null)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eGetACollection);
        }
    }

    /// <summary>
    /// Longest time from a hit to a collected item landing: the random pre-fly wait is at most
    /// maxTimeWait2Fly (0.6 s), plus the fly curve's duration. Mission checks wait this long so
    /// they follow the landings.
    /// </summary>
    public float MaxTimeBetweenOnHitAndFlyOver
    {
        get { return CurveManager.instance.collectionsFly.positionTime + maxTimeWait2Fly; }
    }

    /// <summary>
    /// Delay after a cell is collected before a letter cell gets a new candy; OnStepsChanged waits
    /// 0.1 s longer.
    /// </summary>
    private float putCandnyDelayTime = 1.1f;
    private float minTimeWait2Fly = 0.3f;
    private float maxTimeWait2Fly = 0.6f;
    private bool levelFinished;
    public Transform settings;
    public AY_Toggle music;
    public AY_Toggle sound;
    
    /// <summary>
    /// Cell callback for a collected item. It plays the collect sound once per move (every time for
    /// end-of-level step rewards) and scores letter cells. While the level runs and the id is a
    /// current target with a slot, the item is counted now and flies after a random 0.3 to 0.6 s;
    /// otherwise only a colour effect plays. The cell is emptied, and a letter cell gets a new
    /// candy after 1.1 s, random once the level is won.
    /// </summary>
    private void OnCollect(string pos, string id, HitSource source)
    {
        if (!lastContext.lastCandyDisAppearEffectPlayed || source == HitSource.eLastStepReward)
        {
            AudioHelper.PlaySound(viewName + "/" + OtherSound.candy_collected, string.Empty);
            if (source != HitSource.eLastStepReward)
            {
                lastContext.lastCandyDisAppearEffectPlayed = true;
            }
        }
        if (IsLetterPos(pos))
        {
            AddScoreWhenHit(pos, source);
        }
        bool hasFly = false;
        if (!levelFinished && player.allCollectionObjects.Contains(id) && usedCollectedPos.ContainsKey(id) &&
            player.mostUrgentMission.leftCollections.ContainsKey(id))
        {
            // 本次消除搜集对象的卡槽与飞行物体
            Transform fullCardTarget = usedCollectedPos[id].transform.Find("FLY_TARGET");
            player.AddCollection(id, 1);
            hasFly = true;
            if (IsLetterPos(pos))
            {
                ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_hit, 1f);
            }
            if (IsMatPos(pos))
            {
                ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_collect_hit, 1f);
            }
            GameUtils.WaitForSecondsDo(UnityEngine.Random.Range(minTimeWait2Fly, maxTimeWait2Fly), () =>
            {
                // Input is disabled for the length of the flight.
                SetDisable(CurveManager.instance.collectionsFly.positionTime);
                ParticlesMngr.instance.PlayCollectingAnim(cellLayout.cellButtons[pos].transform,
                fullCardTarget == null ? usedCollectedPos[id].transform : fullCardTarget
                          , AnimType.collecting_fly, id,
                          () =>
                          {
                              UpdateCollectionText(id);
                          }, null, IsMatPos(pos) ? CurveManager.instance.collectionsMatFly : CurveManager.instance.collectionsFly);
            });
        }
        if (!hasFly)
        {
            instance.PlayCandyParticle(id, pos);
        }
        if (source == HitSource.eLastStepReward)
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_moves_hit, 1f);
        }
        cellLayout.cellButtons[pos].TransformTo(ToBeWippedType.eCollected);
        GameUtils.WaitForSecondsDo(putCandnyDelayTime, () =>
        {
            if (IsLetterPos(pos))
            {
                PutCandyOn(pos, levelFinished);
            }
        });
    }

    /// <summary>
    /// After the delay, with input disabled meanwhile, the urgent mission re-checks its state.
    /// One-level missions then pick the next urgent mission and check for a win or failure;
    /// multi-level ones check only failure, since their progress runs through
    /// OnCurrentMissionComplete.
    /// </summary>
    private void CheckMission(float delay = 2.5f)
    {
        if (!levelFinished)
        {
            SetDisable(delay);
            GameUtils.WaitForSecondsDo(delay, () =>
            {
                if (player.mostUrgentMission != null)
                {
                    player.mostUrgentMission.CheckState();
                }
                if (player.missionDepth == 1)
                {
                    player.SetCurrentMostUrgentMission();
                    CheckLevelUpOrFailed();
                }
                else
                {
                    CheckFailed();
                }
            });
        }
    }

    /// <summary>
    /// A win is declared when no mission is left, or when a multi-level level's urgent mission has
    /// no parent. Failure is checked even after a win; CheckFailed ignores a finished level.
    /// </summary>
    public void CheckLevelUpOrFailed()
    {
        if (!levelFinished)
        {
            if (player.mostUrgentMission == null)
            {
                OnLevelUp();
            }
            else if (player.mostUrgentMission != null && player.mostUrgentMission.parentID == null && player.missionDepth > 1)
            {
                OnLevelUp();
            }
        }
        CheckFailed();
    }

    /// <summary>
    /// Out of steps with no dialog open: offers moves, passing the number of earlier buys plus one.
    /// Close detail 1 buys 5 steps and counts the buy, 2 gives up and logs a loss before the retry
    /// dialog, and 3 grants reward-video steps.
    /// </summary>
    public void CheckFailed()
    {
        if (player.leftSteps == 0 && !levelFinished)
        {
            string curDialog = viewManager.GetCurrDialogName();
            if (string.IsNullOrEmpty(curDialog))
            {
                int tryTime = 0;
                if (player.buyTimes.ContainsKey("booster_addmoves"))
                {
                    tryTime = player.buyTimes["booster_addmoves"];
                }
                viewManager.PopupDialogByDef("OutOfMovesDialog", tryTime + 1);
                AY_DialogView dialog = viewManager.GetDialog("OutOfMovesDialog");
                dialog.onClose.AddListener((int closeDetail) =>
                {
                    if (closeDetail == 1)
                    {
                        player.AddSteps(5, DataChangeType.eByBuying);
                        if (!player.buyTimes.ContainsKey("booster_addmoves"))
                        {
                            player.buyTimes.Add("booster_addmoves", 0);
                        }
                        player.buyTimes["booster_addmoves"]++;
                        ParticlesMngr.instance.PlayParticleAt(leftSteps.transform.position, ParticleType.fx_moves_add, 3f);
                        AudioHelper.PlaySound(viewName + "/" + OtherSound.add_move, string.Empty);
                    }
                    else if (closeDetail == 2)
                    {
                        LogLevelEnd(0);
                        viewManager.PopupDialogByDef("RetryDialog", levelInfo.levelID.ToString());
                        AY_DialogView retryDialog = viewManager.GetDialog("RetryDialog");
                        // Retry detail 1 calls AddHPCount; if hearts are then 0 or fewer, the
                        // out-of-lives dialog offers home (2) or the play dialog (3), otherwise
                        // the play dialog opens. Detail 2 goes home.
                        retryDialog.onClose.AddListener((int detail) =>
                        {
                            if (detail == 1)
                            {
                                HPMgr.AddHPCount();
                                if (HPMgr.GetItemHeartCount() <= 0)
                                {
                                    viewManager.PopupDialogByDef("OutOfLivesDialog", "level_inside");
                                    OutOfLivesDialog fillHeartDialog = viewManager.GetDialog("OutOfLivesDialog") as OutOfLivesDialog;
                                    fillHeartDialog.onClose.AddListener((int outDetail) =>
                                    {
                                        if (outDetail == 2)
                                        {
                                            viewManager.LoadingMask(() =>
                                            {
                                                viewManager.GotoScreenBackNone("HomeScreen", null);
                                            });
                                        }
                                        else if (outDetail == 3)
                                        {
                                            viewManager.PopupDialog("LevelPlayDialog",
                                        GetEffectParam("LevelPlayDialog", null, DIALOG_OPEN));
                                        }
                                    });
                                }
                                else
                                {
                                    viewManager.PopupDialog("LevelPlayDialog",
                                        GetEffectParam("LevelPlayDialog", null, DIALOG_OPEN));
                                }
                            }
                            else if (detail == 2)
                            {
                                viewManager.LoadingMask(() =>
                                {
                                    viewManager.GotoScreenBackNone("HomeScreen", null);
                                }); 
                                // Giving up on a hard level, on the entry whose count equals
                                // tryTimesTag, lowers the global difficulty offset by one; it is
                                // lowered only while above 0.
                                int levelTryTime = int.Parse(PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));
                                int globalOffset = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset);
                                if (levelInfo.tryTimesTag >= PersistentConfigData.HardLevelLeastTryTimes && levelTryTime == levelInfo.tryTimesTag && globalOffset > 0)
                                {
                                    PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eGlobalDifftOffset.ToString(), (globalOffset - 1).ToString());
                                }
                            }
                        });
                    }
                    else if (closeDetail == 3)
                    {
                        player.AddSteps(PersistentConfigData.RewardVideoSteps, DataChangeType.eByRewardVideo);
                        ParticlesMngr.instance.PlayParticleAt(leftSteps.transform.position, ParticleType.fx_moves_add, 3f);
                        MoveRewardWatched = true;
                        AudioHelper.PlaySound(viewName + "/" + OtherSound.add_move, string.Empty);
                    }
                });
            }
        }
    }

    public void OnLeftStepsRewardCollect(string pos, string id)
    {
        cellLayout.cellButtons[pos].TransformTo(ToBeWippedType.eCollected);
    }

    #endregion

    #region give rewards

    /// <summary>
    /// False when no mission is urgent; otherwise true only for ids the urgent mission still
    /// tracks.
    /// </summary>
    public bool IsCollectionObject(string id)
    {
        if (player.mostUrgentMission == null)
        {
            return false;
        }
        if (player.mostUrgentMission.leftCollections.ContainsKey(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only letter cells get an effect, and ids not listed here play none.
    /// </summary>
    public void PlayCandyParticle(string id, string pos)
    {
        if (!IsLetterPos(pos))
        {
            return;
        }
        if (id == "candy_red")
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_gules, 2f);
        }
        if (id == "candy_blue")
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_blue, 2f);
        }
        if (id == "candy_yellow")
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_yellow, 2f);
        }
        if (id == "candy_purple")
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_violet, 2f);
        }
        if (id == "candy_green")
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_green, 2f);
        }
        if (id == "candy_coffee")
        {
            ParticlesMngr.instance.PlayParticleAt(cellLayout.cellButtons[pos].transform.position, ParticleType.fx_Delete_Candy_common, 2f);
        }
    }
    #endregion

    public bool LevelFinished
    {
        get
        {
            return levelFinished;
        }
    }

    /// <summary>
    /// Win, handled once through levelFinished. It grants a heart, stops the timer and snapshots
    /// the booster and step texts for LogLevelEnd before the bonuses change them. It then disables
    /// input, plays the complete animation, starts the leftover-step bonus after 1 s and clears any
    /// partial swipe.
    /// </summary>
    private void OnLevelUp()
    {
        if (!levelFinished)
        {
            leftStepsWarn.gameObject.SetActive(false);
            HPMgr.IncreaseItem("item_heart", 1, 109);
            allowCountTime = false;
            lastContext.leftBomb = cherryBombText.text;
            lastContext.leftMagic = goldenText.text;
            lastContext.leftuniversal = universalText.text;
            lastContext.leftshuffle = shuffleText.text;
            lastContext.leftSteps = leftSteps.text;
            SetDisable();
            levelFinished = true;
            missionCompleteHint.CrossFade(AnimType.Ani_combo_appear.ToString());
            AudioHelper.PlayLongSound(viewName + "/" + OtherSound.level_complete, string.Empty);
            GameUtils.WaitForSecondsDo(1f, () =>
            {
                DealLeftStepReward();
            });
            ClearSwiped();
        }
    }

    /// <summary>
    /// Saves the win: marks the chapter's last level for the castle display, unlocks the next level
    /// and adds the stars to the total. For a hard level won within two entries, the global
    /// difficulty offset rises by one, up to 10.
    /// </summary>
    private void DealArchiveInfo(int starNum)
    {
        // 新关卡整体城堡完成次数更新
        if (levelInfo.levelID == LevelsDataMngr.Instance.GetLevelChapterInfo(levelInfo.levelID).EndLevel)
        {
            PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eUnShownWholeCastleLevel.ToString(), levelInfo.levelID.ToString());
        }
        // 解锁下一关
        if (PlayerArchiveDataMngr.Instance.TopLevel <= levelInfo.levelID)
        {
            PlayerArchiveDataMngr.Instance.TopLevel = levelInfo.levelID + 1;
        }

        // 更新获得星星
        int totalStarGained = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eTotalStarsGained);
        PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eTotalStarsGained.ToString(), (totalStarGained + starNum).ToString());

        int tryTime = int.Parse(PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(), ArvhiveLevelProps.eTryTimes.ToString(), "0"));

        int globalOffset = PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset);
        // tryTime already includes this entry, since CheckAndSetDifficultyInfo incremented it, so
        // tryTime <= 2 means the first or second entry.
        if (levelInfo.tryTimesTag >= PersistentConfigData.HardLevelLeastTryTimes && tryTime <= 2)
        {
            PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eGlobalDifftOffset.ToString(),(globalOffset + 1 >= 10 ? 10 : globalOffset + 1).ToString());
        }
    }
    /// <summary>
    /// Stars from the current score against thresholds [1] to [3]; a score of 200 with 100/200/300
    /// gives 2.
    /// </summary>
    public int GetNowStarNum()
    {
        int starNum;
        if (player.score >= levelInfo.starsAndScores[3])
        {
            starNum = 3;
        }
        else if (player.score >= levelInfo.starsAndScores[2])
        {
            starNum = 2;
        }
        else if (player.score >= levelInfo.starsAndScores[1])
        {
            starNum = 1;
        }
        else
        {
            starNum = 0;
        }
        return starNum;
    }

    public void CheatLevelUp()
    {
        OnLevelUp();
    }

    /// <summary>
    /// A cell's machine was triggered: a letter cell is scored, the cell's protection drops by one,
    /// and after 0.5 s a letter cell takes its next letter.
    /// </summary>
    private void OnTriggerMachine(string pos, string id, HitSource hitSource)
    {
        if (IsLetterPos(pos))
        {
            AddScoreWhenHit(pos, hitSource);
        }
        cellLayout.cellButtons[pos].CheckProtection(1);
        GameUtils.WaitForSecondsDo(0.5f, () =>
        {
            if (IsLetterPos(pos))
            {
                cellLayout.cellButtons[pos].OnGetLetterAfterTrigger();
            }
        });
    }

    /// <summary>
    /// Score by hit source. A swipe scores by the length of the last pressed word, and lengths
    /// other than 3, 4 or 5 get the six-letter score. The end-of-level bomb bonus multiplies the
    /// bomb score by the bombs left. The popup shows 0.5 units above the cell even when 0 is added.
    /// </summary>
    private void AddScoreWhenHit(string pos, HitSource source)
    {
        int addScore = 0;
        ScoreSource scoreType = ScoreSource.eNone;
        switch (source)
        {
            case HitSource.eNone:
                break;
            case HitSource.eSwipe:
                int length = lastContext.lastPressd.Count;
                addScore = length == 3 ? PersistentConfigData.GetScoreNum(ScoreSource.e3L) :
                    length == 4 ? PersistentConfigData.GetScoreNum(ScoreSource.e4L) :
                    length == 5 ? PersistentConfigData.GetScoreNum(ScoreSource.e5L) : PersistentConfigData.GetScoreNum(ScoreSource.e6L);
                scoreType = length == 3 ? ScoreSource.e3L :
                    length == 4 ? ScoreSource.e4L :
                    length == 5 ? ScoreSource.e5L : ScoreSource.e6L;
                break;
            case HitSource.eMagic:
                scoreType = ScoreSource.eGoldenLetter;
                addScore = PersistentConfigData.GetScoreNum(ScoreSource.eGoldenLetter);
                break;
            case HitSource.eBomb:
                scoreType = ScoreSource.eBomb;
                addScore = PersistentConfigData.GetScoreNum(ScoreSource.eBomb);
                break;
            case HitSource.eLastStepReward:
                scoreType = ScoreSource.eMovesBonus;
                addScore = PersistentConfigData.GetScoreNum(ScoreSource.eMovesBonus);
                break;
            case HitSource.eBombBonus:
                scoreType = ScoreSource.eBombBonus;
                addScore = PersistentConfigData.GetScoreNum(ScoreSource.eBomb) * lastContext.finalBombLeft;
                break;
            default:
                break;
        }
        ParticlesMngr.instance.PlayAddScoreAnim(cellLayout.cellButtons[pos].transform.position + new Vector3(0f, 0.5f, 0f),
            addScore, ParticleType.fx_score);
        player.AddScore(addScore, scoreType);
    }


    #region button op

    /// <summary>
    /// Sets each booster button from its stock and unlock flag. Wand, power and shuffle counts come
    /// from item stock; the bomb count comes from the text OnLoad set. The bomb bar shows current
    /// energy as a fraction of one bomb, and the slot button hides before the slot tutorial level.
    /// It runs again after the buy dialog closes.
    /// </summary>
    private void CheckButtons()
    {
        int leftTime = 0;
        if (PlayerArchiveDataMngr.IsMagicUnlocked)
        {
            goldenText.text = AY_ItemMgr.GetItemCount("booster_wand").ToString();
            leftTime = int.Parse(goldenText.text);
            if (leftTime <= 0)
            {
                SetButtonState(golden, ButtonState.disabled);
            }
            else
            {
                SetButtonState(golden, ButtonState.enabled);
            }
        }
        else
        {
            SetButtonState(golden, ButtonState.locked);
        }

        universalText.text = AY_ItemMgr.GetItemCount("booster_power").ToString();
        leftTime = int.Parse(universalText.text);
        if (PlayerArchiveDataMngr.IsUniversalUnlocked)
        {
            if (leftTime <= 0)
            {
                SetButtonState(universal, ButtonState.disabled);
            }
            else
            {
                SetButtonState(universal, ButtonState.enabled);
            }
        }
        else
        {
            SetButtonState(universal, ButtonState.locked);
        }

        leftTime = int.Parse(cherryBombText.text);
        if (PlayerArchiveDataMngr.IsBombUnlocked)
        {
            if (leftTime <= 0)
            {
                SetButtonState(cherryBomb, ButtonState.disabled);
            }
            else
            {
                SetButtonState(cherryBomb, ButtonState.enabled);
            }
        }
        else
        {
            SetButtonState(cherryBomb, ButtonState.locked);
        }
        bombFillImg.fillAmount = (float) player.BombEnergy/PersistentConfigData.BombFullEnergy;

        shuffleText.text = AY_ItemMgr.GetItemCount("booster_shuffle").ToString();
        leftTime = int.Parse(shuffleText.text);
        if (PlayerArchiveDataMngr.IsShuffleUnlocked)
        {
            if (leftTime <= 0)
            {
                SetButtonState(shuffle, ButtonState.disabled);
            }
            else
            {
                SetButtonState(shuffle, ButtonState.enabled);
            }
        }
        else
        {
            SetButtonState(shuffle, ButtonState.locked);
        }
        if (levelInfo.levelID < PersistentConfigData.SlotTutorialLevel)
        {
            slotBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Debug summary, one line each: in-memory difficulty, saved difficulty, global offset, try
    /// count and retry threshold. Missing saved values show as -1.
    /// </summary>
    public string GetDifficultyInfo()
    {
        string info = "内存：" + levelInfo.difficulty.ToString() + "\r\n";
        info += "本地：" + PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(),
                    ArvhiveLevelProps.eCurrentDifft.ToString(), "-1") + "\r\n";
        info += "全局：" + PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset) + "\r\n";
        info += "第几次尝试：" + PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(),
                    ArvhiveLevelProps.eTryTimes.ToString(), "-1") + "\r\n";
        info += "重试阈值：" + levelInfo.tryTimesTag + "\r\n";
        return info;
    }

    /// <summary>
    /// Comma-joined analytics string: saved try count (-1 if none), the difficulty levelsDic holds
    /// for the selected level, the difficulty in use, and the global offset.
    /// </summary>
    private string GetLevelDiffInfo4GTA()
    {
        string str = string.Empty;
        str += PlayerArchiveDataMngr.Instance.GetLevelData(levelInfo.levelID.ToString(),
            ArvhiveLevelProps.eTryTimes.ToString(), "-1") + ",";
        str += (int)LevelsDataMngr.Instance.levelsDic[currentSelectedLevel].difficulty + ",";
        str += (int)levelInfo.difficulty + ",";
        str += PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset);
        return str;
    }

    /// <summary>
    /// 设置按钮状态 - 禁用按钮不禁用事件
    /// </summary>
    /// <param name="button"></param>
    /// <param name="state">按钮状态</param>
    public void SetButtonState(AY_Button button, ButtonState state)
    {
        // Each state is a child named after its ButtonState value. The matching child is shown,
        // the others are hidden, and the child named fillamount is left alone. The count text's
        // parent shows only when enabled, so the button needs a text child.
        TextMeshProUGUI num = button.GetComponentInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < button.transform.childCount; i++)
        {
            GameObject go = button.transform.GetChild(i).gameObject;
            if (go.name == "fillamount")
            {
                continue;
            }
            if (go.name == state.ToString())
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
        if (state == ButtonState.enabled)
        {
            num.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            num.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the state back from the first active child whose name is a ButtonState name; none when
    /// no such child is active.
    /// </summary>
    private ButtonState GetButtonState(AY_Button button)
    {
        for (int i = 0; i < button.transform.childCount; i++)
        {
            GameObject go = button.transform.GetChild(i).gameObject;
            if (go.activeSelf)
            {
                string[] names = Enum.GetNames(typeof(ButtonState));
                for (int j = 0; j < names.Length; j++)
                {
                    if (go.name == names[j])
                    {
                        return (ButtonState)Enum.Parse(typeof(ButtonState), names[j]);
                    }
                }
            }
        }
        return ButtonState.none;
    }

    private void OnBtnAnswerClick()
    {
        answersBox.gameObject.SetActive(!answersBox.gameObject.activeSelf);
    }

    /// <summary>
    /// Refreshes the buttons whenever the buy dialog closes, whatever the outcome.
    /// </summary>
    private void BuyProp(string targetID)
    {
        viewManager.PopupDialogByDef("BuyPropDialog", targetID);
        BuyPropDialog dialog = viewManager.GetDialog("BuyPropDialog") as BuyPropDialog;
        if (dialog != null)
        {
            dialog.onClose.AddListener(detail =>
            {
                CheckButtons();
            });
        }        
    }
     
    /// <summary>
    /// A locked button shows the unlock mask, and empty stock opens the shop. Otherwise it shuffles
    /// at once, unless a booster selection is pending, which this tap cancels instead.
    /// </summary>
    private void OnBtnShuffleClick()
    {
        ButtonState state = GetButtonState(shuffle);
        if (state == ButtonState.locked)
        {
            myMask.DoProUnlockedMask("shuffle", null,
                null, shuffle.transform);
            return;
        }
        if (int.Parse(shuffleText.text) <= 0)
        {
            BuyProp("booster_shuffle");
        }
        else
        {
            if (currentSelectionAffair == null)
            {
                GetReadyShuffle();
            }
            else
            {
                currentSelectionAffair = null;
            }
        }
    }

    private void GetReadyShuffle()
    {
        OnAfterSelectShuffle(null);
    }

    private void OnAfterSelectShuffle(UnityEngine.Object target)
    {
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(0.5f);
        ClearSwiped();
        OnUseShuffle();
    }

    /// <summary>
    /// During the UNIVERSAL tutorial the tap goes to the tutorial path, which raises no mask and
    /// skips the stock check. Otherwise a second tap cancels a pending selection together with its
    /// mask.
    /// </summary>
    private void OnBtnUniversalClick()
    {
        ButtonState state = GetButtonState(universal);
        if (state == ButtonState.locked)
        {
            myMask.DoProUnlockedMask("universal", null,
                null, universal.transform);
            return;
        }
        if (currentTutorial != null &&
            currentTutorial.tutalName == "UNIVERSAL" && currentTutorial.gameObject.activeSelf)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickUniversal);
            GetReadyPutUniversalLetterInTtl();
            return;
        }
        if (int.Parse(universalText.text) <= 0)
        {
            BuyProp("booster_power");
        }
        else
        {
            if (currentSelectionAffair == null)
            {
                GetReadyPutUniversalLetter();
            }
            else
            {
                currentSelectionAffair = null;
                myMask.CancelDomask();
            }
        }
    }

    private void OnBtnGoldenLetterClick()
    {
        // Same flow as the power booster, for the wand and its MAGIC tutorial.
        ButtonState state = GetButtonState(golden);
        if (state == ButtonState.locked)
        {
            myMask.DoProUnlockedMask("magic", null,
                null, golden.transform);
            return;
        }
        if (currentTutorial != null && 
            currentTutorial.tutalName == "MAGIC" && currentTutorial.gameObject.activeSelf)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickMagic);
            GetReadyPutMagicInTutorial();
            return;
        }
        if (int.Parse(goldenText.text) <= 0)
        {
            BuyProp("booster_wand");
        }
        else
        {
            if (currentSelectionAffair == null)
            {
                GetReadyPutMagic();
            }
            else
            {
                currentSelectionAffair = null;
                myMask.CancelDomask();
            }
        }
    }

    private void OnBtnCherryBombClick()
    {
        // default(ButtonState) is treated like locked. A disabled bomb shows its own mask, except
        // while a tutorial dialog is active.
        ButtonState state = GetButtonState(cherryBomb);
        if (state == ButtonState.locked || state == default(ButtonState))
        {
            myMask.DoProUnlockedMask("bomb", null,
                null, cherryBomb.transform);
            return;
        }
        if (state == ButtonState.disabled)
        {
            // 如果是暂时不让有的教程关卡阻挡掉
            if (currentTutorial == null || !currentTutorial.gameObject.activeSelf)
            {
                myMask.DoBombDisabledMask(null, null, cherryBomb.transform);
            }
            return;
        }
        if (int.Parse(cherryBombText.text) <= 0)
        {
            return;
        }
        if (currentSelectionAffair == null)
        {
            GetReadyPutCherryBomb();
        }
        else
        {
            currentSelectionAffair = null;
        }
    }

    private void GetReadyPutCherryBomb()
    {
        OnAfterSelectToPutBomb(null);
    }

    private void OnAfterSelectToPutBomb(UnityEngine.Object target)
    {
        // target is not used
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(2f);
        ClearSwiped();
        OnUseCherryBomb();
    }

    /// <summary>
    /// Arms a selection for a letter cell; the next letter press reaches OnAfterSelectToPutMagic
    /// through OnSelectTarget.
    /// </summary>
    private void GetReadyPutMagic()
    {
        currentSelectionAffair = new ChoseThingsAffsir(typeof(ToBeWipedBtnBehaviour), OnAfterSelectToPutMagic);
        myMask.DoMagicMask(null, golden.transform, cellLayout.transform);
    }

    private void GetReadyPutMagicInTutorial()
    {
        currentSelectionAffair = new ChoseThingsAffsir(typeof(ToBeWipedBtnBehaviour), OnAfterSelectToPutMagicInTutorial);
    }

    private void PutGoldenLetter()
    {
    }

    private void GetReadyPutUniversalLetter()
    {
        currentSelectionAffair = new ChoseThingsAffsir(typeof(ToBeWipedBtnBehaviour), OnAfterSelectToPutUniversal);
        myMask.DoUniversalMask(null, universal.transform, cellLayout.transform);
    }

    private void GetReadyPutUniversalLetterInTtl()
    {
        currentSelectionAffair = new ChoseThingsAffsir(typeof(ToBeWipedBtnBehaviour), OnAfterSelectToPutUnivlInTtl);
    }

    /// <summary>
    /// Takes one wand from the counter text (not below 0) and sends a trail to the cell. The hit
    /// happens on arrival in DoAfterFly, where OnUsedGoldLetterNew also takes the wand from goods.
    /// </summary>
    private void OnAfterSelectToPutMagic(UnityEngine.Object target)
    {
        // target is used
        SetDisable(1.5f);
        ToBeWipedBtnBehaviour selectedTarget = target as ToBeWipedBtnBehaviour;
        if (selectedTarget)
        {
            myMask.CancelDomask();
            currentSelectionAffair = null;
            int num = int.Parse(goldenText.text);
            int leftNum = num - 1 <= 0 ? 0 : num - 1;
            LogUseItemGTA("booster_wand", 1, leftNum);
            goldenText.text = leftNum.ToString();
            ClearSwiped();
            if (leftNum <= 0)
            {
                SetButtonState(golden, ButtonState.disabled);
            }
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(golden.transform, ParticleType.fx_MagicWand_trail, selectedTarget.transform.position, DoAfterFly,
                target, CurveManager.instance.magic);
        }
    }

    /// <summary>
    /// Tutorial wand: no mask was raised, so none is cancelled, and the tutorial is told after the
    /// trail starts.
    /// </summary>
    private void OnAfterSelectToPutMagicInTutorial(UnityEngine.Object target)
    {
        // target is used
        SetDisable(1.5f);
        ToBeWipedBtnBehaviour selectedTarget = target as ToBeWipedBtnBehaviour;
        if (selectedTarget)
        {
            currentSelectionAffair = null;
            int num = int.Parse(goldenText.text);
            int leftNum = num - 1 <= 0 ? 0 : num - 1;
            LogUseItemGTA("booster_wand", 1, leftNum);
            goldenText.text = leftNum.ToString();
            ClearSwiped();
            if (leftNum <= 0)
            {
                SetButtonState(golden, ButtonState.disabled);
            }
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(golden.transform, ParticleType.fx_MagicWand_trail, selectedTarget.transform.position, DoAfterFly,
                target, CurveManager.instance.magic);
            currentTutorial.CheckTutialEvent(TutorialEventType.eAfterSelectMagic);
        }
    }    
    
    /// <summary>
    /// On arrival, hits the cell through OnUsedGoldLetterNew and rebuilds the box for that one
    /// cell.
    /// </summary>
    public void DoAfterFly(UnityObject target)
    {
        ToBeWipedBtnBehaviour b = (target as ToBeWipedBtnBehaviour);
        OnUsedGoldLetterNew(b.position);
        List<ToBeWipedBtnBehaviour> t = new List<ToBeWipedBtnBehaviour>();
        t.Add(b);
        DealWordBoxAffairsByProps(t);
        ParticlesMngr.instance.PlayParticleAt(b.transform.position, ParticleType.fx_MagicWand_hit, 1f);
    }

    /// <summary>
    /// End-of-level step bonus: hits the cell with eLastStepReward and gives it a random capital
    /// letter as its next letter.
    /// </summary>
    public void DoAfterFlyByLeftReward(UnityObject target)
    {
        ToBeWipedBtnBehaviour b = (target as ToBeWipedBtnBehaviour);
        b.OnHit(HitSource.eLastStepReward);
        b.nextLetter = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[UnityEngine.Random.Range(0, "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)].ToString();
    }

    /// <summary>
    /// The counter, goods and mask are handled when the trail lands, in UpdateUniversalData.
    /// </summary>
    private void OnAfterSelectToPutUniversal(UnityEngine.Object target)
    {
        // target is used
        ToBeWipedBtnBehaviour selectedTarget = target as ToBeWipedBtnBehaviour;
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(1f);
        if (selectedTarget)
        {
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(universal.transform, ParticleType.fx_universal_trail, selectedTarget.transform.position,
                UpdateUniversalData, selectedTarget, CurveManager.instance.universal);
        }
    }

    private void OnAfterSelectToPutUnivlInTtl(UnityEngine.Object target)
    {
        // target is used
        ToBeWipedBtnBehaviour selectedTarget = target as ToBeWipedBtnBehaviour;
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(1f);
        if (selectedTarget)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eAfterSelectUniversal);
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(universal.transform, ParticleType.fx_universal_trail, selectedTarget.transform.position,
                UpdateUniversalDataInTtl, selectedTarget, CurveManager.instance.universal);
        }
    }

    /// <summary>
    /// Turns the cell into a universal letter, then takes one power booster from the counter text
    /// (not below 0) and from goods.
    /// </summary>
    private void UpdateUniversalData(UnityEngine.Object targetSelected)
    {
        ToBeWipedBtnBehaviour selectedTarget = targetSelected as ToBeWipedBtnBehaviour;
        selectedTarget.TransformTo(ToBeWippedType.eUniversalLetter);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
        myMask.CancelDomask();
        currentSelectionAffair = null;
        int previewNum = int.Parse(universalText.text);
        int leftNum = previewNum - 1 <= 0 ? 0 : previewNum - 1;
        LogUseItemGTA("booster_power", 1, leftNum);
        universalText.text = leftNum.ToString();
        GoodsManager.DecreaseGoods(1, "booster_power");
        ShakePotCover();
        if (leftNum <= 0)
        {
            SetButtonState(universal, ButtonState.disabled);
        }
    }

    private void UpdateUniversalDataInTtl(UnityEngine.Object targetSelected)
    {
        ToBeWipedBtnBehaviour selectedTarget = targetSelected as ToBeWipedBtnBehaviour;
        selectedTarget.TransformTo(ToBeWippedType.eUniversalLetter);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
        currentSelectionAffair = null;
        int previewNum = int.Parse(universalText.text);
        int leftNum = previewNum - 1 <= 0 ? 0 : previewNum - 1;
        LogUseItemGTA("booster_power", 1, leftNum);
        universalText.text = leftNum.ToString();
        GoodsManager.DecreaseGoods(1, "booster_power");
        currentTutorial.CheckTutialEvent(TutorialEventType.eOnBecomeUniversal);
        if (leftNum <= 0)
        {
            SetButtonState(universal, ButtonState.disabled);
        }
    }
    #endregion

    #region solveNullReference

    /// <summary>
    /// Runs the armed selection at most once; Executed blocks a second call. A target type of
    /// UnityEngine.Object accepts anything; otherwise the runtime type must match exactly, so
    /// subclasses are not accepted.
    /// </summary>
    public void OnSelectTarget(UnityEngine.Object target)
    {
        if (currentSelectionAffair.Executed)
        {
            return;
        }
        if (currentSelectionAffair.targetType == typeof(UnityEngine.Object)
            || target.GetType() == currentSelectionAffair.targetType)
        {
            if (currentSelectionAffair.afterSelectedDo != null)
            {
                currentSelectionAffair.Executed = true;
                currentSelectionAffair.afterSelectedDo(target);
            }
        }
    }
    #endregion

    /// <summary>
    /// Kills running tweens on the menu items, then toggles the menu. Hiding cancels the mask;
    /// showing raises a mask whose tap closes the menu again.
    /// </summary>
    private void OnBtnMenuClick()
    {
        for (int i = 0; i < settings.childCount; i++)
        {
            Transform child = settings.GetChild(i);
            child.DOKill();
        }
        if (menueShown)
        {
            HideMenue();
            myMask.CancelDomask();
        }
        else
        {
            myMask.DoMenueMask(() =>
            {
                OnBtnMenuClick();
            });
            StartCoroutine(ShowMenus());
        }
    }

    /// <summary>
    /// Slides the items in one by one, 0.05 s apart. ShowMenus and HideMenus both flip the cheat
    /// button's active state, so it follows the menu when cheat mode is on and stays hidden when it
    /// is off.
    /// </summary>
    private IEnumerator ShowMenus(float pos = 0f)
    {
        yield return null;
        menueShown = true;
        for (int i = 0; i < settings.childCount; i++)
        {
            Transform go = settings.GetChild(i);
            go.DOLocalMoveX(pos, 0.2f);
            yield return new WaitForSeconds(0.05f);
            if (go.name == "btn_Cheat")
            {
                go.gameObject.SetActive(!go.gameObject.activeSelf && (cheatPlay || showCheat));
            }
        }
    }

    /// <summary>
    /// Slides the items out in reverse order. menueShown is cleared at once, so a quick second tap
    /// opens the menu again.
    /// </summary>
    private IEnumerator HideMenus(float pos = 100f)
    {
        menueShown = false;
        yield return null;
        for (int i = settings.childCount - 1; i >= 0; i--)
        {
            Transform go = settings.GetChild(i);
            go.DOLocalMoveX(pos, 0.2f);
            yield return new WaitForSeconds(0.05f);
            if (go.name == "btn_Cheat")
            {
                go.gameObject.SetActive(!go.gameObject.activeSelf && (cheatPlay || showCheat));
            }
        }
    }

    public void HideMenue()
    {
        StartCoroutine(HideMenus());
    }

    private void OnBtnOnekeyClick()
    {
        CheatLevelUp();
    }

    private void OnBtnCheatClick()
    {
        viewManager.PopupDialogByDef("CheatDialog", null);
    }

    public void OnBtnBackClick()
    {
        OnBtnMenuClick();
        myMask.CancelDomask();
    }

    public void OnBtnMusicClick(AY_Toggle target)
    {
        AudioHelper.musicMute = !target.isOn;
        AudioHelper.PlaySound("OnButtonClick", string.Empty);
        if (!AudioHelper.musicMute && !AudioHelper.soundMute)
        {
            AudioHelper.PlayMusic("MusicGame/2",string.Empty,true);
        }
    }

    public void OnBtnSoundClick(AY_Toggle target)
    {
        AudioHelper.soundMute = !target.isOn;
        if (!AudioHelper.soundMute)
        {
            AudioHelper.PlaySound("OnButtonClick", string.Empty);
        }
        else
        {
            AudioHelper.StopSound();
        }
    }

    public void OnBtnQuitClick()
    {
        OnBtnMenuClick();
        myMask.CancelDomask();
        viewManager.PopupDialogByDef("QuitPlayDialog", null);
    }

    #region reward at end
    public static bool alreadyLoadDebug = false;
    public static bool showCheat = false;
    public static bool cheatPlay = false;

    /// <summary>
    /// Ignored after a win, while input is disabled, or before the intro has finished. Otherwise it
    /// closes an open menu and asks to quit.
    /// </summary>
    protected override void OnAndroidBack()
    {
        if (levelFinished || !interactable || !enterEndInvoked)
        {
            return;
        }
        base.OnAndroidBack();
        if (menueShown)
        {
            OnBtnMenuClick();
        }
        viewManager.PopupDialogByDef("QuitPlayDialog", null);
    }

    /// <summary>
    /// The number of leftover steps is read from the counter text.
    /// </summary>
    private void DealLeftStepReward()
    {
        int preCount = int.Parse(leftSteps.text);
        StartCoroutine(LeftStepRewardCortn(preCount));
    }

    /// <summary>
    /// Bomb bonus first, then one trail per leftover step, 0.3 s apart, cycling through the letter
    /// cells while the counter counts down. Input is disabled for 1 s + 0.3 s per step, so 4 steps
    /// give 2.2 s. Stars are counted only after these bonus scores, then saved, and the win dialog
    /// opens before the win is logged.
    /// </summary>
    private IEnumerator LeftStepRewardCortn(int num)
    {
        yield return StartCoroutine(DoPropsBonus());
        float internalTime = 0.3f;
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(1f + internalTime * num);
        yield return null;
        int currentIndex = 0;
        while (num > 0)
        {
            AudioHelper.PlaySound(viewName + "/" + OtherSound.left_move_fly, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(leftSteps.transform, ParticleType.fx_moves_trail, letterBtnBehaviours[currentIndex].transform.position,
                DoAfterFlyByLeftReward, letterBtnBehaviours[currentIndex], CurveManager.instance.leftStepsBonus);
            yield return new WaitForSeconds(internalTime);
            num--;
            leftSteps.text = num.ToString();
            currentIndex = currentIndex + 1 == letterBtnBehaviours.Count ? 0 : currentIndex + 1;
        }
        yield return new WaitForSeconds(1f);
        int starNum = GetNowStarNum();
        // 停顿效果
        yield return new WaitForSeconds(0.4f);
        DealArchiveInfo(starNum);
        viewManager.PopupDialogOnFade("WinLevelDialog", new InfosPassedToOverDialog(
            levelInfo.levelID, starNum, player.score));
        LogLevelEnd(1);
        AudioHelper.PlayLongSound(viewName + "/" + OtherSound.win_level, string.Empty);
    }

    /// <summary>
    /// If any bombs remain, they are counted up on screen at 0.5 s each while the counter drops to
    /// 0. A single blast then hits every letter cell with eBombBonus; AddScoreWhenHit multiplies by
    /// finalBombLeft, so each cell scores once for all bombs. The box is rebuilt as after any bomb.
    /// </summary>
    private IEnumerator DoPropsBonus()
    {
        yield return new WaitForSeconds(0.8f);
        int cherryBombActive = int.Parse(cherryBombText.text);
        if (cherryBombActive <= 0)
        {
            yield break;
        }
        yield return null;
        int num = 0;
        bombAppear.SetActive(true);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.bomb_appear, string.Empty);
        while (num < cherryBombActive)
        {
            combXNum.text = string.Empty;
            string numT = (num + 1).ToString();
            for (int i = 0; i < numT.Length; i++)
            {
                // Each digit becomes a TextMeshPro sprite tag indexed by that digit, so 12 becomes
                // <sprite=1><sprite=2>.
                combXNum.text += "<sprite=" + numT[i] + ">";
            }
            AudioHelper.PlaySound(viewName + "/" + OtherSound.bomb_num_jump, string.Empty);
            combX.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            num++;
            if (num != cherryBombActive)
            {
                combX.SetActive(false);
            }
            cherryBombText.text = (cherryBombActive - num).ToString();
        }
        yield return new WaitForSeconds(0.6f);
        ParticlesMngr.instance.PlayParticleAt(Vector3.zero, ParticleType.fx_Bomb_blast, 1f);
        bombAppear.SetActive(false);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.bomb_blast, string.Empty);
        combX.SetActive(false);
        lastContext.finalBombLeft = cherryBombActive;
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            letterBtnBehaviours[i].OnHit(HitSource.eBombBonus);
        }
        if (cherryBombText.text == "0")
        {
            SetButtonState(cherryBomb, ButtonState.disabled);
        }
        DealWordBoxAffairsByProps(letterBtnBehaviours);
        yield return new WaitForSeconds(0.8f);
    }
    #endregion

    #region Mesg
    public GameObject onekey;
    private bool menueShown;
    public GameObject combX;
    public TextMeshProUGUI combXNum;
    public GameObject bombAppear;
    public GameObject bomBlast;
    public Animation missionCompleteHint;



    public Text mesg;
    /// <summary>
    /// Appends a debug line only in cheat mode, and wipes the text once it exceeds 1000 characters.
    /// </summary>
    public void SendMsg(string msg)
    {
        if (cheatPlay)
        {
            mesg.text += msg + "\r\n";
            if (mesg.text.Length > 1000)
            {
                mesg.text = string.Empty;
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds the refill list for empty letter cells. It counts the candies already on the six
    /// cells, keeps the mission targets that are candies of this level and sit on fewer than two
    /// cells, and adds each of them once or twice. Missing candy kinds of the level come next, and
    /// any rest is random. The list can outgrow the empty cells; PutCandyOn uses it up over later
    /// refills.
    /// </summary>
    private List<string> GetCandiesToMakeUp()
    {
        List<string> candyQueue = new List<string>();
        Dictionary<string, int> existNums = new Dictionary<string, int>();
        int count = 0;
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            string owner = letterBtnBehaviours[i].candyCollection.name;
            if (!string.IsNullOrEmpty(owner))
            {
                if (!existNums.ContainsKey(owner))
                {
                    existNums.Add(owner, 0);
                }
                existNums[owner]++;
                count++;
            }
        }
        // Slots to fill: if 4 of the 6 letter cells hold a candy, currentNum starts at 2, and it
        // can go below 0 as targets are added.
        int num = 6 - count;
        int currentNum = num;
        Mission targetMission = player.mostUrgentMission;
        List<string> allTargets = targetMission.leftCollections.Keys.ToList();
        // Filters in place; i-- keeps the index on the element that slid into the removed place.
        for (int i = 0; i < allTargets.Count; i++)
        {
            ObjectType type = GameConst.GetType(allTargets[i]);
            if (type != ObjectType.eCandy || !levelInfo.candyList.Contains(allTargets[i]))
            {
                allTargets.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < allTargets.Count; i++)
        {
            if (existNums.ContainsKey(allTargets[i]) && existNums[allTargets[i]] >= 2)
            {
                allTargets.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < allTargets.Count; i++)
        {
            string candy = allTargets[i];
            if (existNums.ContainsKey(candy))
            {
                if (existNums[candy] == 0)
                {
                    candyQueue.Add(allTargets[i]);
                    if (!existNums.ContainsKey(candy))
                    {
                        existNums.Add(candy, 1);
                    }
                    else
                    {
                        existNums[candy]++;
                    }
                    currentNum--;
                    int result = UnityEngine.Random.Range(1, 101);
                    if (result <= PersistentConfigData.GetCandyTwoNumPossibility(levelInfo.difficulty, allTargets.Count == 1 ? 1 : i))
                    {
                        candyQueue.Add(allTargets[i]);
                        if (!existNums.ContainsKey(candy))
                        {
                            existNums.Add(candy, 1);
                        }
                        else
                        {
                            existNums[candy]++;
                        }
                        currentNum--;
                    }
                }
                else
                {
                    // A target already on the board gets a second copy only by chance.
                    int result = UnityEngine.Random.Range(1, 101);
                    float chance = PersistentConfigData.GetCandyTwoNumPossibility(levelInfo.difficulty, allTargets.Count == 1 ? 1 : i);
                    if (result <= chance)
                    {
                        candyQueue.Add(allTargets[i]);
                        if (!existNums.ContainsKey(candy))
                        {
                            existNums.Add(candy, 1);
                        }
                        else
                        {
                            existNums[candy]++;
                        }
                        currentNum--;
                    }
                }
            }
            else
            {
                // A target not on the board gets one copy for sure and a second by chance. The
                // percent comes from GetCandyTwoNumPossibility with the target's index, or 1 when
                // it is the only target. Random.Range(1, 101) yields 1 to 100, so a chance of 30
                // passes 30% of the time.
                candyQueue.Add(allTargets[i]);
                existNums.Add(candy, 1);
                currentNum--;
                int result = UnityEngine.Random.Range(1, 101);
                float chance = PersistentConfigData.GetCandyTwoNumPossibility(levelInfo.difficulty, allTargets.Count == 1 ? 1 : i);
                if (result <= chance)
                {
                    candyQueue.Add(allTargets[i]);
                    existNums[candy]++;
                    currentNum--;
                }
            }
        }
        // Adds each level candy not yet counted. After the first pass every candy is in existNums,
        // so later passes add nothing.
        for (int j = 0; j < currentNum; j++)
        {
            for (int i = 0; i < levelInfo.candyList.Count; i++)
            {
                string candy = levelInfo.candyList[i];
                if (existNums.ContainsKey(candy) && existNums[candy] > 0)
                {
                    continue;
                }
                else
                {
                    if (!existNums.ContainsKey(candy))
                    {
                        candyQueue.Add(candy);
                        existNums.Add(candy, 1);
                        currentNum--;
                    }
                }
            }
        }
        int m = 0;
        // Fills the rest at random with candies the mission does not track; after 100 draws it
        // takes whatever is drawn once and stops.
        while (currentNum > 0)
        {
            m++;
            int index = UnityEngine.Random.Range(0, levelInfo.candyList.Count);
            string candy = levelInfo.candyList[index];
            if (!targetMission.leftCollections.ContainsKey(candy) || m >= 100)
            {
                candyQueue.Add(candy);
                if (!existNums.ContainsKey(candy))
                {
                    existNums.Add(candy, 0);
                }
                existNums[candy]++;
                currentNum--;
            }
            if (m >= 100)
            {
                break;
            }
        }
        return candyQueue;
    }

    /// <summary>
    /// Loads the prefab from Resources/Prefabs/Tutorials, drops "(Clone)" from its name and
    /// stretches it over tutorialLayer. screen is set before OnInit, so the tutorial can reach this
    /// screen during init.
    /// </summary>
    private BaseTutorialDialog AddTutorial(string tutorialPrefabName)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Tutorials/" + tutorialPrefabName);
        GameObject go = Instantiate(prefab);
        go.name = go.name.Replace("(Clone)", string.Empty);
        RectTransform ltf = go.GetComponent<RectTransform>();
        ltf.SetParent(tutorialLayer, false);
        AY_ViewUtil.TransformFullParent(ltf);
        BaseTutorialDialog tDialog = go.GetComponent<BaseTutorialDialog>();
        tDialog.screen = this;
        tDialog.OnInit();
        currentTutorial = tDialog;
        return tDialog;
    }

    private int rewardHintGivenTimes = 0;

    /// <summary>
    /// Ignored while the countdown runs. The first three taps, counted on AdsManager, open the
    /// in-level reward dialog; later taps show the rewarded ad directly, with ShowLongestHint as
    /// the callback.
    /// </summary>
    private void OnBtnRewardVideoClick()
    {
        if (currentTutorial != null)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickTarget);
        }
        RewardVideoCountTime rewardCon = GetComponent<RewardVideoCountTime>();
        if (rewardCon.isCounting)
        {
            return;
        }
        int times = AdsManager.BttlScrnClickTimes;
        if (times < 3)
        {
            viewManager.PopupDialogByDef("RewardInLevelDialog", null);
            AdsManager.BttlScrnClickTimes++;
        }
        else
        {
            AdsManager.ShowRewardAds(AdsTag.inLevel, ShowLongestHint);
        }
    }

    /// <summary>
    /// On success, stores the longest available word as a lasting hint, which stays through wrong
    /// answers until a right word, and shows it. It also counts the reward, closes the reward
    /// dialog if it is open and starts the countdown.
    /// </summary>
    public void ShowLongestHint(RewardVideoStatus state)
    {
        if (state == RewardVideoStatus.Successed)
        {
            string word = GetLongestAnanswer();
            lastContext.lastLongestHint = word;
            lastContext.lastLongestHintValid = true;
            ShowLongestHint();
            AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
            rewardHintGivenTimes++;
            RewardInLevelDialog dialog = viewManager.GetDialog("RewardInLevelDialog") as RewardInLevelDialog;
            if (dialog != null)
            {
                viewManager.CloseDialog(dialog, GetEffectParam(null, null, DIALOG_CLOSE));
            }
            RewardVideoCountTime rewardCon = GetComponent<RewardVideoCountTime>();
            rewardCon.StartCount();
            slotItemEffect.gameObject.SetActive(true);
            GameUtils.WaitForSecondsDo(2f, () =>
            {
                slotItemEffect.gameObject.SetActive(false);
            });
        }
    }

    private void ShowLongestHint()
    {
        pressedStrText.text = lastContext.lastLongestHint;
        pressedStrText.color = upgradedHintColor;
        pressedHint.gameObject.SetActive(true);
        pressedHint.DOFade(1, 0.3f);
    }

    /// <summary>
    /// Free slot shuffle: the same box change as ShuffleMove without touching shuffle stock,
    /// followed by marking the slot used.
    /// </summary>
    private void OnClonedBtnShuffleClick()
    {
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(0.5f);
        ClearSwiped();
        OnUseShuffleCloned();
    }
    public void OnUseShuffleCloned()
    {
        ResetGameContext();
        if (currentTutorial != null)
        {
            currentTutorial.CheckTutialEvent(TutorialEventType.eClickShuffle);
        }
        StartCoroutine(ClonedShuffleMove());
    }

    private IEnumerator ClonedShuffleMove()
    {
        viewManager.SetDisable(1f);
        yield return new WaitForSeconds(0.3f);
        string newWordBox = FindNextNewWordBox(string.Empty, levelInfo.difficulty);
        levelInfo.Queue = newWordBox;
        PushInQueue(newWordBox);
        ComputeAnswer();
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            ParticlesMngr.instance.PlayParticleAt(letterBtnBehaviours[i].transform.position, ParticleType.fx_shuffle, 1.5f);
        }
        AudioHelper.PlaySound(viewName + "/" + OtherSound.shuffle, string.Empty);
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < letterBtnBehaviours.Count; i++)
        {
            if (letterBtnBehaviours[i].type != ToBeWippedType.eUniversalLetter)
            {
                letterBtnBehaviours[i].letter.text = newWordBox[i].ToString();
                letterBtnBehaviours[i].name = newWordBox[i].ToString();
            }
        }
        SetSlotSthBtn("USED");
    }

    //魔法棒
    private void OnBtnMagicClick()
    {
        if (currentSelectionAffair == null)
        {
            GetReadyPutMagicClone();
        }
        else
        {
            currentSelectionAffair = null;
            myMask.CancelDomask();
        }
    }

    private void GetReadyPutMagicClone()
    {
        currentSelectionAffair = new ChoseThingsAffsir(typeof(ToBeWipedBtnBehaviour), OnAfterSelectToPutMagicClone);
        myMask.DoMagicMask(null, slotBtn.transform, cellLayout.transform);
    }

    /// <summary>
    /// No counters change here; the hit happens in DoAfterFlyClone.
    /// </summary>
    private void OnAfterSelectToPutMagicClone(UnityEngine.Object target)
    {
        // target is used
        SetDisable(1.5f);
        ToBeWipedBtnBehaviour selectedTarget = target as ToBeWipedBtnBehaviour;
        if (selectedTarget)
        {
            myMask.CancelDomask();
            currentSelectionAffair = null;
            ClearSwiped();
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(slotBtn.transform, ParticleType.fx_MagicWand_trail, selectedTarget.transform.position, DoAfterFlyClone,
                target, CurveManager.instance.magic);
        }
    }

    /// <summary>
    /// Same as DoAfterFly except that no booster_wand is taken from goods; the slot is marked used
    /// at the end.
    /// </summary>
    public void DoAfterFlyClone(UnityObject target)
    {
        ToBeWipedBtnBehaviour b = (target as ToBeWipedBtnBehaviour);
        ResetGameContext();
        ShakePotCover();
        b.OnHit(HitSource.eMagic);
        CheckMission(MaxTimeBetweenOnHitAndFlyOver + 0.2f);
        List<ToBeWipedBtnBehaviour> t = new List<ToBeWipedBtnBehaviour>();
        t.Add(b);
        DealWordBoxAffairsByProps(t);
        ParticlesMngr.instance.PlayParticleAt(b.transform.position, ParticleType.fx_MagicWand_hit, 1f);
        SetSlotSthBtn("USED");
    }

    /// <summary>
    /// Free slot power booster: arms a cell selection, or cancels a pending one with its mask.
    /// </summary>
    private void OnBtnUniversalClickClone()
    {
        if (currentSelectionAffair == null)
        {
            GetReadyPutUniversalLetterClone();
        }
        else
        {
            currentSelectionAffair = null;
            myMask.CancelDomask();
        }
    }

    private void GetReadyPutUniversalLetterClone()
    {
        currentSelectionAffair = new ChoseThingsAffsir(typeof(ToBeWipedBtnBehaviour), OnAfterSlct2PutUnvrsClone);
        myMask.DoUniversalMaskClone(null, slotBtn.transform, cellLayout.transform);
    }

    private void OnAfterSlct2PutUnvrsClone(UnityEngine.Object target)
    {
        ToBeWipedBtnBehaviour selectedTarget = target as ToBeWipedBtnBehaviour;
        SYVORIX.UIFrame.AY_ViewManager.main.SetDisable(1f);
        if (selectedTarget)
        {
            AudioHelper.PlaySound(viewName + "/" + OtherSound.magic_and_universal, string.Empty);
            ParticlesMngr.instance.PlayFollowFlyParticle(slotBtn.transform, ParticleType.fx_universal_trail, selectedTarget.transform.position,
                UpdateUniversalDataClone, selectedTarget, CurveManager.instance.universal);
        }
    }

    /// <summary>
    /// Turns the cell universal without touching the power counter or goods, and marks the slot
    /// used.
    /// </summary>
    private void UpdateUniversalDataClone(UnityEngine.Object targetSelected)
    {
        ToBeWipedBtnBehaviour selectedTarget = targetSelected as ToBeWipedBtnBehaviour;
        selectedTarget.TransformTo(ToBeWippedType.eUniversalLetter);
        AudioHelper.PlaySound(viewName + "/" + OtherSound.universal_hit, string.Empty);
        myMask.CancelDomask();
        currentSelectionAffair = null;
        SetSlotSthBtn("USED");
        ShakePotCover();
    }
}
