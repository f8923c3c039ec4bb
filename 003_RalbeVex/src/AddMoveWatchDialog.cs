using SYVORIX.UIFrame;

/// <summary>
/// Shown after the add-move tutorial: tells that moves can be won by watching a video when a level
/// runs out of them. It only closes.
/// </summary>
public class AddMoveWatchDialog : AY_DialogView
{
    void OnBtnOKClick()
    {
        NormalClose();
    }
}
