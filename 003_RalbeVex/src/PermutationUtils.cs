using System.Collections.Generic;
using UnityEngine;

public static class PermutationUtils
{
    /**
    * 组合算法
    * 
    * @param data
    *            原数组
    * @param n
    *            从原数组中取出元素的总个数
    * @param startIndex
    *            开始位置
    * @param m
    *            从buf数组开始位置取出的元素个数
    * @param arr
    *            存放结果的数组
    * @param arrIndex
    *            结果数组下标
    */
    private static void ComputeAllChoices(char[] data, int n, int startIndex, int m, char[] arr, int arrIndex, List<string> coll)
    {
        // With m == 0 the buffer arr is full, so the chosen letters are saved in index order.
        if (m == 0)
        {
            coll.Add(new string(arr));
        }
        else
        {
            // The upper bound i <= n - m leaves room for the m - 1 letters still to pick.
            for (int i = startIndex; i <= n - m; i++)
            {
                arr[arrIndex] = data[i];
                ComputeAllChoices(data, n, i + 1, m - 1, arr, arrIndex + 1, coll);
            }
        }
    }

    public static void ComputeCombin(char[] list, int selectedCount, List<string> coll)
    {
        // Clears coll, so earlier contents are lost.
        coll.Clear();
        char[] records = new char[selectedCount];
        ComputeAllChoices(list, list.Length, 0, selectedCount, records, 0, coll);
    }

    /// <summary>
    /// 全排列的方法（字符串） /// </summary>
    /// <param name="arry">字符串分割的字符数组</param> /// <param name="i">起始位置</param> /// <param name="n">结束位置</param>
    private static void Permute(char[] arry, int i, int n, List<string> coll)
    {
        if (i == n)
        {
            coll.Add(new string(arry));
        }
        else //不加else会多输出最初的那个数组
        {
            // The swap back after the recursion restores the array for the next j. Without it,
            // orderings would repeat or be missed.
            for (int j = i; j <= n; j++)
            {
                Swap(ref arry[i], ref arry[j]); Permute(arry, i + 1, n, coll);
                Swap(ref arry[i], ref arry[j]);
            }
        }
    }

    /// <summary>
    /// 交换方法///
    /// </summary>
    /// <param name="a">被交换的第一个数</param>
    /// <param name="b">被交换的第二个数</param>
    private static void Swap(ref char a, ref char b)
    {
        char temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// 打印结果 使用样列如下：
    /// char[] letters=new char[]{'a','b','c','d'};
    /// PermutationUtils.ComputeCombin(letters ,2,coll);
    /// for (int i=0;i<coll.Count;i++)
    /// {
    /// PermutationUtils. PermuteAll(coll[i].ToCharArray(),0,coll[i].Length-1,res);
    /// }
    /// </summary>
    public static void PermuteAll(char[] arry, int begin, int end, List<string> coll)
    {
        // Clears coll first. Sizes run from begin to end inclusive. Example: "abc" with 2 to 2
        // gives 3 pairs times 2 orderings, 6 strings.
        coll.Clear();
        for (int i = begin; i <= end; i++)
        {
            List<string> _Coll = new List<string>();
            PermutationUtils.ComputeCombin(arry, i, _Coll);
            for (int j = 0; j < _Coll.Count; j++)
            {
                PermutationUtils.Permute(_Coll[j].ToCharArray(), 0, _Coll[j].Length - 1, coll);
            }
        }
    }
}
