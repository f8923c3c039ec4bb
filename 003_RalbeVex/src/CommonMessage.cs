/*
 * Message view that shows a text bar, slides it in and back out with a Tween2DPosition, and then
 * reports completion through onAnimComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SYVORIX.UIFrame;
using DG.Tweening;

public class CommonMessage : AY_MessageView
{
    public GameObject MessageBar;//消息栏
    public Text Message;//消息文本 
    public Tween2DPosition mEffect;//消息栏入场出场动画 
    public float delay = 2f;//消息栏显示延迟时间 
    #region 声明周期
    public override void OnInit()
    {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
        this.MessageBar.SetActive(false);//初始时隐藏消息栏 
    }
    #endregion

    #region 外部接口
    public override void Show(string msg, string title = null, object args = null)
    {
        this.MessageBar.SetActive(true);//设置消息栏显示 
        this.Message.text = msg;//设置消息文本内容 
        StartCoroutine(DoEffect());

    }
    /// <summary>
    /// With the default delay of 2, the tween plays forward at 0.6 s and in reverse at 2.6 s, and
    /// onAnimComplete fires with viewName at 2.8 s.
    /// </summary>
    private IEnumerator DoEffect()
    {
        yield return new WaitForSeconds(0.6f);
        mEffect.PlayForward();
        yield return new WaitForSeconds(delay);
        //隐藏消息栏 
        mEffect.PlayReverse();
        yield return new WaitForSeconds(0.2f);
        onAnimComplete.Invoke(viewName);
    }
    #endregion

}
