/*
 * Star rating dialog. Each load adds one to a stored RateBPopTime counter, hooks each star
 * trigger's down, enter and up events, and starts at five stars. OK, X and Android back each log
 * the level, the counter and a button tag. OK then opens the email dialog for three stars or
 * fewer, and the app-rate dialog otherwise.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine.UI;
using UnityEngine;

public class RateDialog : AY_DialogView
{
    public RateStarTrigger[] triggers;
    public Image[] RateStar;

    public Sprite WhiteStar;
    public Sprite YellowStar;

    /// <summary>
    /// Defaults to five stars and is reset to 5 on each load.
    /// </summary>
    private int selectedLevel = 5;
    /// <summary>
    /// True between a press and its release, so enter events change the level only while dragging
    /// across the stars.
    /// </summary>
    private bool m_isClicked = false;

    public override void OnInit()
    {
        base.OnInit();
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);

        int count = AY_Data.GetInt("apprecorder", "RateBPopTime", 0);        
        count += 1;
        AY_Data.SetInt("apprecorder", "RateBPopTime", count, true);

        for (int i = 0; i < triggers.Length; i++)
        {
            triggers[i].onEnter.AddListener((name) => OnStarEnter(name));
            triggers[i].onDown.AddListener((name) => OnStarDown(name));
            triggers[i].onUp.AddListener((name) => OnStarUp(name));
        }

        SetStarLevel(5);
    }

    void SetStarLevel(int level)
    {
        // Fixed at five, so RateStar needs at least five images. For example, level 3 makes stars
        // 0 to 2 yellow and stars 3 and 4 white.
        for (int i = 0; i < 5; i++)
        {
            RateStar[i].sprite = i < level ? YellowStar : WhiteStar;
        }

        this.selectedLevel = level;
    }

    void OnStarEnter(string name)
    {
        if (!m_isClicked) return;

        // The level is the last character of the trigger's name, so a name ending in "4" gives 4;
        // only one digit is read.
        int level = int.Parse(name.Substring(name.Length - 1, 1));
        SetStarLevel(level);
    }

    void OnStarDown(string name)
    {
        m_isClicked = true;

        int level = int.Parse(name.Substring(name.Length - 1, 1));
        SetStarLevel(level);
    }

    void OnStarUp(string name)
    {
        m_isClicked = false;
    }

    void OnBtnOKClick()
    {
        NormalClose();
        int count = AY_Data.GetInt("apprecorder", "RateBPopTime", 0);
        GameApp.gtaService.LogRateStar(selectedLevel, count, "Btn_OK");
        onClose.AddListener((detail) => {
            // Chooses the follow-up dialog once this one has closed: email for 1 to 3 stars, app
            // rating for 4 or 5.
            if (selectedLevel <= 3)
            {
                viewManager.PopupDialogByDef("SendEmailDialog");
            }
            else
            {
                viewManager.PopupDialogByDef("RateAppDialog");
            }
        });
    }

    protected override void OnBtnCloseDialogClick()
    {
        int count = AY_Data.GetInt("apprecorder", "RateBPopTime", 0);
        GameApp.gtaService.LogRateStar(selectedLevel, count, "btn_x");
        base.OnBtnCloseDialogClick();
    }

    protected override void OnAndroidBackClick()
    {
        int count = AY_Data.GetInt("apprecorder", "RateBPopTime", 0);
        GameApp.gtaService.LogRateStar(selectedLevel, count, "btn_back");
        base.OnAndroidBackClick();
    }
}
