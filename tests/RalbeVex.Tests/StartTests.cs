using System;
using System.Globalization;
using RalbeVex.Host;
using RalbeVex.Public;
using SelbeRix.Ads;
using SelbeRix.Mail;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // The scene the host builds starts GameApp's chain and opens the home screen.
    public class StartTests : GameTest
    {
        public StartTests()
            : base("start")
        {
        }

        // The home screen within a second of the start.
        private static new HomeScreen Start()
        {
            Scene.Build();
            PlayerLoop.Seconds(1f);
            return Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        [Fact]
        public void StartRunsTheWholeChainAndHomeShowsLevelCoinsAndLives()
        {
            HomeScreen home = Start();

            Assert.Equal("1", home.levelText.text);
            Assert.Equal("0", home.CoinCountText.text);
            Assert.Equal("5", home.HpCount.text);
            // The chain's last steps ran: the mail service and the ads are up.
            Assert.Contains(MailService.GetAllUnreadMail(), m => m.mailId == "welcome");
            Assert.True(AdsService.IsInterstitialAvailable(AdsTag.levelComplete.ToString()));
        }

        [Fact]
        public void ASecondStartReadsBackWhatTheFirstSaved()
        {
            Start();
            PlayerArchiveDataMngr.Instance.TopLevel = 3;
            GoodsManager.IncreaseCoin(120, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            // A time saved while the phone was set to French.
            AY_Data.SetString("apprecorder", "LastFullLifeTime", new DateTime(2026, 1, 20).ToString(CultureInfo.GetCultureInfo("fr-FR")), true);
            PlayerLoop.ApplicationPause(true);

            Restart();
            HomeScreen home = Start();

            Assert.Equal("3", home.levelText.text);
            Assert.Equal("120", home.CoinCountText.text);
            Assert.True(AdsService.IsInterstitialAvailable(AdsTag.levelComplete.ToString()));
        }
    }
}
