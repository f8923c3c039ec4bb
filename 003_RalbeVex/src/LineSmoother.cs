/*
 * Turns a polyline into a denser curve. Each coordinate becomes an AnimationCurve keyed at the
 * point index with smoothed tangents. Extra points are then sampled between neighbors so the
 * spacing is about segmentSize. Empty input returns an empty array, and a single point returns
 * just that point.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineSmoother : MonoBehaviour
{

    /// <summary>
    /// 描绘曲线
    /// </summary>
    /// <param name="inputPoints"></param>
    /// <param name="segmentSize"></param>
    /// <returns></returns>
    public static Vector3[] SmoothLine(Vector3[] inputPoints, float segmentSize)
    {

        // 生成三次样条所需的数据
        AnimationCurve curveX = new AnimationCurve();
        AnimationCurve curveY = new AnimationCurve();
        AnimationCurve curveZ = new AnimationCurve();
        // Point i is keyed at time i, so integer times return the input points and times in
        // between fall on the curve.
        Keyframe[] keyFrameX = new Keyframe[inputPoints.Length];
        Keyframe[] keyFrameY = new Keyframe[inputPoints.Length];
        Keyframe[] keyFrameZ = new Keyframe[inputPoints.Length];
        for (int i = 0; i < inputPoints.Length; i++)
        {
            keyFrameX[i] = new Keyframe(i, inputPoints[i].x);
            keyFrameY[i] = new Keyframe(i, inputPoints[i].y);
            keyFrameZ[i] = new Keyframe(i, inputPoints[i].z);
        }
        curveX.keys = keyFrameX;
        curveY.keys = keyFrameY;
        curveZ.keys = keyFrameZ;
        for (int i = 0; i < inputPoints.Length; i++)
        {
            curveX.SmoothTangents(i, 0);
            curveY.SmoothTangents(i, 0);
            curveZ.SmoothTangents(i, 0);
        }

        // 生成输出的数据
        List<Vector3> points = new List<Vector3>();
        for (int i = 0; i < inputPoints.Length; i++)
        {

            // Every input point is kept exactly; only points in between are added.
            points.Add(inputPoints[i]);

            if (i + 1 < inputPoints.Length)
            {
                float dist = Vector3.Distance(inputPoints[i], inputPoints[i + 1]);
                // The segment count is truncated. A 2.7-unit gap with size 1 gives 2 segments and
                // one point at time i + 0.5; gaps shorter than twice the size get no points.
                int segments = (int)(dist / segmentSize);
                for (int j = 1; j < segments; j++)
                {
                    float time = (float)j / (float)segments + i;
                    Vector3 point = new Vector3(
                       curveX.Evaluate(time), curveY.Evaluate(time), curveZ.Evaluate(time)
                     );

                    points.Add(point);
                }

            }
        }

        return points.ToArray();
    }
}
