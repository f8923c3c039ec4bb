using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 层级管理. Raises an object above its view by giving it a Canvas of its own sorted at the
    /// layer's order plus tag (Layers.DlgTutorial with tag 1 sorts at 401), and puts it back as it
    /// was. Only the first raise of an object is remembered, so BackToPreOrder always restores the
    /// state from before the object was first raised.
    /// </summary>
    public class LayerManager
    {
        class PreOrder
        {
            public bool hadCanvas;
            public bool overrideSorting;
            public int sortingOrder;
            public bool hadRaycaster;
            public bool raycasterEnabled;
        }

        Dictionary<Transform, PreOrder> preOrders = new Dictionary<Transform, PreOrder>();

        public void PopupToLayer(Transform trans, Layers layer, int tag = 0, bool needRaycast = false, bool raycastEnable = true)
        {
            Canvas canvas = trans.GetComponent<Canvas>();
            GraphicRaycaster raycaster = trans.GetComponent<GraphicRaycaster>();
            if (!preOrders.ContainsKey(trans))
            {
                PreOrder pre = new PreOrder();
                pre.hadCanvas = canvas != null;
                if (pre.hadCanvas)
                {
                    pre.overrideSorting = canvas.overrideSorting;
                    pre.sortingOrder = canvas.sortingOrder;
                }
                pre.hadRaycaster = raycaster != null;
                if (pre.hadRaycaster)
                {
                    pre.raycasterEnabled = raycaster.enabled;
                }
                preOrders[trans] = pre;
            }

            if (canvas == null)
            {
                canvas = trans.gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            canvas.sortingOrder = (int)layer + tag;

            // A raised object needs its own raycaster to take clicks above the views it covers.
            if (needRaycast)
            {
                if (raycaster == null)
                {
                    raycaster = trans.gameObject.AddComponent<GraphicRaycaster>();
                }
                raycaster.enabled = raycastEnable;
            }
        }

        public void BackToPreOrder(Transform trans)
        {
            PreOrder pre;
            if (trans == null || !preOrders.TryGetValue(trans, out pre))
            {
                return;
            }
            preOrders.Remove(trans);

            GraphicRaycaster raycaster = trans.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
            {
                if (pre.hadRaycaster)
                {
                    raycaster.enabled = pre.raycasterEnabled;
                }
                else
                {
                    Object.Destroy(raycaster);
                }
            }

            Canvas canvas = trans.GetComponent<Canvas>();
            if (canvas != null)
            {
                if (pre.hadCanvas)
                {
                    canvas.overrideSorting = pre.overrideSorting;
                    canvas.sortingOrder = pre.sortingOrder;
                }
                else
                {
                    Object.Destroy(canvas);
                }
            }
        }
    }
}
