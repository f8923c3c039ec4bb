namespace SYVORIX.UIFrame
{
    /// <summary>
    /// A component that plays a named animation clip.
    /// </summary>
    public interface IAY_AnimClip
    {
        void Play(string animName);
    }
}
