/*
 * Base class for views run by AY_ViewManager. It holds the view's name and manager, controls input
 * through a CanvasGroup it creates on demand, and hosts child views under a SubViewContainer.
 * AddView instantiates a prefab, taken from the manager's preloaded set or else from Resources by
 * a per-type path, runs OnInit and OnLoad, then plays an enter transition. CloseView plays the
 * exit transition, and DestroyView runs OnUnload and OnUninit before destroying the object. OnInit
 * and OnLoad only set flags; the next Update turns them into onInitUpdated and onLoadUpdated
 * events, and AddView waits for onLoadUpdated before starting its effect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

namespace SYVORIX.UIFrame{
	public class AY_View : MonoBehaviour {
		[NonSerialized] public AY_View.ViewUpdatedEvent onInitUpdated = new AY_View.ViewUpdatedEvent();
		[NonSerialized] public AY_View.ViewUpdatedEvent onLoadUpdated = new AY_View.ViewUpdatedEvent();

		public bool ignoreParentInteractable;

		/// <summary>
		/// Both start true, so the first Update raises both events even if OnInit and OnLoad were
		/// never called; Update resets each flag after raising its event once.
		/// </summary>
		protected bool onInitInvoked = true;
		protected bool onLoadInvoked = true;

		#region main info
		private AY_ViewManager _viewManager;
		public AY_ViewManager viewManager{
			get { return _viewManager; }
		}

		public void SetViewManager(AY_ViewManager mgr){
			_viewManager = mgr;
		}

		private string _viewName;
		public string viewName{
			get { return _viewName; }
		}

		public void SetViewName(string value){
			_viewName = value;
		}
		#endregion

		#region controlling
		private RectTransform _rectTransform;
		/// <summary>
		/// Cached; a RectTransform is added if the object has none.
		/// </summary>
		public RectTransform rectTransform
		{
			get{
				if (_rectTransform == null) {
					_rectTransform = gameObject.GetComponent<RectTransform>();
					if (_rectTransform == null) {
						_rectTransform = gameObject.AddComponent<RectTransform>();
					}
				}
				return _rectTransform;
			}
		}

		private CanvasGroup _canvasGroup;
		/// <summary>
		/// On first access, an existing or newly added group is synced to the current interactable
		/// value.
		/// </summary>
		public CanvasGroup canvasGroup{
			get{
				if (_canvasGroup == null) {
					_canvasGroup = gameObject.GetComponent<CanvasGroup>();
					if (_canvasGroup == null) {
						_canvasGroup = gameObject.AddComponent<CanvasGroup>();
					}
					_canvasGroup.interactable = interactable;
					_canvasGroup.blocksRaycasts = interactable;
				}
				return _canvasGroup;
			}
		}

		public void SetIgnoreParentInteractable(bool value){
			ignoreParentInteractable = value;
			canvasGroup.ignoreParentGroups = ignoreParentInteractable;
		}

		public float alpha {
			set { canvasGroup.alpha = value;}
			get { return canvasGroup.alpha; }
		}

		Coroutine _autoEnableCoroutine;
		/// <summary>
		/// The latest time requested through SetDisable(float); it is never lowered, and SetEnable
		/// and SetDisable() do not clear it.
		/// </summary>
		float earlistEnableTime;

		IEnumerator AutoEnable(float delay) {
			yield return new WaitForSeconds (delay);
			SetEnable ();
		}

		/// <summary>
		/// Also cancels any pending auto-enable so that it cannot fire later.
		/// </summary>
		virtual public void SetEnable(){
			interactable = true;
			if (_autoEnableCoroutine != null) {
				StopCoroutine (_autoEnableCoroutine);
			}
		}

		virtual public void SetDisable(){
			interactable = false;
			//如果为SetDisable(),会强制取消先前所设定的延迟操作
			if (_autoEnableCoroutine != null) {
				StopCoroutine (_autoEnableCoroutine);
			}
		}

		/// <summary>
		/// Disables the view and re-enables it at the latest requested time: SetDisable(2) at time
		/// 10 targets 12, and a later SetDisable(1) at 10.5 keeps 12 and restarts the timer with
		/// 1.5 s.
		/// </summary>
		public void SetDisable(float autoEnableDelay){
			//清除自动可操作，并设置一个自动可操作的延迟
			//如果接下来的此方法被多次调用(每次调用的autoEnableDelay值不相同)，则取最大的那个延时
			float newEarliestEnableTime = autoEnableDelay + Time.time;
			earlistEnableTime = Mathf.Max (newEarliestEnableTime, earlistEnableTime);
			interactable = false;
			if (_autoEnableCoroutine != null) {
				StopCoroutine (_autoEnableCoroutine);
			}
			// Only a negative delay with no later pending time fails this check, which leaves the
			// view disabled with no timer.
			if(earlistEnableTime - Time.time >= 0){
				_autoEnableCoroutine = StartCoroutine (AutoEnable (earlistEnableTime - Time.time));
			}
		}

		public virtual bool interactable {
			set {
				_interactable = value;
				canvasGroup.interactable = value;
				canvasGroup.blocksRaycasts = value;
			}
			get { return _interactable; }
		}

		protected bool _interactable = true;		
		public virtual void OnUninit(){
		}

		/// <summary>
		/// Applies ignoreParentInteractable to the group and flags that onInitUpdated should fire
		/// on the next Update.
		/// </summary>
		public virtual void OnInit(){
			canvasGroup.ignoreParentGroups = ignoreParentInteractable;
			onInitInvoked = true;
		}

		public virtual void CheckSkin() { }

		public virtual void OnLoad(object args) {
			onLoadInvoked = true;
		}

		/// <summary>
		/// Requires viewManager to be set; this stops every coroutine on this view, including a
		/// pending auto-enable and WaitFor callbacks.
		/// </summary>
		public virtual void OnUnload(){
			StopAllCoroutines ();
			viewManager.RemoveListenerOfObject (this);
		}

		protected virtual void OnAfterLoadUpdated(){

		}

		List<UnityEngine.CanvasGroup> m_CanvasGroupCache = new List<UnityEngine.CanvasGroup>();
		private bool m_GroupsAllowInteraction = true;

		/// <summary>
		/// Unity sends this message when a CanvasGroup on this object or a parent changes. It walks
		/// up from this transform until it finds a non-interactable group, which blocks input, or a
		/// group that ignores its parents, which ends the walk.
		/// </summary>
		void OnCanvasGroupChanged()
		{
			// Figure out if parent groups allow interaction
			bool shouldBeEnabled = true;
			Transform t = transform;
			while (t != null)
			{
				t.GetComponents(m_CanvasGroupCache);
				bool shouldStop = false;
				for (int i = 0; i < m_CanvasGroupCache.Count; i++)
				{
					if (!m_CanvasGroupCache[i].interactable)
					{
						shouldBeEnabled = false;
						shouldStop = true;
					}
					if (m_CanvasGroupCache[i].ignoreParentGroups)
						shouldStop = true;
				}
				if (shouldStop)
					break;

				t = t.parent;
			}

			if (shouldBeEnabled != m_GroupsAllowInteraction)
			{
				m_GroupsAllowInteraction = shouldBeEnabled;
			}
		}
		/// <summary>
		/// True only when the parent groups allow input and the view's own flag is set.
		/// </summary>
		public virtual bool IsInteractable(){
			return m_GroupsAllowInteraction && interactable;
		}

		#endregion

		#region variants
		/// <summary>
		/// onInitUpdated is raised before onLoadUpdated, and OnAfterLoadUpdated runs after the load
		/// listeners.
		/// </summary>
		protected virtual void Update(){
			if (onInitInvoked) {
				onInitUpdated.Invoke (this);
				onInitInvoked = false;
			}
			if (onLoadInvoked) {
				onLoadUpdated.Invoke (this); 
				onLoadInvoked = false;
				OnAfterLoadUpdated ();
			}
		}

		#endregion

		#region functions 
		/// <summary>
		/// Yields frameCount frames and then calls fuc; with 0 the call happens inside
		/// StartCoroutine itself.
		/// </summary>
		IEnumerator ToWaitForFramesDo(int frameCount, Action fuc){
			while (frameCount-- > 0) {
				yield return null;
			}
			fuc ();
		}

		protected void WaitForFramesDo(int frameCount=1, Action fuc=null){
			StartCoroutine (ToWaitForFramesDo (frameCount, fuc));
		}

		IEnumerator ToWaitForSecondsDo(float seconds, Action fuc){
			yield return new WaitForSeconds (seconds);
			fuc ();
		}
		protected void WaitForSecondsDo(float seconds=1, Action fuc=null){
			StartCoroutine (ToWaitForSecondsDo (seconds, fuc));
		}
		#endregion

		#region subViews 
		private RectTransform _subViewContainer;

		private List<AY_View> subViewList = new List<AY_View>();

		/// <summary>
		/// Reuses a child named SubViewContainer; otherwise it creates one under this transform at
		/// unit scale and passes it to AY_ViewUtil.TransformFullParent.
		/// </summary>
		private RectTransform GetSubViewContainer(){
			if (_subViewContainer == null) {
				Transform t = transform.Find("SubViewContainer");
				_subViewContainer = t as RectTransform;
				if (_subViewContainer == null) {
					GameObject go = new GameObject ("SubViewContainer");
					_subViewContainer = go.AddComponent<RectTransform> ();
					_subViewContainer.SetParent (transform);
					_subViewContainer.localScale = Vector3.one;
					AY_ViewUtil.TransformFullParent (_subViewContainer);
				}
			}
			return _subViewContainer; 
		}

		/// <summary>
		/// The most recently added sub view is the top; returns null when there is none.
		/// </summary>
		public AY_View GetTopSubView(){
			if (subViewList.Count <= 0)
				return null;
			return subViewList [subViewList.Count - 1];
		}

		virtual protected string screenFormat {
			get { return "Prefabs/Screens/{0}"; }
		}

		virtual protected string dlgFormat {
			get { return "Prefabs/Dialogs/{0}"; }
		}

		virtual protected string hudFormat {
			get { return "Prefabs/Huds/{0}"; }
		}

		virtual protected string loadingFormat {
			get { return "Prefabs/Loadings/{0}"; }
		}

		virtual protected string msgFormat {
			get { return "Prefabs/Messages/{0}"; }
		}

		virtual protected string subViewFormat {
			get { return "Prefabs/SubViews/{0}"; }
		}

		/// <summary>
		/// Subclasses can change the Resources folders by overriding the format properties; an
		/// unknown type yields null.
		/// </summary>
		protected string GetViewSource(AY_ViewType viewType, string viewName){
			if (viewType == AY_ViewType.Screen) {
				return  string.Format (screenFormat, viewName);
			} else if (viewType == AY_ViewType.Dialog) {
				return  string.Format (dlgFormat, viewName);
			} else if (viewType == AY_ViewType.Hud) {
				return  string.Format (hudFormat, viewName);
			} else if (viewType == AY_ViewType.Loading) {
				return  string.Format (loadingFormat, viewName);
			} else if (viewType == AY_ViewType.Message) {
				return  string.Format (msgFormat, viewName);
			} else if (viewType == AY_ViewType.Subview) {
				return  string.Format (subViewFormat, viewName);
			}else {
				return null;
			}
		}

		/// <summary>
		/// The first matching check decides; Loading and Subview are never returned.
		/// </summary>
		protected AY_ViewType GetViewType(AY_View view){
			if (view is AY_ScreenView) {
				return AY_ViewType.Screen;
			} else if (view is AY_DialogView) {
				return AY_ViewType.Dialog;
			} else if (view is AY_HudView) {
				return AY_ViewType.Hud;
			} else if (view is IAY_MessageView) {
				return AY_ViewType.Message;
			} else {
				return AY_ViewType.None;
			}
		}

		/// <summary>
		/// Throws when no prefab loads at the path; if the prefab has no AY_View, the instance
		/// stays unparented and null is returned.
		/// </summary>
		protected AY_View GenerateView(GameObject parent, AY_ViewType viewType, string viewName){
			AY_View v;
			string path = GetViewSource (viewType, viewName);
			GameObject prefab = Resources.Load (path) as GameObject;
			if (prefab) {
				GameObject obj = GameObject.Instantiate (prefab);
				v = obj.GetComponent<AY_View> ();
				if (v != null) {
					v.gameObject.transform.SetParent(parent.transform);
					v.rectTransform.localScale = Vector3.one;
					v.SetViewName (viewName);
				}
			} else {
				throw new Exception ("[" + GetType () + "]无法找到所指定的prefab{" + path + "}");
			}
			return v;
		}

		//从配置表里增加视图
		protected AY_View GenerateView(GameObject parent, AY_ViewType viewType, string viewName, GameObject prefab){
			AY_View v;
			if (prefab) {
				GameObject obj = GameObject.Instantiate (prefab);
				v = obj.GetComponent<AY_View> ();
				if (v != null) {
					v.gameObject.transform.SetParent(parent.transform);
					v.rectTransform.localScale = Vector3.one;
					v.SetViewName (viewName);
				}
			} else {
				throw new Exception ("[" + GetType () + "]无法在viewManager中找到所指定的prefab.");
			}
			return v;
		}

		/// <summary>
		/// Sets up the new view in order: manager, OnInit, hidden and non-interactable, added to
		/// the list, then OnLoad with args.
		/// </summary>
		public AY_View AddView(AY_ViewType viewType, string viewName, 
			Hashtable effectArgs=null, object args=null){
			RectTransform parent = GetSubViewContainer ();
			AY_View v = null;

			// A prefab preloaded in the manager under this name takes priority over a Resources
			// load.
			GameObject vObj = viewManager.FindPrefabInPrePrabsArr (viewName);
			if (vObj != null) {
				v = GenerateView (parent.gameObject, viewType, viewName, vObj);
			} else {
				v = GenerateView (parent.gameObject, viewType, viewName);
			}

			v.SetViewManager (viewManager);
			v.OnInit ();
			v.alpha = 0;
			v.interactable = false;
			subViewList.Add (v);
			v.OnLoad (args);

			// Completion shows the view, calls OnEnterEnd and enables input.
			Action<object> OnEffectComplete = (data) => {
				v.alpha = 1;
				(v as AY_UIView).OnEnterEnd ();
				v.interactable = true;
			};
			if (effectArgs == null) {
				effectArgs = AY_Tween.Hash ("effect", AY_EffectType.None);
			}
			// A name entry replaces the whole table with the manager's predefined effect, so the
			// other keys passed in are dropped.
			if(effectArgs.Contains("name")){
				string defName = effectArgs["name"].ToString();
				effectArgs = AY_ViewManager.main.GetPredefineEffect(defName);
			}

			// An animated transition is used for enteranim or exitanim, or for any effect other
			// than None whose name lacks Slide; for example, Fade animates and SlideLeft does not.
			if( effectArgs.ContainsKey("enteranim") || 
					effectArgs.ContainsKey("exitanim") || 
					(effectArgs["effect"].ToString() != "None" 
						&& !effectArgs["effect"].ToString().Contains("Slide"))){
				UnityAction<AY_View> OnLoadUpdated = null;
				// Runs once on the next Update after OnLoad and removes itself before starting the
				// enter sequence.
				OnLoadUpdated = (AY_View v1) =>  {
					v.onLoadUpdated.RemoveListener(OnLoadUpdated);

					(v as AY_UIView).OnEnterBegin();

					// Waits 5 frames before showing the view and starting the transition.
					WaitForFramesDo(5, ()=>{
						v.alpha = 1;
						if(effectArgs.ContainsKey("enteranim") || 
							effectArgs.ContainsKey("exitanim")){
							AY_TransitionEffect.TransitWithViewAnim(this.gameObject, 
								v.gameObject, true, effectArgs, OnEffectComplete);
						}else{
							AY_TransitionEffect.Transit (this.gameObject, v.gameObject, 
								2, effectArgs, OnEffectComplete);
						}
					});

				};

				v.onLoadUpdated.AddListener(OnLoadUpdated);
			} else {
				// With None or a Slide effect, the view appears at once and OnEnterBegin is not
				// called.
				OnEffectComplete (null);
			}
			return v;
		}

		/// <summary>
		/// Disables input and calls OnExitBegin at once; removal from subViewList and the optional
		/// destroy happen only when the effect completes.
		/// </summary>
		public void CloseView(AY_View view, bool destroyView=true, Hashtable effectArgs=null){
			view.interactable = false;
			(view as AY_UIView).OnExitBegin ();

			Action<object> OnEffectComplete = (data) => {
				(view as AY_UIView).OnExitEnd ();
				subViewList.Remove (view);
				if (destroyView) {
					DestroyView (view);
				}
			};

			if (effectArgs == null) {
				effectArgs = AY_Tween.Hash ("effect", AY_EffectType.None);
			}
			if(effectArgs.Contains("name")){
				string defName = effectArgs["name"].ToString();
				effectArgs = AY_ViewManager.main.GetPredefineEffect(defName);
			}
			if(effectArgs.ContainsKey("enteranim") || 
				effectArgs.ContainsKey("exitanim") || 
				(effectArgs["effect"].ToString() != "None" )){
				if(effectArgs.ContainsKey("enteranim") || 
					effectArgs.ContainsKey("exitanim")){
					AY_TransitionEffect.TransitWithViewAnim(view.gameObject, 
						this.gameObject, false, effectArgs, OnEffectComplete);
				}else if(!effectArgs["effect"].ToString().Contains("Slide")){
					AY_TransitionEffect.Transit (view.gameObject, this.gameObject,
						1, effectArgs, OnEffectComplete);
				}else{
					// Slide effects finish at once on close, without a transition.
					OnEffectComplete (null);
				}
			} else {
				OnEffectComplete (null);
			}
		}

		/// <summary>
		/// Unloads and uninits the view before deactivating and destroying it, so its coroutines
		/// and manager listeners are gone first.
		/// </summary>
		public void DestroyView(AY_View view){
			view.OnUnload ();
			view.OnUninit ();
			view.gameObject.SetActive (false);
			GameObject.DestroyObject (view.gameObject);
			// Frees assets that the destroyed view alone referenced.
			Resources.UnloadUnusedAssets ();
		}
		#endregion

		/// <summary>
		/// Concrete UnityEvent type for onInitUpdated and onLoadUpdated, carrying the view that
		/// raised the event.
		/// </summary>
		public class ViewUpdatedEvent : UnityEvent<AY_View> {
			// nothing to do
		}

	}


	public class OnEffectEvent : UnityEvent<System.Object> {
		// nothing to do
	}
}
