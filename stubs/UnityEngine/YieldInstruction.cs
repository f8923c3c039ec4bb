// Stand-in for the Unity engine: the base of the objects a coroutine may yield.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A yield that holds its coroutine while keepWaiting is true; checked once a frame.</summary>
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }
}
