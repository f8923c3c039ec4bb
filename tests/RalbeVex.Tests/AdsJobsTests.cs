/*
 * Drives the game's ad-related flows through its UI from a started home screen: the slot machine
 * on the level-play dialog, the bomb offered for a video or coins, the reward-video hint in
 * battle, and when interstitials may show. Each test sets player state directly (top level, coins,
 * flags saved through AY_Data), presses buttons, then advances PlayerLoop by seconds or frames so
 * that coroutines and timed effects finish. It then checks open dialogs, item and coin counts,
 * button texts and saved values. Interstitials are observed only through the saved
 * "next_allow_insert_time", which changes when one is shown.
 */
using System;
using RalbeVex.Host;
using RalbeVex.Public;
using SelbeRix.Ads;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // Slot machine, reward video hint, the bomb for a video,
    // interstitials: from the home screen the host builds, with the ad network stand-in.
    public class AdsJobsTests : GameTest
    {
        public AdsJobsTests()
            : base("ads")
        {
        }

        // The home screen of a player at topLevel with coins, who has had today's daily reward (set
        // in the running game, with no second start).
        private static HomeScreen StartAt(int topLevel, int coins)
        {
            HomeScreen home = Start();
            AY_Data.SetString("apprecorder", "LastSignDate", DateTime.Now.ToString());
            PlayerArchiveDataMngr.Instance.TopLevel = topLevel;
            // IncreaseCoin adds rather than sets, so exact-count checks such as 299 after
            // StartAt(7, 299) hold only when the started game has no coins of its own.
            GoodsManager.IncreaseCoin(coins, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            return home;
        }

        private static BattleScreen Battle(HomeScreen home)
        {
            LevelPlayDialog play = Assert.IsType<LevelPlayDialog>(Press(home, "Play", "LevelPlayDialog"));
            Press(play, "Play");
            // Three seconds of simulated time let the level load; Assert.IsType then fails the
            // test if the current screen is still not a BattleScreen.
            PlayerLoop.Seconds(3f);
            return Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        /// <summary>
        /// Gives the name of the first child, in sibling order, whose own active flag is set, or
        /// null when none is; tests use it to read which state icon a button shows, such as "GET"
        /// or "GOT_BY_WATCH".
        /// </summary>
        private static string ActiveChild(Transform parent)
        {
            foreach (Transform child in parent)
            {
                // activeSelf ignores the parent's state, so a child counts here even while the
                // button itself is hidden.
                if (child.gameObject.activeSelf)
                {
                    return child.name;
                }
            }
            return null;
        }

        [Fact]
        public void ATapOnTheLockedSlotByTheNameItsHandlerTakesPressesNothing()
        {
            Press(StartAt(5, 0), "Play", "LevelPlayDialog");

            // Program.Run with "tap" answers with this message instead of pressing, because at top
            // level 5 the slot's handler takes no input.
            Assert.Equal("btn_Slot takes no input now", Program.Run("tap", "btn_Slot"));
            // Waiting 1.5 seconds before the check also catches a SlotMachine dialog that would
            // open with a delay.
            PlayerLoop.Seconds(1.5f);
            Assert.Null(Dialog("SlotMachine"));
        }

        [Fact]
        public void TheFreeFirstSpinGivesThreeMovesThatTheLevelAdds()
        {
            HomeScreen home = StartAt(7, 0);
            LevelPlayDialog play = Assert.IsType<LevelPlayDialog>(Press(home, "Play", "LevelPlayDialog"));
            // The free spin needs no video or coins; ten seconds let the reels stop and the
            // machine close itself.
            Press(Press(play, "Slot", "SlotMachine"), "Spin");
            PlayerLoop.Seconds(10f);

            Assert.Null(Dialog("SlotMachine"));
            Assert.Equal("MOVES", play.slotGetTypeText.text);
            Assert.Equal("GET", ActiveChild(play.slotBtn.transform));

            Press(play, "Play");
            PlayerLoop.Seconds(3f);
            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            // The three won moves are added to the level's own move limit, and slot_item is
            // cleared to "" once the level has taken them.
            Assert.Equal(battle.levelInfo.limitSteps + 3, battle.player.leftSteps);
            Assert.Equal("", AY_Data.GetString("changeable", "slot_item"));
        }

        [Fact]
        public void LaterSpinsTakeAVideoOrThreeHundredCoinsAndTooFewCoinsOpenTheShop()
        {
            // 299 coins is one short of the 300 a paid spin costs.
            HomeScreen home = StartAt(7, 299);
            // Marking the free spin as spent makes the slot open SlotWatchDialog instead of the
            // machine.
            AY_Data.SetBool("eventrecorder", "slot_free_reward_got", true);
            LevelPlayDialog play = Assert.IsType<LevelPlayDialog>(Press(home, "Play", "LevelPlayDialog"));
            AY_DialogView offer = Press(play, "Slot", "SlotWatchDialog");

            // Purchase without enough coins opens the shop and leaves the coins as they were.
            Press(offer, "Purchase", "ShopDialog");
            Assert.Equal(299, GoodsManager.coinCount);
            Press(Dialog("ShopDialog"), "CloseDialog");

            Press(offer, "Watch", "SlotMachine");
            Assert.Null(Dialog("SlotWatchDialog"));
            Assert.Equal(299, GoodsManager.coinCount);
            // The prize written to slot_item must be one of the comma-separated ids in gameparams
            // slotLevel1_id.
            string[] items = AY_Data.GetString("gameparams", "slotLevel1_id").Split(',');
            Assert.Contains(AY_Data.GetString("changeable", "slot_item"), items);

            AY_ViewManager.main.CloseDialog("SlotMachine");
            GoodsManager.IncreaseCoin(1, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            // With 299 + 1 = 300 coins, Purchase goes straight to SlotMachine and spends all of
            // them.
            Press(Press(play, "Slot", "SlotWatchDialog"), "Purchase", "SlotMachine");
            Assert.Equal(0, GoodsManager.coinCount);
        }

        [Fact]
        public void ABoosterFromTheSlotIsOneFreeUseInTheLevel()
        {
            HomeScreen home = StartAt(7, 0);
            // Setting slot_item by hand stands for a shuffle booster won on the slot before the
            // level.
            AY_Data.SetString("changeable", "slot_item", "booster_shuffle");
            BattleScreen battle = Battle(home);
            Assert.Equal("booster_shuffle", ActiveChild(battle.slotBtn));
            string board = battle.levelInfo.Queue;

            // The handler is called by name with SendMessage, not through a press; the board queue
            // must change, the slot button must hide, and the booster_shuffle count stays 0
            // because this use never goes into the inventory.
            battle.SendMessage("OnBtnSlotSthClick");
            PlayerLoop.Seconds(3f);

            Assert.NotEqual(board, battle.levelInfo.Queue);
            Assert.False(battle.slotBtn.gameObject.activeSelf);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("booster_shuffle"));
        }

        [Fact]
        public void ABombForAVideoIsTakenOnceForTheLevelAndABombForCoinsNeedsItsPrice()
        {
            HomeScreen home = StartAt(7, 299);
            LevelPlayDialog play = Assert.IsType<LevelPlayDialog>(Press(home, "Play", "LevelPlayDialog"));
            BombWatchDialog offer = Assert.IsType<BombWatchDialog>(Press(play, "Bomb", "BombWatchDialog"));

            // Refill with 299 coins, one short of the price, opens the shop without charging.
            Press(offer, "Refill", "ShopDialog");
            Assert.Equal(299, GoodsManager.coinCount);
            Press(Dialog("ShopDialog"), "CloseDialog");

            // A second press while the video plays finds none ready and gives nothing more.
            offer.SendMessage("OnBtnWatchClick");
            offer.SendMessage("OnBtnWatchClick");
            PlayerLoop.Seconds(1.5f);

            Assert.Null(Dialog("BombWatchDialog"));
            // The video gives exactly one item_bomb_by_watch even after two presses, and the bomb
            // button shows its GOT_BY_WATCH icon.
            Assert.Equal(1, AY_ItemMgr.GetItemCount("item_bomb_by_watch"));
            Assert.Equal("GOT_BY_WATCH", ActiveChild(play.btnBomb));

            BattleScreen battle = Battle(home);
            // Starting the level moves the bomb out of the inventory (count 0) into the battle's
            // bomb counter ("1").
            Assert.Equal("1", battle.cherryBombText.text);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("item_bomb_by_watch"));
        }

        [Fact]
        public void ABombForCoinsIsBoughtWithExactlyItsPrice()
        {
            HomeScreen home = StartAt(7, 300);
            LevelPlayDialog play = Assert.IsType<LevelPlayDialog>(Press(home, "Play", "LevelPlayDialog"));
            Press(Press(play, "Bomb", "BombWatchDialog"), "Refill");

            // Exactly 300 coins is enough: no shop opens, the coins drop to 0 and the button shows
            // GOT_BY_PURCHASE.
            Assert.Null(Dialog("ShopDialog"));
            Assert.Equal(0, GoodsManager.coinCount);
            Assert.Equal("GOT_BY_PURCHASE", ActiveChild(play.btnBomb));
        }

        [Fact]
        public void TheWatchButtonIsOffWhileNoVideoIsReady()
        {
            HomeScreen home = StartAt(7, 0);
            LevelPlayDialog play = Assert.IsType<LevelPlayDialog>(Press(home, "Play", "LevelPlayDialog"));
            BombWatchDialog offer = Assert.IsType<BombWatchDialog>(Press(play, "Bomb", "BombWatchDialog"));
            Assert.True(offer.badNetBehaviour.targetButton.interactable);

            // Showing a reward video takes the ready one, so CheckNet, called by name, then finds
            // none and turns the button off.
            AdsManager.ShowRewardAds(AdsTag.inLevel, null);
            offer.SendMessage("CheckNet");
            Assert.False(offer.badNetBehaviour.targetButton.interactable);

            // After 1.5 seconds the button is on again without another CheckNet, so the dialog
            // checks video readiness by itself.
            PlayerLoop.Seconds(1.5f);
            Assert.True(offer.badNetBehaviour.targetButton.interactable);
        }

        [Fact]
        public void TheFirstThreeHintPressesOfferTheVideoInADialogThenItPlaysAtOnce()
        {
            BattleScreen battle = Battle(StartAt(7, 0));
            Press(battle, "RewardVideo", "RewardInLevelDialog");
            Press(Dialog("RewardInLevelDialog"), "Watch");

            Assert.Null(Dialog("RewardInLevelDialog"));
            // The first press counts in BttlScrnClickTimes and starts the cooldown of
            // RewardVideoCountTime.
            Assert.Equal(1, AdsManager.BttlScrnClickTimes);
            Assert.NotEqual("", battle.pressedStrText.text);
            Assert.True(battle.GetComponent<RewardVideoCountTime>().isCounting);

            // During the cooldown (on the wall clock) a press does nothing; after the third press
            // the video plays without the dialog.
            AdsManager.BttlScrnClickTimes = 3;
            // The text is cleared so that any later press that plays a video shows up as a
            // non-empty text.
            battle.pressedStrText.text = "";
            Press(battle, "RewardVideo");
            Assert.Equal("", battle.pressedStrText.text);
            // Moving nextAllowTime to now ends the cooldown; the 1.5 seconds give the component
            // time to notice.
            battle.GetComponent<RewardVideoCountTime>().nextAllowTime = DateTime.Now;
            PlayerLoop.Seconds(1.5f);
            Press(battle, "RewardVideo");
            Assert.Null(Dialog("RewardInLevelDialog"));
            Assert.NotEqual("", battle.pressedStrText.text);
        }

        private static string NextInterstitial()
        {
            // Gives "" while no interstitial has set a next time.
            return AY_Data.GetString("ads", "next_allow_insert_time", "");
        }

        // Whether an interstitial for tag is shown now, its interval passed.
        private static bool Shows(AdsTag tag)
        {
            // The interval is made to have passed one second ago; a shown interstitial writes a
            // new next time, so the saved string differs from before.
            AY_Data.SetString("ads", "next_allow_insert_time", DateTime.Now.AddSeconds(-1).ToString());
            string before = NextInterstitial();
            AdsManager.ShowInterstitialAds(tag);
            PlayerLoop.Frames(3);
            return NextInterstitial() != before;
        }

        [Fact]
        public void AFailedLevelShowsAnInterstitialThenTheIntervalHoldsTheNext()
        {
            StartAt(7, 0);
            // Opening RetryDialog for level 7 counts as a failed level and brings the first
            // interstitial within two seconds.
            AY_ViewManager.main.PopupDialogByDef("RetryDialog", "7");
            PlayerLoop.Seconds(2f);

            Assert.True(AdsManager.FirstAdsPoped);
            // The remaining wait falls between 55 and 60 seconds, so the interval just started and
            // lasts at most 60 seconds.
            Assert.InRange(AdsManager.AdsLeftIntersttWaitTime(), 55f, 60f);
            InterstitialStatus? status = null;
            AdsManager.ShowInterstitialAds(AdsTag.levelQuit, s => status = s);
            PlayerLoop.Frames(3);
            // A show inside the interval never calls its callback, so status stays null.
            Assert.Null(status);
        }

        [Fact]
        public void InterstitialsWaitForTheStartLevelAndNeverFollowTheGiftPackOrNoAds()
        {
            StartAt(5, 0);
            // At top level 5 no tag shows; at 6 levelComplete shows but levelFailed does not; at 7
            // levelQuit shows.
            Assert.False(Shows(AdsTag.levelComplete));
            PlayerArchiveDataMngr.Instance.TopLevel = 6;
            Assert.False(Shows(AdsTag.levelFailed));
            Assert.True(Shows(AdsTag.levelComplete));
            PlayerArchiveDataMngr.Instance.TopLevel = 7;
            Assert.True(Shows(AdsTag.levelQuit));

            // The saved is_removeads flag blocks interstitials, and so does a bought gift pack
            // after the flag is cleared.
            AY_Data.SetInt("sys", "is_removeads", 1);
            Assert.False(Shows(AdsTag.levelComplete));
            AY_Data.SetInt("sys", "is_removeads", 0);
            AY_Data.SetBool("eventrecorder", "HaveBuyGiftPack", true);
            Assert.False(Shows(AdsTag.levelComplete));
        }

        [Fact]
        public void ComingBackToTheAppShowsOneOnlyAfterAFirstInterstitial()
        {
            StartAt(7, 0);
            PlayerLoop.ApplicationFocus(true);
            PlayerLoop.Frames(3);
            // Regaining focus before any interstitial has been shown leaves the saved time at "".
            Assert.Equal("", NextInterstitial());

            Assert.True(Shows(AdsTag.levelComplete));
            AY_Data.SetString("ads", "next_allow_insert_time", DateTime.Now.AddSeconds(-1).ToString());
            string before = NextInterstitial();
            // After a first interstitial, regaining focus with the interval passed shows another
            // and changes the saved time.
            PlayerLoop.ApplicationFocus(true);
            PlayerLoop.Frames(3);
            Assert.NotEqual(before, NextInterstitial());
        }
    }
}
