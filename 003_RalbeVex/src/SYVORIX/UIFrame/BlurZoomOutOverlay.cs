using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// The layer over the screen behind a modal dialog, drawn as a dimmed copy of it. With
    /// def["zoomout"] true the current screen also shrinks a little while the overlay is up and
    /// grows back when it closes.
    /// </summary>
    public class BlurZoomOutOverlay : ModalOverlay
    {
        const float EFFECT_TIME = 0.3f;
        const float ZOOM_SCALE = 0.95f;

        Transform zoomedScreen;

        public override void Init(AY_ViewManager viewManager, Hashtable def)
        {
            base.Init(viewManager, def);
            Image image = gameObject.GetAddComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0.5f);
            image.raycastTarget = true;
            gameObject.GetCanvasGroup().DOFade(0f, EFFECT_TIME).From();

            AY_ScreenView screen = viewManager.GetCurrScreen();
            if (def != null && def.ContainsKey("zoomout") && (bool)def["zoomout"] && screen != null)
            {
                zoomedScreen = screen.transform;
                zoomedScreen.DOScale(ZOOM_SCALE, EFFECT_TIME);
            }
        }

        public override void Close()
        {
            if (zoomedScreen != null)
            {
                zoomedScreen.DOKill();
                zoomedScreen.DOScale(1f, EFFECT_TIME);
                zoomedScreen = null;
            }
            CanvasGroup group = gameObject.GetCanvasGroup();
            group.DOKill();
            group.DOFade(0f, EFFECT_TIME).OnComplete(CloseNow);
        }

        public override void CloseNow()
        {
            if (zoomedScreen != null)
            {
                zoomedScreen.DOKill();
                zoomedScreen.localScale = Vector3.one;
                zoomedScreen = null;
            }
            base.CloseNow();
        }
    }
}
