/*
 * Exposes inspector-set CurveFlyConfig values, one per flying effect, through a static instance.
 */
using UnityEngine;
public class CurveManager : MonoBehaviour {
    public static CurveManager instance;

    [Tooltip("万能字母的飞行")]
    public CurveFlyConfig universal;
    [Tooltip("魔法棒的飞行")]
    public CurveFlyConfig magic;
    [Tooltip("剩余步数的飞行")]
    public CurveFlyConfig leftStepsBonus;
    [Tooltip("加分星星的飞行")]
    public CurveFlyConfig collectStar;
    [Tooltip("收集品(糖块)的飞行")]
    public CurveFlyConfig collectionsFly;
    [Tooltip("收集品（材料）的飞行")]
    public CurveFlyConfig collectionsMatFly;
    [Tooltip("泡泡的飞行")]
    public CurveFlyConfig bubbleFly;
    [Tooltip("加3步的飞行")]
    public CurveFlyConfig add_3_move;
    private void Awake()
    {
        // Stays null until this Awake runs, and any later CurveManager's Awake overwrites it.
        instance = this;
    }
}
