/*
 * Word-puzzle helpers over letters and words. The dictionary searches pass a letter string through
 * PermutationUtils.PermuteAll, which yields every ordering of every subset whose size lies in the
 * given range, and keep the strings found in a supplied dictionary. GetWordsOfCombin returns all
 * distinct hits, and GetMaxCocaAnswerWordsOfCombin returns the best single hit. The remaining
 * methods count letters, find distinct letters, and remove duplicate words.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
public static class WordsUtilities {
    #region
    /// <summary>
    /// 判断一个单词是否包含特定字母
    /// </summary>
    /// <param name="targetWord"></param>
    /// <param name="letters"></param>
    /// <returns></returns>
    public static bool IsWordContainsLettersWithSameNum(string targetWord, string letters)
    {
        // A longer letters string can never fit, because each letter needs its own slot in
        // targetWord.
        if (letters.Length > targetWord.Length)
            return false;
        // Each matched letter is removed from heap, so a repeated letter must appear that often in
        // targetWord. Example: apple with pp gives true, but with ppp gives false because the
        // third p finds none left.
        List<char> heap = targetWord.ToCharArray().ToList();
        for (int i = 0; i < letters.Length; i++)
        {
            int index = heap.IndexOf(letters[i]);
            if (index < 0)
            {
                return false;
            }
            else
            {
                heap.RemoveAt(index);
            }
        }
        return true;

    }

    /// <summary>
    /// 获得一个组合中可以根据coca词库组合出的，所有的单词
    /// </summary>
    /// <param name="combinstr">组合</param>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <param name="dic">词库</param>
    /// <returns></returns>
    public static string[] GetWordsOfCombin(string combinstr, int begin, int end, Dictionary<string, float> dic)
    {
        List<string> targetList = new List<string>();
        List<string> coll = new List<string>();
        // coll holds every arrangement of every subset sized begin..end, with duplicates when
        // combinstr repeats letters. Example: tac with begin 3 and end 3 gives six orderings, and
        // cat and act survive only if dic contains them.
        PermutationUtils.PermuteAll(combinstr.ToCharArray(), begin, end, coll);
        int length = coll.Count;
        for (int i = 0; i < length; i++)
        {

            string str = coll[i];
            if (dic.ContainsKey(str) && !targetList.Contains(str))
            {
                targetList.Add(str);
            }
        }
        return targetList.ToArray();
    }

    /// <summary>
    /// Only strings of exactly length letters count. When cocaLimited is false, the first
    /// dictionary hit is returned. Otherwise the hit with the highest WordsLibManager.AllWords
    /// score wins.
    /// </summary>
    public static string GetMaxCocaAnswerWordsOfCombin(string combinstr, int length, Dictionary<string, float> dic, bool cocaLimited = true)
    {
        List<string> targetList = new List<string>();
        List<string> coll = new List<string>();
        // Both bounds are length, so only strings of exactly that size are generated.
        PermutationUtils.PermuteAll(combinstr.ToCharArray(), length, length, coll);
        int len = coll.Count;
        for (int i = 0; i < len; i++)
        {
            string str = coll[i];
            if (dic.ContainsKey(str))
            {
                if (!cocaLimited)
                {
                    return str;
                }
                if (!targetList.Contains(str))
                {
                    targetList.Add(str);
                }
            }
        }

        // Starting at -1 lets a word with score 0 be taken. Strict > keeps the earliest of equal
        // scores, and a best score not above 0, or no hit at all, yields string.Empty.
        float value = -1;
        int index = -1;
        for (int i = 0; i < targetList.Count; i++)
        {
            // Reads AllWords by indexer, so a word found in dic but missing from AllWords throws.
            if (WordsLibManager.Instance.AllWords[targetList[i]] > value)
            {
                value = WordsLibManager.Instance.AllWords[targetList[i]];
                index = i;
            }
        }
        if (index >= 0 && value > 0)
        {
            return targetList[index];
        }
        return string.Empty;
    }

    /// <summary>
    /// An empty dictionary gives 0. Example: counts {l:1, e:2, t:2} give 2.
    /// </summary>
    public static int GetMaxLetterRepeatNum(Dictionary<char, int> repeatInfo)
    {
        int result = 0;
        foreach (var item in repeatInfo)
        {
            if (item.Value > result)
            {
                result = item.Value;
            }
        }
        return result;
    }

    /// <summary>
    /// Counts how many letters occur at least twice, not the total number of repeats: {l:1, e:2,
    /// t:2} gives 2.
    /// </summary>
    public static int GetDifferentRepeatLetterNum(Dictionary<char, int> repeatInfo)
    {
        int result = 0;
        foreach (var item in repeatInfo)
        {
            if (item.Value > 1)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// 判断一个单词是否有重复字母
    /// </summary>
    /// <param name="word"></param>
    public static bool HasRepeatLetter(string word)
    {
        char[] letters = word.ToCharArray();
        bool isRepeted = false;
        for (int i = 0; i < letters.Length; i++)
        {
            for (int j = i + 1; j < letters.Length; j++)
            {
                if (letters[i] == letters[j])
                {
                    isRepeted = true;
                }
            }
        }
        return isRepeted;
    }
    /// <summary>
    /// 获得一个词汇中不同的字母
    /// </summary>
    /// <param name="word"></param>
    public static char[] GetNorepeatLetters(string word)
    {
        // Letters come back in the order they first appear: letter gives l, e, t, r.
        char[] letters = word.ToCharArray();
        List<char> target = new List<char>();
        for (int i = 0; i < letters.Length; i++)
        {
            if (!target.Contains(letters[i]))
            {
                target.Add(letters[i]);
            }
        }
        return target.ToArray();
    }
    /// <summary>
    /// 获得字母重复的信息 字母-次数
    /// </summary>
    /// <param name="word"></param>
    public static Dictionary<char, int> GetLetterRepeatInfo(string word)
    {
        // Keys are added in first-appearance order, and then each key is counted over the whole
        // word. Example: letter gives l 1, e 2, t 2, r 1.
        Dictionary<char, int> repeatInfo = new Dictionary<char, int>();
        char[] letters = word.ToCharArray();
        char[] norepeatLetters = GetNorepeatLetters(word);
        for (int i = 0; i < norepeatLetters.Length; i++)
        {
            repeatInfo.Add(norepeatLetters[i], 0);
        }
        for (int i = 0; i < norepeatLetters.Length; i++)
        {
            for (int j = 0; j < letters.Length; j++)
            {
                if (letters[j] == norepeatLetters[i])
                {
                    repeatInfo[norepeatLetters[i]]++;
                }
            }
        }
        return repeatInfo;
    }
    /// <summary>
    /// 移除一个数组中重复word
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public static List<string> RemoveRepeatWords(List<string> target)
    {
        // Keeps the first occurrence of each word in its original order, using case-sensitive
        // string equality.
        List<string> result = new List<string>();
        for (int i = 0; i < target.Count; i++)
        {
            if (!result.Contains(target[i]))
            {
                result.Add(target[i]);
            }
        }
        return result;
    }
    #endregion
}
