using System.Reflection;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

namespace RalbeVex.Host
{
    /// <summary>
    /// The game's scene as Unity loads it: every object is made inactive with its serialized fields
    /// set, then the objects are activated in turn, which wakes them. The view root is a
    /// screen-sized canvas holding the AY_ViewManager tagged "viewroot" with its main panel, its
    /// effect settings and the loading mask prefab; beside it are the scene's managers, and last
    /// the GameApp object with its DataManager and MachineManager, whose Awake starts the game.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Builds the whole scene and wakes it; GameApp.Awake opens the home screen.
        /// </summary>
        public static GameApp Build()
        {
            // The random generator starts from a fixed seed, so the same commands play the same game.
            UnityEngine.Random.InitState(1);
            PrepareBoard();
            Canvas canvas = ViewRoot("HomeScreen").MainCanvas;

            GameObject managers = new GameObject("Managers");
            managers.SetActive(false);
            managers.AddComponent<AdsManager>();
            managers.AddComponent<TutorialManager>();
            CurveManager curves = managers.AddComponent<CurveManager>();
            foreach (FieldInfo f in typeof(CurveManager).GetFields())
            {
                if (f.FieldType == typeof(CurveFlyConfig))
                {
                    f.SetValue(curves, FlyConfig());
                }
            }
            managers.AddComponent<ParticlesMngr>().canvas = canvas;

            GameObject appObject = new GameObject("GameApp");
            appObject.SetActive(false);
            GameApp app = appObject.AddComponent<GameApp>();
            app.dataManger = appObject.AddComponent<DataManager>();
            app.dataManger.machnMngr = appObject.AddComponent<MachineManager>();

            canvas.gameObject.SetActive(true);
            managers.SetActive(true);
            appObject.SetActive(true);
            return app;
        }

        /// <summary>
        /// Builds the view root alone, wakes it and runs the manager's Init, which opens
        /// defaultViewName (none when empty).
        /// </summary>
        public static AY_ViewManager BuildViewRoot(string defaultViewName)
        {
            AY_ViewManager manager = ViewRoot(defaultViewName);
            manager.MainCanvas.gameObject.SetActive(true);
            manager.Init();
            return manager;
        }

        static AY_ViewManager ViewRoot(string defaultViewName)
        {
            GameObject canvasObject = new GameObject("Canvas");
            canvasObject.SetActive(false);
            RectTransform canvasRect = canvasObject.AddComponent<RectTransform>();
            canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            Canvas canvas = canvasObject.AddComponent<Canvas>();
            canvasObject.AddComponent<GraphicRaycaster>();
            // The canvas is drawn by the scene's camera, which maps the finger into the canvas.
            canvas.worldCamera = new GameObject("Main Camera").AddComponent<Camera>();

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
            Set(manager, "m_SettingsProvider", Resources.Load<TextAsset>("Data/viewsettings"));
            manager.m_MainPanel = panel;
            manager.explicitCacheScreens = "";
            manager.explicitCacheDialogs = "";
            manager.defaultViewName = defaultViewName;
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

        /// <summary>
        /// The board's cells were made in the editor by CellLayout's context-menu tool; it is run
        /// once on the loaded BattleScreen prefab, as the editor did, for the board of seven
        /// columns that BattleScreen's letter cells (up to "7|4" and "4|7") stand on.
        /// </summary>
        static void PrepareBoard()
        {
            BattleScreen battle = Resources.Load<GameObject>("Prefabs/Screens/BattleScreen").GetComponent<BattleScreen>();
            battle.cellLayout.halfLenth = 3;
            battle.cellLayout.InitCellBox();
        }

        /// <summary>
        /// A flight set in the inspector: straight curves from 0 to 1 over the configured times.
        /// </summary>
        static CurveFlyConfig FlyConfig()
        {
            CurveFlyConfig config = new CurveFlyConfig();
            foreach (FieldInfo f in typeof(CurveFlyConfig).GetFields())
            {
                if (f.FieldType == typeof(AnimationCurve))
                {
                    f.SetValue(config, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
                }
            }
            return config;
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
