using System.Collections;
using UnityEngine;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 模态遮罩. The layer the view manager puts right under the top modal dialog, so what lies
    /// below cannot be reached. One overlay is handed from dialog to dialog while modal dialogs stay
    /// open. Close ends it with its own effect, CloseNow at once.
    /// </summary>
    public class ModalOverlay : MonoBehaviour
    {
        protected AY_ViewManager viewManager;
        protected Hashtable def;

        public virtual void Init(AY_ViewManager viewManager, Hashtable def)
        {
            this.viewManager = viewManager;
            this.def = def;
        }

        public virtual void Close()
        {
            CloseNow();
        }

        public virtual void CloseNow()
        {
            Destroy(gameObject);
        }
    }
}
