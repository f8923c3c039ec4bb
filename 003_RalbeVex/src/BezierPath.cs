/*
 * Builds a smooth path through a list of 2D vertices as a chain of cubic Bezier curves, one per
 * consecutive pair, and samples points along it. Vertex edits only change the list; curves and
 * lengths are rebuilt by Update or RemoveVertexAll, so Update must run after edits and before
 * CalculateTrack. Each curve takes its control points from its neighbouring vertices through
 * CalculateControlPoint, and its length is approximated by summing segCountOfCurve chords stored
 * in its lengths array. CalculateTrack walks the total length in fixed steps, finds the curve each
 * step falls on, turns the remaining distance into a t value and evaluates the curve there.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BezierPath
{
    private float m_Length;
    private List<BezierCurve> m_Curves;
    private List<Vector2> m_Vertexes = new List<Vector2>();

    // The number of segments on each curve ,must > 2!
    private int segCountOfCurve = 200;

    // (0,1] The effect is more obvious as the value is smaller.
    private float smoothRatio = 1;

    public float length { get { return m_Length; } }

    public List<BezierCurve> curves { get { return m_Curves; } }

    public int curveCount { get { return m_Curves.Count; } }

    public int vertexCount { get { return m_Vertexes.Count; } }

    /// <summary>
    /// 计算出整段曲线，并求出总长度
    /// </summary>
    private void CalculateCurves()
    {
        // Both are reset before the vertex check, so with fewer than two vertices the path is left
        // with no curves and length 0.
        m_Length = 0;
        m_Curves = new List<BezierCurve>();
        // 至少给出2个端点
        if (m_Vertexes.Count < 2)
        {
            return;
        }

        // 可外层循环计算出N条曲线，但是由于每条曲线要利用左右曲线来计算出合适的两个控制点，所以外层循环计算i:[1,m_Vertexes.Count - 1) ，但是由于是给出的端点，故需要额外计算出最左侧端点与最右侧端点的曲线
        // 链接两个端点的三阶贝塞尔曲线分为4种情形， 1. 起始端点至第二个端点的曲线，2.最后一个端点至倒数第二个端点的曲线 3. 不在首尾端点的任意两端点之间的曲线（又分为2种情况，第i个端点到第i+1个端点是否是首尾端点）
        for (int i = 0; i < m_Vertexes.Count - 1; i++)
        {
            // p0为曲线起点 p1为曲线终点
            Vector2 p0 = m_Vertexes[i];
            Vector2 p1 = m_Vertexes[i + 1];
            // a为p0左侧的点，即上一条曲线的起点 b为p1右侧的点，即下一条曲线的终点
            Vector2 a = i > 0 ? m_Vertexes[i - 1] : m_Vertexes[0];
            Vector2 b = i < m_Vertexes.Count - 2 ? m_Vertexes[i + 2] : m_Vertexes[m_Vertexes.Count - 1];
            // 求出两个控制点的位置
            Vector2[] c = CalculateControlPoint(a, p0, p1, b, smoothRatio);
            // 两个端点的首尾曲线需要特殊赋值，因为两个端点的控制点应该是他们本身，不依赖于左右，此外还需要处理前后端点的问题
            if (i == 0)
                c[0] = a;
            // With exactly two vertices the single curve i = 0 is both first and last, so both
            // controls become the endpoints and the curve is a straight segment.
            if (i >= m_Vertexes.Count - 2)
                c[1] = b;

            // 保存每条曲线的起点终点，控制点
            m_Curves.Add(new BezierCurve(p0, p1, c[0], c[1]));
        }

        // 对每条曲线做细分计算，并求出其细分的总长度及曲线总长度
        for (int i = 0; i < m_Curves.Count; i++)
        {
            BezierCurve curve = m_Curves[i];
            // Entry 0 stays 0; entry j (j > 0) is the chord from the previous sample to the point
            // at t = (j + 1) / segCountOfCurve, so the chords together run from p0 to t = 1.
            curve.lengths = new float[segCountOfCurve];
            curve.lengths[0] = 0;
            // 前一个迭代的坐标 (记录基于时间间隔的路程)
            Vector2 pre = curve.p0;

            for (int j = 0; j < segCountOfCurve; j++)
            {
                if (j > 0)
                {
                    Vector3 p = CalculateBezier(curve.p0, curve.p1, curve.c0, curve.c1, (float)(j + 1) / segCountOfCurve);
                    // 求出细分长度
                    curve.lengths[j] = (float)Math.Sqrt((p.x - pre.x) * (p.x - pre.x) + (p.y - pre.y) * (p.y - pre.y));
                    // 求出每条曲线长度
                    curve.length += curve.lengths[j];
                    pre = p;
                }

            }

            // 求出总的曲线长度
            m_Length += curve.length;
        }
    }

    /// <summary>
    /// 通过s得到该路段的路程，
    /// </summary>
    /// <param name="segment"></param>
    /// <param name="dist"></param>
    /// <returns></returns>
    private float GetCurveT(BezierCurve segment, float dist)
    {
        // Adds up the chord lengths until the running sum reaches dist, so t moves in steps of 1 /
        // lengths.Length. If the sum never reaches dist, the result is 0.
        if (dist <= 0) return 0;

        float curT = 0;
        float totalDist = 0;
        int tLength = segment.lengths.Length;

        for (int i = 0; i < tLength; i++)
        {
            totalDist += segment.lengths[i];
            if (totalDist >= dist)
            {
                // Entry i ends at t = (i + 1) / tLength: with 200 entries, reaching dist at i = 49
                // gives t = 0.25.
                curT = (float)(i + 1) / tLength;
                break;
            }
        }

        return curT;
    }

    /// <summary>
    /// 参数设置 segOfCurve代表每一段曲线的细分份数
    /// 必须在AddVertex前调用
    /// </summary>
    /// <param name="segOfCurve"></param>
    public void Init(int segOfCurve = 200, float smoothRatio = 1)
    {
        // Both values take effect only on the next rebuild through Update or RemoveVertexAll;
        // segOfCurve sets the size of each curve's lengths array.
        this.segCountOfCurve = segOfCurve;
        this.smoothRatio = smoothRatio;
    }

    /// <summary>
    /// 计算轨迹
    /// </summary>
    /// <param name="trackPoints"></param>
    /// <param name="dist"></param>
    /// <param name="equidist"></param>
    public void CalculateTrack(ref List<List<Vector2>> trackPoints, float dist = 10f, bool equidist = true)
    {
        int curveIndex = 0;
        // Samples sit at 0, dist, 2*dist and so on below the total length: a length of 105 with
        // dist 10 gives 10 samples, at 0 through 90.
        int pointCount = Mathf.FloorToInt(m_Length / dist);
        float totalDist = 0;
        // At least one curve must exist. trackPoints must already hold one list per curve, because
        // each point is added to the list at its curve's index.
        float curveEndDist = m_Curves[0].length;
        for (int i = 0; i < pointCount; i++)
        {
            float validDist = dist * i;
            // The curve index advances past every curve the sample's distance has gone beyond, so a
            // curve shorter than dist may get no sample.
            while (validDist >= curveEndDist)
            {
                totalDist += m_Curves[curveIndex].length;
                curveIndex++;
                curveEndDist += m_Curves[curveIndex].length;
            }
            float curveT = 0;
            // In equidist mode the distance is turned into t through the chord table, so points
            // follow arc length. Otherwise the distance is divided linearly by the curve length,
            // which spaces points evenly in t and bunches them where the curve moves slowly.
            if (equidist)
            {
                curveT = this.GetCurveT(m_Curves[curveIndex], validDist - totalDist);
            }
            else
            {
                curveT = (validDist - totalDist) / m_Curves[curveIndex].length;
            }
            BezierCurve seg = m_Curves[curveIndex];
            Vector2 p = CalculateBezier(seg.p0, seg.p1, seg.c0, seg.c1, curveT);
            trackPoints[curveIndex].Add(p);
        }
    }
    /// <summary>
    /// 添加端点
    /// </summary>
    /// <param name="v"></param>
    public void AddVertex(Vector2 v)
    {
        m_Vertexes.Add(v);
    }

    public void AddVertex(int idx,Vector2 v)
    {
        // Insert shifts later vertices up by one; like the other single-vertex edits, it does not
        // rebuild the curves.
        m_Vertexes.Insert(idx, v);
    }

    /// <summary>
    /// 替换端点坐标
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="v"></param>
    public void ReplaceVertex(int idx, Vector2 v)
    {
        m_Vertexes[idx] = v;
    }
    /// <summary>
    /// 移除一个端点
    /// </summary>
    /// <param name="v"></param>
    public void RemoveVertex(Vector2 v)
    {
        // List.Remove removes only the first vertex equal to v.
        m_Vertexes.Remove(v);
    }

    public void RemoveVertex(int idx)
    {
        m_Vertexes.RemoveAt(idx);
    }

    /// <summary>
    ///  移除所有端点
    /// </summary>
    public void RemoveVertexAll()
    {
        // Unlike the single-vertex edits, clearing also rebuilds, which leaves no curves and a
        // length of 0.
        m_Vertexes.Clear();
        CalculateCurves();
    }

    public void Update()
    {
        CalculateCurves();
    }

    /// <summary>
    /// 计算某点两侧的控制点
    /// </summary>
    /// <param name="v0"></param>
    /// <param name="v1"></param>
    /// <param name="v2"></param>
    /// <returns></returns>
    public static Vector2[] CalculateControlPoint(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3, float smoothRatio = 1)
    {
        // (x1 ,y1)为v1的前一个端点，(x2,y2)为v2的后一个端点，(x3,y3)为两个控制点的计算值
        float _x10 = (v0.x + v1.x) / 2.0f;
        float _y10 = (v0.y + v1.y) / 2.0f;
        float _x21 = (v1.x + v2.x) / 2.0f;
        float _y21 = (v1.y + v2.y) / 2.0f;
        float _x32 = (v2.x + v3.x) / 2.0f;
        float _y32 = (v2.y + v3.y) / 2.0f;
        float L1 = (float)Math.Sqrt((v1.x - v0.x) * (v1.x - v0.x) + (v1.y - v0.y) * (v1.y - v0.y));
        float L2 = (float)Math.Sqrt((v2.x - v1.x) * (v2.x - v1.x) + (v2.y - v1.y) * (v2.y - v1.y));
        float L3 = (float)Math.Sqrt((v3.x - v2.x) * (v3.x - v2.x) + (v3.y - v2.y) * (v3.y - v2.y));
        float ratio_prev = L1 / (L1 + L2);
        float ratio_next = L2 / (L2 + L3);
        float _x1 = _x10 + (_x21 - _x10) * ratio_prev;
        float _y1 = _y10 + (_y21 - _y10) * ratio_prev;
        float _x2 = _x21 + (_x32 - _x21) * ratio_next;
        float _y2 = _y21 + (_y32 - _y21) * ratio_next;

        Vector2 cp0 = new Vector2(_x1 + (_x21 - _x1) * smoothRatio + v1.x - _x1, _y1 + (_y21 - _y1) * smoothRatio + v1.y - _y1);
        Vector2 cp1 = new Vector2(_x2 + (_x21 - _x2) * smoothRatio + v2.x - _x2, _y2 + (_y21 - _y2) * smoothRatio + v2.y - _y2);

        return new Vector2[] { cp0, cp1 };
    }

    /// <summary>
    /// 计算贝塞尔曲线，给定起始点和终点坐标和控制点坐标，与0.0-1.0之间的T值，计算出曲线中一点
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="cp0"></param>
    /// <param name="cp1"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Vector3 CalculateBezier(Vector3 p0, Vector3 p1, Vector3 cp0, Vector3 cp1, float t)
    {
        // Cubic Bernstein form: t = 0 gives p0 and t = 1 gives p1, and the controls pull the curve
        // toward themselves without lying on it.
        float _t = 1 - t;

        // 公式参照 https://baike.baidu.com/item/%E8%B4%9D%E5%A1%9E%E5%B0%94%E6%9B%B2%E7%BA%BF/1091769?fromtitle=%E8%B4%9D%E8%8C%9F%E6%9B%B2%E7%BA%BF&fromid=2136006&type=syn
        return (_t * _t * _t) * p0 + 3 * (_t * _t) * t * cp0 + 3 * _t * t * t * cp1 + t * t * t * p1;
    }

    /// <summary>
    /// 计算贝塞尔曲线，给定起始点和终点坐标和控制点坐标，与0.0-1.0之间的T值，计算出曲线中一点
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="cp0"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Vector2 CalculateBezier(Vector3 p0, Vector3 p1, Vector3 cp0, float t)
    {
        // Quadratic form with one control point. The Vector3 result is converted to Vector2, which
        // drops z.
        float _t = 1 - t;

        // 公式参照 https://baike.baidu.com/item/%E8%B4%9D%E5%A1%9E%E5%B0%94%E6%9B%B2%E7%BA%BF/1091769?fromtitle=%E8%B4%9D%E8%8C%9F%E6%9B%B2%E7%BA%BF&fromid=2136006&type=syn
        return _t * _t * p0 + 2 * _t * t * cp0 + t * t * p1;
    }

    /// <summary>
    /// 贝塞尔曲线片段， 由起始终点和两个控制点构成
    /// 以前：这是一个三阶贝塞尔曲线 如果是一阶的，则是一个线段，如果是二阶， 则由p0 cp p1组成，cp只有一个
    /// 现在：无论几阶，就是一个线段，上一个线段的终点作为这个线段的起点，下一个线段的起点作为这个线段的终点，控制点同理
    /// </summary>
    public class BezierCurve
    {
        /// <summary>
        /// Sum of the chord lengths, filled in by CalculateCurves.
        /// </summary>
        public float length;

        public Vector2 p0 = Vector2.zero;
        public Vector2 p1 = Vector2.zero;
        // 1.0f 表示控制点与锚点完全重合
        // 如果小于1，控制点会向外与锚点的切线重叠两者的切线会重合
        public Vector2 c0 = Vector2.zero;
        public Vector2 c1 = Vector2.zero;
        // 细分长度
        public float[] lengths;

        public BezierCurve(Vector2 p0, Vector2 p1, Vector2 c0, Vector2 c1)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.c0 = c0;
            this.c1 = c1;
        }
    }
}
