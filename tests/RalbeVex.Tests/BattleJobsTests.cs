using System;
using System.IO;
using System.Linq;
using RalbeVex.Host;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

namespace RalbeVex.Tests
{
    public class BattleJobsTests : IDisposable
    {
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-battle-" + Guid.NewGuid().ToString("N"));
        private readonly ITestOutputHelper output;

        public BattleJobsTests(ITestOutputHelper output)
        {
            this.output = output;
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            StartTests.Restart();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        private static HomeScreen Start()
        {
            Scene.Build();
            PlayerLoop.Seconds(3.5f);
            return Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        private static HomeScreen StartAt(int topLevel)
        {
            Start();
            PlayerArchiveDataMngr.Instance.TopLevel = topLevel;
            AY_Data.SetBool("eventrecorder", TutorialType.WelcomeTutorial.ToString(), true, true);
            AY_Data.SetString("apprecorder", "LastSignDate", DateTime.Now.ToString(), true);
            PlayerLoop.ApplicationPause(true);
            StartTests.Restart();
            return Start();
        }

        private static void Press(AY_View view, string button)
        {
            view.SendMessage("OnBtn" + button + "Click");
            PlayerLoop.Seconds(1.5f);
        }


        private static void Swipe(BattleScreen battle, string word)
        {
            var used = new System.Collections.Generic.List<ToBeWipedBtnBehaviour>();
            foreach (char c in word)
            {
                ToBeWipedBtnBehaviour cell = battle.letterBtnBehaviours.First(b => b.letter.text == c.ToString() && !used.Contains(b));
                var pointer = new PointerEventData(EventSystem.current);
                Input.SetMousePosition(cell.transform.position);
                if (used.Count == 0)
                {
                    Input.SetMouseButton(0, true);
                    ExecuteEvents.Execute(cell.gameObject, pointer, ExecuteEvents.pointerDownHandler);
                }
                else
                {
                    ExecuteEvents.Execute(used[used.Count - 1].gameObject, pointer, ExecuteEvents.pointerExitHandler);
                    ExecuteEvents.Execute(cell.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                }
                used.Add(cell);
                PlayerLoop.Frames(1);
            }
            ExecuteEvents.Execute(used[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Input.SetMouseButton(0, false);
            PlayerLoop.Seconds(3f);
        }

        private static string AWord(BattleScreen battle)
        {
            return WordsUtilities.GetWordsOfCombin(battle.levelInfo.Queue, 3, 6, WordsLibManager.Instance.AllWords).First();
        }

        private void Log(BattleScreen b)
        {
            output.WriteLine("screen " + AY_ViewManager.main.GetCurrScreen() + " dialog " + AY_ViewManager.main.GetCurrDialogName() + " steps " + (b == null ? "" : b.leftSteps.text + "/" + b.player.leftSteps) + " coins " + GoodsManager.coinCount + " hearts " + HPMgr.GetItemHeartCount());
        }

        [Fact]
        public void Explore8()
        {
            HomeScreen home = StartAt(14);
            Press(home, "Play");
            var dlg = AY_ViewManager.main.GetDialog("LevelPlayDialog");
            Press(dlg, "Play");
            PlayerLoop.Seconds(6f);
            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            Log(battle);
            battle.player.leftSteps = 1;
            string w = AWord(battle);
            output.WriteLine("word " + w + " board " + string.Join(",", battle.letterBtnBehaviours.Select(b => b.letter.text))+ " interactable " + battle.interactable);
            Swipe(battle, w);
            output.WriteLine("pressed " + battle.pressedStrText.text + " score " + battle.player.score);
            Log(battle);
            var oom = AY_ViewManager.main.GetDialog("OutOfMovesDialog") as OutOfMovesDialog;
            output.WriteLine("cost " + oom.coinCountText.text + " moves " + oom.moveCountText.text);
            Press(oom, "Refill");
            Log(battle);
            AY_ViewManager.main.GetDialog("ShopDialog").SendMessage("OnBtnCloseDialogClick");
            PlayerLoop.Seconds(2f);
            Log(battle);
            GoodsManager.IncreaseCoin(1000, 101);
            Press(oom, "Refill");
            PlayerLoop.Seconds(2f);
            Log(battle);
            battle.player.leftSteps = 1;
            Swipe(battle, AWord(battle));
            Log(battle);
            oom = AY_ViewManager.main.GetDialog("OutOfMovesDialog") as OutOfMovesDialog;
            output.WriteLine("cost " + oom.coinCountText.text + " moves " + oom.moveCountText.text + " watch " + oom.btnWatch.activeSelf);
            Press(oom, "Close");
            Log(battle);
            var retry = AY_ViewManager.main.GetDialog("RetryDialog") as RetryDialog;
            output.WriteLine("retry " + retry.title.text);
            Press(retry, "Retry");
            Log(battle);
            dlg = AY_ViewManager.main.GetDialog("LevelPlayDialog");
            Press(dlg, "Play");
            PlayerLoop.Seconds(6f);
            battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            Log(battle);
            Press(battle, "Menu");
            Press(battle, "Quit");
            Log(battle);
            var quit = AY_ViewManager.main.GetDialog("QuitPlayDialog");
            Press(quit, "Cancel");
            Log(battle);
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.Seconds(1.5f);
            Log(battle);
            quit = AY_ViewManager.main.GetDialog("QuitPlayDialog");
            Press(quit, "OK");
            PlayerLoop.Seconds(3f);
            Log(null);
        }

        [Fact]
        public void Explore()
        {
            HomeScreen home = StartAt(14);
            GoodsManager.IncreaseGoods("booster_bomb", 1, 101);
            GoodsManager.IncreaseGoods("booster_shuffle", 1, 101);
            GoodsManager.IncreaseGoods("booster_wand", 1, 101);
            GoodsManager.IncreaseGoods("booster_power", 1, 101);
            Press(home, "Play");
            var dlg = AY_ViewManager.main.GetDialog("LevelPlayDialog");
            output.WriteLine("dlg " + dlg);
            Press(dlg, "Bomb");
            Press(dlg, "Play");
            PlayerLoop.Seconds(6f);
            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            output.WriteLine("board " + string.Join(",", battle.letterBtnBehaviours.Select(b => b.letter.text)));
            output.WriteLine("bomb " + battle.cherryBombText.text + " sh " + battle.shuffleText.text + " g " + battle.goldenText.text + " u " + battle.universalText.text + " steps " + battle.leftSteps.text);
            Press(battle, "Shuffle");
            PlayerLoop.Seconds(2f);
            output.WriteLine("board " + string.Join(",", battle.letterBtnBehaviours.Select(b => b.letter.text)) + " shuffle left " + AY_ItemMgr.GetItemCount("booster_shuffle") + " " + battle.shuffleText.text);
            Press(battle, "CherryBomb");
            PlayerLoop.Seconds(4f);
            output.WriteLine("board " + string.Join(",", battle.letterBtnBehaviours.Select(b => b.letter.text)) + " bomb " + battle.cherryBombText.text + " steps " + battle.leftSteps.text + " score " + battle.player.score);
            Press(battle, "GoldenLetter");
            ExecuteEvents.Execute(battle.letterBtnBehaviours[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            PlayerLoop.Seconds(4f);
            output.WriteLine("board " + string.Join(",", battle.letterBtnBehaviours.Select(b => b.letter.text)) + " wand " + AY_ItemMgr.GetItemCount("booster_wand") + " " + battle.goldenText.text + " score " + battle.player.score);
            Press(battle, "Universal");
            ExecuteEvents.Execute(battle.letterBtnBehaviours[1].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            PlayerLoop.Seconds(4f);
            output.WriteLine("board " + string.Join(",", battle.letterBtnBehaviours.Select(b => b.letter.text)) + " power " + AY_ItemMgr.GetItemCount("booster_power") + " " + battle.universalText.text);
            Press(battle, "Shuffle");
            output.WriteLine("dialog " + AY_ViewManager.main.GetCurrDialogName());
        }
    }
}
