// Replacement for the DOTween tweening library used by the game: the ease, rotation mode and callback types.
namespace DG.Tweening
{
    /// <summary>
    /// The easing curves a tween can follow. Members keep their declaration order, since the game
    /// looks eases up by name and by index. Unset means the default (OutQuad for tweeners, Linear
    /// for sequences); INTERNAL_Custom means the AnimationCurve given to SetEase.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        INTERNAL_Custom
    }

    /// <summary>How DORotate and DOLocalRotate read their end value.</summary>
    public enum RotateMode
    {
        /// <summary>The end value is an absolute rotation, reached the shortest way (at most 180 degrees per axis).</summary>
        Fast,
        /// <summary>The end value is an absolute rotation, reached by turning through every degree in between, even past 360.</summary>
        FastBeyond360,
        /// <summary>The end value is added to the current rotation, around the world axes.</summary>
        WorldAxisAdd
    }

    public delegate void TweenCallback();
}
