/*
 * Runs Facebook connect and progress sync, cheat codes and commands, and the home and in-level
 * tutorials through buttons, pointer events and PlayerLoop time. Facebook is logged out at
 * construction and again in Dispose, which also puts internet reachability back, since one test
 * turns it off. RemoteRecord reads the stored Facebook record for FbUser through AY_Api so sync
 * can be checked on the remote side. StartLevel and Swipe let the in-level tutorial tests open a
 * level directly and play a word the way a finger would, before checking each tutorial's step
 * index and whether it was closed or destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using RalbeVex.Public;
using SimpleJSON;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace RalbeVex.Tests
{
    // Facebook connect and sync, cheats, tutorials.
    public class TutorialAndSocialTests : GameTest
    {
        /// <summary>
        /// The user id whose remote record the sync tests write and RemoteRecord reads.
        /// </summary>
        private const string FbUser = "100000000000001";

        public TutorialAndSocialTests()
            : base("tutsocial")
        {
            // Starts each test logged out, so a login left from another test cannot skip the
            // connect flow.
            FB.LogOut();
        }

        public override void Dispose()
        {
            // Reset because the no-network test sets NotReachable, which would otherwise carry
            // into later tests.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            FB.LogOut();
            base.Dispose();
        }

        private static T Tutorial<T>(AY_View view) where T : BaseTutorialDialog
        {
            // Null when the view holds none; SingleOrDefault throws if there are two of one kind.
            return view.GetComponentsInChildren<T>().SingleOrDefault();
        }

        private static JSONNode RemoteRecord()
        {
            JSONNode record = null;
            // Asks for the four progress keys of FbUser; the callback keeps the user's entry from
            // the response object, or null when there is none.
            AY_Api.GetFBData(new List<string> { FbUser }, new List<string> { "Level", "StarCount", "StarChestTopId", "LevelChestTopId" },
                text =>
                {
                    JSONNode found = JSONNode.Parse(text)["response"][FbUser];
                    record = found == null ? null : found;
                });
            // Two frames let the reply callback run before record is read; if it has not run, null
            // is returned.
            PlayerLoop.Frames(2);
            return record;
        }

        private static AY_DialogView OpenFBConnect(HomeScreen home)
        {
            AY_DialogView setting = Press(home, "Setting", "SettingDialog");
            return Press(setting, "FBConnect", "FBConnectDialog");
        }

        // --- Facebook ---

        [Fact]
        public void ConnectingFacebookSyncsProgressBothWaysAndEndsInSuccess()
        {
            HomeScreen home = Start();
            // Remote progress: level 7, 2 stars, level chest 4, star chest 1. Local: level 1 from
            // a fresh start, 5 stars and star chest 3.
            AY_Api.SetFBData(FbUser, new Dictionary<string, string> { { "Level", "7" }, { "StarCount", "2" }, { "LevelChestTopId", "4" }, { "StarChestTopId", "1" } }, "other device", "");
            PlayerArchiveDataMngr.Instance.StarCount = 5;
            AY_Data.SetInt("apprecorder", "StarChestTopId", 3);

            // DataSync logs in and syncs; each key ends at the higher of the local and remote
            // values.
            Press(OpenFBConnect(home), "DataSync");

            Assert.NotNull(AY_ViewManager.main.GetDialog("FBSuccessDialog"));
            Assert.Null(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            // The remote's higher level and level chest come home; the local higher stars and star
            // chest go out.
            Assert.Equal(7, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal(4, AY_Data.GetInt("apprecorder", "LevelChestTopId"));
            // On the remote side level 7 stays, while stars 5 and star chest 3 come from the
            // phone.
            JSONNode remote = RemoteRecord();
            Assert.Equal("7", remote["Level"].Value);
            Assert.Equal("5", remote["StarCount"].Value);
            Assert.Equal("3", remote["StarChestTopId"].Value);
            // The success dialog's opening refreshed home and settings.
            Assert.Equal("7", home.levelText.text);
            SettingDialog setting = (SettingDialog)AY_ViewManager.main.GetDialog("SettingDialog");
            // Once connected, settings swaps DataSync for Disconnect.
            Assert.False(setting.DataSyncBtn.activeSelf);
            Assert.True(setting.DisconnectBtn.activeSelf);
        }

        [Fact]
        public void AFailedLogInEndsInTheFailedDialogWhoseConnectRetries()
        {
            HomeScreen home = Start();
            // Only the next login fails; the retry below succeeds.
            FB.FailNextLogIn("The user declined the log-in");

            Press(OpenFBConnect(home), "DataSync");
            AY_DialogView failed = Assert.IsAssignableFrom<AY_DialogView>(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            Assert.False(FB.IsLoggedIn);
            // Nothing was written remotely after the failed login.
            Assert.Null(RemoteRecord());

            Press(failed, "Connect");

            Assert.Null(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            Assert.NotNull(AY_ViewManager.main.GetDialog("FBSuccessDialog"));
            // After the retry the fresh player's level 1 has been sent.
            Assert.Equal("1", RemoteRecord()["Level"].Value);
        }

        [Fact]
        public void WithoutNetworkNoLogInIsTriedAndTheFailedDialogShows()
        {
            HomeScreen home = Start();
            AY_DialogView connect = OpenFBConnect(home);
            // Cut after the dialog opens, so only the DataSync press meets the lost network.
            Application.internetReachability = NetworkReachability.NotReachable;

            Press(connect, "DataSync");

            // No login happened at all, and the failed dialog shows instead of success.
            Assert.False(FB.IsLoggedIn);
            Assert.NotNull(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            Assert.Null(AY_ViewManager.main.GetDialog("FBSuccessDialog"));
        }

        // --- cheats ---

        private static CheatDialog OpenCheats(HomeScreen home)
        {
            AY_DialogView setting = Press(home, "Setting", "SettingDialog");
            return (CheatDialog)Press(setting, "CheatDialog", "CheatDialog");
        }

        private static void Enter(CheatDialog cheats, string code)
        {
            // Codes and commands go through the same field and button; half a second lets the
            // result, such as an alert, appear.
            cheats.CheatInputField.text = code;
            cheats.SendMessage("OnBtnCheatClick");
            PlayerLoop.Seconds(0.5f);
        }

        [Fact]
        public void CheatsRefuseAWrongCodeAndRunAfterTheStoredOne()
        {
            HomeScreen home = Start();
            CheatDialog cheats = OpenCheats(home);
            // With no code stored, even the empty code unlocks nothing.
            Enter(cheats, "");
            // The unlock code is a setting of the app's parameters.
            AY_Data.SetString("appparams", "bdcode", "code-of-this-test");

            // Tried before the code is entered, so it must be refused.
            Enter(cheats, "gotolevel,5");
            Enter(cheats, "wrong");

            // Refused input changes nothing, clears the field and shows no alert.
            Assert.Equal(1, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal("", cheats.CheatInputField.text);
            Assert.Null(AY_ViewManager.main.GetDialog("AY_AlertDialog"));

            // The stored code unlocks; the same command then runs.
            Enter(cheats, "code-of-this-test");
            Enter(cheats, "gotolevel,5");

            Assert.Equal(5, PlayerArchiveDataMngr.Instance.TopLevel);
            // The success alert is looked up from the top of the dialog stack.
            Assert.Contains("gotolevel,5 success.", ((AY_AlertDialog)AY_ViewManager.main.GetDialogFromTop("AY_AlertDialog")).messageText.text);
        }

        [Fact]
        public void CheatCommandsChangeCoinsLevelsPurchasesAndTheLevelGate()
        {
            HomeScreen home = Start();
            // Setting the static flag unlocks without entering a code.
            CheatDialog.CheatUnlocked = true;
            CheatDialog cheats = OpenCheats(home);

            Enter(cheats, "add,c,40");
            // add,c,40 adds 40 coins to a fresh player's 0.
            Assert.Equal(40, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
            Enter(cheats, "RICH");
            Assert.Equal(10039, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
            Enter(cheats, "poor");
            // poor empties the coins whatever was there.
            Assert.Equal(0, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
            Enter(cheats, "unlockall");
            // unlockall opens every level: TopLevel equals the number of entries in levelsDic.
            Assert.Equal(LevelsDataMngr.Instance.levelsDic.Count, PlayerArchiveDataMngr.Instance.TopLevel);
            Enter(cheats, "buyfree");
            // buyfree puts purchases in test mode.
            Assert.True(AY_IAPMgr.isTestMode);

            // The free gate is hidden in a release build until the command shows it; it starts
            // the level typed in.
            Assert.False(home.freeGate.activeSelf);
            Enter(cheats, "freegate");
            Assert.True(home.freeGate.activeSelf);
            // The level typed into the gate's field; OnBtnStartClick starts it, and two seconds
            // cover the move to the battle screen.
            home.inputLevel.text = "3";
            home.SendMessage("OnBtnStartClick");
            PlayerLoop.Seconds(2f);

            // Starting from the gate also sets the player's top level to 3.
            Assert.Equal(3, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal(3, BattleScreen.currentSelectedLevel);
            Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        // --- tutorials ---

        [Fact]
        public void HomeTutorialsStartAtTheirLevelGuideTheirStepAndAreNotShownAgain()
        {
            HomeScreen home = Start();
            WelcomeTutorial welcome = Tutorial<WelcomeTutorial>(home);
            Assert.NotNull(welcome);
            // Continue closes the welcome step; half a second lets it hide.
            welcome.OnBtnContinueClick();
            PlayerLoop.Seconds(0.5f);
            Assert.False(welcome.gameObject.activeSelf);

            PlayerArchiveDataMngr.Instance.TopLevel = 2;
            // StartAgain builds home anew at level 2, where the star chest tutorial shows and the
            // welcome one no longer does.
            home = StartAgain();
            Assert.Null(Tutorial<WelcomeTutorial>(home));
            StarChestTutorial chest = Tutorial<StarChestTutorial>(home);
            Assert.Equal("Collect 10 stars to open\nthe Star Chest!", chest.infoText.text);
            // The chest button is locked while the tutorial points at it and unlocked when it
            // ends.
            Assert.False(home.starChestBtn.interactable);
            chest.OnBtnContinueClick();
            PlayerLoop.Seconds(0.5f);
            Assert.False(chest.gameObject.activeSelf);
            Assert.True(home.starChestBtn.interactable);

            home = StartAgain();
            // With both done, a third start shows no tutorial at all.
            Assert.Empty(home.GetComponentsInChildren<BaseTutorialDialog>());
        }
            private static BattleScreen StartLevel(HomeScreen home, int level)
        {
            // Sets both the archive's top level and the selected level so the battle screen opens
            // the given level.
            PlayerArchiveDataMngr.Instance.TopLevel = level;
            BattleScreen.currentSelectedLevel = level;
            // Goes to the battle screen behind the loading mask; two seconds let it finish and
            // become the current screen.
            AY_ViewManager.main.LoadingMask(() => AY_ViewManager.main.GotoScreenForwardNone("BattleScreen"));
            PlayerLoop.Seconds(2f);
            return Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        // The finger goes down on the word's first letter, over the others and up, as the host's
        // down/enter/up do.
        private static void Swipe(BattleScreen battle, string word)
        {
            List<ToBeWipedBtnBehaviour> cells = new List<ToBeWipedBtnBehaviour>();
            foreach (char c in word)
            {
                // Takes a cell not yet used for each letter, so a repeated letter maps to two
                // different cells; First throws if no free cell has the letter.
                cells.Add(battle.letterBtnBehaviours.First(b => b.letter.text == c.ToString() && !cells.Contains(b)));
            }
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            // Mouse position and button are set alongside the events so code reading Input sees
            // the same finger.
            Input.SetMousePosition(cells[0].transform.position);
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute(cells[0].gameObject, pointer, ExecuteEvents.pointerDownHandler);
            for (int i = 1; i < cells.Count; i++)
            {
                Input.SetMousePosition(cells[i].transform.position);
                // Leaves the previous cell before entering the next, in the order a moving finger
                // would.
                ExecuteEvents.Execute(cells[i - 1].gameObject, pointer, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(cells[i].gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            }
            // Up is sent to the first cell, where the press began, as Unity sends pointer up to
            // the pressed object.
            ExecuteEvents.Execute(cells[0].gameObject, pointer, ExecuteEvents.pointerUpHandler);
            Input.SetMouseButton(0, false);
            // Two frames let the swiped word be handled.
            PlayerLoop.Frames(2);
        }

        [Fact]
        public void TheFirstLevelsHandTutorialShowsTheWordThenGuidesThePlayersOwnMoves()
        {
            HomeScreen home = Start();
            // The welcome tutorial is closed first so it does not stay over home while the level
            // opens.
            Tutorial<WelcomeTutorial>(home).OnBtnContinueClick();
            PlayerLoop.Seconds(1f);
            BattleScreen battle = StartLevel(home, 1);
            HandTutorial hand = Tutorial<HandTutorial>(battle);
            // Waits up to 300 frames for the hand demonstration to begin.
            for (int i = 0; i < 300 && !hand.simulating; i++)
            {
                PlayerLoop.Frames(1);
            }
            Assert.True(battle.tutorialHand.gameObject.activeSelf);

            // Step 0's sequence fades the mask (0.3 s), waits 0.2 s and fades the prompt in
            // (0.3 s) as it grows to full size: 24 frames at 30 per second.
            PlayerLoop.Frames(21);
            // 21 frames is 0.7 s: inside the prompt's fade from 0.5 to 0.8 s, so alpha lies
            // between 0 and 1; four more frames pass 0.8 s and the prompt is opaque and full size.
            Assert.InRange(hand.prompt1.alpha, 0.01f, 0.99f);
            PlayerLoop.Frames(4);
            Assert.Equal(1f, hand.prompt1.alpha);
            Assert.Equal(Vector3.one, hand.prompt1.transform.localScale);

            // The player's own swipe stops the demonstration and ends step 0; its closing fade
            // (0.3 s) then hides the tutorial. Step 1 waits for the move to count.
            Swipe(battle, "HEART");
            // The player's swipe hides the demonstrating hand at once.
            Assert.False(battle.tutorialHand.gameObject.activeSelf);
            PlayerLoop.Seconds(0.2f);
            // 0.2 s in, the closing fade has not finished, so the tutorial object is still active.
            Assert.True(hand.gameObject.activeSelf);
            PlayerLoop.Seconds(3f);
            // After the move counts, the tutorial is on step 1 with its second prompt shown.
            Assert.Equal(1, hand.currentProcessIndex);
            Assert.True(hand.prompt2.gameObject.activeSelf);

            hand.OnBtnContinueClick();
            PlayerLoop.Seconds(1f);
            Assert.False(hand.gameObject.activeSelf);
            // Steps 0 and 1 are done; the third step was never reached.
            Assert.Equal(new[] { true, true, false }, hand.processStates);
        }

        [Fact]
        public void TheWandTutorialGoesOnWithTheWandButtonAndEndsWithTheLetterPicked()
        {
            HomeScreen home = Start();
            Tutorial<WelcomeTutorial>(home).OnBtnContinueClick();
            PlayerLoop.Seconds(1f);
            BattleScreen battle = StartLevel(home, 15);
            // Six seconds for the level 15 wand tutorial to show.
            PlayerLoop.Seconds(6f);
            MagicTutorial magic = Tutorial<MagicTutorial>(battle);
            Assert.True(magic.gameObject.activeSelf);

            // Pressing the wand button moves the tutorial to step 1.
            battle.SendMessage("OnBtnGoldenLetterClick");
            PlayerLoop.Seconds(1f);
            Assert.Equal(1, magic.currentProcessIndex);
            ToBeWipedBtnBehaviour letter = battle.letterBtnBehaviours[0];
            // Picking a letter with pointer down ends it; after 3 s the tutorial has been
            // destroyed, which only Unity's == null sees.
            ExecuteEvents.Execute(letter.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            PlayerLoop.Seconds(3f);

            Assert.True(magic == null);
        }

        [Fact]
        public void TheBombTutorialsSecondStepShowsItsContinueButtonWhichEndsIt()
        {
            HomeScreen home = Start();
            Tutorial<WelcomeTutorial>(home).OnBtnContinueClick();
            PlayerLoop.Seconds(1f);
            BattleScreen battle = StartLevel(home, 3);
            PlayerLoop.Seconds(6f);
            // At level 3 the battle screen's current tutorial is the bomb one.
            BombTutorial bomb = Assert.IsType<BombTutorial>(battle.CurrentTutorial);
            // Swiping STABLE and pressing continue take it on to step 2, where its second continue
            // button shows.
            Swipe(battle, "STABLE");
            PlayerLoop.Seconds(4f);
            bomb.OnBtnContinueClick();
            PlayerLoop.Seconds(5f);
            Assert.Equal(2, bomb.currentProcessIndex);
            Assert.True(bomb.continue2.gameObject.activeSelf);

            // The second continue ends the tutorial and destroys it.
            bomb.OnBtnContinueClick();
            PlayerLoop.Seconds(1f);
            Assert.True(bomb == null);
        }
    }
}
