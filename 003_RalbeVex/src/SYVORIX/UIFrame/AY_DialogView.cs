using System;
using UnityEngine.Events;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 对话框. A dialog run by AY_ViewManager. NormalClose raises onBeginClose and closes the dialog
    /// with the "dialogClose" effect; when the close has ended, onClose carries closeDetail, which
    /// the dialog sets to tell its opener how it was left (for example 1 retry, 2 back).
    /// </summary>
    public class AY_DialogView : AY_UIView
    {
        /// <summary>
        /// The values onAnimStateChanged carries for a dialog: OPEN when it starts to enter, OPENED
        /// when it is in, CLOSE when it starts to leave and FINISHED when it is gone.
        /// </summary>
        public const int ANIM_STATE_OPEN = 1;
        public const int ANIM_STATE_OPENED = 2;
        public const int ANIM_STATE_CLOSE = 3;
        public const int ANIM_STATE_FINISHED = 4;

        [NonSerialized] public DialogCloseEvent onBeginClose = new DialogCloseEvent();
        [NonSerialized] public DialogCloseEvent onClose = new DialogCloseEvent();

        protected int closeDetail = 0;

        public override void OnLoad(object args)
        {
            // A cached dialog opens again with no detail left from its last close.
            closeDetail = 0;
            base.OnLoad(args);
        }

        public override void OnExitEnd()
        {
            base.OnExitEnd();
            onClose.Invoke(closeDetail);
        }

        public override void OnUnload()
        {
            base.OnUnload();
            // Listeners belong to one opening; the view manager unloads the dialog after onClose.
            onBeginClose.RemoveAllListeners();
            onClose.RemoveAllListeners();
        }

        protected virtual void NormalClose()
        {
            onBeginClose.Invoke(ANIM_STATE_CLOSE);
            viewManager.CloseDialog(this, AY_Tween.Hash("name", DIALOG_CLOSE));
        }

        protected virtual void OnBtnCloseDialogClick()
        {
            NormalClose();
        }

        protected virtual void OnAndroidBackClick()
        {
            OnBtnCloseDialogClick();
        }

        public class DialogCloseEvent : UnityEvent<int>
        {
            // nothing to do
        }
    }
}
