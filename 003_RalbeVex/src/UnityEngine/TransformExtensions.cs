namespace UnityEngine
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Sets only x of the local position.
        /// </summary>
        public static void SetLocalPosX(this Transform transform, float x)
        {
            Vector3 pos = transform.localPosition;
            pos.x = x;
            transform.localPosition = pos;
        }

        /// <summary>
        /// Sets only y of the local position.
        /// </summary>
        public static void SetLocalPosY(this Transform transform, float y)
        {
            Vector3 pos = transform.localPosition;
            pos.y = y;
            transform.localPosition = pos;
        }
    }
}
