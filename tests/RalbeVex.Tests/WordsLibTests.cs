/*
 * Checks WordsLibManager against the word list and game parameters: answer lookup with the
 * universal letter "*", the choice of box library from difficulty weights, the drawing of boxes,
 * the filling of left letters, and the sorted library as it is shipped. The constructor registers
 * the "gameparams" data category and then takes the shared Instance. The one test that changes a
 * parameter puts it back in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalbeVex.Public;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // The word list and the word box library (WordsLibManager) that a level's board is built from.
    public class WordsLibTests
    {
        private readonly WordsLibManager words;

        public WordsLibTests()
        {
            PlayerLoop.Reset();
            // Registers the "gameparams" data that the weights test reads and changes.
            AY_Data.AddResourceCategory("gameparams", "Data/gameparams");
            words = WordsLibManager.Instance;
        }

        [Fact]
        public void ABoxDrawnForALevelsDifficultyHoldsAnAnswerAndANonWordIsRefused()
        {
            WordsBoxType type = words.GetAWordsBoxLibByDifficulty(LevelDifficulty.e1);
            // Draws ten boxes from the library chosen for difficulty e1, with no left letters
            // given.
            List<string> boxes = words.GetWordsBoxFromLib(type, string.Empty, true, 10);

            Assert.Equal(10, boxes.Count);
            // At least one answer must be formed from the first box's letters, and it must be
            // accepted as an answer.
            string[] answers = WordsUtilities.GetWordsOfCombin(boxes[0], 3, 6, words.AllWords);
            Assert.NotEmpty(answers);
            Assert.True(words.IsThisAnAnswer(answers[0]));
            Assert.False(words.IsThisAnAnswer("QXZV"));
        }

        [Fact]
        public void TheUniversalLetterStandsForAnyLetter()
        {
            // "*" matches any single letter, so "HE*RT" and "*A*" are accepted, while no word fits
            // "QX*".
            Assert.True(words.IsThisAnAnswer("HE*RT"));
            Assert.True(words.IsThisAnAnswer("*A*"));
            Assert.False(words.IsThisAnAnswer("QX*"));
        }

        [Fact]
        public void TheSectionsWeightsPickTheLibraryAndNoSectionGivesL6()
        {
            string weights = AY_Data.GetString("gameparams", "diff_section1_Lib");
            // A weight of 1 on the first library and 0 on the others makes the choice certain: e2
            // gives eL4_LIB, and eNone always gives eL6_LIB.
            AY_Data.SetString("gameparams", "diff_section1_Lib", "1,0,0");
            try
            {
                Assert.Equal(WordsBoxType.eL4_LIB, words.GetAWordsBoxLibByDifficulty(LevelDifficulty.e2));
                Assert.Equal(WordsBoxType.eL6_LIB, words.GetAWordsBoxLibByDifficulty(LevelDifficulty.eNone));
            }
            finally
            {
                AY_Data.SetString("gameparams", "diff_section1_Lib", weights);
            }
        }

        [Fact]
        public void ABoxFoundForLeftLettersHoldsThemAndAUniversalLetterHoldsToNone()
        {
            // Every box found for "*AE" must hold A and E as often as given, and the universal
            // letter binds to no particular letter.
            List<string> boxes = words.GetWordsBoxFromLib(WordsBoxType.eL5_LIB, "*AE", false, 5);

            Assert.Equal(5, boxes.Count);
            Assert.All(boxes, box => Assert.True(WordsUtilities.IsWordContainsLettersWithSameNum(box, "AE")));
        }

        [Fact]
        public void LeftLettersAreFilledToABoxThatHoldsAWordAndIsNoneOfTheRecentBoxes()
        {
            // Three letters are added to "JQZ" so that the combined box yields at least one word.
            string added = words.GetLegalWordBoxLeftLetters("JQZ", null, new List<string>());
            Assert.Equal(3, added.Length);
            Assert.NotEmpty(WordsUtilities.GetWordsOfCombin("JQZ" + added, 3, 6, words.AllWords));

            List<string> recent = new List<string>();
            // The loop covers every letter except S, and each recent box is AEHRT plus that letter
            // in sorted order, so S is the only letter left to return.
            foreach (char c in "ABCDEFGHIJKLMNOPQRTUVWXYZ")
            {
                recent.Add(new string(("AEHRT" + c).OrderBy(l => l).ToArray()));
            }
            Assert.Equal("S", words.GetLegalWordBoxLeftLetters("AEHRT", null, recent));
        }

        [Fact]
        public void TheShippedLibraryIsTheOneBuiltFromTheWordList()
        {
            string shipped = Resources.Load<TextAsset>(WordsLibManager.SORTED_LIB_PATH).text;

            // Rebuilds the sorted library and writes it under Assets/Resources, then compares it
            // with the text loaded before the rebuild.
            words.GetAndSaveSortedLibWithAnswer();

            Assert.Equal(shipped, File.ReadAllText(Path.Combine(Application.dataPath, "Resources", WordsLibManager.SORTED_LIB_PATH + ".txt")));
        }
    }
}
