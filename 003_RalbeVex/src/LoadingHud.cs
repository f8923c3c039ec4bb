/*
 * Loading overlay that the user can cancel. OnLoad reads cancel_time and
 * allow_android_back_directly from its Dictionary args and stamps the start time. The back key
 * either cancels at once or goes through the same elapsed-time check as the stop button.
 * CancelLoading sets the flag that IsCancelled returns, runs onCanceledDo and hides the HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;
using UnityEngine.Events;
using RalbeVex.Public;

public class LoadingHud : AY_HudView {
    public UnityEvent onCanceledDo;
    bool _cancelled = false;
    float cancel_time = 8f;
    bool allow_android_back_directly = true;
    float start_loading_time = 0;

    protected override void Update()
    {
        base.Update();
        // Escape is the Android back key in Unity. Only handled here when ignore_manager_control
        // is set, and AY_RalbeVex.OnAndroidBack gets first chance.
        if (this.ignore_manager_control && Input.GetKeyDown(KeyCode.Escape))
        {
            if (!AY_RalbeVex.OnAndroidBack())
            {                
                OnAndroidBackClick();
            }
        }
    }

    public bool ignore_manager_control = false;

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        AY_ViewUtil.TransformFullParent(rectTransform);
        // args must be a Dictionary<string, object> that holds both keys, with a boxed float and a
        // boxed bool; a missing key or a value of another type throws.
        var dicArgs = (System.Collections.Generic.Dictionary<string, object>)(args);
        cancel_time = (float)dicArgs["cancel_time"];
        allow_android_back_directly = (bool)dicArgs["allow_android_back_directly"];


        //检出时间
        start_loading_time = Time.time;
        _cancelled = false;
    }
    public bool IsCancelled()
    {
        return _cancelled;
    }
    void OnBtnStopLoadingClick()
    {
        // A cancel_time of 0 turns this path off entirely. With cancel_time 8, a press 5 s after
        // OnLoad is ignored, and a press at 8 s or later cancels.
        if (cancel_time == 0 || (Time.time - start_loading_time) < cancel_time)
            return;//加载时长不够长（按钮没出现）
        CancelLoading();
    }
    void OnAndroidBackClick()
    {
        if (!allow_android_back_directly)
        {
            OnBtnStopLoadingClick();
        }
        else
        {            
            {
                CancelLoading();
            }
        }
    }
    void CancelLoading()
    {
        Debug.Log(("CancelLoading........" + onCanceledDo) == "|");
        _cancelled = true;
        AudioHelper.PlaySound(buttonClickAudio);
        if (onCanceledDo != null)
        {
            onCanceledDo.Invoke();
        }
        AY_ViewManager.SetLoadingHud(false, 8 * 1f);
        AY_ViewManager.main.SetEnable();
    }
}
