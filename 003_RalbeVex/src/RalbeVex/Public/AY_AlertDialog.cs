using System;
using System.Collections;
using UnityEngine;
using TMPro;
using SYVORIX.UIFrame;

namespace RalbeVex.Public
{
	/// <summary>
	/// The alert that AY_Utils.OpenAlertDialog opens: a title, a message and up to three buttons
	/// (btn_OK, btn_Cancel, btn_Other) with the labels and actions it was given. A button closes
	/// the alert, then runs its action. The back key presses the last button shown.
	/// </summary>
	public class AY_AlertDialog : AY_DialogView
	{
		public TextMeshProUGUI titleText;
		public TextMeshProUGUI messageText;
		public GameObject btn_OK;
		public GameObject btn_Cancel;
		public GameObject btn_Other;
		public TextMeshProUGUI okLabel;
		public TextMeshProUGUI cancelLabel;
		public TextMeshProUGUI otherLabel;

		private string[] labels = new string[0];
		private Action[] actions = new Action[0];

		public override void OnLoad(object args)
		{
			base.OnLoad(args);

			Hashtable table = args as Hashtable;
			if (table == null)
			{
				return;
			}
			labels = (table["labels"] as string[]) ?? new string[0];
			actions = (table["actions"] as Action[]) ?? new Action[0];

			titleText.text = (table["title"] as string) ?? string.Empty;
			messageText.text = (table["message"] as string) ?? string.Empty;

			SetButton(btn_OK, okLabel, 0);
			SetButton(btn_Cancel, cancelLabel, 1);
			SetButton(btn_Other, otherLabel, 2);
		}

		private void SetButton(GameObject button, TextMeshProUGUI label, int index)
		{
			bool shown = HasButton(index);
			button.SetActive(shown);
			if (shown)
			{
				label.text = labels[index];
			}
		}

		private bool HasButton(int index)
		{
			return index < labels.Length && !string.IsNullOrEmpty(labels[index]);
		}

		void OnBtnOKClick()
		{
			Press(0);
		}

		void OnBtnCancelClick()
		{
			Press(1);
		}

		void OnBtnOtherClick()
		{
			Press(2);
		}

		protected override void OnAndroidBackClick()
		{
			for (int i = labels.Length - 1; i >= 0; i--)
			{
				if (HasButton(i))
				{
					Press(i);
					return;
				}
			}
			Press(0);
		}

		private void Press(int index)
		{
			Action action = index < actions.Length ? actions[index] : null;
			actions = new Action[0];
			viewManager.CloseDialog(this, AY_EffectType.None);
			if (action != null)
			{
				action();
			}
		}
	}
}
