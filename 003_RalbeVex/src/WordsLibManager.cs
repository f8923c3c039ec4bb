using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// 词库: the word list (each word in capitals with its frequency weight) and the word box library
/// built from it. A word box is the six board letters sorted; the library files each box under the
/// length of its longest answers (L4, L5 or L6).
/// </summary>
public class WordsLibManager
{
    public const string WORDS_PATH = "Data/words";//单词表: WORD,weight
    public const string SORTED_LIB_PATH = "Data/words_sorted_lib";//词盘库: type,box,answers

    /// <summary>
    /// Letters on the board, so letters in a box.
    /// </summary>
    public const int BOX_LENGTH = 6;

    /// <summary>
    /// Letters that make up a box beside its word, when the library is built and when a box is
    /// filled at random.
    /// </summary>
    private const string FILL_LETTERS = "EAIOSTRNLDU";

    /// <summary>
    /// Every word with its weight; a word is an answer when it is a key here.
    /// </summary>
    public Dictionary<string, float> AllWords;

    private Dictionary<WordsBoxType, List<string>> boxLibs;

    private static WordsLibManager instance;

    public static WordsLibManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WordsLibManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads both files once, when Instance is first used.
    /// </summary>
    private WordsLibManager()
    {
        AllWords = new Dictionary<string, float>();
        foreach (string line in ReadLines(WORDS_PATH))
        {
            string[] fields = line.Split(',');
            AllWords[fields[0]] = float.Parse(fields[1]);
        }
        boxLibs = NewLibs();
        foreach (string line in ReadLines(SORTED_LIB_PATH))
        {
            string[] fields = line.Split(',');
            boxLibs[(WordsBoxType)Enum.Parse(typeof(WordsBoxType), fields[0])].Add(fields[1]);
        }
    }

