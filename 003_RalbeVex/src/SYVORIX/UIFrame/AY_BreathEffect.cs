using DG.Tweening;
using UnityEngine;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 呼吸效果. One breath swells the object to 1.2 times its size and back within m_Duration
    /// seconds; a breath started during another begins again from the object's own size.
    /// </summary>
    public class AY_BreathEffect : MonoBehaviour
    {
        public float m_Duration = 0.6f;

        const float BREATH_SCALE = 1.2f;
        Vector3 baseScale;
        bool scaleTaken = false;

        public void StartOnceBreath()
        {
            if (!scaleTaken)
            {
                baseScale = transform.localScale;
                scaleTaken = true;
            }
            transform.DOKill();
            transform.localScale = baseScale;
            DOTween.Sequence()
                .Append(transform.DOScale(baseScale * BREATH_SCALE, m_Duration / 2))
                .Append(transform.DOScale(baseScale, m_Duration / 2));
        }
    }
}
