/*
 * Lists enum T's member names and looks them up by enum value or by position, or finds a name's
 * position. Undefined values and out-of-range positions give null, and unknown names give -1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;

public class ConstVariable<T> where T : struct
{
    List<string> constData;
    bool isInited = false;
    public ConstVariable()
    {
        constData = Enum.GetNames(typeof(T)).ToList();
    }
    public string this[T index]
    {
        get
        {
            if (Enum.IsDefined(typeof(T), index))
            {
                // The enum's numeric value is used as the list position, so names line up only
                // when the values run 0, 1, 2 without gaps.
                int key = (int)Enum.Parse(typeof(T), index.ToString());
                return constData[key];
            }
            return null;
        }
    }
    public int IndexOf(string value)
    {
        return Array.IndexOf(constData.ToArray(), value);
    }
    public string this[int index]
    {
        get
        {
            if (index >= 0 && index < constData.Count)
            {
                return constData[index];
            }
            return null;
        }
    }
    public int Length
    {
        get
        {
            return constData.Count;
        }
    }
}