    /// <summary>
    /// The universal letter '*' stands for any letter.
    /// </summary>
    public bool IsThisAnAnswer(string word)
    {
        int index = word.IndexOf('*');
        if (index < 0)
        {
            return AllWords.ContainsKey(word);
        }
        for (char c = 'A'; c <= 'Z'; c++)
        {
            if (IsThisAnAnswer(word.Substring(0, index) + c + word.Substring(index + 1)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the library for a box by the difficulty's section: gameparams diff_section{i}_Lib
    /// gives the weights of L4, L5 and L6. Without a section or weights it is L6, the one that falls
    /// back to the others.
    /// </summary>
    public WordsBoxType GetAWordsBoxLibByDifficulty(LevelDifficulty difficulty)
    {
        float[] info = PersistentConfigData.GetDifficultySectionLibInfo(PersistentConfigData.GetDifficultySection(difficulty));
        if (info == null)
        {
            return WordsBoxType.eL6_LIB;
        }
        float value = UnityEngine.Random.Range(0f, info[0] + info[1] + info[2]);
        if (value < info[0])
        {
            return WordsBoxType.eL4_LIB;
        }
        if (value < info[0] + info[1])
        {
            return WordsBoxType.eL5_LIB;
        }
        return WordsBoxType.eL6_LIB;
    }

    /// <summary>
    /// Up to maxCount boxes of the library that hold every letter left on the board (a universal
    /// '*' holds to none), searched from a random place when random is set, else from the first.
    /// </summary>
    public List<string> GetWordsBoxFromLib(WordsBoxType type, string sortedLeft, bool random, int maxCount)
    {
        List<string> lib = boxLibs[type];
        List<string> result = new List<string>();
        string letters = sortedLeft.Replace("*", string.Empty);
        int start = random ? UnityEngine.Random.Range(0, lib.Count) : 0;
        for (int i = 0; i < lib.Count && result.Count < maxCount; i++)
        {
            string box = lib[(start + i) % lib.Count];
            if (WordsUtilities.IsWordContainsLettersWithSameNum(box, letters))
            {
                result.Add(box);
            }
        }
        return result;
    }

    /// <summary>
    /// The letters to add to sortedLeft to fill a box: from a random word of dic (AllWords when
    /// null) on, the first word that the box can hold gives the letters it lacks, and fill letters
    /// make up the rest, unless the box is one of boxQueue. With no such word all are fill letters.
    /// </summary>
    public string GetLegalWordBoxLeftLetters(string sortedLeft, Dictionary<string, float> dic, List<string> boxQueue)
    {
        List<string> words = (dic ?? AllWords).Keys.ToList();
        int needNum = BOX_LENGTH - sortedLeft.Length;
        int start = UnityEngine.Random.Range(0, words.Count);
        for (int i = 0; i < words.Count; i++)
        {
            List<char> left = sortedLeft.ToList();
            string added = string.Empty;
            foreach (char c in words[(start + i) % words.Count])
            {
                if (!left.Remove(c))
                {
                    added += c;
                }
            }
            if (added.Length > needNum)
            {
                continue;
            }
            added += RandomFillLetters(needNum - added.Length);
            if (!boxQueue.Contains(SortLetters(sortedLeft + added)))
            {
                return added;
            }
        }
        return RandomFillLetters(needNum);
    }

    /// <summary>
    /// 生成词库: builds the library from AllWords and writes it to Resources/Data. A word of six
    /// letters is a box of L6; one of five with a fill letter is a box of L5 when it holds no word
    /// of six; one of four with two fill letters is a box of L4 when it holds no longer word. The
    /// fill letters tried first move on with each word, and a box already filed is skipped. Each
    /// line is the type, the box and its answers of the type's length.
    /// </summary>
    public void GetAndSaveSortedLibWithAnswer()
    {
        List<string> words = AllWords.Keys.ToList();
        words.Sort(string.CompareOrdinal);
        boxLibs = NewLibs();
        HashSet<string> filed = new HashSet<string>();
        StringBuilder text = new StringBuilder();
        for (int length = BOX_LENGTH; length >= 4; length--)
        {
            WordsBoxType type = (WordsBoxType)(length - 4);
            List<string> fills = new List<string>();
            PermutationUtils.ComputeCombin(FILL_LETTERS.ToCharArray(), BOX_LENGTH - length, fills);
            int wordIndex = 0;
            foreach (string word in words.Where(w => w.Length == length))
            {
                for (int i = 0; i < fills.Count; i++)
                {
                    string box = SortLetters(word + fills[(wordIndex + i) % fills.Count]);
                    if (filed.Contains(box) || (length < BOX_LENGTH && WordsUtilities.GetWordsOfCombin(box, length + 1, BOX_LENGTH, AllWords).Length > 0))
                    {
                        continue;
                    }
                    filed.Add(box);
                    boxLibs[type].Add(box);
                    text.Append(type).Append(',').Append(box).Append(',');
                    text.Append(string.Join(",", WordsUtilities.GetWordsOfCombin(box, length, length, AllWords))).Append('\n');
                    break;
                }
                wordIndex++;
            }
        }
        File.WriteAllText(Path.Combine(Application.dataPath, "Resources/" + SORTED_LIB_PATH + ".txt"), text.ToString());
    }

    private static Dictionary<WordsBoxType, List<string>> NewLibs()
    {
        Dictionary<WordsBoxType, List<string>> libs = new Dictionary<WordsBoxType, List<string>>();
        foreach (WordsBoxType type in Enum.GetValues(typeof(WordsBoxType)))
        {
            libs[type] = new List<string>();
        }
        return libs;
    }

    private static string[] ReadLines(string path)
    {
        return Resources.Load<TextAsset>(path).text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    private static string SortLetters(string letters)
    {
        char[] chars = letters.ToCharArray();
        Array.Sort(chars);
        return new string(chars);
    }

    private static string RandomFillLetters(int count)
    {
        string letters = string.Empty;
        for (int i = 0; i < count; i++)
        {
            letters += FILL_LETTERS[UnityEngine.Random.Range(0, FILL_LETTERS.Length)];
        }
        return letters;
    }
}
