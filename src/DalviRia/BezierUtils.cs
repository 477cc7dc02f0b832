/*
 * Samples points along a quadratic Bezier curve defined by a start, a control and an end point.
 */
using UnityEngine;

namespace DalviRia {
    public class BezierUtils
    {
        /// <summary>
        /// 计算两次贝塞尔曲线点
        /// </summary>
        static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            // Evaluates (1-t)^2·p0 + 2(1-t)t·p1 + t^2·p2. A t of 0 gives p0, 1 gives p2, and 0.5
            // gives 0.25·p0 + 0.5·p1 + 0.25·p2.
            float u = 1 - t;
            float tt = t * t;

            Vector3 p = u * u * p0;
            p += 2 * u * t * p1;
            p += tt * p2;

            return p;
        }

        public static Vector3[] GetBeizerList(Vector3 startPoint,Vector3 controlPoint,Vector3 endPoint,int segmentNum)
        {
            // 曲线的分段数量，数量越多，曲线越平滑

            Vector3[] beizerList = new Vector3[segmentNum];

            // t runs from 1/segmentNum up to 1, so startPoint is excluded and the last entry
            // equals endPoint. With segmentNum 4 the samples are t 0.25, 0.5, 0.75 and 1, and
            // segmentNum 0 returns an empty array.
            for (int i = 1; i <= segmentNum; i++)
            {
                
               Vector3 point=CalculateQuadraticBezierPoint(i / (float)segmentNum, startPoint, controlPoint, endPoint);

                beizerList[i - 1] = point;
                Debug.Log(beizerList[i-1]);
            }

            return beizerList;
        }
    }
}
