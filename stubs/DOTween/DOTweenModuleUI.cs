// Replacement for the DOTween tweening library used by the game: the tween shortcuts on UI objects.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Each shortcut makes a tweener that starts playing by itself on the next frame; its target is the object it is called on.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerps.Linear));
        }

        /// <summary>Fades the alpha of the colour (images and texts alike).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, Lerps.Linear));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<Color>(target, () => target.color, v => target.color = v, endValue, duration, Lerps.Linear));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, Lerps.Linear));
        }

        /// <summary>Moves only the anchored x.</summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.anchoredPosition.x, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = v;
                target.anchoredPosition = p;
            }, endValue, duration, Lerps.Linear));
        }
    }
}
