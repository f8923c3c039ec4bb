using System.Collections.Generic;
using System.Linq;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RalbeVex.Tests
{
    // The level machines: a level places the machines of Data/levels on their cells, and a machine
    // does its work when a word hits its cell.
    public class MachinesTests : GameTest
    {
        public MachinesTests()
            : base("machines")
        {
        }

        private static void Press(AY_View view, string button)
        {
            view.SendMessage("OnBtn" + button + "Click");
            PlayerLoop.Seconds(1.5f);
        }

        // Down on the word's first letter, over the others, up, as the host's down/enter/up.
        private static void Swipe(BattleScreen battle, string word)
        {
            List<ToBeWipedBtnBehaviour> cells = word.Select(c => battle.letterBtnBehaviours.First(b => b.letter.text == c.ToString())).ToList();
            Input.SetMousePosition(cells[0].transform.position);
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute(cells[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            for (int i = 1; i < cells.Count; i++)
            {
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(cells[i - 1].gameObject, pointer, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(cells[i].gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                PlayerLoop.Frames(1);
            }
            ExecuteEvents.Execute(cells[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Input.SetMouseButton(0, false);
            PlayerLoop.Seconds(3f);
        }

        [Fact]
        public void ChainsSitOnTheirCellsAndAWordBesideOneBreaksAChain()
        {
            HomeScreen home = StartAt(12);
            Press(home, "Play");
            Press(AY_ViewManager.main.GetDialog("LevelPlayDialog"), "Play");
            PlayerLoop.Seconds(6f);
            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            Assert.Equal(12, battle.levelInfo.levelID);

            // Level 12 puts a chain tagged 3 on 2|2 and one tagged 2 on 6|4; each covers its cell.
            ChainsMachine chain = battle.cellLayout.cellButtons["2|2"].saloon.GetComponentInChildren<ChainsMachine>();
            ChainsMachine tagged = battle.cellLayout.cellButtons["6|4"].saloon.GetComponentInChildren<ChainsMachine>();
            Assert.Equal(new[] { 3, 2 }, new[] { chain.ActiveCount, tagged.ActiveCount });
            Assert.Equal("obs_chain", battle.cellLayout.cellButtons["2|2"].GetMyTargetToBeApplied());
            Assert.Equal(2, MachineManager.instance.allLevelMachines.Count);

            // The chain tutorial points at both chained cells and closes on its continue button.
            ChainTutorial tutorial = Assert.IsType<ChainTutorial>(battle.CurrentTutorial);
            Assert.Equal(new[] { "2|2", "6|4" }, tutorial.currentTarget.Select(m => m.GetComponent<ToBeWipedBtnBehaviour>().position));
            tutorial.OnBtnContinueClick();
            PlayerLoop.Seconds(1f);

            // A word through the letter on 1|1, beside 2|2, and not the one on 7|4, beside 6|4.
            string first = battle.cellLayout.cellButtons["1|1"].letter.text;
            string other = battle.cellLayout.cellButtons["7|4"].letter.text;
            string word = WordsUtilities.GetWordsOfCombin(battle.levelInfo.Queue, 3, 6, WordsLibManager.Instance.AllWords)
                .First(w => w.Contains(first) && !w.Contains(other));
            Swipe(battle, word);

            Assert.Equal(new[] { 2, 2 }, new[] { chain.ActiveCount, tagged.ActiveCount });
            Assert.Equal(new[] { true, true, false }, chain.chains.Select(c => c.activeSelf));
        }
    }
}
