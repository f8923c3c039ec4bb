namespace UnityEngine
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The component of type T on the object, added first if it has none.
        /// </summary>
        public static T GetAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// The object's CanvasGroup, added first if it has none.
        /// </summary>
        public static CanvasGroup GetCanvasGroup(this GameObject go)
        {
            return go.GetAddComponent<CanvasGroup>();
        }
    }
}
