namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Sub-order inside a Layers value, passed as the tag of PopupToLayer: an object raised with
    /// EggActBtn draws above one raised to the same layer with Normal.
    /// </summary>
    public enum LayerLevel
    {
        Normal = 0,
        EggActBtn = 1,
    }
}
