namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Ease of a view transition. AY_TransitionEffect matches these names against the DOTween Ease
    /// names, so each member is spelt as its Ease.
    /// </summary>
    public enum AY_EffectEase
    {
        Linear,
        InSine,
        OutSine,
    }
}
