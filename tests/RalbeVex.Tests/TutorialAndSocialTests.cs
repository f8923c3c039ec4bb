using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using RalbeVex.Host;
using RalbeVex.Public;
using SimpleJSON;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RalbeVex.Tests
{
    // J22 Facebook connect and sync, J23 cheats, J26 tutorials.
    public class TutorialAndSocialTests : IDisposable
    {
        private const string FbUser = "100000000000001";
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-tutsocial-" + Guid.NewGuid().ToString("N"));

        public TutorialAndSocialTests()
        {
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            StartTests.Restart();
            FB.LogOut();
        }

        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            FB.LogOut();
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

        // The app is closed (it saves) and started again on the same data.
        private static HomeScreen StartAgain()
        {
            PlayerLoop.ApplicationPause(true);
            StartTests.Restart();
            return Start();
        }

        private static AY_DialogView Press(AY_View view, string button, string opens = null)
        {
            view.SendMessage("OnBtn" + button + "Click");
            PlayerLoop.Seconds(1.5f);
            return opens == null ? null : Assert.IsAssignableFrom<AY_DialogView>(AY_ViewManager.main.GetDialog(opens));
        }

        private static T Tutorial<T>(AY_View view) where T : BaseTutorialDialog
        {
            return view.GetComponentsInChildren<T>().SingleOrDefault();
        }

        private static JSONNode RemoteRecord()
        {
            JSONNode record = null;
            AY_Api.GetFBData(new List<string> { FbUser }, new List<string> { "Level", "StarCount", "StarChestTopId", "LevelChestTopId" },
                text =>
                {
                    JSONNode found = JSONNode.Parse(text)["response"][FbUser];
                    record = found == null ? null : found;
                });
            PlayerLoop.Frames(2);
            return record;
        }

        private static AY_DialogView OpenFBConnect(HomeScreen home)
        {
            AY_DialogView setting = Press(home, "Setting", "SettingDialog");
            return Press(setting, "FBConnect", "FBConnectDialog");
        }

        // --- J22 Facebook ---

        [Fact]
        public void ConnectingFacebookSyncsProgressBothWaysAndEndsInSuccess()
        {
            HomeScreen home = Start();
            AY_Api.SetFBData(FbUser, new Dictionary<string, string> { { "Level", "7" }, { "StarCount", "2" }, { "LevelChestTopId", "4" }, { "StarChestTopId", "1" } }, "other device", "");
            PlayerArchiveDataMngr.Instance.StarCount = 5;
            AY_Data.SetInt("apprecorder", "StarChestTopId", 3);

            Press(OpenFBConnect(home), "DataSync");

            Assert.NotNull(AY_ViewManager.main.GetDialog("FBSuccessDialog"));
            Assert.Null(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            // The remote's higher level and level chest come home; the local higher stars and star
            // chest go out.
            Assert.Equal(7, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal(4, AY_Data.GetInt("apprecorder", "LevelChestTopId"));
            JSONNode remote = RemoteRecord();
            Assert.Equal("7", remote["Level"].Value);
            Assert.Equal("5", remote["StarCount"].Value);
            Assert.Equal("3", remote["StarChestTopId"].Value);
            // The success dialog's opening refreshed home and settings.
            Assert.Equal("7", home.levelText.text);
            SettingDialog setting = (SettingDialog)AY_ViewManager.main.GetDialog("SettingDialog");
            Assert.False(setting.DataSyncBtn.activeSelf);
            Assert.True(setting.DisconnectBtn.activeSelf);
        }

        [Fact]
        public void AFailedLogInEndsInTheFailedDialogWhoseConnectRetries()
        {
            HomeScreen home = Start();
            FB.FailNextLogIn("The user declined the log-in");

            Press(OpenFBConnect(home), "DataSync");
            AY_DialogView failed = Assert.IsAssignableFrom<AY_DialogView>(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            Assert.False(FB.IsLoggedIn);
            Assert.Null(RemoteRecord());

            Press(failed, "Connect");

            Assert.Null(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            Assert.NotNull(AY_ViewManager.main.GetDialog("FBSuccessDialog"));
            Assert.Equal("1", RemoteRecord()["Level"].Value);
        }

        [Fact]
        public void WithoutNetworkNoLogInIsTriedAndTheFailedDialogShows()
        {
            HomeScreen home = Start();
            AY_DialogView connect = OpenFBConnect(home);
            Application.internetReachability = NetworkReachability.NotReachable;

            Press(connect, "DataSync");

            Assert.False(FB.IsLoggedIn);
            Assert.NotNull(AY_ViewManager.main.GetDialog("FBFailedDialog"));
            Assert.Null(AY_ViewManager.main.GetDialog("FBSuccessDialog"));
        }

        // --- J23 cheats ---

        private static CheatDialog OpenCheats(HomeScreen home)
        {
            AY_DialogView setting = Press(home, "Setting", "SettingDialog");
            return (CheatDialog)Press(setting, "CheatDialog", "CheatDialog");
        }

        private static void Enter(CheatDialog cheats, string code)
        {
            cheats.CheatInputField.text = code;
            cheats.SendMessage("OnBtnCheatClick");
            PlayerLoop.Seconds(0.5f);
        }

        [Fact]
        public void CheatsRefuseAWrongCodeAndRunAfterTheStoredOne()
        {
            HomeScreen home = Start();
            // The unlock code is a setting of the app's parameters.
            AY_Data.SetString("appparams", "bdcode", "code-of-this-test");
            CheatDialog cheats = OpenCheats(home);

            Enter(cheats, "gotolevel,5");
            Enter(cheats, "wrong");

            Assert.Equal(1, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal("", cheats.CheatInputField.text);
            Assert.Null(AY_ViewManager.main.GetDialog("AY_AlertDialog"));

            Enter(cheats, "code-of-this-test");
            Enter(cheats, "gotolevel,5");

            Assert.Equal(5, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Contains("gotolevel,5 success.", ((AY_AlertDialog)AY_ViewManager.main.GetDialogFromTop("AY_AlertDialog")).messageText.text);
        }

        [Fact]
        public void WithoutAStoredCodeEvenTheEmptyCodeUnlocksNothing()
        {
            HomeScreen home = Start();
            CheatDialog cheats = OpenCheats(home);

            Enter(cheats, "");
            Enter(cheats, "rich");

            Assert.False(CheatDialog.CheatUnlocked);
            Assert.Equal(0, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
        }

        [Fact]
        public void CheatCommandsChangeCoinsLevelsPurchasesAndTheLevelGate()
        {
            HomeScreen home = Start();
            CheatDialog.CheatUnlocked = true;
            CheatDialog cheats = OpenCheats(home);

            Enter(cheats, "add,c,40");
            Assert.Equal(40, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
            Enter(cheats, "RICH");
            Assert.Equal(10039, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
            Enter(cheats, "poor");
            Assert.Equal(0, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
            Enter(cheats, "unlockall");
            Assert.Equal(LevelsDataMngr.Instance.levelsDic.Count, PlayerArchiveDataMngr.Instance.TopLevel);
            Enter(cheats, "buyfree");
            Assert.True(AY_IAPMgr.isTestMode);

            // The free gate is hidden in a release build until the command shows it; it starts
            // the level typed in.
            Assert.False(home.freeGate.activeSelf);
            Enter(cheats, "freegate");
            Assert.True(home.freeGate.activeSelf);
            home.inputLevel.text = "3";
            home.SendMessage("OnBtnStartClick");
            PlayerLoop.Seconds(2f);

            Assert.Equal(3, PlayerArchiveDataMngr.Instance.TopLevel);
            Assert.Equal(3, BattleScreen.currentSelectedLevel);
            Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        // --- J26 tutorials ---

        [Fact]
        public void HomeTutorialsStartAtTheirLevelGuideTheirStepAndAreNotShownAgain()
        {
            HomeScreen home = Start();
            WelcomeTutorial welcome = Tutorial<WelcomeTutorial>(home);
            Assert.NotNull(welcome);
            welcome.OnBtnContinueClick();
            PlayerLoop.Seconds(0.5f);
            Assert.False(welcome.gameObject.activeSelf);

            PlayerArchiveDataMngr.Instance.TopLevel = 2;
            home = StartAgain();
            Assert.Null(Tutorial<WelcomeTutorial>(home));
            StarChestTutorial chest = Tutorial<StarChestTutorial>(home);
            Assert.Equal("Collect 10 stars to open\nthe Star Chest!", chest.infoText.text);
            Assert.False(home.starChestBtn.interactable);
            chest.OnBtnContinueClick();
            PlayerLoop.Seconds(0.5f);
            Assert.False(chest.gameObject.activeSelf);
            Assert.True(home.starChestBtn.interactable);

            home = StartAgain();
            Assert.Empty(home.GetComponentsInChildren<BaseTutorialDialog>());
        }
            [Theory]
        [InlineData(2)]
        [InlineData(5)]
        [InlineData(7)]
        [InlineData(8)]
        [InlineData(9)]
        [InlineData(10)]
        [InlineData(13)]
        [InlineData(25)]
        public void ProbeLevel(int level)
        {
            HomeScreen home = Start();
            Tutorial<WelcomeTutorial>(home).OnBtnContinueClick();
            PlayerLoop.Seconds(1f);
            PlayerArchiveDataMngr.Instance.TopLevel = level;
            BattleScreen.currentSelectedLevel = level;
            AY_ViewManager.main.GotoScreenForwardNone("BattleScreen");
            PlayerLoop.Seconds(8f);
            for (int i = 0; i < 6; i++)
            {
                BattleScreen b = BattleScreen.instance;
                BaseTutorialDialog h = b == null ? null : b.GetComponentsInChildren<BaseTutorialDialog>(true).FirstOrDefault();
                Console.WriteLine("L" + level + " t=" + Time.time + " hand=" + (h != null) + (h == null ? "" : h.name + " idx=" + h.currentProcessIndex + " tag=" + h.currentStateTag + " active=" + h.gameObject.activeSelf + " states=" + string.Join(",", h.processStates)));
                if (h != null && h.gameObject.activeSelf)
                {
                    Console.WriteLine("L" + level + " continue");
                    h.SendMessage("OnBtnContinueClick", SendMessageOptions.DontRequireReceiver);
                }
                PlayerLoop.Seconds(3f);
            }
        }
    }
}
