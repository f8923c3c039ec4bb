// Replacement for the DOTween tweening library used by the game: the tween shortcuts on transforms and materials.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Each shortcut makes a tweener that starts playing by itself on the next frame; its target is the object it is called on.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Moves the world position.</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, endValue, duration, Lerps.Linear));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerps.Linear));
        }

        /// <summary>Moves only the local x; the other coordinates keep whatever they have meanwhile.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, duration, Lerps.Linear));
        }

        /// <summary>Moves only the local y; the other coordinates keep whatever they have meanwhile.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, duration, Lerps.Linear));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerps.Linear));
        }

        /// <summary>Scales all three axes to the same value.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Rotates the world rotation, given as euler angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd)
            {
                return TweenFactory.Start(new AddRotationTweener(target, endValue, duration));
            }
            return TweenFactory.Start(new ValueTweener<Vector3>(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, AngleLerp(mode)));
        }

        /// <summary>Rotates the local rotation, given as euler angles; WorldAxisAdd turns around the world axes as DORotate does.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd)
            {
                return TweenFactory.Start(new AddRotationTweener(target, endValue, duration));
            }
            return TweenFactory.Start(new ValueTweener<Vector3>(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, AngleLerp(mode)));
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return TweenFactory.Start(new ValueTweener<Color>(target, () => target.color, v => target.color = v, endValue, duration, Lerps.Linear));
        }

        /// <summary>Tweens a float property of the material's shader.</summary>
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return TweenFactory.Start(new ValueTweener<float>(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, Lerps.Linear));
        }

        /// <summary>Kills the playing tweens made on this component (with complete true, sends them to their end first); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }

        private static System.Func<Vector3, Vector3, float, Vector3> AngleLerp(RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return Lerps.Linear;
            }
            return Lerps.ShortestAngles;
        }
    }

    internal static class TweenFactory
    {
        /// <summary>Sets a new tweener playing; it advances from the next frame.</summary>
        internal static Tweener Start(Tweener t)
        {
            t.Play();
            return t;
        }
    }
}
