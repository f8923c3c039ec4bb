/*
 * Level-complete dialog. OnLoad fills the level and score text from an InfosPassedToOverDialog and
 * hides the back button, and OnAfterLoadUpdated starts the background effect and, 0.5 s later, the
 * star sequence. PlayStarAnim reveals one star per earned star on a fixed interval, then shows an
 * interstitial ad, fireworks and a back button that fades in. The next and back buttons set
 * closeDetail to 1 or 2 before closing, and the back button also goes to HomeScreen.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;
using SelbeRix.Facebook;

public class WinLevelDialog : AY_DialogView
{
    public List<GameObject> stars;
    public TextMeshProUGUI levelInfo;
    public TextMeshProUGUI scoreInfo;
    public GameObject bgEffect;
    public Sprite starCollected;
    private InfosPassedToOverDialog infos;
    public GameObject fireWorks;
    public GameObject btnBack;
    public float starAnimInternal = 0.2f;

    public override void OnLoad(object args)
    {
        Debug.Log(args);
        base.OnLoad(args);
        infos = args as InfosPassedToOverDialog;
        levelInfo.text = "Level " + infos.levelID;
        // The rich text puts a size-40 "Score" label on its own line above the score.
        scoreInfo.text = $"<size=40>Score</size>\r\n {infos.score}";
        btnBack.SetActive(false);
        GetRemoteRecorder();
    }
    void GetRemoteRecorder()
    {
        if (FacebookUtils.IsLoggedIn())
        {
            FBHelper.GetRemoteRecoder();
        }

    }
    protected override void OnAfterLoadUpdated()
    {
        base.OnAfterLoadUpdated();
        bgEffect.SetActive(true);
        GameUtils.WaitForSecondsDo(0.5f, () =>
        {
            PlayStarAnim();
        }); 
    }
    private void PlayStarAnim()
    {
        // stars needs at least starNum entries, and a starNum outside 1 to 3 reveals no star.
        if (infos.starNum == 1)
        {
            GameUtils.WaitForSecondsDo(0f, () =>
            {
                stars[0].SetActive(true);
            });
        }
        if (infos.starNum == 2)
        {
            GameUtils.WaitForSecondsDo(0f, () =>
            {
                stars[0].SetActive(true);
            });
            GameUtils.WaitForSecondsDo(starAnimInternal, () =>
            {
                stars[1].SetActive(true);
            });
        }
        if (infos.starNum == 3)
        {
            GameUtils.WaitForSecondsDo(0f, () =>
            {
                stars[0].SetActive(true);
            });
            GameUtils.WaitForSecondsDo(starAnimInternal, () =>
            {
                stars[1].SetActive(true);
            });
            GameUtils.WaitForSecondsDo(starAnimInternal * 2, () =>
            {
                stars[2].SetActive(true);
            });
        }

        // Waits until after the last star: with starAnimInternal 0.2 and 3 stars, 0.2*3+0.5 = 1.1
        // s.
        GameUtils.WaitForSecondsDo(starAnimInternal * infos.starNum + 0.5f, () =>
        {
            // Unity's == reports a destroyed object as null, so nothing runs if the dialog was
            // destroyed in the meantime.
            if (this != null)
            {
                AdsManager.ShowInterstitialAds(AdsTag.levelComplete);
                fireWorks.SetActive(true);
                btnBack.SetActive(true);
                CanvasGroup btnBackGroup = btnBack.GetAddComponent<CanvasGroup>();
                // Alpha is set to 0 first so that DOFade runs from transparent to opaque over 0.5
                // s.
                btnBackGroup.alpha = 0;
                btnBackGroup.DOFade(1, 0.5f);
            }
        });
    }
    private void OnBtnNextClick()
    {
        closeDetail = 1;
        viewManager.CloseDialog(viewName);
    }

    private void OnBtnBackClick()
    {
        closeDetail = 2;

        viewManager.LoadingMask(() =>
        {
            viewManager.CloseDialog(viewName);
            viewManager.GotoScreenForwardNone("HomeScreen", infos.starNum);
        });
    }
    protected override void OnAndroidBackClick()
    {
        // The back key does nothing until the back button appears at the end of the star sequence.
        if (btnBack.activeSelf)
        {
            OnBtnBackClick();
        }
    }

}
