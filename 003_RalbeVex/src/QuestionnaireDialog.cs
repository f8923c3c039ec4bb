/*
 * Runs a questionnaire as a start page, one page per question item, then a rating page. Each load
 * calls Init to reset the pages and read the localized titles, then adds one to a stored pop
 * counter and logs it. Starting sets the index to 0 and CommitQuestion shows that item. Choosing
 * an option enables next, and next logs the answer and runs the NextQuestion coroutine, which
 * after a delay either advances or shows the rating page. Answering the last question grants the
 * reward and raises the home buttons; rate and X log the end with cmplCount.
 */
using System.Collections.Generic;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using SelbeRix.Analytics.GTA;
using SelbeRix.Common;
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using AY_Button = SYVORIX.AY_Button;
using DG.Tweening;
using SimpleJSON;

public class QuestionnaireDialog : AY_DialogView
{
    public Sprite bg1;
    public Sprite bg2;
    // text
    public Font questionItemFont;
    public Color fontColor;

    public TextMeshProUGUI m_StartTitleText;
    public TextMeshProUGUI m_QuestionTitleText;
    public TextMeshProUGUI m_RateTitleText;
    public TextMeshProUGUI m_StartHintText;

    // object
    public GameObject m_StartObject;
    public GameObject m_QuestionObject;
    public GameObject m_RateObject;

    /// <summary>
    /// Init hides every item and then shows element 0, so at least one item must be assigned.
    /// </summary>
    public GameObject[] m_QuestionItems = new GameObject[0];

    public GameObject m_Bar;
    public GameObject[] nextBtns;

    public CoinsFlyAnim coinFlyAnim;

    private JSONArray titles;
    private AY_ToggleGroup currToggleGroup;

    /// <summary>
    /// Stays -1 until the start button sets it to 0. After that it indexes both m_QuestionItems
    /// and, offset by one, titles.
    /// </summary>
    private int currQuestionIdx = -1;
    /// <summary>
    /// -1 means no option is chosen for the current question; OnBtnNextClick ignores clicks while
    /// it is -1.
    /// </summary>
    private int currSelectIdx = -1;
    /// <summary>
    /// Increases once per finished NextQuestion. After the last question it equals the item count,
    /// which makes the logged questionstatus 1.
    /// </summary>
    private int cmplCount;
    private int reward;
    private bool hasRate;

	/// <summary>
	/// Editor context-menu helper that gives every legacy Text child, inactive ones included, the
	/// configured font, size 30 and color.
	/// </summary>
	[ContextMenu("SetQuestionElement")]
	void SetQuestionElement()
	{
        Transform[] transforms = this.GetComponentsInChildren<Transform>(true);

        foreach (var tran in transforms)
		{
            var text = tran.GetComponent<Text>();

            if (text != null)
			{
                text.font = questionItemFont;
                text.fontSize = 30;
                text.color = fontColor;
			}

        }
	}

    public override void OnLoad(object args)
    {
        base.OnLoad(args);

        Init();
        LogQuestionPopCountGTA();
    }

    private void LogQuestionPopCountGTA()
	{
        // Persisted under "apprecorder"/"RateAPopTime". Each load adds one, so a stored 2 is saved
        // and logged as "3".
        int count = AY_Data.GetInt("apprecorder", "RateAPopTime", 0);
        
        count += 1;
        
		AY_Data.SetInt("apprecorder", "RateAPopTime", count, true);

        string eventName = "qu_poptimes";
        Dictionary<ParamKey, string> paramList = new Dictionary<ParamKey, string>();
        paramList.Add(ParamKey.Quantikumber, count.ToString());

        GameApp.gtaService.LogEvent(eventName, paramList);
    }

    /// <summary>
    /// Logs a caller-supplied count under the event name "qu_poptime", which differs from the
    /// "qu_poptimes" event above.
    /// </summary>
    static void LogQuestionPopTimeGTA(int popCount)
	{
		string eventName = "qu_poptime";
		Dictionary<ParamKey, string> paramList = new Dictionary<ParamKey, string>();
		paramList.Add(ParamKey.Quantikumber, popCount.ToString());

		GameApp.gtaService.LogEvent(eventName, paramList);
	}

	private void Init()
    {
        // Title layout: entry 0 is the start title, question i uses entry i+1, and the rating page
        // uses the last entry. With three items, the questions use entries 1 to 3.
        titles = AY_Data.GetJsonNode(AY_Localization.Language, "QuestionnaireDialog")["QuTitles"].AsArray;

        m_StartObject.SetActive(true);
        m_QuestionObject.SetActive(false);
        m_RateObject.SetActive(false);

        for (int i = 0; i < m_QuestionItems.Length; i++)
        {
            m_QuestionItems[i].SetActive(false);
        }
        m_QuestionItems[0].SetActive(true);
        m_StartTitleText.text = (string)titles[0];

        // The reward falls back to the ParamsUtils default when "appparams" has no value. A value
        // of 0 or 1 picks the singular hint and 5 picks the plural; the same value is granted
        // later in PlayCoinsFlyAnim.
        int rewardCoins = AY_Data.GetInt("appparams", "qu_reward", ParamsUtils.GetDefault<int>("qu_reward"));
        this.reward = rewardCoins;
        if (rewardCoins <= 1)
        {
            m_StartHintText.text = string.Format(AY_Localization.GetViewText(this.viewName, "QuStartHint_Single"), rewardCoins);
        }
        else
        {
            m_StartHintText.text = string.Format(AY_Localization.GetViewText(this.viewName, "QuStartHint_Plural"), rewardCoins);
        }

        GameApp.gtaService.LogQuestionnaireBegin();
    }

