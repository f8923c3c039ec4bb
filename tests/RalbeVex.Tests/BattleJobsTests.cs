/*
 * Plays real levels through the UI to test boosters, buying moves and boosters, lives and
 * quitting. Play passes through the home screen and LevelPlayDialog and waits six seconds of
 * simulated time for the level intro; Down and SwipeAWord make moves by setting the mouse state in
 * Input and sending pointer events to letter cells. RunOutOfMoves leaves one move, plays a word
 * and returns the OutOfMovesDialog that follows. Tests read the result from cell letters, player
 * moves and score, item counts, coins, hearts and saved level data.
 */
using System.Collections.Generic;
using System.Linq;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RalbeVex.Tests
{
    // Boosters, out of moves, quitting a level: in a level started from the home screen
    // the host builds, by a player who has reached a given level.
    public class BattleJobsTests : GameTest
    {
        public BattleJobsTests()
            : base("battle")
        {
        }

        // Home's Play, then LevelPlayDialog's Play (with one bomb chosen if asked), up to the end of
        // the level's intro.
        private static BattleScreen Play(HomeScreen home, bool withBomb = false)
        {
            AY_DialogView prepare = Press(home, "Play", "LevelPlayDialog");
            if (withBomb)
            {
                Press(prepare, "Bomb");
            }
            Press(prepare, "Play");
            PlayerLoop.Seconds(6f);
            return Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        private static string Board(BattleScreen battle)
        {
            // Joins the letters of all cells in order, so any reordering of the board changes the
            // string.
            return string.Concat(battle.letterBtnBehaviours.Select(b => b.letter.text));
        }

        private static void Down(ToBeWipedBtnBehaviour cell)
        {
            // The mouse position and button are set before pointerDown so that code reading Input
            // sees a press on this cell; one frame lets Update run.
            Input.SetMousePosition(cell.transform.position);
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute(cell.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            PlayerLoop.Frames(1);
        }

        // Swipes a word of the board from its first letter to its last and lifts the finger.
        private static void SwipeAWord(BattleScreen battle)
        {
            // Takes the first word of 3 to 6 letters that the level's queue can form from all
            // known words; First throws if there is none.
            string word = WordsUtilities.GetWordsOfCombin(battle.levelInfo.Queue, 3, 6, WordsLibManager.Instance.AllWords).First();
            List<ToBeWipedBtnBehaviour> cells = new List<ToBeWipedBtnBehaviour>();
            foreach (char c in word)
            {
                // A cell already used is skipped, so a repeated letter is taken from a second
                // cell.
                ToBeWipedBtnBehaviour cell = battle.letterBtnBehaviours.First(b => b.letter.text == c.ToString() && !cells.Contains(b));
                if (cells.Count == 0)
                {
                    Down(cell);
                }
                else
                {
                    PointerEventData pointer = new PointerEventData(EventSystem.current);
                    // Leaving the last cell and entering the next with one pointer event copies a
                    // finger dragging from letter to letter.
                    ExecuteEvents.Execute(cells[cells.Count - 1].gameObject, pointer, ExecuteEvents.pointerExitHandler);
                    ExecuteEvents.Execute(cell.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                    PlayerLoop.Frames(1);
                }
                cells.Add(cell);
            }
            // The finger is lifted on the first cell and the mouse released; three seconds cover
            // scoring and refilling the board.
            ExecuteEvents.Execute(cells[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Input.SetMouseButton(0, false);
            PlayerLoop.Seconds(3f);
        }

        // Plays the level's last move with a word, which brings OutOfMovesDialog.
        private static OutOfMovesDialog RunOutOfMoves(BattleScreen battle)
        {
            // With one move left, the word just played ends the moves; the check of 0 proves the
            // word was taken.
            battle.player.leftSteps = 1;
            SwipeAWord(battle);
            Assert.Equal(0, battle.player.leftSteps);
            return Assert.IsType<OutOfMovesDialog>(AY_ViewManager.main.GetDialog("OutOfMovesDialog"));
        }

        [Fact]
        public void EachBoosterDoesItsWorkAndIsSpent()
        {
            HomeScreen home = StartAt(26);
            foreach (string booster in new[] { "booster_bomb", "booster_shuffle", "booster_wand", "booster_power" })
            {
                GoodsManager.IncreaseGoods(booster, 1, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            }
            // Choosing the bomb takes booster_bomb from the inventory into the level, which is why
            // its count is 0 while each booster counter shows "1".
            BattleScreen battle = Play(home, true);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("booster_bomb"));
            Assert.Equal(new[] { "1", "1", "1", "1" }, new[] { battle.cherryBombText.text, battle.shuffleText.text, battle.goldenText.text, battle.universalText.text });
            int steps = battle.player.leftSteps;

            string before = Board(battle);
            Press(battle, "Shuffle");
            PlayerLoop.Seconds(1f);
            Assert.NotEqual(before, Board(battle));
            Assert.Equal(0, AY_ItemMgr.GetItemCount("booster_shuffle"));

            Press(battle, "CherryBomb");
            PlayerLoop.Seconds(3f);
            Assert.Equal("0", battle.cherryBombText.text);
            // The bomb costs a move and scores; the shuffle before it took none.
            Assert.Equal(steps - 1, battle.player.leftSteps);
            Assert.True(battle.player.score > 0);

            ToBeWipedBtnBehaviour first = battle.letterBtnBehaviours[0];
            string hit = first.letter.text;
            int score = battle.player.score;
            Press(battle, "GoldenLetter");
            Down(first);
            PlayerLoop.Seconds(3f);
            // After GoldenLetter, a press on a cell raises the score.
            Assert.True(battle.player.score > score);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("booster_wand"));

            Press(battle, "Universal");
            Down(battle.letterBtnBehaviours[1]);
            PlayerLoop.Seconds(3f);
            // Universal turns the pressed cell into "*" and uses no move, so the moves are still
            // one below the start.
            Assert.Equal("*", battle.letterBtnBehaviours[1].letter.text);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("booster_power"));
            Assert.Equal(steps - 1, battle.player.leftSteps);
        }

        [Fact]
        public void WithNoneLeftBuyPropDialogSellsABundleForAllTheCoinsAndShortCoinsOpenTheShop()
        {
            HomeScreen home = StartAt(16);
            GoodsManager.IncreaseCoin(300, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            BattleScreen battle = Play(home);
            string board = Board(battle);

            // With no shuffle left, the press opens BuyPropDialog, which sells three for 300
            // coins, here all of them.
            BuyPropDialog buy = Assert.IsType<BuyPropDialog>(Press(battle, "Shuffle", "BuyPropDialog"));
            Assert.Equal("300", buy.coinCount.text);
            Assert.Equal("+ 3", buy.itemCount.text);
            Press(buy, "Refill");
            Assert.Null(AY_ViewManager.main.GetDialog("BuyPropDialog"));
            Assert.Equal(0, GoodsManager.coinCount);
            Assert.Equal(3, AY_ItemMgr.GetItemCount("booster_shuffle"));
            Assert.Equal("3", battle.shuffleText.text);
            // Buying only stocks the booster: the count becomes 3 and the board is as before.
            Assert.Equal(board, Board(battle));

            buy = Assert.IsType<BuyPropDialog>(Press(battle, "GoldenLetter", "BuyPropDialog"));
            // The wand costs 450, so with 0 coins Refill opens the shop and gives nothing.
            Assert.Equal("450", buy.coinCount.text);
            Press(buy, "Refill", "ShopDialog");
            Assert.Equal(0, AY_ItemMgr.GetItemCount("booster_wand"));
            Assert.Equal(0, GoodsManager.coinCount);
        }

        [Fact]
        public void BelowItsUnlockLevelABoosterOnlyShowsTheUnlockNotice()
        {
            // Level 3 is below the shuffle's unlock level, so the owned booster is neither used
            // nor offered for sale.
            HomeScreen home = StartAt(3);
            GoodsManager.IncreaseGoods("booster_shuffle", 1, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            BattleScreen battle = Play(home);
            string board = Board(battle);

            Press(battle, "Shuffle");
            PlayerLoop.Seconds(1f);
            Transform notice = battle.myMask.unlockTutorial;
            Assert.True(notice.gameObject.activeSelf);
            Assert.Equal(board, Board(battle));
            Assert.Equal(1, AY_ItemMgr.GetItemCount("booster_shuffle"));
            Assert.Null(AY_ViewManager.main.GetDialog("BuyPropDialog"));

            // A second tap closes the notice; another locked booster tapped at once shows its own.
            battle.SendMessage("OnBtnShuffleClick");
            battle.SendMessage("OnBtnUniversalClick");
            PlayerLoop.Seconds(1f);
            // The mask stays up and the notice is shown again, now for the second booster.
            Assert.True(battle.myMask.gameObject.activeSelf);
            Assert.True(notice.gameObject.activeSelf);
        }

        [Fact]
        public void OutOfMovesBuysMovesAtARisingPriceThenGivesUpToRetryWhichStartsAgain()
        {
            HomeScreen home = StartAt(14);
            GoodsManager.IncreaseCoin(900, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            BattleScreen battle = Play(home);
            // Hearts are counted before the level starts; after the failed try and the restart
            // there is one fewer.
            int hearts = HPMgr.GetItemHeartCount();

            OutOfMovesDialog outOfMoves = RunOutOfMoves(battle);
            // The first offer costs 900, exactly the coins held, and an ad may be watched instead.
            Assert.Equal("900", outOfMoves.coinCountText.text);
            Assert.True(outOfMoves.btnWatch.activeSelf);
            Press(outOfMoves, "Refill");
            Assert.Null(AY_ViewManager.main.GetDialog("OutOfMovesDialog"));
            Assert.Equal(0, GoodsManager.coinCount);
            // Refill gives five moves and spends all 900 coins.
            Assert.Equal(5, battle.player.leftSteps);
            Assert.Equal("5", battle.leftSteps.text);

            // The second offer costs more, has no ad, and with too few coins opens the shop.
            outOfMoves = RunOutOfMoves(battle);
            // The second offer costs 1500 and has no ad; Refill with 0 coins opens the shop and
            // gives no moves.
            Assert.Equal("1500", outOfMoves.coinCountText.text);
            Assert.False(outOfMoves.btnWatch.activeSelf);
            AY_DialogView shop = Press(outOfMoves, "Refill", "ShopDialog");
            Assert.Equal(0, battle.player.leftSteps);
            Press(shop, "CloseDialog");

            RetryDialog retry = Assert.IsType<RetryDialog>(Press(outOfMoves, "Close", "RetryDialog"));
            Assert.Equal("LEVEL 14", retry.title.text);
            AY_DialogView prepare = Press(retry, "Retry", "LevelPlayDialog");
            Press(prepare, "Play");
            PlayerLoop.Seconds(6f);
            BattleScreen again = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            // The restarted level begins with its full move limit.
            Assert.Equal(again.levelInfo.limitSteps, again.player.leftSteps);
            Assert.Equal(hearts - 1, HPMgr.GetItemHeartCount());
        }

        [Fact]
        public void AWatchedAdGivesMovesOnceAndARetryWithNoLivesLeftOffersLivesThenGoesHome()
        {
            HomeScreen home = StartAt(14);
            // Leaves one heart, which starting the level spends, so none is left inside the level.
            HPMgr.ConsumeHP(HPMgr.GetItemHeartCount() - 1);
            BattleScreen battle = Play(home);
            Assert.Equal(0, HPMgr.GetItemHeartCount());

            Press(RunOutOfMoves(battle), "Watch");
            PlayerLoop.Seconds(1f);
            // The video gives PersistentConfigData.RewardVideoSteps moves and sets
            // MoveRewardWatched, which hides the watch button on the next offer.
            Assert.Equal(PersistentConfigData.RewardVideoSteps, battle.player.leftSteps);
            Assert.True(battle.MoveRewardWatched);

            OutOfMovesDialog outOfMoves = RunOutOfMoves(battle);
            Assert.False(outOfMoves.btnWatch.activeSelf);
            AY_DialogView retry = Press(outOfMoves, "Close", "RetryDialog");
            // With no hearts, Retry opens OutOfLivesDialog instead of LevelPlayDialog; closing it
            // goes to the home screen.
            AY_DialogView lives = Press(retry, "Retry", "OutOfLivesDialog");
            Assert.Null(AY_ViewManager.main.GetDialog("LevelPlayDialog"));

            Press(lives, "CloseDialog");
            PlayerLoop.Seconds(3f);
            Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        [Fact]
        public void QuittingGoesHomeWithTheLifeSpentAndEasesAHardLevelGivenUpOnItsTaggedTry()
        {
            HomeScreen home = StartAt(20);
            // Level 20 is hard (tagged at 5 tries); this is the fifth try.
            PlayerArchiveDataMngr.Instance.SetLevelData("20", ArvhiveLevelProps.eTryTimes.ToString(), "4", true);
            // The global difficulty offset starts at 2 so that its drop to 1 after quitting can be
            // seen.
            PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eGlobalDifftOffset.ToString(), "2");
            int hearts = HPMgr.GetItemHeartCount();
            BattleScreen battle = Play(home);

            Press(battle, "Menu");
            AY_DialogView quit = Press(battle, "Quit", "QuitPlayDialog");
            // Cancel closes the quit dialog and keeps the same battle as the current screen.
            Press(quit, "Cancel");
            Assert.Null(AY_ViewManager.main.GetDialog("QuitPlayDialog"));
            Assert.Same(battle, AY_ViewManager.main.GetCurrScreen());

            // Escape opens the quit dialog again once 1.5 seconds have passed.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.Seconds(1.5f);
            quit = Assert.IsType<QuitPlayDialog>(AY_ViewManager.main.GetDialog("QuitPlayDialog"));
            Press(quit, "OK");
            PlayerLoop.Seconds(3f);
            home = Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
            // Quitting leaves one heart fewer, lowers the offset by one, and keeps the top level
            // at 20.
            Assert.Equal((hearts - 1).ToString(), home.HpCount.text);
            Assert.Equal(1, PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eGlobalDifftOffset));
            Assert.Equal(20, PlayerArchiveDataMngr.Instance.TopLevel);
        }
    }
}
