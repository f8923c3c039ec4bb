/*
 * Checks the loaded levels as a whole. It covers the level and chapter counts, a six-letter box
 * per level that makes at least one listed word, each chapter's prefabs, and that edits to a
 * handed-out level info do not reach the stored one.
 */
using System;
using System.IO;
using System.Linq;
using RalbeVex.Public;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // The levels and chapters (LevelsDataMngr over Data/levels).
    public class LevelsDataTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance gives each test its own data directory.
        /// </summary>
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-levels-" + Guid.NewGuid().ToString("N"));
        private readonly LevelsDataMngr levels;

        public LevelsDataTests()
        {
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            levels = LevelsDataMngr.Instance;
        }

        public void Dispose()
        {
            // Clearing the variable and deleting the directory leave nothing behind for the next
            // test.
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        [Fact]
        public void EveryLevelLoadsInItsChapterWithABoxThatHasAnswers()
        {
            // Thirty levels with chapters starting at 1, 11 and 21 make ten levels to a chapter.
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
    }
}
