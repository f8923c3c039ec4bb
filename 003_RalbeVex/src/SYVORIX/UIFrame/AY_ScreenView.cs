/*
 * A UI view that passes its rectTransform to AY_ViewUtil.TransformFullParent after the base load
 * step.
 */
using UnityEngine;

namespace SYVORIX.UIFrame
{
    public class AY_ScreenView : AY_UIView
    {
        [SerializeField]
        bool m_AutoFitAdBanner = false;

        public override void OnLoad(object args)
        {
            base.OnLoad(args);
            // Called after base.OnLoad, so the base view's load step runs first.
            AY_ViewUtil.TransformFullParent(rectTransform);
        }
    }
}
