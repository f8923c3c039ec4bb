/*
 * Extends AY_View with per-view UI behaviour. At load it fills tagged Text and TextMeshPro labels
 * from AY_Localization, and it routes every child AY_Button to one click handler that turns the
 * button name into an OnBtn{Name}Click message. Each lifecycle step is forwarded to an attached
 * IAY_ViewAttachment through SendMessage. The four enter/exit hooks also raise onAnimStateChanged
 * so listeners can follow a view's open and close. OnInit must run before OnLoad, because it
 * decides whether an attachment exists, and OnUnload removes the state and button listeners that
 * OnLoad added.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace SYVORIX.UIFrame{
	
	public class AY_UIView : AY_View {
		
		/// <summary>
		/// Returned by GetAdBannerMode unless a subclass overrides that method.
		/// </summary>
		[SerializeField]
		public RalbeVex.Public.ADBannerMode mADBannerMode;


		#region constructors
		protected const string SCREEN_FORWARD = "screenForward";
		protected const string SCREEN_FORWARD_NONE = "screenForwardNone";
		protected const string SCREEN_BACK = "screenBack";
		protected const string DIALOG_OPEN = "dialogOpen";
		protected const string DIALOG_CLOSE = "dialogClose";
		protected const string HUD_OPEN = "hudOpen";
		protected const string HUD_CLOSE = "hudClose";
		protected const string SUB_VIEW_OPEN = "subViewOpen";
		protected const string SUB_VIEW_CLOSE = "subViewClose";
		#endregion

		public List<AY_TutorialMark> tutorialMarks;
		#region  action
		/// <summary>
		/// Raised with an AY_DialogView animation state by OnEnterBegin, OnEnterEnd, OnExitBegin
		/// and OnExitEnd; OnUnload clears it, so listeners must be added again after a reload.
		/// </summary>
		[NonSerialized] public AY_UIView.ViewAnimStateEvent onAnimStateChanged = new AY_UIView.ViewAnimStateEvent();

		/// <summary>
		/// Sound name played on button clicks and on the Android back key; when empty,
		/// OnActionBtnClick plays no click sound.
		/// </summary>
		[SerializeField]
		private string m_ButtonClickAudio = "OnButtonClick";

		[SerializeField]
		/// <summary>
		/// 如果这个值为true,则默认在此Screen链上按下Android物理返回键时会播放ButtonSound音效文件。
		/// 反之则不播放。
		/// </summary>
		private bool m_PlayAndroidBackAudio = true;
		#endregion

		/// <summary>
		/// Set once in OnInit; while false, every lifecycle SendMessage to the attachment is
		/// skipped, so an attachment added after OnInit receives none of them.
		/// </summary>
		private bool hasAttachment = false;
		public AY_View owner;
		/// <summary>
		/// Holds exactly the buttons hooked in InitActionButtons, so UninitActionButtons removes
		/// those same listeners even if the children change in between.
		/// </summary>
		AY_Button[] actionButtons = new AY_Button[0];

		/// <summary>
		/// {0} is the cleaned button name, giving for example OnBtnPlayClick.
		/// </summary>
		string actionBtnClickMsgFromat = "OnBtn{0}Click";

		public virtual RalbeVex.Public.ADBannerMode GetAdBannerMode()
		{
			return this.mADBannerMode;
		}

		public string buttonClickAudio
		{
			get{ return m_ButtonClickAudio;}
		}

		#region inherited methods
		override public void OnInit(){
			base.OnInit ();

			hasAttachment = GetComponent<IAY_ViewAttachment> ()!=null;
			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewInit", SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// CheckSkin runs before the base load, and texts are localized and buttons hooked before
		/// the attachment receives OnViewLoad.
		/// </summary>
		override public void OnLoad(object args) {
			CheckSkin ();

			base.OnLoad (args);

			InitLanguageTexts ();

			InitActionButtons ();

			if (hasAttachment) { // call attachment method
				// A null args reaches OnViewLoad as the boxed integer 0.
				object param = (args == null) ? 0 : args;
				SendMessage ("OnViewLoad", param, SendMessageOptions.DontRequireReceiver);
			}
		}

		public virtual void OnEnterBegin() {
			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewEnterBegin", SendMessageOptions.DontRequireReceiver);
			}
			onAnimStateChanged.Invoke (AY_DialogView.ANIM_STATE_OPEN);
		}

		public virtual void OnEnterEnd() {
			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewEnterEnd", SendMessageOptions.DontRequireReceiver);
			}
			onAnimStateChanged.Invoke (AY_DialogView.ANIM_STATE_OPENED);
		}

		public virtual void OnExitBegin() {
			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewExitBegin", SendMessageOptions.DontRequireReceiver);
			}
			onAnimStateChanged.Invoke (AY_DialogView.ANIM_STATE_CLOSE);
		}

		public virtual void OnExitEnd() {
			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewExitEnd", SendMessageOptions.DontRequireReceiver);
			}
			onAnimStateChanged.Invoke (AY_DialogView.ANIM_STATE_FINISHED);
		}

		/// <summary>
		/// The base unload stops coroutines and drops manager listeners first; the attachment is
		/// told last.
		/// </summary>
		override public void OnUnload() {
			base.OnUnload ();

			// release resource
			onAnimStateChanged.RemoveAllListeners();
			UninitActionButtons ();

			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewUnload", SendMessageOptions.DontRequireReceiver);
			}
		}

		override public void OnUninit() {
			base.OnUninit ();

			if (hasAttachment) { // call attachment method
				SendMessage ("OnViewUninit", SendMessageOptions.DontRequireReceiver);
			}
		}
		#endregion

		#region action buttons
		/// <summary>
		/// Includes inactive children; subclasses can override this to limit which buttons get the
		/// shared click handler.
		/// </summary>
		protected virtual AY_Button[] GetActionButtons(){
			AY_Button[] buttons = GetComponentsInChildren<AY_Button> (true);
			return buttons;
		}

		/// <summary>
		/// Plays the click sound if the button allows it, plays the button's Animation clip if one
		/// is set, then sends a message named after the button to this object.
		/// </summary>
		void OnActionBtnClick(AY_Button target){
			if (target.playClickAudio && !string.IsNullOrEmpty (m_ButtonClickAudio)) {
				AudioHelper.PlaySound (m_ButtonClickAudio);
			}
			Animation anim = target.GetComponent<Animation> ();
			if (anim != null && anim.clip != null) {
				anim.Play ();
			}

			string n = target.name;
			// Strips a leading btn_ or btn in any case, then removes every other btn or Btn and
			// capitalizes the first letter: btn_play gives Play, BtnShopbtn gives Shop.
			if(n.Length >= 4 && n.Substring(0,4).ToLower()=="btn_"){
				n = n.Substring (4, n.Length - 4);
			}else if(n.Length >= 3 && n.Substring(0,3).ToLower()=="btn"){
				n = n.Substring (3, n.Length - 3);
			}
			n = n.Replace ("btn", string.Empty);
			n = n.Replace ("Btn", string.Empty);
			if (n.Length > 0) {
				n = n.Substring (0, 1).ToUpper () + n.Substring (1, n.Length - 1);
			}

			string btnMethodName = string.Format (actionBtnClickMsgFromat, n);

			// No receiver is required, so a button without a matching method only gets its sound
			// and animation.
			SendMessage (btnMethodName, SendMessageOptions.DontRequireReceiver);

            // Recorded as viewName.Name; for example, view Main with button btn_play gives
            // Main.Play.
            viewManager.LastClickBtn = this.viewName + "." + n;

        }
		void InitActionButtons() {
			// init action buttons
			actionButtons = GetActionButtons();
			int n = actionButtons.Length;
			for ( int i = 0; i < n; ++i ) {
				AY_Button button = actionButtons [i];
				button.onClick.AddListener (OnActionBtnClick);
			}				
		}

		void UninitActionButtons() {
			int n = actionButtons.Length;
			for ( int i = 0; i < n; ++i ) {
				AY_Button button = actionButtons [i];
				button.onClick.RemoveListener (OnActionBtnClick);
			}
		}
		#endregion


		#region language method
		/// <summary>
		/// Collects Text and TextMeshProUGUI children, inactive ones included, and keeps only those
		/// tagged simtext or langtext in any letter case.
		/// </summary>
		protected virtual Object[] GetLanguageTexts() {
			Object[] uiTexts = GetComponentsInChildren<Text> (true);
			Object[] tmpTexts = GetComponentsInChildren<TMPro.TextMeshProUGUI> (true);

			List<Object> objList = new List<Object> ();
			objList.AddRange (uiTexts);
			objList.AddRange (tmpTexts);

			List<Object> results = new List<Object> ();
			for (int i = 0; i < objList.Count; i++) {
				string tag = ((Component)objList [i]).tag;
				if (!string.IsNullOrEmpty (tag)) {
					if (tag.ToLower () == "simtext" || tag.ToLower () == "langtext") {
						results.Add (objList[i]);
					}
				}
			}

			return results.ToArray();
		}
			
		protected virtual void SetText(Text target, string content) {
			if (target != null) {
				target.text = content;
			}
		}

		protected virtual void SetTMPText(TMPro.TextMeshProUGUI target, string content) {
			if (target != null) {
				target.text = content;
			}
		}

		void InitLanguageTexts() {
			Object[] texts = GetLanguageTexts ();
			for (int i = 0; i < texts.Length; i++) {
				Object obj = texts [i];
				// uitext
				Text textObj =  obj as Text;
				if (textObj != null) {
					// The lookup key is this view's name plus the label's GameObject name, so
					// renaming a label object changes which text it gets.
					textObj.text =  AY_Localization.GetViewText (viewName, textObj.name);
				}
				// textmeshprougui
				TMPro.TextMeshProUGUI textMP = obj as TMPro.TextMeshProUGUI;
				if (textMP != null) {
					textMP.text = AY_Localization.GetViewText (viewName, textMP.name);
				}
			}

		}
		#endregion

		#region android return
		/// <summary>
		/// Plays the click sound if m_PlayAndroidBackAudio is set and sends OnAndroidBackClick, but
		/// only when the view and its parent groups allow input.
		/// </summary>
		protected virtual void OnAndroidBack() { // call from attachment
			// unscaledTime keeps this 0.3 second guard working while Time.timeScale is 0; a second
			// press within 0.3 s of an accepted one is ignored.
			if (IsInteractable () && (Time.unscaledTime - lastAndroidBackTime > 0.3f)) { // avoid back twice
				if (m_PlayAndroidBackAudio) {
					AudioHelper.PlaySound (m_ButtonClickAudio);
				}
				SendMessage ("OnAndroidBackClick", SendMessageOptions.DontRequireReceiver);
				lastAndroidBackTime = Time.unscaledTime;
			}
		}

		float lastAndroidBackTime = 0;
		#endregion

		#region Animation
		/// <summary>
		/// Passes straight to the view manager with tag 0.
		/// </summary>
		protected virtual System.Collections.Hashtable GetEffectParam(string to, string from=null, string defaultEffect=null) { 
			return viewManager.GetEffectParam (to, from, 0, defaultEffect);
		}

		protected virtual System.Collections.Hashtable GetEffectParam(string to, string from=null, int tag=0, string defaultEffect=null) { 
			return viewManager.GetEffectParam (to, from, tag, defaultEffect);
		}
		#endregion

		/// <summary>
		/// Concrete UnityEvent type carrying the int animation state, so the field can be created
		/// and serialized as a UnityEvent.
		/// </summary>
		public class ViewAnimStateEvent : UnityEvent<int> {
			// nothing to do
		}

	}
}
