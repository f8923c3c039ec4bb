/*
 * Drives the home screen through its reward flows and checks the saved counts after each step.
 * Each test starts at a top level, sometimes with a setup action, presses buttons by their names
 * and reads dialogs and counters back. Several tests start again to check that a reward is not
 * granted twice.
 */
using System;
using System.Threading;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // Lives, daily reward, level and star chests, booster-unlock reward: from the
    // home screen the host builds, for a player who saved the given state.
    public class HomeRewardsTests : GameTest
    {
        public HomeRewardsTests()
            : base("rewards")
        {
        }

        [Fact]
        public void WithNoLivesPlayOffersTheRefillWhichCoinsPayAndTheDialogCloses()
        {
            HomeScreen home = StartAt(1, () =>
            {
                AY_ItemMgr.SetItemCount(GameConst.ITEM_PROP_HEART, 0);
                GoodsManager.IncreaseCoin(1000, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            });
            // With 1000 coins the dialog shows a refill price of 900. After Refill the coins are
            // 1000 - 900 = 100 and the hearts are back to 5, which the home shows as Full.
            OutOfLivesDialog dialog = Assert.IsType<OutOfLivesDialog>(Press(home, "Play", "OutOfLivesDialog"));
            // With no hearts, Play opens the out-of-lives dialog in place of the level dialog.
            Assert.Null(Dialog("LevelPlayDialog"));
            Assert.Equal("900", dialog.coinCountText.text);

            Press(dialog, "Refill");

            Assert.Equal(5, HPMgr.GetItemHeartCount());
            Assert.Equal(100, GoodsManager.coinCount);
            Assert.Null(Dialog("OutOfLivesDialog"));
            Assert.Equal("5", home.HpCount.text);
            Assert.Equal("Full", home.HpTimeText.text);
        }

        [Fact]
        public void WithoutCoinsTheRefillOpensTheShopAndAVideoGivesOneLife()
        {
            // No coins are added here, so Refill cannot be paid: it opens the shop and the hearts
            // stay at 0.
            HomeScreen home = StartAt(1, () => AY_ItemMgr.SetItemCount(GameConst.ITEM_PROP_HEART, 0));
            AY_DialogView dialog = Press(home, "Play", "OutOfLivesDialog");

            AY_DialogView shop = Press(dialog, "Refill", "ShopDialog");
            Assert.Equal(0, HPMgr.GetItemHeartCount());
            Press(shop, "CloseDialog");
            Assert.Null(Dialog("ShopDialog"));

            // A watched video gives one heart, not a full refill, and it closes the dialog.
            Press(dialog, "Watch");

            Assert.Equal(1, HPMgr.GetItemHeartCount());
            Assert.Null(Dialog("OutOfLivesDialog"));

            // The next video waits for its interval: the dialog then offers none.
            HPMgr.ConsumeHP(1);
            // ConsumeHP(1) spends the heart the video gave, so Play meets 0 hearts again.
            OutOfLivesDialog again = Assert.IsType<OutOfLivesDialog>(Press(home, "Play", "OutOfLivesDialog"));
            Assert.False(again.btnWatch.activeSelf);
        }

        [Fact]
        public void HomeCountsDownToTheNextLifeAndShowsItWhenTheTimerRunsOut()
        {
            HomeScreen home = StartAt(1, () =>
            {
                AY_ItemMgr.SetItemCount(GameConst.ITEM_PROP_HEART, 4);
                // The player has four of five hearts and a wait time two seconds after the current
                // UTC seconds.
                PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eWaitTime.ToString(), (AY_Utils.GetUtcDtSec() + 2).ToString());
            });
            Assert.Equal("4", home.HpCount.text);
            Assert.StartsWith("00:0", home.HpTimeText.text);

            // The sleep moves the real clock past the stored wait time. The player loop then gives
            // the home frames in which to add the life and update its texts.
            Thread.Sleep(2100);
            PlayerLoop.Seconds(1.5f);

            Assert.Equal("5", home.HpCount.text);
            Assert.Equal("Full", home.HpTimeText.text);
        }

        [Fact]
        public void TheDailyRewardOpensWithItsWeekAndGrantsTheDayOnce()
        {
            // An empty last sign date means no day has been signed, so level 5 opens the week
            // strip with its claim dialog on top.
            StartAt(5, () => AY_Data.SetString("apprecorder", "LastSignDate", "", true));
            DailyRewardDialog daily = Assert.IsType<DailyRewardDialog>(Dialog("DailyRewardDialog"));
            DailyItem[] days = daily.GetComponentsInChildren<DailyItem>();
            Assert.Equal(7, days.Length);
            Assert.Equal("Day 7", days[6].titleText.text);
            AY_DialogView claim = Assert.IsAssignableFrom<AY_DialogView>(Dialog("ClaimDailyRewardDialog"));
            // The first day's 50 coins are counted before Claim is pressed. Claiming and closing
            // do not add them again.
            Assert.Equal(50, GoodsManager.coinCount);

            Press(claim, "Claim");
            Assert.Equal("Today", days[0].titleText.text);
            // Closing the week strip after today's claim opens no second claim.
            Press(daily, "CloseDialog");
            // Two seconds give any dialog that closing might open the time to appear before the
            // dialog count is read.
            PlayerLoop.Seconds(2f);

            Assert.Equal(0, AY_ViewManager.main.GetDialogCount());
            Assert.Equal(50, GoodsManager.coinCount);
            // The signed count is now 1, and a restart on the same day opens no dialog.
            Assert.Equal(1, AY_Data.GetInt("apprecorder", "SIGN_DAYS", 0));

            StartAgain();
            Assert.Equal(0, AY_ViewManager.main.GetDialogCount());
        }

        [Fact]
        public void TheDailyRewardWaitsForItsLevelAndGivesTheNextDaysItemTheDayAfter()
        {
            // This save has one signed day, dated yesterday, and each start below applies it.
            Action signedYesterday = () =>
            {
                AY_Data.SetInt("apprecorder", "SIGN_DAYS", 1, true);
                AY_Data.SetString("apprecorder", "LastSignDate", DateTime.Now.AddDays(-1).ToString(), true);
            };
            // At level 2 the daily reward waits: no dialog opens and the calendar button is
            // hidden.
            HomeScreen home = StartAt(2, signedYesterday);
            Assert.Null(Dialog("DailyRewardDialog"));
            Assert.False(home.CalendarBtn.activeSelf);

            StartAt(3, signedYesterday);

            Assert.NotNull(Dialog("ClaimDailyRewardDialog"));
            // Yesterday's day shows as claimed.
            DailyItem past = Dialog("DailyRewardDialog").GetComponentsInChildren<DailyItem>()[0];
            Assert.Same(past.bgs[2], past.bgImg.sprite);
            // The second day gives one shuffle booster and no coins, and the signed count goes
            // from 1 to 2.
            Assert.Equal(1, AY_ItemMgr.GetItemCount("booster_shuffle"));
            Assert.Equal(0, GoodsManager.coinCount);
            Assert.Equal(2, AY_Data.GetInt("apprecorder", "SIGN_DAYS", 0));
        }

        [Fact]
        public void AReachedLevelChestGivesItsItemsOnceAndThenTellsTheNextLevel()
        {
            HomeScreen home = StartAt(6);
            AY_DialogView chest = Press(home, "LevelChest", "ChestOpenDialog");

            Press(chest, "Open");
            // The items are counted before Claim, so they are given on Open. The three seconds let
            // the opening run first.
            PlayerLoop.Seconds(3f);
            Assert.Equal(50, GoodsManager.coinCount);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("booster_shuffle"));
            // After the open LevelChestTopId reads 2. The next chest asks for level 10 in its
            // prompt and on the home.
            Assert.Equal(2, AY_Data.GetInt("apprecorder", "LevelChestTopId", 1));
            Press(chest, "Claim");
            Assert.Null(Dialog("ChestOpenDialog"));

            // A chest that is not yet reached opens only a prompt and grants nothing, so the coins
            // stay at 50.
            ChestPromptDialog prompt = Assert.IsType<ChestPromptDialog>(Press(home, "LevelChest", "ChestPromptDialog"));
            Assert.Equal("Reach level 10 to open it.", prompt.infoText.text);
            Assert.Equal(50, GoodsManager.coinCount);
            Assert.Equal("Reach\nLevel 10", home.levelChestInfo.text);
        }

        [Fact]
        public void AStarChestOpensFromUnderItsTutorialAndTheNextTellsTheStarsStillNeeded()
        {
            // With 12 saved stars at level 4, the star chest's tutorial sits on the home's
            // tutorial layer.
            HomeScreen home = StartAt(4, () => PlayerArchiveDataMngr.Instance.StarCount = 12);
            Assert.NotNull(home.tutorialLayer.GetComponentInChildren<StarChestOpenTutorial>());
            AY_DialogView chest = Press(home, "StarChest", "ChestOpenDialog");

            Press(chest, "Open");
            PlayerLoop.Seconds(3f);
            Press(chest, "Claim");

            // The coins read 100 after the star chest, and the home shows 2 of the 15 stars the
            // next chest needs.
            Assert.Equal(100, GoodsManager.coinCount);
            Assert.Equal("2/15", home.starChestInfo.text);
            ChestPromptDialog prompt = Assert.IsType<ChestPromptDialog>(Press(home, "StarChest", "ChestPromptDialog"));
            Assert.Equal("Collect 15 stars to open it.", prompt.infoText.text);
        }

        [Fact]
        public void AtItsUnlockLevelABoosterIsGivenThreeTimesOnce()
        {
            // The bomb unlocks at level 3: its reward dialog opens by itself and the three bombs
            // are counted before Claim.
            StartAt(3);
            PropertyRewardDialog reward = Assert.IsType<PropertyRewardDialog>(Dialog("PropertyRewardDialog"));
            Assert.Equal("Bomb unlocked!", reward.titleText.text);
            Assert.Equal(3, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_BOMB));
            Press(reward, "Claim");
            Assert.Null(Dialog("PropertyRewardDialog"));

            // After a restart the dialog stays closed and the bombs stay at 3.
            StartAgain();

            Assert.Null(Dialog("PropertyRewardDialog"));
            Assert.Equal(3, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_BOMB));
        }
    }
}
