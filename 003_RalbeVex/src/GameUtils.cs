/*
 * Static helpers for running callbacks after a delay on the GameApp coroutine host, counting
 * calendar days between dates, and converting integers to and from a custom 32-symbol alphabet.
 * Both delay helpers need GameApp.Instance to exist when called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUtils {

    /// <summary>
    /// Digit alphabet: a character's index in this string is its digit value, so index 0 is the
    /// zero digit.
    /// </summary>
    private const string createPuzzleBase32Code = "6B4ALXQ8CJYSNPTEUD73GMK9F5RWHZIV";

    public GameUtils() {
		
	}

	/// <summary>
	/// 等待{frameCount}帧执行{fuc}。
	/// </summary>
	public static void WaitForFramesDo(int frameCount = 1, Action fuc = null){
		GameApp.Instance.StartCoroutine (ToWaitForFramesDo (frameCount, fuc));
	}

    /// <summary>
    /// 等待一定时间后执行函数
    /// </summary>
    public static void WaitForSecondsDo(float seconds = 1f, Action fuc = null)
    {
        GameApp.Instance.StartCoroutine(ToWaitForSecondsDo(seconds, fuc));
    }

    static IEnumerator ToWaitForSecondsDo(float seconds, Action fuc)
    {
        yield return new WaitForSeconds(seconds);
        if (fuc != null)
            fuc();
    }

    static IEnumerator ToWaitForFramesDo(int frameCount, Action fuc){
		// frameCount 1 yields once, so the callback runs on the next frame, and 0 or less runs it
		// on the current frame.
		while(frameCount-- > 0){
			yield return null;
		}
		if (fuc != null)
			fuc();
	}

	/// <summary>
	/// 计算两个日期之间的天数
	/// </summary>
	public static int DateDiff(DateTime dateStart, DateTime dateEnd){
		// Round-tripping through the short date string drops the time of day, so 23:00 to 01:00
		// the next day counts as 1.
		DateTime start = Convert.ToDateTime(dateStart.ToShortDateString());
		DateTime end   = Convert.ToDateTime(dateEnd.ToShortDateString());
		TimeSpan sp = end.Subtract(start);
		return sp.Days;
	}

    /// <summary>
    /// Zero and negatives both encode as the single zero digit. For example, 33 gives remainder 1
    /// and then 1, so the result is the index-1 symbol written twice.
    /// </summary>
    public static string Base10To32(int n)
    {
        if (n <= 0)
        {
            return createPuzzleBase32Code[0].ToString();
        }
        string result = string.Empty;
        int left = 0;
        while (n > 0)
        {
            left = n % 32;
            result = createPuzzleBase32Code[left] + result;
            n /= 32;
        }
        return result;
    }

    //返回-1表示解码出现异常
    public static int Base32To10(string n)
    {
        // Reads from the last character, multiplying the place value by 32 at each step. A zero
        // digit adds nothing, and any character outside the alphabet returns -1 at once.
        int result = 0;
        int cur = n.Length - 1;
        int currentPow = 1;
        int tmp = 0;
        while (cur >= 0)
        {
            tmp = createPuzzleBase32Code.IndexOf(n[cur]);
            if (tmp > 0)
            {
                result += tmp * currentPow;
            }
            else if (tmp < 0)
            {
                return -1;
            }
            currentPow *= 32;
            cur--;
        }
        return result;
    }
}
