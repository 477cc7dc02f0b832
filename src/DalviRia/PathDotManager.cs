/*
 * Pulses marker dots along a map path. Start sorts each child dot's sprite into a bucket for one
 * segment under PathTextureGo. FixedUpdate then calls ChangeColor every intervalTime seconds.
 * ChangeColor dims every dot to 30% alpha and fully lights alternating groups of groupSize
 * consecutive buckets. It shifts the start by one bucket per call, so the lit groups travel along
 * the path. The buckets in pathDotIndexList must exist before the first ChangeColor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalviRia
{
    public class PathDotManager:MonoBehaviour
    {
        public GameObject PathTextureGo;
        private float intervalTime = 0.4f;
        private float distance = 0.65f;
        private int groupSize = 5;
        private float currentTime;
        private int currentIndex;
        private int lineNum;
        private bool isChangeColor;

        private List<GameObject> pathTextureList = new List<GameObject>();
        private List<SpriteRenderer> pathDotList = new List<SpriteRenderer>();
        private List<List<SpriteRenderer>> pathDotIndexList = new List<List<SpriteRenderer>>();
        private Dictionary<int, List<SpriteRenderer>> pathDotIndexDic = new Dictionary<int, List<SpriteRenderer>>();

        // Start is called before the first frame update
        void Start()
        {
            GetPathDotIndexList();
        }
        void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. Resetting to 0 drops any
            // overshoot.
            currentTime += Time.deltaTime;
            if (currentTime >= intervalTime)
            {
                ChangeColor();
                currentTime = 0;
            }
        }
        
        void GetPathDotIndexList()
        {
            // One empty bucket per path segment, so bucket k matches child k of PathTextureGo.
            for (int i = PathTextureGo.transform.childCount - 1; i >= 0; i--)
            {
                List<SpriteRenderer> sr = new List<SpriteRenderer>();
                pathDotIndexList.Add(sr);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject go = transform.GetChild(i).gameObject;
                // Each dot child must hold its SpriteRenderer on its own first child.
                SpriteRenderer sprite = go.transform.GetChild(0).GetComponent<SpriteRenderer>();
                sprite.color = new Color(1, 1, 1, 0.3f);
                sprite.sortingOrder = 500;
                pathDotList.Add(sprite);
                float dis = 0;
                float mindis = 30;
                int index = 0;
                for (int k = PathTextureGo.transform.childCount - 1; k >= 0; k--)
                {
                    GameObject segment = PathTextureGo.transform.GetChild(k).gameObject;
                    pathTextureList.Add(segment);
                    dis = Vector3.Distance(go.transform.position, PathTextureGo.transform.GetChild(k).gameObject.transform.position);
                    // A segment is a candidate only when 4k < i < 10k; for dot 20, only segments 3
                    // and 4 qualify. The nearest candidate within 30 units wins, ties go to the
                    // lower k, and a dot with no candidate falls into bucket 0.
                    if (k * 4 < i && k * 10 > i)
                    {
                        if (dis <= mindis)
                        {
                            mindis = dis;
                            index = k;
                        }
                    }
                }
                pathDotIndexList[index].Add(sprite);
            }
            // Integer division: 23 buckets with groupSize 5 give lineNum 4. Fewer than 5 buckets
            // give 0, and ChangeColor then lights nothing.
            lineNum = pathDotIndexList.Count / groupSize;
        }
        void GetPathDotList()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                SpriteRenderer sprite = transform.GetChild(i).gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
                sprite.color = new Color(1, 1, 1, 0.3f);
                sprite.sortingOrder = 500;
                pathDotList.Add(sprite);
            }
            // Buckets are appended from the last child down, so bucket 0 belongs to the last
            // PathTextureGo child here. A dot joins every bucket whose segment is within distance
            // and whose index j is within 100 of i*5. It may therefore sit in several buckets or
            // none.
            for (int i = PathTextureGo.transform.childCount-1; i >=0; i--)
            {
               GameObject segment = PathTextureGo.transform.GetChild(i).gameObject;
                pathTextureList.Add(segment);
                List<SpriteRenderer> sr = new List<SpriteRenderer>();

                for (int j = 0; j < pathDotList.Count; j++)
                {
                    if (Vector3.Distance(segment.transform.position, pathDotList[j].transform.position) < distance && Mathf.Abs(j -  i*5) < 100)
                    {
                        sr.Add(pathDotList[j]);
                    }
                }
                pathDotIndexList.Add(sr);
            }
            lineNum = pathDotIndexList.Count / groupSize;
        }
        public void ChangeColor()
        {
            currentIndex++;
            for (int i = 0; i < pathDotIndexList.Count; i++)
            {
                for (int j = 0; j < pathDotIndexList[i].Count; j++)
                {
                    pathDotIndexList[i][j].color = new Color(1, 1, 1, 0.3f);
                }
            }
            // Keeps the last group inside the list. With 23 buckets and lineNum 4, currentIndex
            // runs from 1 to 3; then 4 + 20 > 23 resets it to 0.
            if (currentIndex + groupSize * lineNum > pathDotIndexList.Count)
            {
                currentIndex = 0;
            }
            for (int j = 0; j < lineNum; j++)
            {
                // The flag persists between calls. With an even lineNum, groups 0, 2 and so on
                // light every time. With an odd lineNum, which groups light flips on each call.
                isChangeColor = !isChangeColor;
                if (isChangeColor)
                {
                    for (int i = currentIndex + groupSize * j; i < currentIndex + groupSize * (j + 1); i++)
                    {
                        for (int k = 0; k < pathDotIndexList[i].Count; k++)
                        {
                            pathDotIndexList[i][k].color = new Color(1, 1, 1, 1);
                        }
                    }
                }
            }
        }
    }
}
