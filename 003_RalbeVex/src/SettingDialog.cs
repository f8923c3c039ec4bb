/*
 * Settings dialog with sound and music toggles, Facebook connect state, contact, rating and a
 * hidden cheat entry. OnInit copies the mute flags into the toggles and subscribes their handlers,
 * and OnUninit removes them. Rating opens the questionnaire on a raised layer until QuCmpl is
 * stored, and the star rating dialog after that. The questionnaire's reward raises the home coin
 * and life buttons through PopUpBtns, and its finish lowers them again through PopBackBtns. Cheat
 * state is static, shared by every instance.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using DG.Tweening;
using SelbeRix.Facebook;
using SelbeRix.Utils;
using System.Collections;
using TMPro;
using UnityEngine;

public class SettingDialog : AY_DialogView
{
    public AY_Toggle SoundToggle;
    public AY_Toggle BGMToggle;

    public GameObject DisconnectBtn;
    public GameObject DataSyncBtn;
    public GameObject CheatBtn;
    public GameObject showCheatBtn;
    public TextMeshProUGUI prompt;

    Coroutine openPromtCor;

    /// <summary>
    /// Static, so only the first Init in a session resets ifCheat; later instances keep the
    /// unlocked state.
    /// </summary>
    static bool alreadyLoadDebug = false;
    int cheatCount = 0;
    /// <summary>
    /// Time.time of the first counted tap in the current cheat-tap window.
    /// </summary>
    float timer = 0;

    static bool ifCheat = false;
    /// <summary>
    /// Taps needed within the window to unlock the cheat button.
    /// </summary>
    private int ShowCheatClickCount = 30;

    public override void OnInit()
    {
        base.OnInit();

        Init();
    }

    public override void OnUninit()
    {
        base.OnUninit();
        UnInit();
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
    }

    void Init()
    {
        if (!alreadyLoadDebug)
        {
            ifCheat = false;
            alreadyLoadDebug = true;
        }


        // Debug builds always have cheat mode on.
        ifCheat = ifCheat || BuildSettings.IsDebug;

        SetCheatMode();

        // A toggle is on when its channel is not muted.
        SoundToggle.isOn = !AudioHelper.soundMute;
        BGMToggle.isOn = !AudioHelper.musicMute;

        SoundToggle.onClick.AddListener(OnSoundToggleClick);
        BGMToggle.onClick.AddListener(OnBGMToggleClick);

        UpdateConnectBtnState();
        prompt.gameObject.SetActive(false);
    }

	public void UpdateConnectBtnState()
	{
		if (FacebookUtils.IsLoggedIn())
		{
			UpdateConnectBtnState(true);
		}
		else
		{
			UpdateConnectBtnState(false);
		}
	}

    void UnInit()
    {
        SoundToggle.onClick.RemoveListener(OnSoundToggleClick);
        BGMToggle.onClick.RemoveListener(OnBGMToggleClick);
    }

    protected override void OnBtnCloseDialogClick()
    {
        viewManager.CloseDialog(viewName, GetEffectParam("HomeScreen", viewName, DIALOG_CLOSE));
    }

    protected override void OnAndroidBackClick()
    {
        LoadingHud loadingHud = AY_ViewManager.loadingInstance as LoadingHud;
        // Back is ignored while the loading HUD is visible.
        if (loadingHud != null && loadingHud.gameObject.activeSelf) return;

        OnBtnCloseDialogClick();
    }

    void UpdateConnectBtnState(bool isConnected = false)
    {
        DisconnectBtn.SetActive(isConnected);
        DataSyncBtn.SetActive(!isConnected);
    }

    void OnSoundToggleClick(string name)
    {
        // Turning sound on plays the click as feedback; turning it off stops playing sounds.
        AudioHelper.soundMute = !SoundToggle.isOn;

        if (!AudioHelper.soundMute)
        {
            AudioHelper.PlaySound("OnButtonClick", string.Empty);
        }
        else
        {
            AudioHelper.StopSound();
        }
    }

    void OnBGMToggleClick(string name)
    {
        AudioHelper.musicMute = !BGMToggle.isOn;

        AudioHelper.PlaySound("OnButtonClick", string.Empty);

        // Music restarts only when both music and sound are unmuted.
        if (!AudioHelper.musicMute && !AudioHelper.soundMute)
        {
            AudioHelper.PlayMusic("MusicGame/1", string.Empty, true);
        }
    }

    void OnBtnContactClick()
    {
        AY_WebView.ShowSupport();
    }

    void OnBtnRateClick()
    {
        // Records the persisted click flag before picking which dialog to open.
        AY_Data.SetBool("apprecorder", "HaveClickRateOnSeting", true, true);

        bool qucmpl = AY_Data.GetBool("apprecorder", "QuCmpl");

        if (!qucmpl)
        {
            PopupQuestionDlg();
        }
        else
        {
            viewManager.PopupDialogByDef("RateDialog");
        }
    }

    void PopupQuestionDlg()
    {
        viewManager.PopupDialogByDef("QuestionnaireDialog");
        AY_DialogView view = viewManager.GetDialog("QuestionnaireDialog");
        // Raised to the tutorial layer right away and again when the open animation starts. When
        // the animation finishes it returns to its previous layer and the home buttons are
        // lowered.
        viewManager.PopupToLayer(view.transform, Layers.DlgTutorial, true, 0, true);
        view.onAnimStateChanged.AddListener((detail) => {

            if (detail == AY_DialogView.ANIM_STATE_OPEN)
            {
                viewManager.PopupToLayer(view.transform, Layers.DlgTutorial, true, 0, true);
            }
            else if (detail == AY_DialogView.ANIM_STATE_FINISHED)
            {
                viewManager.BackToPreLayer(view.transform);
                PopBackBtns();
            }
        });
    }

	void OnQuAction(bool isPopQu)
	{
		HomeScreen homeScreen = FindObjectOfType<HomeScreen>();

		if (homeScreen)
		{
			if (isPopQu)
			{
				homeScreen.OnPopQuByClickRate();
			}
			else
			{
				homeScreen.OnCloseQu();
			}
		}
	}

	public void PopUpBtns()
    {
		HomeScreen homeScreen = FindObjectOfType<HomeScreen>();

		// Assumes a HomeScreen exists. Its buttons are lifted to the dialog layer so they stay
		// visible above the questionnaire.
		viewManager.PopupToLayer(homeScreen.moreCoinBtn.transform, Layers.Dialog, true, 1, false);
		viewManager.PopupToLayer(homeScreen.moreLifeBtn.transform, Layers.Dialog, true, 1, false);

		OnQuAction(isPopQu: true);
    }

    public void PopBackBtns()
    {
        HomeScreen homeScreen = FindObjectOfType<HomeScreen>();
        viewManager.BackToPreLayer(homeScreen.moreCoinBtn.transform);
        viewManager.BackToPreLayer(homeScreen.moreLifeBtn.transform);

		OnQuAction(isPopQu: false);
    }

    void OnBtnFBConnectClick()
    {
        viewManager.PopupDialogByDef("FBConnectDialog", "setting");
    }

    void OnBtnCheatClick()
    {
        DealCheat();
    }

    void OnBtnCheatDialogClick()
    {
        viewManager.PopupDialogByDef("CheatDialog");
    }

    void OnBtnFBConnectedClick()
    {
        OpenFBConnectedPrompt();
    }

    void OpenFBConnectedPrompt()
    {
         // Any running prompt is stopped before a new one starts, so two fade sequences never run
         // at once.
         if (openPromtCor != null)
        {
            StopCoroutine(openPromtCor);
            openPromtCor = null;
            openPromtCor = StartCoroutine(OpenPromptCor());
        }
        else
        {
            openPromtCor = StartCoroutine(OpenPromptCor());
        }
    }

    IEnumerator OpenPromptCor()
    {
        // Keeps the current alpha, sets the text to opaque white and tweens from that alpha up to
        // full. It then holds for 2 s, fades out over 0.3 s and hides.
        float alpha = prompt.gameObject.GetComponent<TextMeshProUGUI>().alpha;
        prompt.gameObject.SetActive(true);
        prompt.gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        prompt.gameObject.GetComponent<TextMeshProUGUI>().DOFade(alpha, 0.3f).From();
        yield return new WaitForSeconds(2);
        prompt.gameObject.GetComponent<TextMeshProUGUI>().DOFade(0, 0.3f);
        yield return new WaitForSeconds(0.3f);
        prompt.gameObject.SetActive(false);
        openPromtCor = null;
    }

    void DealCheat()
    {
        if (!ifCheat)
        {
            // The first tap opens a 15-second window. Later taps count only inside that window; a
            // tap outside it resets the count to 0 without counting itself.
            if (cheatCount == 0)
            {
                cheatCount += 1;
                timer = Time.time;
            }
            else
            {
                if (Time.time - timer <= 15 && Time.time - timer >= 0)
                {
                    cheatCount += 1;
                }
                else
                {
                    cheatCount = 0;
                }
            }

            // Thirty taps within 15 s of the first one unlock the cheat button; the count is per
            // instance, but the unlock is static.
            if (cheatCount >= ShowCheatClickCount)
            {
                ifCheat = true;

                SetCheatMode();
            }
        }
    }

    void SetCheatMode()
    {
        if (ifCheat)
        {
            OpenCheatMode();
        }
        else
        {
            CloseCheatMode();
        }
    }

    void CloseCheatMode()
    {
        showCheatBtn.SetActive(false);
    }

    void OpenCheatMode()
    {
        showCheatBtn.SetActive(true);
    }

    /// <summary>
    /// Clears the shared flag and this instance's count, then hides the button. A debug build turns
    /// it on again at the next Init.
    /// </summary>
    public void CloseCheat()
    {
        ifCheat = false;
        cheatCount = 0;

        CloseCheatMode();
    }
}
