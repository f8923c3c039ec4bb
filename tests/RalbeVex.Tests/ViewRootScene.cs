using System.Reflection;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

namespace RalbeVex.Tests
{
    /// <summary>
    /// Builds the UI root of the game's scene as the scene holds it: a screen-sized canvas, under it
    /// the AY_ViewManager tagged "viewroot" with its main panel, its serialized fields set as Unity
    /// would deserialize them, and the loading mask prefab; then runs the manager's Init, which opens
    /// defaultViewName.
    /// </summary>
    public static class ViewRootScene
    {
        public static AY_ViewManager Build(string defaultViewName = "HomeScreen")
        {
            GameObject canvasObject = new GameObject("Canvas");
            RectTransform canvasRect = canvasObject.AddComponent<RectTransform>();
            canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            Canvas canvas = canvasObject.AddComponent<Canvas>();
            canvasObject.AddComponent<GraphicRaycaster>();

            GameObject root = new GameObject("ViewManager");
            root.tag = "viewroot";
            RectTransform rootRect = root.AddComponent<RectTransform>();
            rootRect.SetParent(canvasRect, false);
            rootRect.TransformFullParent();
            RectTransform panel = new GameObject("MainPanel").AddComponent<RectTransform>();
            panel.SetParent(rootRect, false);
            panel.TransformFullParent();

            AY_ViewManager manager = root.AddComponent<AY_ViewManager>();
            Set(manager, "prefabs", new GameObject[0]);
            Set(manager, "m_MainCanvas", canvas);
            Set(manager, "loadingPrefab", LoadingMaskPrefab());
            manager.m_MainPanel = panel;
            manager.explicitCacheScreens = "";
            manager.explicitCacheDialogs = "";
            manager.defaultViewName = defaultViewName;
            manager.Init();
            return manager;
        }

        /// <summary>
        /// The scene's loading mask prefab: a LoadingMask with its image, logo and loading text.
        /// </summary>
        static GameObject LoadingMaskPrefab()
        {
            GameObject prefab = new GameObject("LoadingMask");
            prefab.AddComponent<RectTransform>();
            prefab.SetActive(false);
            LoadingMask mask = prefab.AddComponent<LoadingMask>();
            mask.img = Child(prefab, "img").AddComponent<Image>();
            mask.logo = Child(prefab, "logo");
            mask.loadingTex = Child(prefab, "loadingTex");
            return prefab;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.AddComponent<RectTransform>().SetParent(parent.transform, false);
            return child;
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
