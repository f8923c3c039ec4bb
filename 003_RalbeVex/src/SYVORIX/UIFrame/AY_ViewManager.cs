/*
 * Runs a layered Unity UI: one current screen that transitions replace, a stack of dialogs ordered
 * by priority and sharing one modal overlay, a list of HUD views, message views shown one at a
 * time, and a loading hud and mask. Init must run before any view is opened, because it reads
 * effect settings from a JSON text asset, builds the layer objects, preloads the explicitly cached
 * views and enters the default screen. Every open goes through AddViewToLayer, which reuses a
 * cached instance or creates one, and every close goes through CloseView, which destroys the view
 * or parks it inactive under the hidden cache layer. Effect arguments are hashtables, given
 * directly or resolved by name from the predefined effect table. When an effect animates, the
 * view's onLoadUpdated event starts the transition, and input stays disabled until no screen
 * transition or dialog open or close is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using SimpleJSON;
using RalbeVex.Public;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Derives from AY_View, so the unqualified SetDisable, SetEnable and interactable used below
    /// are the manager's own inherited members; they gate input for the whole UI while transitions
    /// run.
    /// </summary>
    public class AY_ViewManager : AY_View
    {
        /// <summary>
        /// Filled lazily by the main getter and then kept, so the tag search runs only until a
        /// match is found.
        /// </summary>
        static AY_ViewManager _main = null;

        /// <summary>
        /// Searched by GameObject name in FindPrefabInPrePrabsArr; null slots are skipped and the
        /// first matching name wins.
        /// </summary>
        [SerializeField]
        private GameObject[] prefabs;
        /// <summary>
        /// Comma-separated view names with empty entries dropped, so "HomeScreen,,ShopScreen"
        /// yields two names. These screens are created at Init and, when immediatelyDestroy is set,
        /// are cached on close instead of destroyed.
        /// </summary>
        public string explicitCacheScreens;
        /// <summary>
        /// Built by PreloadCacheViews from the string above and read by IsExplicitCache.
        /// </summary>
        private List<String> explicitCacheScreenList;

        /// <summary>
        /// Same comma-separated format as explicitCacheScreens, applied to dialogs.
        /// </summary>
        public string explicitCacheDialogs;
        private List<String> explicitCacheDialogList;

        /// <summary>
        /// Comma-separated HUD names whose interactable flag is turned off while any dialog is
        /// open; SetDisableHudsInteractable matches these against each HUD's GameObject name, not
        /// its viewName.
        /// </summary>
        [SerializeField]
        private string m_PopupDisableHuds = "BannerHud";
        private List<String> popupDisableHudList;

        /// <summary>
        /// Keyed by the view type's name, a dash and the view name, e.g. "Dialog-Shop". Nothing
        /// here removes an entry, so every later open of the same key reuses the stored instance.
        /// </summary>
        private Dictionary<string, AY_View> cacheViews = new Dictionary<string, AY_View>();

        /// <summary>
        /// An extra key and value that GetPredefineEffect copies into the effect hashtable as
        /// strings.
        /// </summary>
        [Serializable]
        public class EffectVarItem
        {
            public string key;
            public string value;
        }

        /// <summary>
        /// One named effect in m_PredefineEffect; GetPredefineEffectDef matches the name exactly,
        /// including case.
        /// </summary>
        [Serializable]
        public class EffectDef
        {
            public string name;
            public AY_EffectType type = AY_EffectType.None;
            public AnimationCurve curve = null;

            public float duration = 0.3f;

            public AY_EffectEase ease = AY_EffectEase.Linear;

            public EffectVarItem[] vars = new EffectVarItem[0];

            /// <summary>
            /// Leaves curve null and vars empty; only the inspector or later assignment sets them.
            /// </summary>
            public EffectDef(string name, AY_EffectType type = AY_EffectType.None, float duration = 0.3f,
                AY_EffectEase ease = AY_EffectEase.Linear)
            {
                this.name = name;
                this.type = type;
                this.duration = duration;
                this.ease = ease;
            }
        }

        [SerializeField]
        private Canvas m_MainCanvas;

        [SerializeField]
        private ModalOverlayDef m_ModalOverlayDef = new ModalOverlayDef();

        /// <summary>
        /// Number of frames OnNextScreenViewLoadUpdated waits, after calling OnEnterBegin, before
        /// the screen transition starts.
        /// </summary>
        [SerializeField]
        [Range(1, 60)]
        private int m_EffectPrepareFrame = 5;

        /// <summary>
        /// Parent of every layer except the message layer, which InitLayer puts under m_MainCanvas
        /// instead.
        /// </summary>
        [SerializeField]
        public RectTransform m_MainPanel;
        /// <summary>
        /// The cache layer is set inactive in InitLayer, so any view parked under it is hidden
        /// without being destroyed.
        /// </summary>
        GameObject cacheLayer;
        GameObject screenLayer;
        GameObject dialogLayer;
        GameObject hudLayer;
        GameObject loadingLayer;
        GameObject msgLayer;
        /// <summary>
        /// Captured when the manager is constructed; all the Event region methods forward to this
        /// one instance.
        /// </summary>
        RalbeVex.Public.AY_EventDispatcher dispatcher = RalbeVex.Public.AY_EventDispatcher.Instance;

        public AY_ViewManager()
            : base()
        {
        }

        // This is for Global Viewmanager
        public static AY_ViewManager main
        {
            // Looks through every AY_ViewManager that FindObjectsOfType returns and takes the
            // first whose tag, lowercased, is "viewroot". If none matches, null is returned and
            // the search runs again on the next access.
            get
            {
                if (_main == null)
                {
                    var all = FindObjectsOfType<AY_ViewManager>();
                    for (int i = 0; i < all.Length; i++)
                    {
                        if (all[i].tag.ToLower() == "viewroot")
                        {
                            _main = all[i];
                            break;
                        }
                    }
                }
                return _main;
            }
        }

        #region Property

        public Canvas MainCanvas
        {
            get
            {
                return m_MainCanvas;
            }
        }

        public ModalOverlayDef modalOverlayDef
        {
            get
            {
                return m_ModalOverlayDef;
            }
        }

        /// <summary>
        /// Defaults to true, so every CloseView ends with Resources.UnloadUnusedAssets unless a
        /// caller turns it off.
        /// </summary>
        bool _unloadAssetsOnViewClosed = true;

        public bool unloadAssetsOnViewClosed
        {
            get
            {
                return _unloadAssetsOnViewClosed;
            }
            set
            {
                _unloadAssetsOnViewClosed = value;
            }
        }
        #endregion

        /// <summary>
        /// Default named effects, found by name through GetPredefineEffect; AddPredefineEffect and
        /// the inspector can add entries. Every GotoScreenForward call, for example, resolves
        /// "screenForward" here to SlideToLeft over 0.5 seconds with InSine.
        /// </summary>
        [SerializeField]
        public EffectDef[] m_PredefineEffect = new EffectDef[]
        {
            new EffectDef("screenForward",AY_EffectType.SlideToLeft,0.5f,AY_EffectEase.InSine),
            new EffectDef("screenBack",AY_EffectType.SlideToRight,0.5f,AY_EffectEase.InSine),
            new EffectDef("dialogOpen",AY_EffectType.FadeIn,0.4f,AY_EffectEase.OutSine),
            new EffectDef("dialogClose",AY_EffectType.FadeOut,0.4f,AY_EffectEase.InSine),
            new EffectDef("hudOpen",AY_EffectType.FadeIn,0.4f,AY_EffectEase.OutSine),
            new EffectDef("hudClose",AY_EffectType.FadeOut,0.4f,AY_EffectEase.InSine),
            new EffectDef("subViewOpen",AY_EffectType.FadeIn,0.3f,AY_EffectEase.OutSine),
            new EffectDef("subViewClose",AY_EffectType.FadeOut,0.3f,AY_EffectEase.InSine),
            new EffectDef("screenForwardNone",AY_EffectType.SlideNone,0.5f,AY_EffectEase.InSine)
        };

        /// <summary>
        /// Linear search that returns the first entry with that exact name, or null when there is
        /// none.
        /// </summary>
        private EffectDef GetPredefineEffectDef(string name)
        {
            EffectDef eff = null;
            for (int i = 0; i < m_PredefineEffect.Length; i++)
            {
                if (m_PredefineEffect[i].name == name)
                {
                    eff = m_PredefineEffect[i];
                    break;
                }
            }
            return eff;
        }

        /// <summary>
        /// Rebuilds the array with the new definition last. Duplicate names are accepted, but
        /// GetPredefineEffectDef returns the earliest match, so an appended duplicate never wins.
        /// </summary>
        public void AddPredefineEffect(EffectDef def)
        {
            List<EffectDef> effs = new List<EffectDef>(m_PredefineEffect);
            effs.Add(def);
            m_PredefineEffect = effs.ToArray();
        }

        /// <summary>
        /// Produces the hashtable the transition code reads: effect, easetype, easecurve and time
        /// from the definition, then each var. Hashtable.Add throws on an existing key, so a var
        /// named like one of those four keys, or repeated, throws.
        /// </summary>
        public Hashtable GetPredefineEffect(string name)
        {
            Hashtable eff = null;
            EffectDef def = GetPredefineEffectDef(name);
            if (def != null)
            {
                eff = AY_Tween.Hash("effect", def.type, "easetype", def.ease, "easecurve", def.curve, "time", def.duration);
                EffectVarItem[] vars = def.vars;

                if (vars.Length > 0)
                {
                    for (int j = 0; j < vars.Length; j++)
                    {
                        eff.Add(vars[j].key, vars[j].value);
                    }
                }
            }
            else
            {

                // An unknown name yields effect None, which IsVaildEffectArgs treats as no
                // animation, so the caller switches views at once.
                eff = AY_Tween.Hash("effect", AY_EffectType.None);
            }

            return eff;
        }

        /// <summary>
        /// JSON text asset; ParseSettingData reads only its "effectparams" array.
        /// </summary>
        [SerializeField]
        private TextAsset m_SettingsProvider;
        private JSONArray effectParamJSNArr;

        /// <summary>
        /// With no asset assigned, effectParamJSNArr stays null and GetEffectParam can only return
        /// its defaultName fallback.
        /// </summary>
        private void ParseSettingData()
        {
            if (m_SettingsProvider == null) return;

            var container = JSONNode.Parse(m_SettingsProvider.text, true);
            // Only a present "effectparams" key replaces the array; otherwise it keeps its earlier
            // value.
            if (container["effectparams"] != null)
            {
                effectParamJSNArr = container["effectparams"].AsArray;
            }
        }

        /// <summary>
        /// Finds the settings entry for a transition into `to`: "to" must match case-insensitively;
        /// "from" must be present in both entry and call and match, or absent in both; an entry
        /// "tag" must equal `tag`, and an entry without one matches only tag 0. The first matching
        /// entry wins. For entries [{to:"Shop"}, {to:"Shop", from:"Home"}], a call with "shop" and
        /// "home" skips the first, which has no from, and takes the second.
        /// </summary>
        public Hashtable GetEffectParam(string to, string from = null, int tag = 0, string defaultName = null)
        {
            Hashtable effParam = null;

            // The one-pass loop lets each break jump straight to the defaultName fallback below.
            do
            {
                if (effectParamJSNArr == null) break;

                JSONNode node = null;
                if (!string.IsNullOrEmpty(to))
                {
                    foreach (JSONNode effNode in effectParamJSNArr)
                    {
                        // Entries without a "to" key can never match and are skipped.
                        if (effNode["to"] == null) continue;
                        if (effNode["to"].Value.ToLower() == to.ToLower())
                        {
                            if (effNode["from"] != null && !string.IsNullOrEmpty(from))
                            {
                                if (effNode["from"].Value.ToLower() == from.ToLower())
                                {
                                    if (effNode["tag"] != null)
                                    {
                                        if (effNode["tag"].AsInt == tag)
                                        {
                                            node = effNode;
                                        }
                                    }
                                    else
                                    {//tag==null
                                        if (tag == 0)
                                        {
                                            node = effNode;
                                        }
                                    }
                                }
                            }
                            else if (effNode["from"] == null && string.IsNullOrEmpty(from))
                            {
                                if (effNode["tag"] != null)
                                {
                                    if (effNode["tag"].AsInt == tag)
                                    {
                                        node = effNode;
                                    }
                                }
                                else
                                {//tag==null
                                    if (tag == 0)
                                    {
                                        node = effNode;
                                    }
                                }
                            }

                            // Stops at the first matching entry, so list order decides between
                            // entries that would both match.
                            if (node != null)
                            {
                                break;
                            }
                        }
                    }
                }



                // A matched entry returns here, so defaultName is never used for it: a missing
                // "def" logs a warning and returns null, and a def with neither name nor
                // animations returns an empty table.
                if (node != null)
                {
                    JSONNode def = null;
                    if (node["def"] == null)
                    {
                        Debug.LogWarning("effect params format error!");
                    }
                    else
                    {
                        def = node["def"];

                        effParam = new Hashtable();
                        // A def "name" takes precedence; animation keys are read only when it is
                        // absent.
                        if (def["name"] != null)
                        {
                            effParam["name"] = def["name"].Value;
                        }
                        else if (def["exitanim"] != null || def["enteranim"] != null)
                        {
                            if (def["exitanim"] != null)
                                effParam["exitanim"] = def["exitanim"].Value;
                            if (def["enteranim"] != null)
                                effParam["enteranim"] = def["enteranim"].Value;
                            if (def["blendingtime"] != null)
                                effParam["blendingtime"] = def["blendingtime"].AsFloat;
                        }
                    }
                    return effParam;
                }

            } while (false);


            // The fallback is {"name": defaultName}, which GotoScreen and the other openers then
            // turn into a predefined effect.
            if (effParam == null && !string.IsNullOrEmpty(defaultName))
            {
                effParam = new Hashtable();
                effParam["name"] = defaultName;
            }
            return effParam;
        }

        bool _inited = false;

        /// <summary>
        /// Set true by Init only when a default screen is entered; the setter lets callers change
        /// it directly.
        /// </summary>
        public bool Inited
        {
            get
            {
                return _inited;
            }
            set
            {
                _inited = value;
            }
        }

        /// <summary>
        /// Screen entered at the end of Init; an empty value leaves no current screen and Inited
        /// false.
        /// </summary>
        public string defaultViewName="HomeScreen";

        /// <summary>
        /// When true, a closed view is destroyed unless it is in an explicit cache list; when
        /// false, every closed view is cached for reuse.
        /// </summary>
        public bool immediatelyDestroy = true;
        /// <summary>
        /// The order matters: layers must exist before PreloadCacheViews parks views on the cache
        /// layer and before the default screen is added. The default screen's effect is looked up
        /// in the settings with its own name as the target and no source.
        /// </summary>
        public void Init()
        {
            ParseSettingData();

            if (m_PopupDisableHuds != null)
            {
                // Empty entries are removed, so "BannerHud," gives one name.
                string[] disableHudArr = m_PopupDisableHuds.Split(new char[] { ',' },
                    System.StringSplitOptions.RemoveEmptyEntries);
                popupDisableHudList = new List<string>(disableHudArr);
            }

            InitLayer();
            PreloadCacheViews();

            if (!string.IsNullOrEmpty(defaultViewName))
            {
                GotoScreen(defaultViewName, GetEffectParam(defaultViewName), null);
                _inited = true;
            }
        }


        /// <summary>
        /// The unsorted layers draw in creation order under the main panel, later ones on top:
        /// cache, screen, dialog, hud, loading. The dialog and loading layers get their own sorting
        /// Canvas, so their order comes from sortingOrder instead.
        /// </summary>
        private void InitLayer()
        {
            cacheLayer = addLayer("CacheLayer", m_MainPanel.transform);
            cacheLayer.SetActive(false);
            screenLayer = addLayer("ScreenLayer", m_MainPanel.transform);
            dialogLayer = addLayer("DialogLayer", m_MainPanel.transform);
            hudLayer = addLayer("HudLayer", m_MainPanel.transform);
            loadingLayer = addLayer("LoadingLayer", m_MainPanel.transform);
            // The loading mask is created once from loadingPrefab and hidden. _Radius 1 is the
            // open value that LoadingOver tweens back to, while LoadingMask tweens it down to 0.
            GameObject loadingNode = Instantiate(loadingPrefab, loadingLayer.transform);
            loadingMask = loadingNode.GetComponent<LoadingMask>();
            loadingMask.gameObject.SetActive(false);
            loadingImg = loadingMask.img.GetComponent<Image>();
            loadingImg.materialForRendering.SetFloat("_Radius", 1);
            msgLayer = addLayer("MsgLayer", m_MainCanvas.transform);
        }

        /// <summary>
        /// Creates an empty RectTransform child, applies TransformFullParent to it, and for the two
        /// named special layers adds an override-sorting Canvas and a GraphicRaycaster so they sort
        /// and take clicks on their own.
        /// </summary>
        private GameObject addLayer(string name, Transform parent)
        {
            GameObject layer = new GameObject(name);
            layer.AddComponent<RectTransform>();
            layer.transform.SetParent(parent);
            (layer.transform as RectTransform).TransformFullParent();
            // Chosen by the name string, so only InitLayer's exact "DialogLayer" and
            // "LoadingLayer" get a Canvas.
            if (name == "DialogLayer")
            {
                var dialogLayer = layer.AddComponent<Canvas>();
                dialogLayer.overrideSorting = true;
                dialogLayer.sortingOrder = (int)Layers.Dialog;
                layer.AddComponent<GraphicRaycaster>();

                // The dialog layer is the parent of the two safe-area bars.
                AddSafeArea(layer.transform);

            }
            else if (name == "LoadingLayer")
            {
                var loadingLayer = layer.AddComponent<Canvas>();
                loadingLayer.overrideSorting = true;
                loadingLayer.sortingOrder = 1000;
                layer.AddComponent<GraphicRaycaster>();
            }
            return layer;
        }

        /// <summary>
        /// Adds two 1135 by 150 bars to the given layer. The top bar is anchored at the top centre
        /// with its pivot at its bottom edge, so with anchoredPosition zero it sits just above the
        /// top edge; the bottom bar mirrors this below the bottom edge. Each Image color is tweened
        /// to black over 0.05 seconds, and PopupToLayer moves the bar to Layers.Message.
        /// </summary>
        private void AddSafeArea(Transform trans) {
           

            GameObject TopArea = new GameObject("TopArea");
            TopArea.GetAddComponent<Image>();

            TopArea.transform.SetParent(trans);
            TopArea.transform.localPosition = Vector3.zero;
            TopArea.transform.localScale = Vector3.one;
            // GetAddComponent returns the Image added just above, so the tween runs on that same
            // component.
            TopArea.GetAddComponent<Image>().DOColor(Color.black, 0.05f);

            RectTransform TopRect = TopArea.GetComponent<RectTransform>();

            TopRect.sizeDelta = new Vector2(1135, 150);
            TopRect.anchorMin = new Vector2(0.5f, 1);
            TopRect.anchorMax = new Vector2(0.5f, 1);
            TopRect.pivot = new Vector2(0.5f, 0);
            TopRect.anchoredPosition = Vector2.zero;
            // PopupToLayer briefly activates the bar while the layer manager moves it, then
            // restores the bar's previous active state.
            PopupToLayer(TopArea.transform, Layers.Message, false, 0, true);


            GameObject bottomArea = new GameObject("BottomArea");
            bottomArea.GetAddComponent<Image>();

            bottomArea.transform.SetParent(trans);
            bottomArea.transform.localPosition = Vector3.zero;
            bottomArea.transform.localScale = Vector3.one;
            bottomArea.GetAddComponent<Image>().DOColor(Color.black, 0.05f);

            RectTransform bottomRect = bottomArea.GetComponent<RectTransform>();

            bottomRect.sizeDelta = new Vector2(1135, 150);
            bottomRect.anchorMin = new Vector2(0.5f, 0);
            bottomRect.anchorMax = new Vector2(0.5f, 0);
            bottomRect.pivot = new Vector2(0.5f, 1);
            bottomRect.anchoredPosition = Vector2.zero;
            PopupToLayer(bottomArea.transform, Layers.Message, false, 0, true);
        }


        // Get Layer
        public GameObject GetLayer(string name)
        {
            // Maps short names to layers; the cache layer has no name here, and any other string
            // returns null.
            if (name == "screen")
            {
                return screenLayer;
            }
            else if (name == "dialog")
            {
                return dialogLayer;
            }
            else if (name == "hud")
            {
                return hudLayer;
            }
            else if (name == "loading")
            {
                return loadingLayer;
            }
            else if (name == "msg")
            {
                return msgLayer;
            }
            return null;
        }

        /// <summary>
        /// Every completion path calls this, so input returns only when the last pending screen
        /// transition or dialog open or close has finished.
        /// </summary>
        void TrySetEnable()
        {
            if (!IsScreenTransiting() && !IsDlgOpeningOrClosing())
            {
                SetEnable();
            }
        }

        /// <summary>
        /// Public form of the same check TrySetEnable uses.
        /// </summary>
        public bool IsTransiting()
        {
            return IsScreenTransiting() || IsDlgOpeningOrClosing();
        }
        /// <summary>
        /// True when the table names a view animation or its effect is anything but None, compared
        /// through the enum's string. {"effect": FadeIn} gives true; {"effect": None} gives false
        /// and the caller takes its instant path.
        /// </summary>
        bool IsVaildEffectArgs(Hashtable args)
        {
            return args.ContainsKey("enteranim") || args.ContainsKey("exitanim") || args["effect"].ToString() != "None";
        }
        /// <summary>
        /// A cached instance is reactivated; otherwise a new view comes from the matching prefab or
        /// from the name-only GenerateView overload, and only new views get SetViewManager and
        /// OnInit. Reparenting and the starting alpha apply either way. Animated opens pass alpha 0
        /// so the view stays unseen until its transition sets alpha to 1.
        /// </summary>
        private AY_View AddViewToLayer(GameObject layer, AY_ViewType viewType, string viewName, float initAlpha = 1)
        {
            AY_View cacheView = GetViewFromCache(viewType, viewName);
            if (cacheView != null)
            {
                cacheView.gameObject.SetActive(true);
            }
            if (cacheView == null)
            {
                GameObject viewResource = FindPrefabInPrePrabsArr(viewName);

                if (viewResource != null)
                {
                    cacheView = GenerateView(layer, viewType, viewName, viewResource);
                }
                else
                {
                    cacheView = GenerateView(layer, viewType, viewName);
                }

                cacheView.SetViewManager(this);
                cacheView.OnInit();
            }
            cacheView.gameObject.transform.SetParent(layer.transform);
            cacheView.alpha = initAlpha;

            // Unity names instances "Name(Clone)"; cutting the last 7 characters turns
            // "ShopScreen(Clone)" back into "ShopScreen".
            if (cacheView.gameObject.name.EndsWith("(Clone)"))
            {
                cacheView.gameObject.name = cacheView.gameObject.name.Substring(0, cacheView.gameObject.name.Length - 7);                
            }
           
            return cacheView;
        }

        /// <summary>
        /// Returns the first non-null prefab whose name equals viewName exactly, or null.
        /// </summary>
        public GameObject FindPrefabInPrePrabsArr(string viewName) {

            for (int i = 0;i < prefabs.Length;i++) {
                if (prefabs[i] != null && prefabs[i].name == viewName) {
                    return prefabs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Instantiated once by InitLayer, which reads its LoadingMask component.
        /// </summary>
        [SerializeField]
        private GameObject loadingPrefab;
        /// <summary>
        /// OnUnload always runs first. A destroyed view also gets OnUninit, while a cached view
        /// skips it, just as AddViewToLayer skips OnInit when it reuses a cached instance.
        /// </summary>
        private void CloseView(AY_View view)
        {
            view.OnUnload();
            AY_ViewType viewType = GetViewType(view);
            if (immediatelyDestroy)
            {
                if (!IsExplicitCache(viewType, view.viewName))
                {
                    view.OnUninit();
                    view.gameObject.SetActive(false);
                    GameObject.DestroyObject(view.gameObject);
                }
                else
                {
                    CacheView(viewType, view);
                }
            }
            else
            {
                CacheView(viewType, view);
            }

            // Runs after every close while the flag is on, whether the view was destroyed or
            // cached.
            if (_unloadAssetsOnViewClosed) UnloadUnusedAssets();
        }

        public void UnloadUnusedAssets()
        {
            // Unity's Resources.UnloadUnusedAssets, which frees loaded assets that nothing
            // references any more.
            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Each listed screen and dialog is created under the inactive cache layer, so it gets
        /// OnInit but no OnLoad, and is stored under its cache key. A name listed twice is created
        /// only once, because of the ContainsKey check.
        /// </summary>
        private void PreloadCacheViews()
        {
            // screens
            if (explicitCacheScreens != null)
            {
                // A null string skips this block, leaving explicitCacheScreenList unset.
                string[] explicitCacheScreenArr = explicitCacheScreens.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                explicitCacheScreenList = new List<string>(explicitCacheScreenArr);

                if (explicitCacheScreenList.Count > 0)
                {
                    AY_View resScreenView;
                    string viewKey;
                    for (int i = 0; i < explicitCacheScreenList.Count; i++)
                    {
                        viewKey = "Screen-" + explicitCacheScreenList[i];
                        if (!cacheViews.ContainsKey(viewKey))
                        {
                            resScreenView = null;
                            // The key was just checked as absent, so AddViewToLayer finds no
                            // cached instance and creates a new one here.
                            resScreenView = AddViewToLayer(cacheLayer, AY_ViewType.Screen, explicitCacheScreenList[i], 1);
                            if (resScreenView != null)
                            {
                                cacheViews[viewKey] = resScreenView;
                            }
                        }
                    }
                }

            }

            // dialogs
            if (explicitCacheDialogs != null)
            {
                string[] explicitCacheDialogArr = explicitCacheDialogs.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                explicitCacheDialogList = new List<string>(explicitCacheDialogArr);

                if (explicitCacheDialogList.Count > 0)
                {
                    AY_View resDialogView;
                    string viewKey;
                    for (int i = 0; i < explicitCacheDialogList.Count; i++)
                    {
                        viewKey = "Dialog-" + explicitCacheDialogList[i];
                        if (!cacheViews.ContainsKey(viewKey))
                        {
                            resDialogView = null;
                            // The view type is passed through so the dialog's key is "Dialog-"
                            // plus its name, matching the key built above.
                            resDialogView = AddViewToLayer(cacheLayer, AY_ViewType.Dialog, explicitCacheDialogList[i], 1);
                            if (resDialogView != null)
                            {
                                cacheViews[viewKey] = resDialogView;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Exact, case-sensitive list lookup. Other view types, such as HUDs, messages and loading,
        /// always return false, so with immediatelyDestroy on they are always destroyed.
        /// </summary>
        private bool IsExplicitCache(AY_ViewType viewType, string viewName)
        {
            if (viewType == AY_ViewType.Screen)
            {
                return explicitCacheScreenList.IndexOf(viewName) != -1;
            }
            else if (viewType == AY_ViewType.Dialog)
            {
                return explicitCacheDialogList.IndexOf(viewName) != -1;
            }
            return false;
        }

        /// <summary>
        /// Builds the same "Type-Name" key that CacheView and PreloadCacheViews store under, e.g.
        /// Screen and "Home" give "Screen-Home".
        /// </summary>
        private AY_View GetViewFromCache(AY_ViewType viewType, string viewName)
        {
            string viewKey = viewType.ToString() + "-" + viewName;
            if (cacheViews.ContainsKey(viewKey))
            {
                return cacheViews[viewKey];
            }
            return null;
        }

        /// <summary>
        /// Hides the view and moves it under the cache layer. Only the first view per key is
        /// recorded, so another instance with the same key is hidden and moved but not stored.
        /// </summary>
        private void CacheView(AY_ViewType viewType, AY_View view)
        {
            if (view != null)
            {
                view.gameObject.SetActive(false);
                view.rectTransform.SetParent(cacheLayer.transform);
                string viewKey = viewType.ToString() + "-" + view.viewName; ;
                if (!cacheViews.ContainsKey(viewKey))
                {
                    cacheViews[viewKey] = view;
                }
            }
        }

        /// <summary>
        /// Returns the current screen first, then the dialogs from bottom to top; a screen still in
        /// transition as _nextScreenView is not included.
        /// </summary>
        public AY_View[] GetCurrViews()
        {
            List<AY_View> views = new List<AY_View>();
            if (_currentScreenView != null)
            {
                views.Add(_currentScreenView);
            }
            for (int i = 0; i < dlgList.Count; i++)
            {
                views.Add(dlgList[i].view);
            }
            return views.ToArray();
        }

        /// <summary>
        /// The topmost dialog when any is open, found by its key through a top-down search;
        /// otherwise the current screen.
        /// </summary>
        public AY_View GetCurrScreenOrDialog()
        {
            if (GetDialogCount() > 0)
            {
                return GetDialogFromTop(GetCurrDialogName());
            }
            else
            {
                return GetCurrScreen();
            }
        }

        public string GetCurrScreenOrDialogName()
        {
            if (GetDialogCount() > 0)
            {
                return GetCurrDialogName();
            }
            else
            {
                return GetCurrScreenName();
            }
        }

        /// <summary>
        /// _nextScreenView is non-null exactly while an animated screen change is pending, which is
        /// what IsScreenTransiting tests.
        /// </summary>
        private AY_ScreenView _currentScreenView;
        private AY_ScreenView _nextScreenView;
        private Hashtable nextScreenEffArgs;
        /// <summary>
        /// Set when the first screen ever enters with an animation. Current and next are then the
        /// same object, so the exit steps are skipped and the transition gets no source object.
        /// </summary>
        bool _firstEnterWithAnim = false;
        private bool IsScreenTransiting()
        {
            return _nextScreenView != null;
        }

        /// <summary>
        /// Wraps a bare effect type in a table and uses the main overload.
        /// </summary>
        public void GotoScreen(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null)
        {
            GotoScreen(viewName, AY_Tween.Hash("effect", effectType), args);
        }

        /// <summary>
        /// Runs after the transition has finished. If an old screen is being left, it gets
        /// OnExitEnd and is then closed, with a frame yielded between steps. The next screen then
        /// becomes current. If the loading mask is up, this waits 0.5 s, starts LoadingOver(0.5)
        /// and waits 0.1 s. Then it calls OnEnterEnd and dispatches "enterEnd" with the entered and
        /// exited names. Clearing _nextScreenView last keeps new GotoScreen calls blocked until all
        /// of this is done.
        /// </summary>
        IEnumerator OnScreenEffectCompleteEnumerator(object args)
        {
            yield return 1;

            string fromScreen = string.Empty;
            // 客场准备完成,现在关闭主场
            if (_currentScreenView && !_firstEnterWithAnim)
            {
                fromScreen = _currentScreenView.viewName;
                _currentScreenView.OnExitEnd();

                yield return 1;

                CloseView(_currentScreenView);

                yield return 1;
            }

            string toScreen = _nextScreenView.viewName;
            _currentScreenView = _nextScreenView;
            _firstEnterWithAnim = false;

            if(masked){
                yield return new WaitForSeconds(0.5f);
                LoadingOver(0.5f);
                yield return new WaitForSeconds(0.1f);
            }

            _currentScreenView.OnEnterEnd();

            Hashtable table = new Hashtable();
            table["enter"] = toScreen;
            // On a first entry no screen is exited, so "exit" carries an empty string.
            table["exit"] = fromScreen;
            Dispatch("enterEnd", table);
            
            _nextScreenView = null;
            TrySetEnable();
        }

        /// <summary>
        /// Completion callback handed to AY_TransitionEffect; it starts the coroutine so the
        /// closing steps can span frames.
        /// </summary>
        void OnScreenEffectComplete(object args)
        {
            StartCoroutine(OnScreenEffectCompleteEnumerator(args));
        }

        /// <summary>
        /// Runs when the next screen reports a load update. The listener is removed first, so later
        /// updates from the same view cannot start a second transition. OnEnterBegin runs at once;
        /// after m_EffectPrepareFrame frames the old screen gets OnExitBegin, the new one becomes
        /// visible, and the transition starts.
        /// </summary>
        void OnNextScreenViewLoadUpdated(AY_View v)
        {
            _nextScreenView.onLoadUpdated.RemoveListener(OnNextScreenViewLoadUpdated);

            Action doSwichCall = delegate ()
            {

                //客场离开
                if (_currentScreenView != null && !_firstEnterWithAnim)
                {
                    _currentScreenView.OnExitBegin();
                }

                _nextScreenView.alpha = 1;

                // 客场进入
                GameObject from = null;
                if (!_firstEnterWithAnim)
                {
                    from = (_currentScreenView != null) ? _currentScreenView.gameObject : null;
                }
                GameObject to = _nextScreenView.gameObject;

                // Tables that name enter or exit animations use the view-animation transition; all
                // others use Transit, with the value 2 also used for dialog and HUD opens.
                if (nextScreenEffArgs.Contains("enteranim") || nextScreenEffArgs.Contains("exitanim"))
                {
                    AY_TransitionEffect.TransitWithViewAnim(from, to, true, nextScreenEffArgs, OnScreenEffectComplete, null);
                }
                else
                {
                    AY_TransitionEffect.Transit(from, to, 2, nextScreenEffArgs, OnScreenEffectComplete, null);
                }
            };

            _nextScreenView.OnEnterBegin();
            if (_currentScreenView != null)
            {
                WaitForFramesDo(m_EffectPrepareFrame, doSwichCall);
            }
            else
            {
                WaitForFramesDo(m_EffectPrepareFrame, doSwichCall);
            }
        }


        /// <summary>
        /// Set on every GotoScreen call that is not rejected; empty when no screen was current.
        /// </summary>
        public string PreviousScreen { get; set; }
        /// <summary>
        /// Calls made while an animated change is pending are dropped, not queued. A null table
        /// means no effect, and a table with "name" is replaced entirely by that predefined effect,
        /// dropping its other keys. Animated changes add the new screen at alpha 0, call OnLoad and
        /// wait for its onLoadUpdated. Instant changes exit and close the old screen, then load and
        /// enter the new one in the same call and dispatch no "enterEnd" event.
        /// </summary>
        public void GotoScreen(string viewName, Hashtable effectArgs, object args = null)
        {
            if (IsScreenTransiting()) return;

            if (_currentScreenView)
            {
                PreviousScreen = _currentScreenView.viewName;
            }
            else
            {
                PreviousScreen = string.Empty;
            }
            if (effectArgs == null)
            {
                effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
            }

            if (effectArgs.ContainsKey("name"))
            {
                effectArgs = GetPredefineEffect("" + effectArgs["name"]);
            }


            // Input is turned off in both branches; the instant branch turns it back on through
            // TrySetEnable at its end.
            SetDisable();

            nextScreenEffArgs = effectArgs;
            if (IsVaildEffectArgs(effectArgs))
            {
                _nextScreenView = AddViewToLayer(screenLayer, AY_ViewType.Screen, viewName, 0) as AY_ScreenView;

                // With no screen yet, the new view also becomes current so that GetCurrScreen
                // works during its first entry.
                if (_currentScreenView == null)
                {
                    _currentScreenView = _nextScreenView;
                    _firstEnterWithAnim = true;
                }

                _nextScreenView.OnLoad(args);

                _nextScreenView.onLoadUpdated.AddListener(OnNextScreenViewLoadUpdated);

            }
            else
            {
                string fromScreen = string.Empty;
                if (_currentScreenView)
                {
                    fromScreen = _currentScreenView.viewName;
                    _currentScreenView.OnExitBegin();
                    _currentScreenView.OnExitEnd();
                    CloseView(_currentScreenView);

                }

                _currentScreenView = AddViewToLayer(screenLayer, AY_ViewType.Screen, viewName) as AY_ScreenView;
                string toScreen = _currentScreenView.viewName;
                _currentScreenView.OnLoad(args);

                _currentScreenView.OnEnterBegin();
                _currentScreenView.OnEnterEnd();

                TrySetEnable();
            }
        }

        public string GetCurrScreenName()
        {
            return _currentScreenView ? _currentScreenView.viewName : null;
        }

        public AY_ScreenView GetCurrScreen()
        {
            return _currentScreenView;
        }

        /// <summary>
        /// Uses the predefined "screenForward" entry, SlideToLeft by default.
        /// </summary>
        public void GotoScreenForward(string Screen, object args = null)
        {
            GotoScreen(Screen, AY_Tween.Hash("name", "screenForward"), args);
        }


        public void GotoScreenForwardNone(string Screen, object args = null)
        {
            GotoScreen(Screen, AY_Tween.Hash("name", "screenForwardNone"), args);
        }

        /// <summary>
        /// Uses the predefined "screenBack" entry, SlideToRight by default.
        /// </summary>
        public void GotoScreenBack(string Screen, object args = null)
        {
            GotoScreen(Screen, AY_Tween.Hash("name", "screenBack"), args);
        }

        /// <summary>
        /// Resolves the same "screenForwardNone" entry as GotoScreenForwardNone.
        /// </summary>
        public void GotoScreenBackNone(string Screen, object args = null)
        {
            GotoScreen(Screen, AY_Tween.Hash("name", "screenForwardNone"), args);
        }
        // Dialog
        List<DialogGroup> dlgList = new List<DialogGroup>();

        /// <summary>
        /// True while any dialog is marked as opening or closing.
        /// </summary>
        bool IsDlgOpeningOrClosing()
        {
            bool rst = false;
            for (int i = 0; i < dlgList.Count; i++)
            {
                if (dlgList[i].isClosing || dlgList[i].isOpening)
                {
                    rst = true;
                    break;
                }
            }
            return rst;
        }

        /// <summary>
        /// Counts modal dialogs, including one that is currently closing.
        /// </summary>
        int GetIsModalDlgCount()
        {
            int rst = 0;
            for (int i = 0; i < dlgList.Count; i++)
            {
                if (dlgList[i].isModal)
                {
                    rst++;
                }
            }
            return rst;
        }

        /// <summary>
        /// Searches bottom-up for the first key match; when one name is open twice, this and
        /// GetDialogIndexFromTop return different entries.
        /// </summary>
        private int GetDialogIndex(string name)
        {
            int len = dlgList.Count, rst = -1;
            for (int i = 0; i < len; i++)
            {
                if (dlgList[i].key == name)
                {
                    rst = i;
                    break;
                }
            }
            return rst;
        }

        /// <summary>
        /// Matches by view reference, so it finds the exact instance whatever its key.
        /// </summary>
        private int GetDialogIndex(AY_DialogView dlgView)
        {
            int len = dlgList.Count, rst = -1;
            for (int i = 0; i < len; i++)
            {
                if (dlgList[i].view == dlgView)
                {
                    rst = i;
                    break;
                }
            }
            return rst;
        }

        /// <summary>
        /// Searches top-down, so the newest dialog with that name is found first.
        /// </summary>
        private int GetDialogIndexFromTop(string name)
        {
            int len = dlgList.Count, rst = -1;
            for (int i = len - 1; i >= 0; i--)
            {
                if (dlgList[i].key == name)
                {
                    rst = i;
                    break;
                }
            }
            return rst;
        }

        /// <summary>
        /// Returns null when the view is not in the dialog stack.
        /// </summary>
        internal DialogGroup GetDialogGroup(AY_DialogView dlgView)
        {
            DialogGroup rstGroup = null;
            foreach (DialogGroup group in dlgList)
            {
                if (group.view == dlgView)
                {
                    rstGroup = group;
                    break;
                }
            }
            return rstGroup;
        }

        #region Disable Hud


        /// <summary>
        /// No-op when there are no HUDs. Only HUDs whose GameObject name appears in
        /// popupDisableHudList are changed.
        /// </summary>
        void SetDisableHudsInteractable(bool interactable)
        {
            if (hudViewList.Count < 1) return;

            List<AY_HudView> disableHudMatch = new List<AY_HudView>();
            foreach (AY_HudView hudView in hudViewList)
            {
                if (popupDisableHudList.IndexOf(hudView.name) > -1)
                {
                    disableHudMatch.Add(hudView);
                }
            }

            foreach (AY_HudView view in disableHudMatch)
            {
                view.interactable = interactable;
            }
        }
        #endregion


        #region CloseDialog
        /// <summary>
        /// Finishes a dialog close: OnExitEnd, clear the closing flag, try to re-enable input,
        /// close the view and drop its group. When no dialog is left the blocked HUDs become
        /// interactive again; otherwise the overlay is moved back below the top dialog at the end
        /// of the frame.
        /// </summary>
        void OnDlgCloseComplete(object args)
        {
            AY_UIView lastView = _currentScreenView;
            if (dlgList.Count > 1)
            {
                lastView = dlgList[dlgList.Count - 2].view;
            }

            DialogGroup closingGroup = args as DialogGroup;

            string dlgViewName = closingGroup.view.viewName;
            closingGroup.view.OnExitEnd();
            closingGroup.isClosing = false;
            TrySetEnable();

            CloseView(closingGroup.view);

            dlgList.Remove(closingGroup);

            if (dlgList.Count <= 0)
            {
                SetDisableHudsInteractable(true);
            }
            else
            {
                StartCoroutine(FinishSetOverlayDepth());
            }

        }

        /// <summary>
        /// Indices outside the stack are ignored. The effect table is normalised as in GotoScreen.
        /// A modal dialog's overlay goes to another modal dialog when at least two are modal, since
        /// AddOverlay keeps one overlay moving to the newest modal dialog. Otherwise it is closed
        /// with an animation or at once, matching the dialog.
        /// </summary>
        public void CloseDialog(int index, Hashtable effectArgs)
        {
            if (index < 0 || index > dlgList.Count - 1) return;

            DialogGroup closingGroup = dlgList[index];
            closingGroup.isClosing = true;

            if (effectArgs == null)
            {
                effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
            }
            if (effectArgs.ContainsKey("name"))
            {
                effectArgs = GetPredefineEffect("" + effectArgs["name"]);
            }

            AY_UIView lastView = _currentScreenView;
            if (dlgList.Count > 1)
            {
                lastView = dlgList[dlgList.Count - 2].view;
            }

            // Walks down from the top and gives the closing dialog's overlay to the first other
            // modal group. With [A modal, B modal holding the overlay] and B closing, A receives
            // it.
            Action doRemoveCall = delegate ()
            {

                //删除除了将要关闭的弹出框之外的所有遮罩
                for (int i = dlgList.Count - 1; i > -1; --i)
                {
                    if (dlgList[i].isModal && dlgList[i] != closingGroup)
                    {
                        dlgList[i].overlay = closingGroup.overlay;
                        closingGroup.overlay = null;
                        break;
                    }
                }
            };

            // The animated close keeps the group in the stack, marked as closing, until
            // OnDlgCloseComplete runs.
            if (IsVaildEffectArgs(effectArgs))
            {
                SetDisable();

                closingGroup.view.OnExitBegin();
                if (effectArgs.Contains("enteranim") || effectArgs.Contains("exitanim"))
                {
                    // The current screen is passed as the other object, so a current screen must
                    // exist for animated dialog closes.
                    AY_TransitionEffect.TransitWithViewAnim(closingGroup.view.gameObject, _currentScreenView.gameObject, false,
                        effectArgs,
                        OnDlgCloseComplete, closingGroup);
                }
                else
                {

                    AY_TransitionEffect.Transit(closingGroup.view.gameObject, _currentScreenView.gameObject, 1,
                        effectArgs, OnDlgCloseComplete, closingGroup);
                }


                if (closingGroup.isModal && closingGroup.overlay != null)
                {
                    if (GetIsModalDlgCount() >= 2)
                    {
                        doRemoveCall();
                    }
                    else
                    {
                        closingGroup.overlay.Close();
                        closingGroup.overlay = null;
                    }
                }
            }
            else
            {

                if (closingGroup.isModal && closingGroup.overlay != null)
                {
                    if (GetIsModalDlgCount() >= 2)
                    {
                        doRemoveCall();
                    }
                    else
                    {
                        closingGroup.overlay.CloseNow();
                        closingGroup.overlay = null;
                    }
                }
                // The instant path finishes in the same call, so the group is removed before
                // CloseDialog returns.
                OnDlgCloseComplete(closingGroup);
            }
        }

        /// <summary>
        /// Closes from the top down with no effect; each instant close removes its entry at once,
        /// so the lower indices remain valid. With three dialogs, indices 2, 1 and 0 are closed in
        /// turn.
        /// </summary>
        public void CloseAllDialog()
        {
            int len = dlgList.Count;
            for (int i = len - 1; i >= 0; i--)
            {
                CloseDialog(i, AY_EffectType.None);
            }
        }

        /// <summary>
        /// The top dialog's key, searched from the top, finds that same top entry.
        /// </summary>
        public void CloseCurrDialog(AY_EffectType effectType = AY_EffectType.None)
        {
            if (dlgList.Count < 1) return;
            CloseDialog(dlgList[dlgList.Count - 1].key, effectType);
        }

        public void CloseCurrDialog(Hashtable effectArgs)
        {
            if (dlgList.Count < 1) return;
            CloseDialog(dlgList[dlgList.Count - 1].key, effectArgs);
        }

        public void CloseCurrDialogByDef()
        {
            CloseCurrDialog(AY_Tween.Hash("name", "dialogClose"));
        }

        /// <summary>
        /// "dialogFadeClose" is not in the default table; unless it is added, it resolves to effect
        /// None and the dialog closes without animation.
        /// </summary>
        public void CloseCurrDialogOnFade()
        {
            CloseCurrDialog(AY_Tween.Hash("name", "dialogFadeClose"));
        }

        public void CloseDialog(string viewName, AY_EffectType effectType = AY_EffectType.None)
        {
            CloseDialog(GetDialogIndexFromTop(viewName), effectType);
        }

        public void CloseDialog(string viewName, Hashtable effectArgs)
        {
            CloseDialog(GetDialogIndexFromTop(viewName), effectArgs);
        }

        /// <summary>
        /// Wraps the effect type in a table for the main overload; the index is checked here before
        /// the table is built.
        /// </summary>
        public void CloseDialog(int index, AY_EffectType effectType = AY_EffectType.None)
        {
            if (index < 0 || index > dlgList.Count - 1) return;
            CloseDialog(index, AY_Tween.Hash("effect", effectType));
        }

        public void CloseDialog(AY_DialogView dlgView, AY_EffectType effectType = AY_EffectType.None)
        {
            CloseDialog(GetDialogIndex(dlgView), effectType);
        }

        public void CloseDialog(AY_DialogView dlgView, Hashtable effectArgs)
        {
            CloseDialog(GetDialogIndex(dlgView), effectArgs);
        }
        #endregion

        /// <summary>
        /// Waits for the end of the frame so dialogs added or removed this frame are in place. It
        /// then moves the topmost overlay to childCount minus 2, just below the last child.
        /// Children [Overlay, DlgA, DlgB] give index 1, making them [DlgA, Overlay, DlgB].
        /// </summary>
        IEnumerator FinishSetOverlayDepth()
        {
            yield return new WaitForEndOfFrame();

            for (int i = dlgList.Count - 1; i > -1; i--)
            {
                if (dlgList[i].overlay != null)
                {
                    var trans = dlgList[i].overlay.transform;
                    trans.SetSiblingIndex(trans.parent.childCount - 2);
                    break;
                }
            }
        }

        #region PopupDialog

        /// <summary>
        /// Takes the overlay from the topmost group that has one, detaching it from that group, so
        /// one overlay serves the newest modal dialog. Only when none exists is a new "Overlay"
        /// object created under the dialog layer and initialised. The offsets are set on every call
        /// and stretch the rect 500 units past each parent edge.
        /// </summary>
        ModalOverlay AddOverlay()
        {
            ModalOverlay oldOverlay = null;
            ModalOverlay usedOverlay = null;

            if (dlgList.Count > 0)
            {
                for (int i = dlgList.Count - 1; i > -1; i--)
                {
                    if (dlgList[i].overlay != null)
                    {
                        oldOverlay = dlgList[i].overlay;
                        dlgList[i].overlay = null;
                        break;
                    }
                }
                if (oldOverlay != null)
                {
                    usedOverlay = oldOverlay;
                }
            }

            if (usedOverlay == null)
            {
                GameObject overlayLayer = new GameObject("Overlay");
                overlayLayer.transform.SetParent(dialogLayer.transform);
                overlayLayer.AddComponent<RectTransform>();
                (overlayLayer.transform as RectTransform).TransformFullParent();

                Hashtable def = null;
                // Blur and BlurZoomOut share BlurZoomOutOverlay and differ only in the zoomout
                // flag, false for Blur; any other type gets a SolidColorOverlay with a null
                // definition.
                if (modalOverlayDef.type == ModalOverlayType.BlurZoomOut || modalOverlayDef.type == ModalOverlayType.Blur)
                {
                    def = new Hashtable();
                    def["zoomout"] = true;
                    usedOverlay = overlayLayer.AddComponent<BlurZoomOutOverlay>();
                    if (modalOverlayDef.type == ModalOverlayType.Blur)
                    {
                        def["zoomout"] = false;
                    }
                }
                else
                {
                    usedOverlay = overlayLayer.AddComponent<SolidColorOverlay>();
                }

                usedOverlay.Init(this, def);
            }
            usedOverlay.gameObject.GetComponent<RectTransform>().offsetMin = Vector3.one * -500;
            usedOverlay.gameObject.GetComponent<RectTransform>().offsetMax = Vector3.one * 500;

            return usedOverlay;
        }

        /// <summary>
        /// Ends a dialog open; clearing isOpening lets TrySetEnable restore input once nothing else
        /// is moving.
        /// </summary>
        void OnDlgOpenComplete(DialogGroup dlgGroup)
        {
            dlgGroup.view.OnEnterEnd();
            dlgGroup.isOpening = false;
            TrySetEnable();
        }


        /// <summary>
        /// The group is found through the view that raised the event, and the listener is removed
        /// so the transition starts once. OnEnterBegin runs at once; after 0.05 s the dialog
        /// becomes visible and transitions in from the current screen, which must exist.
        /// </summary>
        void OnDlgViewLoadUpdated(AY_View v)
        {
            DialogGroup dlgGroup = GetDialogGroup(v as AY_DialogView);
            dlgGroup.view.onLoadUpdated.RemoveListener(OnDlgViewLoadUpdated);

            dlgGroup.view.OnEnterBegin();
            WaitForSecondsDo(0.05f, delegate ()
            {

                dlgGroup.view.alpha = 1;


                if (dlgGroup.effectArgs.Contains("enteranim") || dlgGroup.effectArgs.Contains("exitanim"))
                {
                    AY_TransitionEffect.TransitWithViewAnim(_currentScreenView.gameObject, dlgGroup.view.gameObject,
                        true, dlgGroup.effectArgs, delegate (object args)
                        {
                            OnDlgOpenComplete(dlgGroup);
                        },
                                null);
                }
                else
                {
                    AY_TransitionEffect.Transit(_currentScreenView.gameObject,
                                dlgGroup.view.gameObject,
                                2,
                                dlgGroup.effectArgs,
                                delegate (object args)
                                {
                                    OnDlgOpenComplete(dlgGroup);
                                },
                                null);
                }
            });
        }

        /// <summary>
        /// 原则上，弹框最好不要使用此接口，建议首选PopupPriorityDialog方法
        /// 若是业务需求一定要这样操作，则添加是用此方法添加弹框，
        /// 此方法模拟Windows弹框逻辑，优先级层级越高的弹框放在最底层
        /// 实现中，弹框按优先级和layer值，由上到下，依次显示
        /// 
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="modal"></param>
        /// <param name="effectArgs"></param>
        /// <param name="args"></param>
        /// <param name="priority"></param>
        /// <param name="priorityTag"></param>
        private void DoPopupDialog(string viewName, bool modal, Hashtable effectArgs, object args = null,
            DialogPriority priority = DialogPriority.NORMAL, int priorityTag = 0)
        {
            // Null means no effect; a "name" key swaps in the predefined effect of that name.
            if (effectArgs == null)
            {
                effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
            }

            if (effectArgs.ContainsKey("name"))
            {
                effectArgs = GetPredefineEffect("" + effectArgs["name"]);
            }

            // HUDs listed in m_PopupDisableHuds stop taking input while dialogs are open.
            SetDisableHudsInteractable(false);

            ModalOverlay overlay = null;
            // The overlay is obtained before the view is added, so a reused overlay is already
            // detached from the dialog below.
            if (modal)
            {
                overlay = AddOverlay();
            }

            AY_DialogView dlgView = AddViewToLayer(dialogLayer, AY_ViewType.Dialog, viewName, 0) as AY_DialogView;
            if (dlgView == null)
            {
                Debug.LogError("dlgView .. ");
            }

            // The coroutine runs at the end of the frame, after the new group is added below, so
            // it positions the overlay for the new dialog.
            StartCoroutine(FinishSetOverlayDepth());

            dlgView.OnLoad(args);

            // The group starts as opening, which keeps TrySetEnable from restoring input until the
            // open completes.
            DialogGroup newGroup = new DialogGroup(viewName, modal, overlay, dlgView, effectArgs, priority, priorityTag);
            newGroup.isOpening = true;
            dlgList.Add(newGroup);
            // The new group, already appended last, moves down one swap at a time to just under
            // the first entry ranked after it, so the entries above keep their order.
            // Example with integer priorities: [A(2), B(3)] plus new C(1) gives [C, A, B]. Equal
            // priorities are ordered by priorityTag.
            int idxInDlgList = GetIdxFromDialogList(newGroup);
            // SwapDialog also exchanges the two views' sibling indices, so the order in which
            // dialogs are drawn follows their list order.
            for (int i = dlgList.Count - 2; i >= idxInDlgList; i--)
                SwapDialog(dlgView, dlgList[i].view as AY_DialogView);

            // Input is disabled in both branches; the instant branch restores it through
            // TrySetEnable right away.
            SetDisable();
            if (IsVaildEffectArgs(effectArgs))
            {
                dlgView.onLoadUpdated.AddListener(OnDlgViewLoadUpdated);
            }
            else
            {
                dlgView.OnEnterBegin();
                dlgView.alpha = 1;
                dlgView.OnEnterEnd();
                newGroup.isOpening = false;
                TrySetEnable();
            }
        }

        /// <summary>
        /// Builds a one-line-per-dialog description with position, view name, modal state, overlay
        /// presence, priority and tag.
        /// </summary>
        private void PrintCurDialogListState()
        {
            string listState = string.Empty;
            for (int i = 0; i < dlgList.Count; i++)
            {
                listState +=
                (i + 1) + ":" + dlgList[i].view.name + "=>" + (dlgList[i].isModal ? "IsModal   " : "NoModal   ") +
                (dlgList[i].overlay != null ? "OverLay    " : "NoOverLay    ") + dlgList[i].priority + "," + dlgList[i].priorityTag + "\n";
            }
        }

        /// <summary>
        /// Returns the first index whose group ranks after the new one: equal priority and a larger
        /// tag, or a larger priority value. Otherwise the last index is returned, which is the new
        /// group's own slot. For [A(2,0), B(2,3), C(3,0)] plus D(2,1) it returns 1; the swaps then
        /// give [A, D, B, C]. Equal priority and tag stay after earlier entries.
        /// </summary>
        private int GetIdxFromDialogList(DialogGroup dlgGroup)
        {
            int idx = 0;
            for (int i = 0; i < dlgList.Count; i++)
            {
                if (dlgGroup.priority == dlgList[i].priority)
                {
                    if (dlgGroup.priorityTag < dlgList[i].priorityTag)
                    {
                        idx = i;
                        break;
                    }
                }
                else
                {
                    if ((int)dlgGroup.priority < (int)dlgList[i].priority)
                    {
                        idx = i;
                        break;
                    }
                }
                if (i == dlgList.Count - 1)
                {
                    idx = i++;
                }
            }
            return idx;
        }

        /// <summary>
        /// Modal dialog with the predefined "dialogOpen" effect and, unless given otherwise,
        /// IMMEDIATELY priority.
        /// </summary>
        internal void PopupPriorityDialogByDef(string viewName, 
            DialogPriority priority = DialogPriority.IMMEDIATELY, int priorityTag = 0, object args = null)
        {
            DoPopupDialog(viewName, true, AY_Tween.Hash("name", "dialogOpen"), args, priority, priorityTag);
        }

        /// <summary>
        /// Same as PopupPriorityDialogByDef but with a bare effect type.
        /// </summary>
        internal void PopupPriorityDialog(string viewName, DialogPriority priority = DialogPriority.IMMEDIATELY, int priorityTag = 0,
            AY_EffectType effectType = AY_EffectType.None, object args = null)
        {
            DoPopupDialog(viewName, true, AY_Tween.Hash("effect", effectType), args, priority, priorityTag);
        }

        /// <summary>
        /// The plain Popup methods use NORMAL priority and tag 0.
        /// </summary>
        public void PopupDialog(string viewName, Hashtable effectArgs, object args = null)
        {
            DoPopupDialog(viewName, true, effectArgs, args);
        }

        public void PopupDialog(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null)
        {
            DoPopupDialog(viewName, true, AY_Tween.Hash("effect", effectType), args);
        }
        public void PopupDialogByDef(string viewName, object args = null)
        {
            DoPopupDialog(viewName, true, AY_Tween.Hash("name", "dialogOpen"), args);
        }

        public void PopupDialogOnFade(string viewName, object args = null)
        {
            // "dialogFadeOpen" is not in the default table; unless it is added, it resolves to
            // effect None and the dialog opens at once.
            DoPopupDialog(viewName, true, AY_Tween.Hash("name", "dialogFadeOpen"), args);
        }

        //////////////////////////////////////////////////////////////////////////////
        // NonModal PopupDialog
        public void PopupDialogNonModal(string viewName, Hashtable effectArgs, object args = null)
        {
            DoPopupDialog(viewName, false, effectArgs, args);
        }
        public void PopupDialogNonModal(string viewName, AY_EffectType effectType = AY_EffectType.None,
            object args = null)
        {
            DoPopupDialog(viewName, false, AY_Tween.Hash("effect", effectType), args);
        }
        public void PopupDialogNonModalByDef(string viewName, object args = null)
        {
            DoPopupDialog(viewName, false, AY_Tween.Hash("name", "dialogOpen"), args);
        }
        #endregion

        public int GetDialogCount()
        {
            return dlgList.Count;
        }

        /// <summary>
        /// Key of the topmost dialog, or null when none is open.
        /// </summary>
        public string GetCurrDialogName()
        {
            return dlgList.Count > 0 ? dlgList[dlgList.Count - 1].key : null;
        }

        /// <summary>
        /// Bottom-up lookup by name; GetDialogFromTop prefers the newest match.
        /// </summary>
        public AY_DialogView GetDialog(string viewName)
        {
            return GetDialog(GetDialogIndex(viewName));
        }

        public AY_DialogView GetDialog(int index)
        {
            if (index < 0 || index > dlgList.Count - 1) return null;
            return dlgList[index].view as AY_DialogView;
        }

        public AY_DialogView GetDialogFromTop(string viewName)
        {
            return GetDialog(GetDialogIndexFromTop(viewName));
        }

        /// <summary>
        /// Swaps the two groups in the list and the two views' sibling indices; nothing happens if
        /// either view is not in the stack. For neighbouring siblings the two calls exchange them:
        /// with dlg1 at 3 and dlg2 at 2, moving dlg1 to 2 pushes dlg2 to 3, where the second call
        /// leaves it.
        /// </summary>
        public void SwapDialog(AY_DialogView dlg1, AY_DialogView dlg2)
        {
            int index1 = dlgList.FindIndex(p => p.view == dlg1);
            int index2 = dlgList.FindIndex(p => p.view == dlg2);
            if (index1 == -1 || index2 == -1) return;

            DialogGroup tmp = dlgList[index1];
            dlgList[index1] = dlgList[index2];
            dlgList[index2] = tmp;

            int d1Idx = dlg1.transform.GetSiblingIndex();
            int d2Idx = dlg2.transform.GetSiblingIndex();

            dlg1.transform.SetSiblingIndex(d2Idx);
            dlg2.transform.SetSiblingIndex(d1Idx);
        }

        #region Hud

        /// <summary>
        /// HUDs in the order they were added; GetCurrentHudName and RemoveLastHud use the last one.
        /// </summary>
        List<AY_HudView> hudViewList = new List<AY_HudView>();

        public void AddHud(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null)
        {
            AddHud(viewName, AY_Tween.Hash("effect", effectType), args);
        }

        /// <summary>
        /// The HUD is added at alpha 0, loaded and listed before any effect runs, so it already
        /// counts in hudViewList during its transition. Animated opens transition from the current
        /// screen, which must exist, and end in OnHudOpenComplete. HUD opens never disable input.
        /// </summary>
        public void AddHud(string viewName, Hashtable effectArgs, object args = null)
        {
            if (effectArgs == null)
            {
                effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
            }

            if (effectArgs.ContainsKey("name"))
            {
                effectArgs = GetPredefineEffect("" + effectArgs["name"]);
            }

            AY_HudView resView = AddViewToLayer(hudLayer, AY_ViewType.Hud, viewName, 0) as AY_HudView;

            resView.OnLoad(args);
            hudViewList.Add(resView);

            if (IsVaildEffectArgs(effectArgs))
            {
                resView.OnEnterBegin();
                resView.alpha = 1;

                AY_TransitionEffect.Transit(_currentScreenView.gameObject, resView.gameObject, 2, effectArgs,
                    OnHudOpenComplete,
                    resView);
            }
            else
            {
                resView.alpha = 1;
                resView.OnEnterBegin();
                resView.OnEnterEnd();
            }

        }

        /// <summary>
        /// Receives the HUD passed as the transition's completion argument.
        /// </summary>
        void OnHudOpenComplete(object args)
        {
            (args as AY_HudView).OnEnterEnd();
        }

        public string GetCurrentHudName()
        {
            return hudViewList.Count > 0 ? hudViewList[hudViewList.Count - 1].viewName : null;
        }

        /// <summary>
        /// Removes from the end with no effect; each instant removal leaves the list in the same
        /// call, so the lower indices stay valid.
        /// </summary>
        public void RemoveAllHud()
        {
            int len = hudViewList.Count;
            for (int i = len - 1; i >= 0; i--)
            {
                RemoveHud(i, AY_EffectType.None);
            }
        }

        public void RemoveLastHud(AY_EffectType effectType = AY_EffectType.None)
        {
            if (hudViewList.Count > 0)
            {
                RemoveHud(hudViewList.Count - 1, effectType);
            }
        }

        public void RemoveLastHud(Hashtable effectArgs)
        {
            if (hudViewList.Count > 0)
            {
                RemoveHud(hudViewList.Count - 1, effectArgs);
            }
        }

        public void RemoveHud(string viewName, AY_EffectType effectType = AY_EffectType.None)
        {
            RemoveHud(GetHudIndex(viewName), effectType);
        }

        public void RemoveHud(string viewName, Hashtable effectArgs)
        {
            RemoveHud(GetHudIndex(viewName), effectArgs);
        }

        /// <summary>
        /// Looks the HUD up by its viewName, so the first HUD with that name is removed, whichever
        /// instance was passed.
        /// </summary>
        public void RemoveHud(AY_HudView view, AY_EffectType effectType = AY_EffectType.None)
        {
            RemoveHud(GetHudIndex(view.viewName), effectType);
        }

        public void RemoveHud(AY_HudView view, Hashtable effectArgs)
        {
            RemoveHud(GetHudIndex(view.viewName), effectArgs);
        }

        /// <summary>
        /// The index of the HUD last asked to close; each removal's completion is handed its own
        /// view, so removals that overlap each close their own HUD.
        /// </summary>
        int hudClosingIndex = -1;
        /// <summary>
        /// Out-of-range indices are ignored. The HUD stays in hudViewList until OnHudCloseComplete
        /// runs; animated removals transition toward the current screen first.
        /// </summary>
        public void RemoveHud(int index, Hashtable effectArgs)
        {
            if (index < 0 || index > hudViewList.Count - 1) return;
            hudClosingIndex = index;

            AY_HudView resView = hudViewList[index];

            if (effectArgs == null)
            {
                effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
            }

            if (effectArgs.ContainsKey("name"))
            {
                effectArgs = GetPredefineEffect("" + effectArgs["name"]);
            }

            if (IsVaildEffectArgs(effectArgs))
            {
                resView.OnExitBegin();
                AY_TransitionEffect.Transit(resView.gameObject, _currentScreenView.gameObject, 1, effectArgs,
                    OnHudCloseComplete, resView);
            }
            else
            {
                OnHudCloseComplete(resView);
            }
        }

        /// <summary>
        /// Wraps the effect type; the index is checked before the table is built.
        /// </summary>
        public void RemoveHud(int index, AY_EffectType effectType = AY_EffectType.None)
        {
            if (index < 0 || index > hudViewList.Count - 1) return;
            RemoveHud(index, AY_Tween.Hash("effect", effectType));
        }

        /// <summary>
        /// Exits, closes and unlists the HUD handed over as the completion argument.
        /// </summary>
        void OnHudCloseComplete(object args)
        {
            AY_HudView resView = args as AY_HudView;
            resView.OnExitEnd();

            CloseView(resView);

            hudViewList.Remove(resView);
        }

        public AY_HudView GetHud(int index)
        {
            if (index < 0 || index > hudViewList.Count - 1) return null;
            return hudViewList[index];
        }

        public AY_HudView GetHud(string viewName)
        {
            return GetHud(GetHudIndex(viewName));
        }

        /// <summary>
        /// First exact viewName match, or -1.
        /// </summary>
        public int GetHudIndex(string viewName)
        {
            int len = hudViewList.Count;
            for (int i = 0; i < len; i++)
            {
                if (viewName == hudViewList[i].viewName)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool HasHud(string viewName)
        {
            return GetHudIndex(viewName) != -1;
        }

        public int GetHudCount()
        {
            return hudViewList.Count;
        }

        /// <summary>
        /// Adds a HUD with the predefined "hudOpen" effect.
        /// </summary>
        public void DefAddHud(string Hud, object args = null)
        {
            AddHud(Hud, AY_Tween.Hash("name", "hudOpen"), args);
        }

        /// <summary>
        /// Removes the named HUD with the predefined "hudClose" effect.
        /// </summary>
        public void DefRemoveHud(string Hud)
        {
            RemoveHud(Hud, AY_Tween.Hash("name", "hudClose"));
        }

        /// <summary>
        /// One loading HUD shared through static fields and created on the main manager's loading
        /// layer the first time SetLoadingHud runs.
        /// </summary>
        public static AY_HudView loadingInstance;
        private static bool loadingHudInit;
        private LoadingMask loadingMask;
        private Image loadingImg;

        /// <summary>
        /// Needs main to have run Init, since the loading layer comes from InitLayer. The view is
        /// added at alpha 0 and kept inactive until it is opened.
        /// </summary>
        static void InitLoadingHud()
        {
            loadingHudInit = true;
            GameObject layer = main.GetLayer("loading");
            loadingInstance = main.AddViewToLayer(layer, AY_ViewType.Loading, "LoadingHud", 0) as AY_HudView;
            loadingInstance.gameObject.SetActive(false);
        }

        /// <summary>
        /// 开启或关闭Loading
        /// </summary>
        /// <param name="ifOpen">是否开启</param>
        /// <param name="cancelTime">CancelButton的出现时间</param>
        /// <param name="ifAllowAndroidBackDirectly">是否允许Android返回键强制关闭Loading</param>
        public static void SetLoadingHud(bool ifOpen,
            float cancelTime = 8,
            bool ifAllowAndroidBackDirectly = false)
        {
            // Creates the loading HUD on first use, whether opening or closing.
            if (!loadingHudInit)
            {
                InitLoadingHud();
            }

            if (ifOpen)
            {
                OpenLoadingHud(cancelTime, ifAllowAndroidBackDirectly);
            }
            else
            {
                CloseLoadingHud();
            }
        }

        /// <summary>
        /// Each open re-enables the HUD and passes a dictionary of cancel_time and
        /// allow_android_back_directly to OnLoad; SetLoadingHud(true) sends 8 and false.
        /// </summary>
        private static void OpenLoadingHud(float cancelTime,
            bool ifAllowAndroidBackDirectly)
        {
            loadingInstance.SetEnable();
            loadingInstance.gameObject.SetActive(true);
            loadingInstance.OnLoad(new Dictionary<string, object> { { "cancel_time", cancelTime }, { "allow_android_back_directly", ifAllowAndroidBackDirectly } });
            loadingInstance.alpha = 1;
        }

        /// <summary>
        /// Only deactivates; the instance is kept for the next open.
        /// </summary>
        private static void CloseLoadingHud()
        {
            loadingInstance.gameObject.SetActive(false);
        }
        #endregion

        /// <summary>
        /// True from LoadingMask until LoadingOver's tween completes; the screen-change coroutine
        /// checks it to lift the mask after the new screen is in place.
        /// </summary>
        private bool masked;
        public float lodingMaskChangeTime;
        /// <summary>
        /// Covers the UI over 0.5 s and disables input for that time. With a target hole, the hole
        /// scales from 15 to 0; without one, the material's _Radius tweens to 0 and then the
        /// loading texture and logo appear. The callback runs when the tween completes.
        /// </summary>
        public void LoadingMask(Action callBack)
        {
            float time = 0.5f;
            this.lodingMaskChangeTime = time;
            loadingMask.gameObject.SetActive(true);
            this.masked = true;
            this.SetDisable(time);
            if (loadingMask.targetHole != null)
            {
                loadingMask.targetHole.localScale = Vector3.one * 15;
                loadingMask.targetHole.DOScale(Vector3.zero, time).SetEase(Ease.OutSine).OnComplete(delegate ()
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            }
            else
            {
                loadingImg.materialForRendering.DOFloat(0, "_Radius", time).OnComplete(delegate ()
                {
                    loadingMask.loadingTex.SetActive(true);
                    loadingMask.logo.SetActive(true);
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            }
        }
        /// <summary>
        /// Reverses LoadingMask over the given time: the hole grows from 0 to 15, or the texture
        /// and logo are hidden and _Radius returns to 1. The mask object is then hidden and masked
        /// cleared.
        /// </summary>
        public void LoadingOver(float time)
        {
            if (loadingMask.targetHole != null)
            {
                loadingMask.targetHole.localScale = Vector3.zero;
                loadingMask.targetHole.DOScale(Vector3.one * 15, time).SetEase(Ease.OutSine).OnComplete(delegate ()
                {
                    loadingMask.gameObject.SetActive(false);
                    this.masked = false;
                });
            }
            else
            {
                loadingMask.loadingTex.SetActive(false);
                loadingMask.logo.SetActive(false);
                loadingImg.materialForRendering.DOFloat(1, "_Radius", time).OnComplete(delegate ()
                {
                    loadingMask.gameObject.SetActive(false);
                    this.masked = false;
                });
            }
        }

        #region Message
        /// <summary>
        /// Increases for each message shown, giving each message view a unique name such as
        /// "ToastMessage_3".
        /// </summary>
        int msgViewId = 0;
        List<IAY_MessageView> msgViewList = new List<IAY_MessageView>();
        List<MessageEntity> stackedMsgEntityList = new List<MessageEntity>();

        /// <summary>
        /// Called when a message's animation finishes; it finds the view by its unique name,
        /// unhooks and closes it, then shows the oldest queued message. "ToastMessage_3" is renamed
        /// "ToastMessage" before CloseView.
        /// </summary>
        void onMsgAnimComplete(string msgViewName)
        {
            IAY_MessageView viewToRemove = null;
            foreach (IAY_MessageView msgView in msgViewList)
            {
                if ((msgView as AY_View).viewName == msgViewName)
                {
                    viewToRemove = msgView;
                    break;
                }
            }

            viewToRemove.onAnimComplete.RemoveListener(onMsgAnimComplete);
            msgViewList.Remove(viewToRemove);
            // Back to its prefab's name, the key under which a closed view is cached and found.
            (viewToRemove as AY_View).SetViewName(msgViewName.Substring(0, msgViewName.LastIndexOf('_')));
            CloseView(viewToRemove as AY_View);

            // Queued messages are shown in the order they arrived, one each time the visible one
            // finishes.
            if (stackedMsgEntityList.Count > 0)
            {
                MessageEntity newMsgEntity = stackedMsgEntityList[0];
                stackedMsgEntityList.Remove(newMsgEntity);
                DoPopupMessage(newMsgEntity);
            }
        }

        /// <summary>
        /// The prefab name is the kind plus "Message", e.g. kind "Toast" gives "ToastMessage". Each
        /// instance then gets a numbered name, so onMsgAnimComplete can tell messages apart even
        /// when they share a prefab.
        /// </summary>
        void DoPopupMessage(MessageEntity msgEntity)
        {
            msgViewId++;

            GameObject msgViewLayer = GetLayer("msg");
            IAY_MessageView messageView = main.AddViewToLayer(msgViewLayer, AY_ViewType.Message, msgEntity.kind + "Message", 1) as IAY_MessageView;
            (messageView as AY_View).SetViewName(msgEntity.kind + "Message_" + msgViewId);
            msgViewList.Add(messageView);

            messageView.Show(msgEntity.msg, msgEntity.title, msgEntity.args);

            messageView.onAnimComplete.AddListener(onMsgAnimComplete);
        }

        /// <summary>
        /// Only one message is visible at a time; while any is shown, new ones wait in
        /// stackedMsgEntityList.
        /// </summary>
        public void PopupMessage(string kind, string msg, string title = null, object args = null)
        {
            MessageEntity newMsgEntity = new MessageEntity(kind, msg, title, args);
            if (msgViewList.Count > 0)
            {
                stackedMsgEntityList.Add(newMsgEntity);
            }
            else
            {
                DoPopupMessage(newMsgEntity);
            }
        }

        /// <summary>
        /// Static shortcut that goes through the main manager.
        /// </summary>
        public static void ShowMessage(string kind, string msg, string title = null, object args = null)
        {
            main.PopupMessage(kind, msg, title, args);
        }
        #endregion


        #region Event
        /// <summary>
        /// Dispatches with null data.
        /// </summary>
        public void Dispatch(object eventType)
        {
            Dispatch(eventType, null);
        }

        /// <summary>
        /// The Event region methods forward to the shared dispatcher, which also carries the
        /// "enterEnd" event raised after each animated screen change.
        /// </summary>
        public void Dispatch(object eventType, object data)
        {
            dispatcher.Dispatch(eventType, data);
        }

        public void AddListener(object eventType, AY_EventHandler handler)
        {
            dispatcher.AddListener(eventType, handler);
        }

        public void AddListener(object eventType, AY_EmptyHandler handler)
        {
            dispatcher.AddListener(eventType, handler);
        }

        public void RemoveListener(object eventType, AY_EventHandler handler)
        {
            dispatcher.RemoveListener(eventType, handler);
        }

        public void RemoveListener(object eventType, AY_EmptyHandler handler)
        {
            dispatcher.RemoveListener(eventType, handler);
        }

        public void RemoveListenerOfObject(object obj)
        {
            dispatcher.RemoveListenerOfObject(obj);
        }

        public bool HasListener(object eventType, AY_EventHandler handler)
        {
            return dispatcher.HasListener(eventType, handler);
        }

        public bool HasListener(object eventType, AY_EmptyHandler handler)
        {
            return dispatcher.HasListener(eventType, handler);
        }

        public void UpdateListener(bool toAdd, object eventType, AY_EventHandler callback)
        {
            dispatcher.UpdateListener(toAdd, eventType, callback);
        }

        public void UpdateListener(bool toAdd, object eventType, AY_EmptyHandler callback)
        {
            dispatcher.UpdateListener(toAdd, eventType, callback);
        }
        #endregion

        #region OnAndroidBack
        /// <summary>
        /// Reacts to Escape only when AY_RalbeVex.OnAndroidBack returns false, and never while a
        /// touch is active. The target is the topmost dialog, or the screen when no dialog is open.
        /// SendMessage uses its default RequireReceiver option, so a view without OnAndroidBack
        /// logs an error.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && (!AY_RalbeVex.OnAndroidBack()))
            {
                AY_View view = GetCurrScreenOrDialog();
                if (view != null)
                {
                    // ignoreParentInteractable lets a view answer the back key while the manager's
                    // input is disabled, for example during transitions.
                    if (interactable || (!interactable && view.ignoreParentInteractable))
                    {
                        if (Input.touchCount > 0) return;
                                view.SendMessage("OnAndroidBack");
                    }
                }
            }
        }
        #endregion

        #region Layer

        /// <summary>
        /// Holds the per-transform layer state that PopupToLayer and BackToPreLayer change.
        /// </summary>
        LayerManager layerMgr = new LayerManager();

        public LayerManager LayerMgr
        {
            get
            {
                return layerMgr;
            }
        }

        /// <summary>
        /// The transform is made active for the layer manager's call and then restored to the
        /// active state it had before, so hidden objects such as the safe-area bars can be moved as
        /// well.
        /// </summary>
        public void PopupToLayer(Transform trans, Layers layer, bool needRaycast = false, int tag = 0, bool raycastEnable = true)
        {
            bool state = trans.gameObject.activeSelf;
            trans.gameObject.SetActive(true);
            layerMgr.PopupToLayer(trans, layer, tag, needRaycast, raycastEnable);
            trans.gameObject.SetActive(state);
        }

        /// <summary>
        /// Returns the transform to the order the layer manager recorded for it.
        /// </summary>
        public void BackToPreLayer(Transform trans)
        {
            layerMgr.BackToPreOrder(trans);
        }
        #endregion

        /// <summary>
        /// A plain auto-property for callers to set and read; nothing in this class uses it.
        /// </summary>
        public string LastClickBtn { get; set; }
    }
}
