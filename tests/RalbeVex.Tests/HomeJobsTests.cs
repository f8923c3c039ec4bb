/*
 * Starts the game through the host scene with a full restart for each test, presses home screen
 * buttons by their own messages, and checks dialogs, texts and archive values for the castle map,
 * castle collection, mail and the end of the game. StartAt from the base class sets the player's
 * top level before a second start. WinAndGoHome stands in for winning a level by writing what a
 * win leaves in the archive and going back to HomeScreen. It then runs 12 seconds of frames so the
 * return, and any dialog it opens, can finish.
 */
using System.Linq;
using RalbeVex.Public;
using SelbeRix.Mail;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // Castle map and collection, mail, the end of the game: from the home screen the
    // host builds, for a player who has reached a given level.
    public class HomeJobsTests : GameTest
    {
        public HomeJobsTests()
            : base("home")
        {
        }

        // What a win of the level leaves in the archive, and the way back home with its stars.
        private static void WinAndGoHome(int level)
        {
            // The won level is marked as the one whose castle part has not yet been shown, and the
            // top level moves one past it.
            PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eUnShownWholeCastleLevel.ToString(), level.ToString());
            PlayerArchiveDataMngr.Instance.TopLevel = level + 1;
            AY_ViewManager.main.GotoScreenForwardNone("HomeScreen", 3);
            PlayerLoop.Seconds(12f);
        }

        [Fact]
        public void TheCastleMapShowsEveryChapterScrolledToTheCurrentOneWithItsLocks()
        {
            HomeScreen home = StartAt(12, dailyRewardClaimed: false);
            CastlesMapDialog map = Assert.IsType<CastlesMapDialog>(Press(home, "Episode", "CastlesMapDialog"));

            // Only items bound to chapter data are kept; empty grid cells are dropped.
            CastleItemView[] items = map.GetComponentsInChildren<CastleItemView>().Where(v => v.data != null).ToArray();
            Assert.Equal(new[] { "CastleItem_0", "CastleItem_1", "CastleItem_2" }, items.Select(v => v.name));
            Assert.Equal(new[] { "Episode 1", "Episode 2", "Episode 3" }, items.Select(v => v.chapterTitleText.text));
            // Chapter 2 spans levels 11 to 20, so level 12 falls in it. The last chapter's item
            // draws no connecting line.
            Assert.Equal("Level 11-20", items[1].levelTitleTextUnlock.text);
            Assert.False(items[2].lineContainer.activeSelf);
            // Chapter 2 is under way at level 12: its first part's level is reached, the next not;
            // chapter 3 is locked.
            Assert.True(items[1].levelTitleTextUnlock.gameObject.activeSelf);
            Assert.Equal(new[] { true, true }, items[1].levelInfoItemViews.Take(2).Select(v => v.castleSmallImg.enabled));
            Assert.True(items[2].levelTitleTextLock.gameObject.activeSelf);
            Assert.False(items[2].levelInfoItemViews[0].castleSmallImg.enabled);
            RectTransform content = (RectTransform)items[1].transform.parent;
            // The content is scrolled so chapter 2 sits at the top. For example, an item at y −400
            // with a top padding of 20 gives a content y of 380.
            Assert.Equal(-((RectTransform)items[1].transform).anchoredPosition.y - map.m_GridView.padding.top, content.anchoredPosition.y);
        }

        [Fact]
        public void TheCastleMapStaysShutUpToLevelFive()
        {
            // At level 5 the Episode button opens no map and shows the castlePrompt text instead.
            HomeScreen home = StartAt(5, dailyRewardClaimed: false);
            Press(home, "Episode");
            Assert.Null(AY_ViewManager.main.GetDialog("CastlesMapDialog"));
            Assert.Equal(AY_Localization.GetViewText("HomeScreen", "castlePrompt"), home.prompt.text);
        }

        [Fact]
        public void FinishingAChaptersLastLevelBuildsTheCastleAndShowsItsCollectionOnce()
        {
            HomeScreen home = StartAt(20, dailyRewardClaimed: false);
            // Before the win at 20, part 4 of chapter 2 is marked built and part 5 is not.
            Assert.Equal("1", AY_Data.GetString("archives", "task_castle_02_04", "0"));
            Assert.Equal("0", AY_Data.GetString("archives", "task_castle_02_05", "0"));

            // Winning level 20 opens the collection for chapter 2, stores index 2, and marks part
            // 5.
            WinAndGoHome(20);
            home = Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
            CastleCollectDialog collect = Assert.IsType<CastleCollectDialog>(AY_ViewManager.main.GetDialog("CastleCollectDialog"));
            Assert.Equal(2, AY_Data.GetInt("apprecorder", "CastleCollectChapterIndex", 0));
            Assert.Equal("1", AY_Data.GetString("archives", "task_castle_02_05", "0"));
            Assert.NotEqual(0, collect.castleContainer.childCount);

            Press(collect, "Collect");
            PlayerLoop.Seconds(2f);
            Assert.Null(AY_ViewManager.main.GetDialog("CastleCollectDialog"));
            // Chapter 3 has no part yet: its building site stands at home.
            Assert.Equal("ConstructionPlant(Clone)", home.EpisodeBtn.GetChild(0).name);
            Assert.False(home.finishGameFirworks.activeSelf);

            // Going home again does not reopen the collection, so it is shown only once.
            AY_ViewManager.main.GotoScreenForwardNone("HomeScreen", 2);
            PlayerLoop.Seconds(12f);
            Assert.Null(AY_ViewManager.main.GetDialog("CastleCollectDialog"));
        }

        [Fact]
        public void MailShowsItsItemsGrantsThemOnceAndIsRead()
        {
            HomeScreen home = Start();
            Assert.True(home.MailBtn.activeSelf);

            MailDialog mail = Assert.IsType<MailDialog>(Press(home, "Mail", "MailDialog"));
            Assert.Equal("Thanks for playing! Here are some bombs to start with.", mail.infoText.text);
            Assert.Equal(new[] { "+ 2" }, mail.itemContainer.GetComponentsInChildren<ShopItemView>().Select(v => v.itemCount.text));
            // The bombs are granted as soon as the dialog opens, before OK is pressed.
            Assert.Equal(2, AY_ItemMgr.GetItemCount("booster_bomb"));
            Press(mail, "OK");
            PlayerLoop.Seconds(2f);
            Assert.False(home.MailBtn.activeSelf);

            // After a restart the mail stays read, and the count shows the bombs were not granted
            // a second time.
            home = StartAgain();
            Assert.False(home.MailBtn.activeSelf);
            Assert.Equal(2, AY_ItemMgr.GetItemCount("booster_bomb"));
        }

        [Fact]
        public void AfterTheLastLevelHomeShowsTheFinishedGameAndPlayOnlyTellsSo()
        {
            HomeScreen home = StartAt(30, dailyRewardClaimed: false);
            Assert.False(home.finishGameFirworks.activeSelf);

            // Level 30 is the last one. After its win and collection, home shows the fireworks and
            // level 30.
            WinAndGoHome(30);
            home = Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
            AY_DialogView collect = Assert.IsType<CastleCollectDialog>(AY_ViewManager.main.GetDialog("CastleCollectDialog"));
            Press(collect, "Collect");
            PlayerLoop.Seconds(2f);
            Assert.True(home.finishGameFirworks.activeSelf);
            Assert.Equal("30", home.levelText.text);

            // Play opens only the finished game prompt, never the level dialog, and OK leaves the
            // player on HomeScreen.
            AY_DialogView prompt = Press(home, "Play", "FinishGamePromptDialog");
            Assert.Null(AY_ViewManager.main.GetDialog("LevelPlayDialog"));
            Press(prompt, "OK");
            Assert.Null(AY_ViewManager.main.GetDialog("FinishGamePromptDialog"));
            Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
        }
    }
}
