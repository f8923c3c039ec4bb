/*
 * Debug helpers that read the call stack to name methods and time code with Stopwatch, reporting
 * through Unity's error and warning logs. The instance timer holds one stopwatch per object,
 * started by StartStopwatch() and reported by EndStopwatch(). The static tagged timers live in one
 * shared dictionary keyed by an integer tag, so StartStopwatch(tag) must run before the stop,
 * pause or resume calls for that tag.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

public class AnalysisManager
{
	/// <summary>
	/// Frame 0 is this method itself, so the default 1 names its direct caller and larger indexes
	/// walk further up the stack.
	/// </summary>
	public static string WriteCurMethodName(int frameIndex = 1, bool writeLog = true)
	{
		StackTrace stackTrace = new StackTrace();
		StackFrame methodToCall = stackTrace.GetFrame(frameIndex);
		MethodBase method = methodToCall.GetMethod();
		if(writeLog) UnityEngine.Debug.LogErrorFormat ("{0}",method.Name);
		return method.Name;
	}

	public static void CallingSequence()
	{
		// Skipping one frame leaves this method out, so the first logged entry is its caller.
		StackTrace stackTrace = new StackTrace(1, true);
		for (int i = 0; i < stackTrace.FrameCount; i++)
		{
			StackFrame stackFrame = stackTrace.GetFrame(i);
			UnityEngine.Debug.LogErrorFormat("Method: {0}", stackFrame.GetMethod());
		}
	}

	static int nowFrameCount = 0;
	public static void WriteNowFrameCount()
	{
	}

	Stopwatch sw;
	public void StartStopwatch()
	{
		// A new Stopwatch is made on each start, so any unfinished timing on this instance is
		// discarded.
		sw = new Stopwatch();
		sw.Reset();
		sw.Start();
	}

	public void EndStopwatch()
	{
		sw.Stop();
		// Frame 2 skips GetCurMethodName and EndStopwatch, so the log names the method that called
		// EndStopwatch.
		UnityEngine.Debug.LogErrorFormat(GetCurMethodName(2) + " => use time = {0} ms .. ", sw.ElapsedMilliseconds);
	}

	public static string GetCurMethodName(int frameIndex)
	{
		StackTrace stackTrace = new StackTrace ();
		StackFrame methodToCall = stackTrace.GetFrame(frameIndex);
		MethodBase method = methodToCall.GetMethod();
		return method.Name;
	}

	#region for multi stopwatch

	/// <summary>
	/// Each tag keeps its stopwatch until StopStopwatch(tag, content) or ClearAll removes it.
	/// </summary>
	static Dictionary<int, Stopwatch> watchDic = new Dictionary<int, Stopwatch>();

	public static void StartStopwatch(int tag)
	{
		Stopwatch sw;
		// Starting a tag that already exists logs how long its last run took, then reuses the same
		// Stopwatch.
		if (watchDic.ContainsKey(tag))
		{
			sw = watchDic[tag];
            sw.Stop();
            UnityEngine.Debug.LogWarningFormat("StopWatch tag = {0} Has Started, last Use {1} ms. will Reset.", tag, sw.ElapsedMilliseconds);
		}
		else
		{
			watchDic[tag] = sw = new Stopwatch();
		}
		sw.Reset();
		sw.Start();
	}

	public static void StopStopwatch(int tag)
	{
		if (!watchDic.ContainsKey(tag))
		{
            UnityEngine.Debug.LogError("StopWatch tag = " + tag + " Not Exists");
            return;
		}
		Stopwatch sw = watchDic[tag];
		sw.Stop();
		// Unlike the two-argument overload, this keeps the tag's entry, so the tag can be started
		// again without a new dictionary entry.
		UnityEngine.Debug.LogErrorFormat(GetCurMethodName(2) + " => use time = {0} ms .. ", sw.ElapsedMilliseconds);
	}

	public static void StopStopwatch(int tag, string content)
	{
		if(PauseStopwatch(tag, content)) 
            watchDic.Remove(tag);
	}

    /// <summary>
    /// Stops the tag's watch and logs its elapsed time under the content label; returns false only
    /// when the tag was never started.
    /// </summary>
    private static bool PauseStopwatch(int tag, string content, bool isresume=false)
    {
        if (!watchDic.ContainsKey(tag))
        {
            UnityEngine.Debug.LogError("StopWatch tag = " + tag + " Not Exists! Can't " + (isresume ? "Resume" : "Start") + ".");
            return false;
        }
        Stopwatch sw = watchDic[tag];
        sw.Stop();
        UnityEngine.Debug.LogErrorFormat("Watch " + tag + "==>" + content + " => use time = {0} ms .. ", sw.ElapsedMilliseconds);
        return true;
    }

    public static void ResumeStopwatch(int tag, string content)
    {
        if (PauseStopwatch(tag, content, true))
        {
            // Reset then Start makes each resume a new lap from zero, so each log shows time since
            // the previous pause or resume.
            watchDic[tag].Reset();
            watchDic[tag].Start();
        }
    }

	public static void ClearAll()
	{
		watchDic.Clear();
	}

	#endregion
}
