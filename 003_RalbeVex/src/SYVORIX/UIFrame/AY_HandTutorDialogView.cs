/*
 * A dialog view with an empty, overridable OnClickRightWord hook.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SYVORIX.UIFrame
{
    public class AY_HandTutorDialogView : AY_DialogView
    {
        public virtual void OnClickRightWord()
        {
        }
    }
}
