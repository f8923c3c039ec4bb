/*
 * Plays levels through the home and battle screens. Buttons are pressed by their click handler
 * names, swipes are sent as pointer events on the letter cells, and the player loop runs for set
 * times between steps. Helpers map a word to distinct cells, fingerprint the board, and pick the
 * listed word that collects the most of a wanted candy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RalbeVex.Host;
using RalbeVex.Public;
using SimpleJSON;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RalbeVex.Tests
{
    // Start a level, play it, win it: from the home screen the host builds, with the
    // finger put on the board's letters as the host does.
    public class PlayTests : GameTest
    {
        public PlayTests()
            : base("play")
        {
        }

        // The home screen at topLevel, saved and started again, with the day's reward taken (the
        // welcome tutorial is not marked done, unlike GameTest's StartAt).
        private static HomeScreen StartAt(int topLevel)
        {
            HomeScreen home = Start();
            // For topLevel 1 the home from the first start is returned as it is. Otherwise the
            // level is saved and the game is started again so the home reads it.
            if (topLevel > 1)
            {
                PlayerArchiveDataMngr.Instance.TopLevel = topLevel;
                AY_Data.SetString("apprecorder", "LastSignDate", DateTime.Now.ToString(), true);
                home = StartAgain();
            }
            return home;
        }

        private static void Press(AY_View view, string button, float seconds = 2f)
        {
            // SendMessage calls the view's OnBtn...Click method by its name, and the loop then
            // runs for the given seconds so that screens and dialogs settle.
            view.SendMessage("OnBtn" + button + "Click");
            PlayerLoop.Seconds(seconds);
        }

        private static BattleScreen Play(HomeScreen home)
        {
            Press(home, "Play", 6f);
            return Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        // Down on the first cell, over the others, up, as the host's down/enter/up.
        private static void Swipe(IList<ToBeWipedBtnBehaviour> cells, float seconds = 3f)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                Input.SetMousePosition(cells[i].transform.position);
                if (i == 0)
                {
                    Input.SetMouseButton(0, true);
                    ExecuteEvents.Execute(cells[i].gameObject, pointer, ExecuteEvents.pointerDownHandler);
                }
                else
                {
                    ExecuteEvents.Execute(cells[i - 1].gameObject, pointer, ExecuteEvents.pointerExitHandler);
                    ExecuteEvents.Execute(cells[i].gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                }
            }
            // The release goes to the first cell, where the press began, and one frame runs with
            // the button up before the wait.
            ExecuteEvents.Execute(cells[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Input.SetMouseButton(0, false);
            PlayerLoop.Frames(1);
            PlayerLoop.Seconds(seconds);
        }

        private static List<ToBeWipedBtnBehaviour> Cells(BattleScreen battle, string word)
        {
            List<ToBeWipedBtnBehaviour> cells = new List<ToBeWipedBtnBehaviour>();
            foreach (char c in word)
            {
                // Skipping cells already chosen maps a repeated letter to two different cells.
                // First throws if the board lacks a letter, which fails the test.
                cells.Add(battle.letterBtnBehaviours.First(b => b.letter.text == c.ToString() && !cells.Contains(b)));
            }
            return cells;
        }

        private static string Board(BattleScreen battle)
        {
            // Each cell adds its letter and its candy in order, so a change to either one changes
            // the string.
            return string.Concat(battle.letterBtnBehaviours.Select(b => b.letter.text + b.GetCollection()));
        }

        // The word of the list on the board whose letters carry most of the candy still wanted.
        private static List<ToBeWipedBtnBehaviour> BestWord(BattleScreen battle, string candy)
        {
            // Words with the same count of wanted candy are ordered by length, longer first. The
            // words come from the level's letter box.
            return WordsUtilities.GetWordsOfCombin(battle.levelInfo.Queue, 3, 6, WordsLibManager.Instance.AllWords)
                .Select(w => Cells(battle, w))
                .OrderByDescending(c => c.Count(b => b.GetCollection() == candy)).ThenByDescending(c => c.Count)
                .First();
        }

        [Fact]
        public void PlayUpToTheBombLevelGoesStraightToTheLevelAndSpendsALife()
        {
            HomeScreen home = StartAt(1);

            BattleScreen battle = Play(home);

            // Level 1 goes straight into the battle with 20 moves and 5 yellow candies to collect,
            // and the heart spent takes the count from 5 to 4.
            Assert.Equal(1, battle.levelInfo.levelID);
            Assert.Equal("AEHRST", string.Concat(battle.letterBtnBehaviours.Select(b => b.letter.text).OrderBy(l => l)));
            Assert.Equal("20", battle.leftSteps.text);
            Assert.Equal(5, battle.player.mostUrgentMission.leftCollections["candy_yellow"]);
            Assert.All(battle.letterBtnBehaviours, b => Assert.True(battle.levelInfo.allowedCandys.ContainsKey(b.GetCollection()), b.GetCollection()));
            Assert.Equal(4, HPMgr.GetItemHeartCount());
        }

        [Fact]
        public void AfterTheBombLevelTheLevelDialogTakesTheChosenBombIntoTheLevel()
        {
            HomeScreen home = StartAt(6);
            // Two bombs are given. Choosing one in the dialog leaves 1 in the inventory and shows
            // 1 in the battle.
            GoodsManager.IncreaseGoods("booster_bomb", 2, AY_ItemMgr.GET_ITEM_SOURCE_SEND);

            Press(home, "Play");
            LevelPlayDialog dialog = Assert.IsType<LevelPlayDialog>(AY_ViewManager.main.GetDialog("LevelPlayDialog"));
            Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
            Press(dialog, "Bomb");
            Assert.Equal("1", dialog.leftBombCountText.text);
            Press(dialog, "Play", 6f);

            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            Assert.Equal(6, battle.levelInfo.levelID);
            Assert.Equal("1", battle.cherryBombText.text);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("booster_bomb"));
        }

        [Fact]
        public void AWordOfTheListScoresCollectsItsCandiesAndRefillsTheBoard()
        {
            // On a phone set to French, whose decimal separator is a comma.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
            BattleScreen battle = Play(StartAt(1));
            string before = Board(battle);
            List<ToBeWipedBtnBehaviour> word = Cells(battle, "HEART");
            int yellow = word.Count(b => b.GetCollection() == "candy_yellow");
            Assert.True(yellow > 0);

            // HEART has five letters, so the score is five times the e5L score number. With two
            // yellow cells, for example, the yellow need goes from 5 to 3, and the first target
            // shows 3.
            Swipe(word);

            Assert.Equal("19", battle.leftSteps.text);
            Assert.Equal(5 * PersistentConfigData.GetScoreNum(ScoreSource.e5L), battle.player.score);
            Assert.Equal(5 - yellow, battle.player.mostUrgentMission.leftCollections["candy_yellow"]);
            Assert.Equal((5 - yellow).ToString(), battle.collectionTargets[0].GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            Assert.NotEqual(before, Board(battle));
            Assert.Equal(6, battle.letterBtnBehaviours.Count(b => b.letter.text.Length == 1));
        }

        [Fact]
        public void ALevelSavedWithoutItsTryCountStartsAndCountsTheTry()
        {
            HomeScreen home = Start();
            // The saved level entry has only its pack ID and no try count. The level must still
            // start and record 1 try.
            PlayerArchiveDataMngr.Instance.data.persistentJsonNode["1"] = JSONNode.Parse("{\"ePackID\":\"1\"}");

            Assert.Equal("20", Play(home).leftSteps.text);
            Assert.Equal("1", PlayerArchiveDataMngr.Instance.GetLevelData("1", ArvhiveLevelProps.eTryTimes.ToString()));
        }

        [Fact]
        public void ANonWordOrATooShortSwipeIsRefusedAndAnEmptyOneIgnored()
        {
            BattleScreen battle = Play(StartAt(1));
            string before = Board(battle);

            // HTS is not a word and stays shown as pressed, while a single letter is refused as
            // TOO SHORT.
            Swipe(Cells(battle, "HTS"), 0.2f);
            Assert.Equal("HTS", battle.pressedStrText.text);
            Swipe(Cells(battle, "A"), 0.2f);
            Assert.Equal("TOO SHORT", battle.pressedStrText.text);
            // A press and release with no pointer events on any cell clears the shown text.
            Input.SetMouseButton(0, true);
            PlayerLoop.Frames(1);
            Input.SetMouseButton(0, false);
            PlayerLoop.Seconds(1f);

            Assert.Equal("", battle.pressedStrText.text);
            Assert.Equal("20", battle.leftSteps.text);
            Assert.Equal(0, battle.player.score);
            // None of these swipes used a move, scored or changed the board.
            Assert.Equal(before, Board(battle));
        }

        [Fact]
        public void LeftIdleTheLevelHintsAWordOnTheBoard()
        {
            // Past the bomb level, with no tutorial: Home's Play opens the level dialog first.
            Press(StartAt(5), "Play");
            Press(AY_ViewManager.main.GetDialog("LevelPlayDialog"), "Play", 6f);
            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            Assert.Equal("", battle.pressedStrText.text);

            PlayerLoop.Seconds(12f);

            string hint = battle.pressedStrText.text;
            Assert.True(WordsLibManager.Instance.IsThisAnAnswer(hint), hint);
            // Cells throws if a letter of the hint is missing from the board, so this checks that
            // the hint can be played.
            Cells(battle, hint);
        }

        [Fact]
        public void CollectingTheCandiesWinsAndHomeMovesOnToTheNextLevel()
        {
            BattleScreen battle = Play(StartAt(1));
            // The loop makes at most 20 swipes, the level's move count, and stops once yellow is
            // no longer among the collections left.
            for (int i = 0; i < 20 && battle.player.mostUrgentMission.leftCollections.ContainsKey("candy_yellow"); i++)
            {
                Swipe(BestWord(battle, "candy_yellow"));
            }
            PlayerLoop.Seconds(20f);

            WinLevelDialog win = Assert.IsType<WinLevelDialog>(AY_ViewManager.main.GetDialog("WinLevelDialog"));
            int stars = PlayerArchiveDataMngr.Instance.StarCount;
            Assert.InRange(stars, 1, 3);
            // The stars saved for the win match the stars lit in the dialog.
            Assert.Equal(stars, win.stars.Count(s => s.activeSelf));
            Assert.Equal(2, PlayerArchiveDataMngr.Instance.TopLevel);
            Press(win, "Back", 10f);

            HomeScreen home = Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
            Assert.Equal("2", home.levelText.text);
            Assert.Equal(5, HPMgr.GetItemHeartCount());
            // After a pause, a restart and a rebuilt scene, level 2 and the stars of the win must
            // still be there.
            PlayerLoop.ApplicationPause(true);
            Restart();
            Scene.Build();
            PlayerLoop.Seconds(3.5f);
            Assert.Equal(2, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal(stars, PlayerArchiveDataMngr.Instance.StarCount);
        }
    }
}