    void CommitQuestion()
    {
        // Requires currQuestionIdx to be set, which OnBtnStartClick or NextQuestion does first.
        m_QuestionItems[currQuestionIdx].SetActive(true);

        currToggleGroup = m_QuestionItems[currQuestionIdx].GetComponentInChildren<AY_ToggleGroup>();
        // Subscribed for each question and removed in OnBtnNextClick before advancing, so only the
        // visible group updates currSelectIdx.
        currToggleGroup.onValueChanged.AddListener(OnQuestionSelectChanged);
        m_QuestionTitleText.text = (string)titles[currQuestionIdx + 1];

        // The progress bar's selected index follows the question index.
        m_Bar.GetComponent<AY_ToggleGroup>().SelectedIndex = currQuestionIdx;
    }

    IEnumerator NextQuestion()
    {
        // Waits as long as the SetDisable(0.3f) call in OnBtnNextClick, so the answered item stays
        // on screen while input is blocked.
        yield return new WaitForSeconds(0.3f);

        m_QuestionItems[currQuestionIdx].SetActive(false);

        // On the last item the index is not advanced; the question page is swapped for the rating
        // page.
        if (currQuestionIdx >= m_QuestionItems.Length - 1)
        {
            m_QuestionObject.SetActive(false);
            m_RateObject.SetActive(true);

            m_RateTitleText.text = (string)titles[titles.Count - 1];
        }
        else
        {
            currQuestionIdx++;
            CommitQuestion();
        }

        cmplCount++;
    }

    void OnQuestionSelectChanged(int idx)
    {
        currSelectIdx = idx;
        SetNextBtnState(true);
    }

    void OnBtnStartClick()
    {
        m_StartObject.SetActive(false);
        m_QuestionObject.SetActive(true);

        SetNextBtnState(false);

        currQuestionIdx = 0;
        CommitQuestion();
    }

    void OnBtnNextClick()
    {
        // Both next buttons go back to disabled after 0.33 s, whether or not this click counted.
        WaitForSecondsDo(0.33f, () =>
        {
            SetNextBtnState(false);
        });

        // Without a selection the method returns early, before currSelectIdx is reset.
        if (currSelectIdx > -1)
        {
            currToggleGroup.onValueChanged.RemoveListener(OnQuestionSelectChanged);
            AudioHelper.PlaySound("OnButtonClick", string.Empty);

            this.SetDisable(0.3f);
            GameApp.gtaService.LogQuestionnaireItem(currQuestionIdx, currSelectIdx);

            StartCoroutine(NextQuestion());

            // StartCoroutine runs NextQuestion only up to its first wait, so the index here still
            // refers to the question just answered.
            if (currQuestionIdx >= m_QuestionItems.Length - 1)
            {
                RateHelper.HandleQuestionnaireCmpl();

                // Sets the bar to one past the last question index to mark the questionnaire as
                // complete.
                m_Bar.GetComponent<AY_ToggleGroup>().SelectedIndex = m_QuestionItems.Length;
                PopUpBtns();
                PlayCoinsFlyAnim();
            }
        }
        else
        {
            return;
        }

        // Forces a fresh selection before the next question can be submitted.
        currSelectIdx = -1;
    }

    void PopUpBtns()
    {
        SettingDialog obj = viewManager.GetDialog("SettingDialog") as SettingDialog;
        // The settings dialog may not be open, so its buttons are raised only when it is found.
        if (obj)
        {
            obj.PopUpBtns();
        }
    }

    void PlayCoinsFlyAnim()
    {
        HomeScreen home = FindObjectOfType<HomeScreen>();
        // Coins are granted and animated only when a HomeScreen exists; the fly animation borrows
        // its targets from the home screen's animation.
        if (home)
        {
            GoodsManager.IncreaseCoin(reward, source: 108);

			coinFlyAnim.destTrans = home.coinFlyAnim.destTrans;
			coinFlyAnim.moreCoinBtn = home.coinFlyAnim.moreCoinBtn;
            coinFlyAnim.coinParticle = home.coinFlyAnim.coinParticle;
			coinFlyAnim.PlayCoinsFlyAnim();
        }
    }

    void OnBtnRateClick()
    {
        hasRate = true;

        viewManager.CloseCurrDialogByDef();

        RateHelper.HandleRateBtnClicked(this.viewName, "btn_QuCmplRate");
		// questionstatus is 1 once every item was answered, otherwise 0.
		GameApp.gtaService.LogQuestionnaireEnd(
            eventType: "btn_rate", 
            mandatorypart: cmplCount,
			questionstatus: (cmplCount >= m_QuestionItems.Length ? 1 : 0)
        );
	}

    void SetNextBtnState(bool isEnable = false)
    {
        // Needs two elements: element 0 is shown while disabled and element 1 while enabled, and
        // both get the same interactable flag.
        nextBtns[0].SetActive(!isEnable);
        nextBtns[1].SetActive(isEnable);

        nextBtns[0].GetComponent<AY_Button>().interactable = isEnable;
        nextBtns[1].GetComponent<AY_Button>().interactable = isEnable;
    }

    protected override void NormalClose()
    {
        base.NormalClose();

        // Logged with the "btn_x" tag and the same completion fields as the rate path.
        GameApp.gtaService.LogQuestionnaireEnd(
            eventType: "btn_x",
            mandatorypart: cmplCount,
            questionstatus: (cmplCount >= m_QuestionItems.Length ? 1 : 0)
        );
    }

	[ContextMenu("设置点击热区")]
	public void SetBg()
	{
        // Editor helper that calls SetSelectionBarWidth on each matching child, inactive ones
        // included.
        SetWidthOfQuSelectionBar[] sets = this.GetComponentsInChildren<SetWidthOfQuSelectionBar>(true);
        for (int i = 0; i < sets.Length; i ++)
		{
            sets[i].SetSelectionBarWidth();
		}
     
	}
    }
