using System;
using System.IO;
using System.Linq;
using RalbeVex.Public;
using SelbeRix.Analytics.GTA;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // The levels, chapters and chests (LevelsDataMngr over Data/levels).
    public class LevelsDataTests : IDisposable
    {
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-levels-" + Guid.NewGuid().ToString("N"));
        private readonly LevelsDataMngr levels;
        private readonly PlayerArchiveDataMngr player;

        public LevelsDataTests()
        {
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            // As GameApp.Awake sets it up: received items are logged through it.
            GameApp.gtaService = new GTAService();
            levels = LevelsDataMngr.Instance;
            player = PlayerArchiveDataMngr.Instance;
            AY_Data.SetInt("apprecorder", "LevelChestTopId", 1);
            AY_Data.SetInt("apprecorder", "StarChestTopId", 1);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        [Fact]
        public void EveryLevelLoadsInItsChapterWithABoxThatHasAnswers()
        {
            Assert.Equal(30, levels.levelsDic.Count);
            Assert.Equal(30, levels.maxLevel);
            Assert.Equal(new[] { 1, 11, 21 }, levels.chapterInfoDic.Values.Select(c => c.StartLevel));
            for (int level = 1; level <= levels.maxLevel; level++)
            {
                LevelInfo info = levels.GetClonedLevelInfo(level);
                Assert.Equal(levels.GetLevelChapterInfo(level).namedID, info.chapterID);
                Assert.Equal(6, info.LetterCount);
                Assert.NotEmpty(WordsUtilities.GetWordsOfCombin(info.Queue, 3, 6, WordsLibManager.Instance.AllWords));
            }
            foreach (ChapterInfo chapter in levels.chapterInfoDic.Values)
            {
                Assert.NotNull(levels.GetChapterBuildingPrefab(chapter.EndLevel));
                Assert.NotNull(levels.GetChapterPreviewPrefabByChapter(chapter.index));
            }

            // The battle lowers the difficulty and changes the box of its copy only.
            LevelInfo copy = levels.GetClonedLevelInfo(5);
            copy.difficulty = LevelDifficulty.e1;
            copy.Queue = "ZZZZZZ";
            Assert.Equal(LevelDifficulty.e2, levels.levelsDic[5].difficulty);
            Assert.Equal("AERSTW", levels.levelsDic[5].Queue);
        }

        [Fact]
        public void ALevelChestOpensAtItsLevelAndGivesItsItemsOnce()
        {
            LevelChestInfo first = levels.LevelChestInfoList[0];
            player.TopLevel = first.recheadLevel - 1;
            int coins = AY_ItemMgr.GetItemCount("item_coin");

            LevelChestInfo info;
            Assert.False(levels.CanOpenChest(ChestType.LevelChest, out info));
            Assert.Same(first, info);
            levels.ChestLevelUp(ChestType.LevelChest);
            Assert.Equal(coins, AY_ItemMgr.GetItemCount("item_coin"));

            player.TopLevel = first.recheadLevel;
            var counts = first.itemInfoList.ToDictionary(i => i.itemType, i => AY_ItemMgr.GetItemCount(i.itemType));
            Assert.True(levels.CanOpenChest(ChestType.LevelChest));
            levels.ChestLevelUp(ChestType.LevelChest);
            levels.ChestLevelUp(ChestType.LevelChest);

            foreach (ItemInfo item in first.itemInfoList)
            {
                Assert.Equal(counts[item.itemType] + item.itemCount, AY_ItemMgr.GetItemCount(item.itemType));
            }
            Assert.Equal(2, AY_Data.GetInt("apprecorder", "LevelChestTopId"));
            Assert.Equal(levels.LevelChestInfoList[1].recheadLevel, levels.GetLevelChestNextReachedLevel());
        }

        [Fact]
        public void StarChestsCountTheStarsOfTheirGroup()
        {
            // The first two star chests open at 10 and 25 stars.
            player.StarCount = 9;
            int now, need;
            levels.GetNeedStarCount(out now, out need);
            Assert.Equal(new[] { 9, 10 }, new[] { now, need });
            Assert.False(levels.CanOpenChest(ChestType.StarChest));
            Assert.True(levels.GapTwoLevels(8, 11));
            Assert.False(levels.GapTwoLevels(10, 12));

            player.StarCount = 12;
            levels.ChestLevelUp(ChestType.StarChest);
            levels.GetNeedStarCount(out now, out need);
            Assert.Equal(new[] { 2, 15 }, new[] { now, need });
            Assert.True(levels.IsStarChestOpenReachedLevel(25, false));
            Assert.False(levels.IsStarChestOpenReachedLevel(26, false));
            Assert.True(levels.IsStarChestOpenReachedLevel(26, true));

            // Once every star chest is open none can open, and the bar stays on the last one.
            AY_Data.SetInt("apprecorder", "StarChestTopId", levels.StarChestInfoList.Count + 1);
            player.StarCount = 500;
            LevelChestInfo info;
            Assert.False(levels.CanOpenChest(ChestType.StarChest, out info));
            Assert.Null(info);
            levels.GetNeedStarCount(out now, out need);
            Assert.Equal(now, need);
        }
    }
}
