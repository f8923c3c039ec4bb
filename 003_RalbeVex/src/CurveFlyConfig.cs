/*
 * Holds the tunable settings for a curve-driven fly effect. Five animation curves cover path,
 * shrinking circle radius, circular speed, alpha and scale, and each has its own time value.
 * Vector2 pairs give start offsets and the rotation, alpha and scale ranges. Serializable lets
 * Unity save and edit it inline.
 */
using System;
using UnityEngine;

[Serializable]
public class CurveFlyConfig {
    [Tooltip("飞行轨迹曲线")]
    public AnimationCurve moveCurve;
    [Tooltip("圆周运动半径缩小轨迹曲线")]
    public AnimationCurve radiusCurve;
    [Tooltip("圆周运动速度（线速度）")]
    public AnimationCurve rotateCurve;
    [Tooltip("透明度的变化曲线")]
    public AnimationCurve alphaCurve;
    [Tooltip("缩放的变化曲线")]
    public AnimationCurve scaleCurve;
    public float positionTime = 1f;
    public float radiusTime = 1f;
    public float rotateTime = 1f;
    public float alphaTime = 1f;
    public float scaleTime = 1f;
    public float delayTimeToHide = 0;
    [Tooltip("起始半径的X轴偏移范围")]
    public Vector2 startXOffsetRange = new Vector2(0, 50);
    [Tooltip("起始半径的Y轴偏移范围")]
    public Vector2 startYOffsetRange = new Vector2(0, 50);
    [Tooltip("圆周运动旋转的角度范围（范围内随机）")]
    public Vector2 rotateAngleRange = new Vector2(-720f, 720f);
    public Vector2 alphaRange = new Vector2(1f, 0f);
    public Vector2 scaleRange = new Vector2(1f, 0f);

}
