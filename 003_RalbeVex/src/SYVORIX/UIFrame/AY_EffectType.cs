namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 视图切换效果. The names are read by AY_TransitionEffect: "Slide..." moves both views, the
    /// fades animate one view, and None makes no transition.
    /// </summary>
    public enum AY_EffectType
    {
        None,
        FadeIn,
        FadeOut,
        SlideToLeft,
        SlideToRight,
        SlideNone,
    }
}
