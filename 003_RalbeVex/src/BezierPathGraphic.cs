/*
 * Draws a connecting line through pressed-button positions with a LineRenderer, then fades the
 * line out when the press ends. Callers supply anchors through OnBtnClick or SetButtonPositions,
 * which also turn drawing on. Each Update copies the anchors into positons, adds one moving end
 * (the pointer, the tutorial hand or a trace target) and passes the result to SetPointsToLine,
 * which smooths it through LineSmoother. OnBtnOut stops the per-frame drawing and draws the last
 * shape once more. The LineCancel coroutine then tints, fades and clears the line. Separately,
 * SetTutorialLine samples a BezierPath into sprite images under m_TrackContainer, each rotated
 * toward the next point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
public class BezierPathGraphic : MonoBehaviour
{

    /// <summary>
    /// AddTestPoint gives this sprite to every tutorial point image it creates; when it is null,
    /// the Image keeps no sprite.
    /// </summary>
    [SerializeField] Sprite m_TrackTutorialSprite;
    /// <summary>
    /// Parent of the tutorial point images. Their local positions are track coordinates, so the
    /// track lives in this container's local space.
    /// </summary>
    [SerializeField] RectTransform m_TrackContainer;
    /// <summary>
    /// Material color set on every redraw in SetPointsToLine. OnBtnOut also fades with it when
    /// pressWordStyle is outside 0 to 3.
    /// </summary>
    [SerializeField] Color m_NormalColor= Color.white;
    /// <summary>
    /// OnBtnOut picks the fade color by pressWordStyle: 0 error, 1 repeat, 2 right and 3 extra.
    /// </summary>
    [SerializeField] Color m_RightColor = Color.white;
    [SerializeField] Color m_ErrorColor = Color.white;
    [SerializeField] Color m_RepeatColor = Color.white;
    [SerializeField] Color m_ExtraColor = Color.white;
    /// <summary>
    /// 绘制点之间的最大距离，距离越大，绘制出来的线越不平滑，距离越小，线越平滑，但是越耗效率
    /// </summary>
    [SerializeField] int m_PointdDistanceMax=325;
    /// <summary>
    /// Sets both the DOColor fade length and the wait after it in LineCancel. With 0.3, the line
    /// clears about 0.4 s after the press ends, counting the 0.1 s hold.
    /// </summary>
    [SerializeField] float m_PointBackDisableTime=0.3f;
    [SerializeField] float m_PointColorDisableTime=0.3f;

    public static float lineCancelUseTime=0.5f;
    /// <summary>
    /// Created on the first SetTutorialLine call and kept afterwards, so each later call adds its
    /// positions to this same path.
    /// </summary>
    BezierPath pathTutorial;
    /// <summary>
    /// One list of sampled points per curve of pathTutorial, rebuilt on every SetTutorialLine call.
    /// </summary>
    List<List<Vector2>> trackTutorialList=new List<List<Vector2>>();
    /// <summary>
    /// Pool of point images that grows only when a track has more points than it holds. Image k
    /// belongs to the k-th point of trackTutorialList counted in flattened order.
    /// </summary>
    List<Image> lineTutorialImage=new List<Image>();
    /// <summary>
    /// 教程时是否显示轨迹
    /// </summary>
    private bool isShowTutorialLine;
    /// <summary>
    /// 教程展示时小手的节点
    /// </summary>
    private GameObject tutorialHand;
    /// <summary>
    /// 描绘线的时候记录下按钮的坐标
    /// </summary>
    public List<Vector3> ButtonPosions = new List<Vector3>();
    /// <summary>
    /// OnBtnOut sets this true and ResetPointsToLine sets it false. LineCancel clears the line at
    /// the end of its fade only while it is still true, so a reset done during the fade is not
    /// repeated.
    /// </summary>
    private bool isDelay = true;
    public bool IsShowLine { get; set; }
    /// <summary>
    /// 是否显示轨迹
    /// </summary>
    bool isShowLine = false;
    /// <summary>
    /// When true and no traceTarget is set, Update adds the pointer, or the tutorial hand, as the
    /// moving end. A traceTarget is followed even when this is false.
    /// </summary>
    public bool traceMousePos = true;
    Coroutine simulateCoroutine;
    /// <summary>
    /// Scratch list that Update rebuilds each frame: the anchors plus the moving end. OnBtnOut
    /// draws it once more as the final shape.
    /// </summary>
    List<Vector3> positons = new List<Vector3>();
    /// <summary>
    /// 线条的段数
    /// </summary>
    public float lineSegmentSize = 1;

    /// <summary>
    /// Applied as both start and end width on every redraw.
    /// </summary>
    public float lineWidth = 1;
    Canvas _rootCanvas;
    /// <summary>
    /// Looked up once among the parents and cached. Its worldCamera converts the mouse position
    /// into world space.
    /// </summary>
    Canvas rootCanvas
    {
        get { if (_rootCanvas == null) { _rootCanvas = GetComponentInParent<Canvas>(); } return _rootCanvas; }
    }

    //鼠标按下
    public void OnBtnClick(Vector3 btnPos)
    {
        // Adds one anchor at the end and turns drawing on. The same position can be added more
        // than once.
        isShowLine = true;
        ButtonPosions.Add(btnPos);
    }

    /// <summary>
    /// Replaces all anchors with the objects' world positions at call time; later moves of those
    /// objects do not change the line.
    /// </summary>
    public void SetButtonPositions(List<GameObject> btns)
    {
        isShowLine = true;
        ButtonPosions.Clear();
        for (int i = 0; i < btns.Count; i++)
        {
            ButtonPosions.Add(btns[i].transform.position);
        }
    }

    /// <summary>
    /// Copies the positions one by one, so later changes to the caller's list do not change the
    /// line.
    /// </summary>
    public void SetButtonPositions(List<Vector3> positions)
    {
        isShowLine = true;
        ButtonPosions.Clear();
        for (int i = 0; i < positions.Count; i++)
        {
            ButtonPosions.Add(positions[i]);
        }
    }

    //鼠标按下时，中间出现了其他的文字
    public void OnBtnCancle()
    {
        // Drops the newest anchor. ButtonPosions must not be empty, because RemoveAt(-1) throws
        // ArgumentOutOfRangeException.
        ButtonPosions.RemoveAt(ButtonPosions.Count - 1);
    }

    //鼠标结束, 中途松开
    public void OnBtnOut(int pressWordStyle = 2, bool cancelLineNow = true)
    {
        // Stops per-frame drawing. In tutorial mode the line is cleared at once. Otherwise the
        // last frame's points, including the moving end, are drawn once more and faded in the
        // color that matches pressWordStyle.
        isShowLine = false;
        isDelay = true;
        if (isShowTutorialLine)
        {
            isShowTutorialLine = false;
            if (tutorialHand != null)
            {
                tutorialHand = null;
            } 
            ResetPointsToLine();
        }
        else
        {
            Color lineColor = m_NormalColor;
            if (pressWordStyle == 0)
            {
                lineColor = m_ErrorColor;
            }
            else if (pressWordStyle == 1)
            {
                lineColor = m_RepeatColor;
            }
            else if (pressWordStyle == 2)
            {
                lineColor = m_RightColor;
            }
            else if (pressWordStyle == 3)
            {
                lineColor = m_ExtraColor;
            }

            // Uses positons as the last Update left it, so the final shape still ends at the last
            // pointer or target position.
            SetPointsToLine(positons.ToArray());
            if (cancelLineNow)
            {
                // With cancelLineNow false, the line keeps its final shape until something calls a
                // reset.
                StartCoroutine(LineCancel(lineColor));
            }
        }
    }

    //线条变淡隐藏消失
    IEnumerator LineCancel(Color color)
    {
        // Sets the material to the result color, holds it for 0.1 s, tweens the alpha to 0 over
        // m_PointBackDisableTime with DOTween, waits out that tween and then clears the line.
        Color endColor = color;
        endColor.a = 0;
        m_MeshLine.material.color = color;
        yield return new WaitForSeconds(0.1f);
        m_MeshLine.material.DOColor(endColor, m_PointBackDisableTime);
        yield return new WaitForSeconds(m_PointBackDisableTime);
        // This flag is false only if ResetPointsToLine ran after OnBtnOut started this fade.
        if (isDelay)
        {
            ResetPointsToLine();
        }
        // Runs a teardown that was deferred by DestoryTutorialLine(true). That call passes false,
        // so it clears the flag and runs fully.
        if (DelayStopTutorialLine)
        {
            DestoryTutorialLine();
        }
    }

    /// <summary>
    /// Empties the renderer and the anchors at once but leaves isShowLine as it is. If drawing is
    /// still on, Update draws nothing until new anchors arrive, because it checks for at least one
    /// anchor.
    /// </summary>
    public void ClearLineNow()
    {
        m_MeshLine.positionCount = 0;
        m_MeshLine.SetPositions(new Vector3[0]);
        ButtonPosions.Clear();
    }

    /// <summary>
    /// When set, Update uses this transform's position as the moving end instead of the pointer.
    /// Set it to null to go back to the pointer.
    /// </summary>
    Transform traceTarget;
    public void SetTraceTarget(Transform target)
    {
        traceTarget = target;
    }

    /// <summary>
    /// Runs every frame while isShowLine is true. With no anchors nothing is redrawn, so the
    /// renderer keeps whatever it last showed.
    /// </summary>
    void Update()
    {
        if (isShowLine)
        {
            positons.Clear();
            for (int i = 0; i < ButtonPosions.Count; i++)
            {
                positons.Add(ButtonPosions[i]);
            }

            if (ButtonPosions.Count > 0)
            {
                //是否在绘制
                if (traceMousePos && traceTarget == null)
                {
                    Vector3 mousePos = Vector3.zero;
                    if (isShowTutorialLine)
                    {
                        // In tutorial mode tutorialHand must be non-null here; ShowTutorialLine is
                        // what supplies it.
                        mousePos = tutorialHand.transform.position;
                    }
                    else
                    {
                        // Needs a parent canvas with a worldCamera. The z of the result does not
                        // matter, because SetPointsToLine flattens every drawn point to z = 0.
                        mousePos = rootCanvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);

                    }
                    positons.Add(mousePos);
                }
                else if (traceTarget != null)
                {
                    //目标.
                    positons.Add(traceTarget.position);
                }
                SetPointsToLine(positons.ToArray());
            }
        }
    }
    /// <summary>
    /// 描绘轨迹时，去掉后面几个轨迹点
    /// </summary>
    void RmoveLastSeveralPosition()
    {
        if (ButtonPosions.Count > 0)
        {
            Vector3 pos = ButtonPosions[ButtonPosions.Count - 1];
            for (int i = positons.Count - 1; i >= 0; i--)
            {
                if (positons[i] != pos)
                {
                    positons.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
        }
    }
    void AddTestPoint(Vector2 v)
    {
        // Every point gets an image, so the images stay one per track point; one farther than
        // m_PointdDistanceMax from the container origin gets its image disabled.
        GameObject go = new GameObject("pt");
        // Assigning parent keeps the world transform, so local scale and position are set
        // afterwards to place the image in container space.
        go.transform.parent = m_TrackContainer;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = v;
        Image img = go.AddComponent<Image>();
        if (m_TrackTutorialSprite != null)
        {
            img.sprite = m_TrackTutorialSprite;
        }
        img.raycastTarget = false;
        // Sizes the image to its sprite's pixel size.
        img.SetNativeSize();
        img.color = new Color(1, 1, 1, 1);
        img.enabled = v.magnitude <= m_PointdDistanceMax;
        lineTutorialImage.Add(img);
        // Created inactive, like the reused images that SetTutorialLine deactivates.
        go.SetActive(false);
    }

    /// <summary>
    /// 设置轨迹点
    /// </summary>
    /// <param name="positions"></param>
    public void SetTutorialLine(List<Vector3> positions)
    {
        // The path keeps the points from earlier calls, so repeated calls extend it instead of
        // replacing it.
        if (pathTutorial == null)
        {
            pathTutorial = new BezierPath();
            pathTutorial.Init(1000, 0.8f);
        }
        for (int i = 0; i < positions.Count; i++)
        {
            // The z of each position is dropped; the path is 2D.
            Vector2 pos = new Vector2(positions[i].x, positions[i].y);
            pathTutorial.AddVertex(pos);
        }
        pathTutorial.Update();

        trackTutorialList.Clear(); 
        // When the path has no curves, the list stays empty and the pooled images keep their
        // current state.
        if (pathTutorial.curveCount > 0)
        {
            // CalculateTrack receives one empty list per curve through ref.
            for (int i = 0; i < pathTutorial.curveCount; i++)
            {
                trackTutorialList.Add(new List<Vector2>());
            }
            pathTutorial.CalculateTrack(ref trackTutorialList, 65, true);
            // Counts points across all curves, so it also serves as the image index.
            int index = 0;
            for (int i = 0; i < trackTutorialList.Count; i++)
            {
                for (int j = 0; j < trackTutorialList[i].Count; j++)
                {
                    if (index >= lineTutorialImage.Count)
                    {
                        AddTestPoint(trackTutorialList[i][j]);
                    }
                    else
                    {
                        if (i == trackTutorialList.Count - 1 || i == trackTutorialList.Count - 2)
                        {
                            lineTutorialImage[index].transform.localPosition = trackTutorialList[i][j];
                        }
                        lineTutorialImage[index].gameObject.SetActive(false);
                    }
                    index++;
                }
            }
            // Hides pooled images beyond this track's point count; for example, a pool of 40 with
            // 30 points hides images 30 to 39.
            for (int i = index; i < lineTutorialImage.Count; i++)
            {
                lineTutorialImage[i].gameObject.SetActive(false);
            }
            
            // Rotates each image to face the next point. lastIndex trails the current point by
            // one, so at point k it rotates image k-1. The last point's image keeps its rotation.
            // An offset of (0, 1) gives 90 and (0, -1) gives 270.
            Vector2 lastPos = Vector2.zero;
            int lastIndex = -1;
            for (int i = 0; i < trackTutorialList.Count; i++)
            {
                for (int j = 0; j < trackTutorialList[i].Count; j++)
                {
                    if (lastIndex != -1)
                    {
                        Vector2 offset = trackTutorialList[i][j] - lastPos;
                        float angle = angle_360(new Vector3(1, 0, 0), offset);
                        lineTutorialImage[lastIndex].transform.localRotation = Quaternion.Euler(0, 0, angle);
                    }
                    lastPos = trackTutorialList[i][j];
                    lastIndex++;
                }
            } 
        }
    }

    /// <summary>
    /// 展示轨迹动画
    /// </summary>
    /// <param name="isShowTutroial"></param>
    public void ShowTutorialLine(bool isShowTutroial, GameObject hand = null)
    {
        // In tutorial mode, Update follows the hand instead of the mouse, and SetPointsToLine
        // smooths at five times the scale.
        isShowTutorialLine = isShowTutroial;
        tutorialHand = hand; 
    }

    /// <summary>
    /// 是否延迟销毁
    /// </summary>
    private bool DelayStopTutorialLine = false;
    /// <summary>
    /// 隐藏轨迹动画，开关消失
    /// </summary>
    public void DestoryTutorialLine(bool delayStopTutorialLine = false)
    {
        // With true, this only records the request, and the next LineCancel to finish performs the
        // teardown. With false, it stops drawing, leaves tutorial mode and clears the line at
        // once.
        DelayStopTutorialLine = delayStopTutorialLine;
        if (DelayStopTutorialLine == true)
        {
            return;
        }
        isShowLine = false;
        isShowTutorialLine = false;
        if (tutorialHand != null)
        {
            tutorialHand = null;
        }
        ResetPointsToLine();
    }

    void ClearTutrialTrack()
    {
        for (int i = 0; i < lineTutorialImage.Count; i++)
        {
            lineTutorialImage[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Vector3.Angle only gives 0 to 180, so the z sign of the cross product picks the side. From
    /// (1,0,0), the vector (0,1,0) has cross z = 1 and returns 90; (0,-1,0) has cross z = -1 and
    /// returns 270. The same direction returns 360, which is the same rotation as 0.
    /// </summary>
    float angle_360(Vector3 from_, Vector3 to_)
    {
        Vector3 cross = Vector3.Cross(from_, to_);
        if (cross.z > 0)
            return Vector3.Angle(from_, to_);
        else
            return 360 - Vector3.Angle(from_, to_);
    }
    #region 用LineRenderer实现线条的描绘
    /// <summary>
    /// Receives the smoothed points. LineCancel fades its material color.
    /// </summary>
    [SerializeField] LineRenderer m_MeshLine;
    /// <summary>
    /// 描绘完成之后重置
    /// </summary>
    public void ResetPointsToLine()
    {
        // Clears the rendered points and the anchors. It sets isDelay false so a running
        // LineCancel does not clear again, and it leaves isShowLine unchanged.
        isDelay = false;
        m_MeshLine.positionCount = 0;
        ButtonPosions.Clear();
    }
    private Vector3[] linePositions = new Vector3[0];
    private Vector3[] linePositionsOld = new Vector3[0];
    /// <summary>
    /// Replaces the comparison array with an empty one, so the next SetPointsToLine call sees a
    /// length change.
    /// </summary>
    public void ResetLinePositionOld()
    {
        linePositionsOld = new Vector3[0];
    }
    public void SetPointsToLine(Vector3[] linePositions)
    {
        // A length change swaps in a zero-filled array. Going from 3 to 4 points, for example,
        // compares against four zero vectors.
        if (linePositionsOld.Length != linePositions.Length)
        {
            linePositionsOld = new Vector3[linePositions.Length];
        }
        bool diff = false;
        for (int i = 0; i < linePositions.Length; i++)
        {
            if (linePositions[i] != linePositionsOld[i])
            {
                diff = true;
            }
        }
        // Redraws only when at least one point differs from linePositionsOld. The material color
        // is reset to m_NormalColor first.
        if (diff)
        {
            m_MeshLine.material.color = m_NormalColor;
            // Tutorial points are scaled by 5 before smoothing and divided by 5 afterwards, which
            // makes the spacing five times finer. A 1-unit gap with lineSegmentSize 1 becomes 5
            // units, giving 5 segments and 4 inserted points instead of none. The caller's array
            // is scaled in place.
            if (isShowTutorialLine)
            {
                for (int i = 0; i < linePositions.Length; i++)
                {
                    linePositions[i] = linePositions[i] * 5;
                }
            }
            Vector3[] smoothed = LineSmoother.SmoothLine(linePositions, lineSegmentSize);
            m_MeshLine.positionCount = smoothed.Length;
            for (int i = 0; i < smoothed.Length; i++)
            {
                if (isShowTutorialLine)
                {
                    smoothed[i] = smoothed[i] / 5;
                }
                // Every drawn point is flattened to z = 0.
                smoothed[i].z = 0;
                m_MeshLine.SetPosition(i, smoothed[i]);
            }
            m_MeshLine.startWidth = lineWidth;
            m_MeshLine.endWidth = lineWidth;
        }


    }
    #endregion
}
