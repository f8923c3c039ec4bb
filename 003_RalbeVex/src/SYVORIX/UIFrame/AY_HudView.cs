/*
 * A HUD view that, after base initialization, passes its rectTransform to
 * AY_ViewUtil.TransformCenterParent.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace SYVORIX.UIFrame
{
    public class AY_HudView : AY_UIView
    {
        public override void OnInit()
        {
            base.OnInit();
            AY_ViewUtil.TransformCenterParent(rectTransform);
        }
    }
}
