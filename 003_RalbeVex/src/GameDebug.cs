/*
 * Builds a readable call chain for the code that calls it by walking the current stack trace.
 * Frames are read from the caller outward and each name is prepended, so the result reads
 * outermost first.
 */
using UnityEngine;

using System.Diagnostics;

public class GameDebug : MonoBehaviour
{
    public static string GetStackTraceModelName()
    {
        StackTrace st = new StackTrace();
        StackFrame[] sfs = st.GetFrames();
        string unstackTraceMethods = "ResponseWrite,ResponseWriteError,";
        string trackResult = string.Empty;
        string tmpMethod = string.Empty;

        for (int i = 1; i < sfs.Length; i++)//ignore this method (0)
        {
            // Stops at the first frame that reports no IL offset (-1).
            if (sfs[i].GetILOffset() == -1)
                break;
            tmpMethod = sfs[i].GetMethod().Name;
            // Any method name that occurs as a substring of the comma list is left out of the
            // chain.
            if (unstackTraceMethods.Contains(tmpMethod)) continue;
            trackResult = tmpMethod + "()->" + trackResult;
        }

        st = null;
        sfs = null;
        tmpMethod = null;
        unstackTraceMethods = null;
        // For callers A called by B, the string "B()->A()->" becomes "B()->A()".
        return trackResult.TrimEnd(new char[] { '-', '>' });
    }
}
