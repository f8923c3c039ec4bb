// Replacement for the DOTween tweening library used by the game: the static entry point.
namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Makes an empty sequence; it does not play until PlayForward() is called.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }
}
