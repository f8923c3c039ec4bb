/*
 * Sets up one day's cell in a daily reward list from a Hashtable with title, itemCount and
 * dailyState keys, then styles the background, text material and arrow for that state. Clicking
 * the cell asks an open DailyRewardDialog to show its tutorial.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using System.Collections;
using UnityEngine.UI;
using SYVORIX;
using TMPro;

public class DailyItem : MonoBehaviour
{ 
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI countText;
	public Image bgImg;
	public Sprite[] bgs;
	/// <summary>
	/// Indexed by state: 0 for future days and 1 for now, past and fulfilled. textColors needs the
	/// same indices.
	/// </summary>
	public Material[] textMaterials;
	public Color[] textColors;
	public GameObject arrowImg;
	public Image itemImg;  
	private TextMeshProUGUI[] texts;

	AY_Button btn;
	public AY_Button Btn
	{
		get
		{
			if (btn == null)
			{
				btn = GetComponent<AY_Button>();
			}
			return btn;
		}
	}
	object args;
	int dayth=-1;
	public void Init(object args)
	{
		this.args = args;
		// A listener is added on every Init call, so a cell initialized twice runs OnBtnClick
		// twice per click.
		Btn.onClick.AddListener(OnBtnClick);
		Hashtable hashtable = args as Hashtable;
		string title = (string)hashtable["title"];
		// An itemCount of 50 gives "+50".
		string itemCountText = string.Format("+{0}", hashtable["itemCount"].ToString());
		if (titleText != null)
		{
			titleText.text = title;
		}

		if (countText != null)
		{
			countText.text = itemCountText;
		}
		// Enum.Parse accepts either the state's name or its numeric value as a string. An unknown
		// value throws ArgumentException.
		DailyState state = (DailyState)System.Enum.Parse(typeof(DailyState), hashtable["dailyState"].ToString()); 
		InitDailyState(state);
		SetText(state);
	}

	private void SetText(DailyState dailyState)
	{
		switch (dailyState)
		{
			case DailyState.Fullfil:
				break;
			case DailyState.Now:
				
				break;
			case DailyState.Future:
				break;
		}
	}

	/// <summary>
	/// 设置文字的材质
	/// </summary>
	/// <param name="index"></param>
	private void SetTextMaterial(int index)
	{ 
		// Collects the text components on every call and returns early when there are no texts or
		// no materials.
		texts = GetComponentsInChildren<TextMeshProUGUI>();
		if (texts.Length <= 0|| textMaterials.Length<=0)
		{
			return;
		}
		foreach (TextMeshProUGUI tmp in texts)
		{
			tmp.material = textMaterials[index];
			tmp.color = textColors[index];
		}
	}

	private void InitDailyState(DailyState dailyState)
	{
		switch (dailyState)
		{
			case DailyState.Past:
			case DailyState.Fullfil:
				SetTextMaterial(1);
				// Expects bgs to hold at least 3 sprites: 0 future, 1 now, 2 claimed (past or fulfilled).
				bgImg.sprite = bgs[2];
				if (arrowImg != null)
				{
					arrowImg.SetActive(true);
				}
                break;
			case DailyState.Now:
				SetTextMaterial(1);
				bgImg.sprite = bgs[1];
				if (arrowImg != null)
				{
					arrowImg.SetActive(true);
				}
				break;
			case DailyState.Future:
				SetTextMaterial(0);
				bgImg.sprite = bgs[0];
				if (arrowImg != null)
				{
					arrowImg.SetActive(false);
				}
				break;
		}
	}

 
	private void OnBtnClick(AY_Button name)
	{
		// Looked up by name. Nothing happens when no such dialog is open or it is not a
		// DailyRewardDialog.
		var dlg = AY_ViewManager.main.GetDialog("DailyRewardDialog") as DailyRewardDialog;
		if (dlg != null)
		{
			dlg.ShowTutorial();
		}
	}
}
