namespace SYVORIX.UIFrame
{
    /// <summary>
    /// A view animation that plays named timelines. onUpdate carries the progress of the running
    /// timeline (0 to 1) and onComplete the name of the timeline that ended.
    /// </summary>
    public interface IAY_ViewAnim
    {
        OnEffectEvent onComplete { get; }
        OnEffectEvent onUpdate { get; }
        void Play(string animName);
    }
}
