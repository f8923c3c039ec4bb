using System.Collections;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// One open dialog in the view manager's list: its name, view, the modal overlay it holds (at
    /// most one group holds it), the effect it opened with, and its priority. isOpening and
    /// isClosing are set while its transition runs.
    /// </summary>
    class DialogGroup
    {
        public string key;
        public bool isModal;
        public ModalOverlay overlay;
        public AY_DialogView view;
        public Hashtable effectArgs;
        public DialogPriority priority;
        public int priorityTag;
        public bool isOpening;
        public bool isClosing;

        public DialogGroup(string key, bool isModal, ModalOverlay overlay, AY_DialogView view, Hashtable effectArgs,
            DialogPriority priority, int priorityTag)
        {
            this.key = key;
            this.isModal = isModal;
            this.overlay = overlay;
            this.view = view;
            this.effectArgs = effectArgs;
            this.priority = priority;
            this.priorityTag = priorityTag;
        }
    }
}
