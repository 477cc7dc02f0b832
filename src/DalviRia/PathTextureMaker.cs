/*
 * Builds a dotted path effect from a PathCreator curve and animates it. MakePathTexture places
 * segment prefabs, and MakePathDotTexture places left or right dot prefabs, each at fixed spacing
 * along the path. GetPathDotIndexList must then run once; it dims every dot and files it under its
 * nearest segment's bucket. After that, FixedUpdate calls ChangeColor every IntervalTime seconds.
 * ChangeColor lights LineNum bands of PathLineNum consecutive buckets, separated by lineInterval
 * dim buckets, and advances them one bucket per call.
 */
using PathCreation;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class PathTextureMaker : MonoBehaviour
    {
        public GameObject PathTexture;
        public float PathInterval;
        public GameObject PathDotTexture;
        public float DotInterval;

        private List<GameObject> pathTextureList = new List<GameObject>();
        private List<GameObject> pathDotLeftList = new List<GameObject>();
        private List<GameObject> pathDotRightList = new List<GameObject>();

        

        private List<List<GameObject>> pathDotIndexList = new List<List<GameObject>>();
        private int currentRightIndex;
        private bool isChangeColor;

        public int PathLineNum = 3;
        public int LineNum = 5;
        /// <summary>
        /// Starts at -1 because ChangeColor increments first, so the first call lights from bucket
        /// 0.
        /// </summary>
        private int currentIndex = -1;
        private int lineInterval;
        public float IntervalTime = 0.4f;
        private float currentTime ;

        public void MakePathTexture(PathCreator pathCreator,Transform parentTran)
        {
            float distance = 0;
            int i = 0;
            // A zero interval would never advance distance and the loop would not end, so the
            // method logs and places nothing.
            if (PathInterval == 0)
            {
                Debug.LogError("请设置间隔");
                return;
            }
            // The first copy sits one interval in. The do-while also places one copy past the
            // length, which EndOfPathInstruction.Stop clamps to the end: length 10 with interval 3
            // gives copies at 3, 6, 9 and the end point.
            do
            {
                i++;
                GameObject segment = GameObject.Instantiate(PathTexture);
                distance = distance + PathInterval;
                segment.transform.position = pathCreator.path.GetPointAtDistance(distance, EndOfPathInstruction.Stop);
                segment.transform.rotation = pathCreator.path.GetRotationAtDistance(distance, EndOfPathInstruction.Stop);
                segment.transform.parent = parentTran;
                pathTextureList.Add(segment);
            } while (distance < pathCreator.path.length);
        }
        /// <summary>
        /// Called once per side; isLeft only chooses the target list.
        /// </summary>
        public void MakePathDotTexture(PathCreator pathCreator, Transform parentTran,bool isLeft)
        {
            float distance = 0;
            int i = 0;
            if (DotInterval == 0)
            {
                Debug.LogError("请设置间隔");
                return;
            }
            do
            {
                i++;
                GameObject dot = GameObject.Instantiate(PathDotTexture);
                distance = distance + DotInterval;
                dot.transform.position = pathCreator.path.GetPointAtDistance(distance, EndOfPathInstruction.Stop);
                dot.transform.rotation = pathCreator.path.GetRotationAtDistance(distance, EndOfPathInstruction.Stop);
                dot.transform.parent = parentTran;
                if (isLeft)
                {
                    pathDotLeftList.Add(dot);
                }
                else
                {
                    pathDotRightList.Add(dot);
                }
            } while (distance < pathCreator.path.length);
        }

        public void GetPathDotIndexList()
        {
            // Bucket k belongs to pathTextureList[k], so both Make methods must run first. With no
            // segments, filing the first dot throws ArgumentOutOfRangeException.
            for (int i = 0; i < pathTextureList.Count; i++)
            {
                List<GameObject> sr = new List<GameObject>();
                pathDotIndexList.Add(sr);
            }
            for (int i = 0; i < pathDotLeftList.Count; i++)
            {
                pathDotLeftList[i].GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.3f);
                float dis = 0;
                // The nearest segment within 50 units wins and ties go to the higher index. A dot
                // farther than 50 units from every segment lands in bucket 0.
                float mindis = 50;
                int index = 0;
                for (int k = 0; k < pathTextureList.Count; k++)
                {
                    dis = Vector3.Distance(pathDotLeftList[i].transform.position, pathTextureList[k].transform.position);
                    if (dis <= mindis)
                    {
                        mindis = dis;
                        index = k;
                    }
                }
                pathDotIndexList[index].Add(pathDotLeftList[i]); 
            }
            for (int i = 0; i < pathDotRightList.Count; i++)
            {
                pathDotRightList[i].GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.3f);

                float dis = 0;
                float mindis = 50;
                int index = 0;
                for (int k = 0; k < pathTextureList.Count; k++)
                {
                    dis = Vector3.Distance(pathDotRightList[i].transform.position, pathTextureList[k].transform.position);
                    if (dis <= mindis)
                    {
                        mindis = dis;
                        index = k;
                    }
                }
                pathDotIndexList[index].Add(pathDotRightList[i]);
            }
            // Size of the dim gap between bands. For example, 40 buckets with PathLineNum 3 and
            // LineNum 5 give (40 - 15) / 5 = 5, so bands start 8 apart. Fewer buckets than
            // PathLineNum*LineNum make the gap zero or negative, and the bands touch or overlap.
            lineInterval = (pathDotIndexList.Count - PathLineNum * LineNum) / LineNum;
        }
        public void ChangeColor()
        {
            currentIndex++;
            for (int i = 0; i < pathDotIndexList.Count; i++)
            {
                for (int j = 0; j < pathDotIndexList[i].Count; j++)
                {
                    pathDotIndexList[i][j].GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.3f);
                }
            }
            for (int a = 0; a < LineNum; a++)
            {
                // Band a starts (PathLineNum + lineInterval)*a after currentIndex. With the
                // numbers above and currentIndex 0, the bands cover 0–2, 8–10 and so on up to
                // 32–34.
                for (int i = currentIndex + PathLineNum * a + a * lineInterval; i < currentIndex + PathLineNum * (a + 1) + a * lineInterval; i++)//换色方式
                {
                    // When a band would run past the list, currentIndex steps back one band
                    // spacing, so the same band positions recur. The loop bound is reread, which
                    // cuts the current band short. currentIndex can turn negative, which the i >=
                    // 0 check covers.
                    if (currentIndex + PathLineNum * (a + 1) + a *lineInterval > pathDotIndexList.Count)
                    {
                        currentIndex = currentIndex - PathLineNum - lineInterval;
                    }
                    if (i < pathDotIndexList.Count)
                    {
                        if (i >= 0)
                        {
                            for (int j = 0; j < pathDotIndexList[i].Count; j++)
                            {
                                pathDotIndexList[i][j].GetComponentInChildren<Image>().color = new Color(1, 1, 1, 1);
                            }
                        }
                    }
                }
            }
        }
        public void FixedUpdate()
        {
            // Time.deltaTime here is the fixed step. Resetting to 0 drops any overshoot past
            // IntervalTime.
            currentTime += Time.deltaTime;
            if (currentTime >= IntervalTime)
            {
                ChangeColor();
                currentTime = 0;
            }
        }
    }
}
