using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// A plain dark layer that fades in when it is made and fades out on Close.
    /// </summary>
    public class SolidColorOverlay : ModalOverlay
    {
        const float FADE_TIME = 0.2f;

        public override void Init(AY_ViewManager viewManager, Hashtable def)
        {
            base.Init(viewManager, def);
            Image image = gameObject.GetAddComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0.7f);
            image.raycastTarget = true;
            gameObject.GetCanvasGroup().DOFade(0f, FADE_TIME).From();
        }

        public override void Close()
        {
            CanvasGroup group = gameObject.GetCanvasGroup();
            group.DOKill();
            group.DOFade(0f, FADE_TIME).OnComplete(CloseNow);
        }
    }
}
