using DG.Tweening;
using UnityEngine;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Moves its object in the plane between two local positions: PlayForward from "from" to "to",
    /// PlayReverse back. A new play stops the one running.
    /// </summary>
    public class Tween2DPosition : MonoBehaviour
    {
        public Vector2 from;
        public Vector2 to;
        public float duration = 0.2f;

        public void PlayForward()
        {
            Play(from, to);
        }

        public void PlayReverse()
        {
            Play(to, from);
        }

        void Play(Vector2 start, Vector2 end)
        {
            transform.DOKill();
            float z = transform.localPosition.z;
            transform.localPosition = new Vector3(start.x, start.y, z);
            transform.DOLocalMove(new Vector3(end.x, end.y, z), duration);
        }
    }
}
