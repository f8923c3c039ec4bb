/*
 * Base component with an empty UpdateDisplay that subclasses override to refresh what they show.
 */
using UnityEngine;

public class ITitleUpdater : MonoBehaviour {

    /// <summary>
    /// UIupdate时候调用
    /// </summary>
    public virtual void UpdateDisplay()
    {
    }
}
