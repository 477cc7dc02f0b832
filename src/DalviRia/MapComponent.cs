/*
 * Loads level map prefabs, builds each level's track data once, and answers position, rotation,
 * length and cross-point queries along the current level's tracks. It also drives the aiming
 * line's renderer and the per-segment road progress materials. InitMap loads prefabs
 * asynchronously into mapList and sends "InitMapConfigSuccess" once the needed ones are present.
 * InitMapInfo must follow, because ProductLevel instantiates from mapList and caches a PathInfo
 * per level in levelPathList. GetCurrPathInfo then points currLevelPath and currPathInfo at the
 * current level, and most queries read those fields or look up the current level name.
 */
using PathCreation;
using PathCreation.Examples;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameFramework.DataTable;
using DalviRia;
using System.Linq;
using DG.Tweening;
/// <summary>
/// 游戏地图
/// </summary>
namespace DalviRia
{
    public class MapComponent : GameFrameworkComponent
    {
        /// <summary>
        /// 动画的摄像机的跟随角度
        /// </summary>
        private float modelCameraAngle = 50;
        /// <summary>
        /// Loaded map prefabs keyed by the level name value; filled by the loaders and read by
        /// ProductLevel, which instantiates from it and so needs the entry to exist first.
        /// </summary>
        private Dictionary<int, GameObject> mapList = new Dictionary<int, GameObject>();
        /// <summary>
        /// Built track data per level, added once in ProductLevel and not replaced, so a level's
        /// PathInfo and its road material copies are reused when the level is shown again.
        /// </summary>
        private Dictionary<int, PathInfo> levelPathList = new Dictionary<int, PathInfo>();
        /// <summary>
        /// NPC transforms of the level most recently built or selected; ProductLevel and
        /// GetCurrPathInfo both clear and refill it.
        /// </summary>
        private List<Transform> npcTransform = new List<Transform>();
        /// <summary>
        /// Reference UI rect whose size is captured in Start and used by WorldToUIPos to map screen
        /// pixels into its space.
        /// </summary>
        [SerializeField]
        private RectTransform RectTran;
        #region
        private Rect rect;
        public Rect Rect
        {
            get
            {
                return rect;
            }
        }
       
        public float ModelCameraAngle
        {
            get
            {
                return modelCameraAngle;
            }
        }

        public Dictionary<int, PathInfo> LevelPathList { get => levelPathList; }
        public Material LineMat { get => lineMat; }

        /// <summary>
        /// Found by name in Start, so it is null until Start has run.
        /// </summary>
        public Transform LightTran { get; private set; }

        public List<Transform> NpcTransform { get => npcTransform; }

        public Camera ModelCamera;
        public Camera UICamera;
        public Camera UIModelCamera;

        #endregion



        protected override void Awake()
        {
            base.Awake();
            // Cameras are resolved by object name in Awake, so the scene must hold objects with
            // these exact names before this component wakes.
            ModelCamera = GameObject.Find("ModelCamera").GetComponent<Camera>();
            UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
            UIModelCamera =GameObject.Find("UIModelCamera").GetComponent<Camera>();
        }
        /// <summary>
        /// Caches the light and line renderer and keeps the line material so later color and tiling
        /// calls can change it. It also derives the scale factors used when building levels and
        /// converting positions.
        /// </summary>
        public void Start()
        {
            LightTran = GameObject.Find("Light").transform;
            lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.startWidth = 0.1f;
            //获取线条的材料球
            lineMat = lineRenderer.material;
            rect = RectTran.rect;
            // ratio compares the fixed 2340/1080 value with the device's height over width: on a
            // 1920 by 1080 portrait screen the source is about 1.778, so ratio is about 2.167 /
            // 1.778 ≈ 1.219 and each canvas factor becomes 1/78 × 1.219 ≈ 0.0156.
            double displayWindow = 2340 * 1f / 1080;
            double sourceWindow = Screen.height * 1f / Screen.width;
            ratio = displayWindow / sourceWindow;
            // Both factors set mapCanva's local scale in ProductLevel, so a map built before Start
            // would use the unscaled 1/78.
            canvaScaleX *= ratio;
            canvaScaleY *= ratio;
            // Pixels-to-rect factor for WorldToUIPos: a 1080-wide rect on a 540-pixel-wide screen
            // gives scale 2.
            scale = Rect.width / Screen.width;
        }
        /// <summary>
        /// Nulling the dictionaries lets pending async loads notice teardown: InitMapConfig and
        /// InitEndleeMap return after their await when mapList is null.
        /// </summary>
        public void OnDestroy()
        {
            mapList.Clear();
            mapList = null;
            levelPathList.Clear();
            levelPathList = null;
            npcTransform.Clear();
        } 

        /// <summary>
        /// Normal mode requests every level from 1 up to the current process's level count and
        /// relies on the shared loadMapCount to send a single success message once all have
        /// reported. Endless mode loads only the current level.
        /// </summary>
        public void InitMap()
        {
         
            if(GameDate.IsNormalGame())
            {
                int Sum = GameEntry.Level.GetCurrProcessLevelSum();
                // Reset before the loop because each InitMapConfig call, cached or loaded later,
                // increments it and compares it with Sum.
                loadMapCount = 0;
                for (int currLevel = 1; currLevel <= Sum; currLevel++)
                {
                    // Calls are not awaited, so loads run concurrently and may finish in any
                    // order; only the count decides when success is sent.
                    InitMapConfig(currLevel, Sum);
                }

            }
            else
            {
                InitEndleeMap();
            }  
        
        }

        /// <summary>
        /// Cached levels count at once; otherwise the map asset is loaded asynchronously, added to
        /// mapList and counted. For Sum 3 with level 1 cached, level 1 brings the count to 1 right
        /// away, and the message goes out when the later of levels 2 and 3 finishes.
        /// </summary>
        private async void InitMapConfig(int level,int total)
        {
            // GetLevelName turns the level number into the key shared by mapList and
            // levelPathList.
            if (mapList.ContainsKey(GameEntry.Level.GetLevelName(level)))
            {
                loadMapCount++;
                if (loadMapCount == total)
                {
                    GameEntry.SimpleEvent.SendMsg("InitMapConfigSuccess");
                }
                return;
            };
            LoadInfo info = await ResourcesUtiliy.LoadResourceAsync(AssetUtility.GetLevelMapAsset(GameEntry.Level.GetLevelName(level)), 90, null);
            // The component may have been destroyed while awaiting; OnDestroy sets mapList to
            // null, so stop before touching it.
            if (mapList == null)
            {
                return;
            }

            // Only a LoadInfoSuccess carries the asset, which is cast to the map prefab.
            if (info is LoadInfoSuccess)
            {
                GameObject levelConfigObj = (info as LoadInfoSuccess).Asset as GameObject;

                mapList.Add(GameEntry.Level.GetLevelName(level), levelConfigObj);
                loadMapCount++;
                if (loadMapCount == total)
                {
                    GameEntry.SimpleEvent.SendMsg("InitMapConfigSuccess");
                }
            }
            else
            {
                // A failed load is logged and not counted, so loadMapCount stays below total for
                // that batch.
                LoadInfoFail fail = info as LoadInfoFail;
                Log.Error("加载资源" + fail.AssetName + "失败：" + fail.ErroMsg);
            }

        }
        /// <summary>
        /// 初始化无尽模式下的地图
        /// </summary>
        private async void InitEndleeMap()
        {
            // Endless mode needs only the current level, so a cached prefab sends success at once
            // without any counting.
            if (mapList.ContainsKey(GameEntry.Level.GetCurrLevelName()))
            {
                GameEntry.SimpleEvent.SendMsg("InitMapConfigSuccess");
                return; ;
            }
            LoadInfo info = await ResourcesUtiliy.LoadResourceAsync(AssetUtility.GetLevelMapAsset(GameEntry.Level.GetCurrLevelName()), 90, null);
            if (mapList == null)
            {
                return;
            }
            if (info is LoadInfoSuccess)
            {
                GameObject levelConfigObj = (info as LoadInfoSuccess).Asset as GameObject;
                mapList.Add(GameEntry.Level.GetCurrLevelName(), levelConfigObj);
                GameEntry.SimpleEvent.SendMsg("InitMapConfigSuccess");
            }
        }

        /// <summary>
        /// Runs after the map prefabs are loaded, because ProductLevel instantiates from mapList.
        /// Both modes build and select the current level, then SetRoadProcess(0, 0) resets every
        /// road material of that level to zero with a zero-length tween.
        /// </summary>
        public void InitMapInfo()
        {
            if(GameDate.IsNormalGame())
            {
                InitNormalMapInfo();
            }
            else
            {
                InitEndlessMapInfo();



            }
            SetRoadProcess(0, 0);
        }

        private void InitNormalMapInfo()
        {
            HideUnUsefulLevel();
            //根据关卡编号产生对应的
            ProductLevel(GameEntry.Level.GetCurrLevelName());
            //初始化小球需要的路径
            GetCurrPathInfo(GameEntry.Level.GetCurrLevelName());
        }

        public void InitEndlessMapInfo()
        {
            HideUnUsefulLevel();
            ProductLevel(GameEntry.Level.GetCurrLevelName());
            GetCurrPathInfo(GameEntry.Level.GetCurrLevelName());

        }

        /// <summary>
        /// 隐藏其他关卡的无用信息
        /// </summary>
        private void HideUnUsefulLevel(int id = 0)
        {
            // Walks only levels already built, turning on the current level's root object and
            // turning off the rest; a level not yet built is skipped here and ProductLevel creates
            // it.
            List<int> levelList = new List<int>(LevelPathList.Keys);
            for(int i= 0;i<levelList.Count;i++)
            {
                int currLevel = GameEntry.Level.GetCurrLevelName();
                if(levelList[i]!=currLevel)
                {
                    LevelPathList[levelList[i]].levelGameObject.SetActive(false);
                }
                else
                {
                    LevelPathList[levelList[i]].levelGameObject.SetActive(true);
                }
            }
        }



        /// <summary>
        /// Base canvas scale of 1/78 per axis, multiplied once by ratio in Start before
        /// ProductLevel uses it.
        /// </summary>
        double canvaScaleX = 1f / 78;
        double canvaScaleY = 1f / 78;
        /// <summary>
        /// 根据关卡的编号来产生对应的信息
        /// </summary>
        private void ProductLevel(int level)
        {
            // The instantiated root is named Level_{n} and parented here, so finding that child
            // means the level was already built and the whole method does nothing.
            Transform child = transform.Find(string.Format("Level_{0}", level));
            if (child == null)
            {      
            //加载场景地面，轨道道路信息更新
            GameObject levelObject = GameObject.Instantiate(mapList[level]);
            levelObject.name = string.Format("Level_{0}", level);
            levelObject.transform.SetParent(transform);
            // The prefab needs a child named mapCanva; it holds the track groups plus the optional
            // mask and coin children.
            Transform mapCanvaTran = levelObject.transform.Find("mapCanva").transform;
            mapCanvaTran.localScale = new Vector3((float)canvaScaleX, (float)canvaScaleY, 1);
            roadMatCount = 0;
            // This second guard keeps a level's PathInfo from being added twice, since
            // Dictionary.Add throws on a duplicate key.
            if (!LevelPathList.Keys.Contains(level))
            {
     
                // Index i of crossList, vertexPath and matList describes the same track, which is
                // the roadIndex callers pass to the query methods.
                PathInfo info = new PathInfo();
                info.levelGameObject = levelObject;
                //所有轨道
                List<List<float>> crossList = new List<List<float>>();
                //获取当前关卡的所有路径  --交叉口
                List<VertexPath> pathList = new List<VertexPath>();
                //所有轨道需要的材料
                List<List<Material>> matList = new List<List<Material>>();
                //每条材料的进度
                Dictionary<Material, float> matDic = new Dictionary<Material, float>();
                info.crossList = crossList;
                info.vertexPath = pathList;
                info.matList = matList;
                info.matProcess = matDic;
                for (int i = 0; i < mapCanvaTran.childCount; i++)
                {
                    Transform linesTran = mapCanvaTran.GetChild(i);
                    // Only mapCanva children whose names start with Level are tracks; each of
                    // their children is one road segment carrying a PathCreator and a
                    // RoadMeshCreator.
                    if (linesTran.name.StartsWith("Level"))
                    {
                        List<float> crossDisList = new List<float>();

                        List<VertexPath> childpathList = new List<VertexPath>();
                        List<Transform> roadList = new List<Transform>();
                        List<Material> childMat = new List<Material>();
                        for (int j = 0; j < linesTran.childCount; j++)
                        {
                            Transform road = linesTran.GetChild(j);
                            //路径
                            childpathList.Add(road.GetComponent<PathCreator>().path);
                            roadList.Add(road);
                            //添加材料
                            RoadMeshCreator roadMesh = road.GetComponent<RoadMeshCreator>();
                            // Each segment gets its own material copy, so setting _Process on one
                            // segment leaves the others and the asset untouched; matProcess stores
                            // the value last requested for it.
                            Material mat=GetRoadMaterial("RoadProcess");
                            mat.SetFloat("_Process", 0);
                            childMat.Add(mat);
                            info.matProcess.Add(mat, 0);                                                      
                            //设置材料
                            roadMesh.SetMaterial(mat);
                            //生成轨道
                            roadMesh.CreateRoad(road);
                            // Children whose names start with cross mark cross points; each is
                            // stored as the closest distance along this segment's own path, not
                            // along the joined track.
                            for (int k = 0; k < road.childCount; k++)
                            {
                                //和子节点进行比
                                Transform crossNode = road.GetChild(k);
                                if (crossNode.name.StartsWith("cross"))
                                {
                                    crossDisList.Add(childpathList[j].GetClosestDistanceAlongPath(crossNode.position));
                                }
                            }
                        }
                        // The segments of one track are joined into a single VertexPath; length
                        // and distance queries for a roadIndex use this joined path.
                        VertexPath path = new VertexPath(roadList,childpathList);
                        info.crossList.Add(crossDisList);
                        info.vertexPath.Add(path);
                        info.matList.Add(childMat);
                    }
                }
                // The Battery child is read without a null check, and each of its children becomes
                // one battery slot read by index through GetBatteryPos and GetBatteryEuler.
                Transform batteryTran = levelObject.transform.Find("Battery");
                info.batteryList = new List<Transform>();
                for (int i = 0; i < batteryTran.childCount; i++)
                {
                    info.batteryList.Add(batteryTran.GetChild(i));
                }
                // Mask and coin groups are optional; when absent their lists stay null, and
                // GetCurrMaskPosList then returns null.
                Transform maskTran = levelObject.transform.Find("mapCanva/mask");
                if (maskTran != null)
                {
                    info.maskList = new List<Transform>();
                    info.maskPosList = new List<Vector3>();
                    for (int i = 0; i < maskTran.childCount; i++)
                    {

                        // Masks get rising render queues, 3600 for the first, 3700 for the second
                        // and so on, so later masks draw after earlier ones; the line's queue set
                        // in GetCurrPathInfo uses the same 3600 + 100 × n scale.
                        maskTran.GetChild(i).GetComponent<MeshRenderer>().material.renderQueue = 3600+100*i;
                        info.maskList.Add(maskTran.GetChild(i));
                        info.maskPosList.Add(maskTran.GetChild(i).position);
                    }
                }
                // Only coin positions are kept, captured in world space when the level is built.
                Transform coinTran = levelObject.transform.Find("mapCanva/coin");
                if (coinTran != null)
                {
                    info.coinList = new List<Vector3>();
                    for (int i = 0; i < coinTran.childCount; i++)
                    {
                        info.coinList.Add(coinTran.GetChild(i).position);
                    }
                }

                Transform npcTran = levelObject.transform.Find("NPC");
                if (npcTran != null)
                {
                    // Filling npcTransform here makes it hold the newest built level's NPCs until
                    // GetCurrPathInfo sets it for the level being selected.
                    npcTransform.Clear();
                    info.npcList = new List<Transform>();
                    for (int i = 0; i < npcTran.childCount; i++)
                    {
                        info.npcList.Add(npcTran.GetChild(i));
                        npcTransform.Add(npcTran.GetChild(i).GetComponent<Transform>());
                    }
                }
                LevelPathList.Add(level, info);
            }
            }
        }

        /// <summary>
        /// 获取当前关卡的所有路径信息
        /// </summary>
        private void GetCurrPathInfo(int level)
        {
            // Selects the given level as current. Later path queries, SetRoadProcess and the NPC
            // list all read the fields set here, so this must follow ProductLevel for that level.
            if (LevelPathList[level]==null)
            {
                Log.Error("没有实例化关卡的路径预制体");
                return;
            }        
            currLevelPath = LevelPathList[level].vertexPath;
            currPathInfo = levelPathList[level];
            npcTransform.Clear();
            // A level without an NPC group leaves the list empty rather than null.
            if (currPathInfo.npcList != null)
            {
                npcTransform.AddRange(currPathInfo.npcList);
            }
            // The line queue is 3600 plus 100 per cross point on the busiest track: with at most 3
            // crosses on any track it becomes 3900, drawn after masks queued at 3600 to 3800.
            lineMat.renderQueue = GetCrossNum() * 100 + 3600;
        }

        /// <summary>
        /// These getters look up the current level's PathInfo by name on each call instead of using
        /// currPathInfo.
        /// </summary>
        public List<Transform> GetNPC()
        {
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()] == null)
            {
                Log.Error("没有实例化关卡的路径预制体");
                return null;
            }
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].npcList;
        }
        public List<Vector3> GetCurrMaskPosList()
        {
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()] == null)
            {
                Log.Error("没有实例化关卡的路径预制体");
                return null;
            }
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].maskPosList;
        }

        /// <summary>
        /// Battery count; GetBatteryPos and GetBatteryEuler take indexes from 0 to this count minus
        /// 1.
        /// </summary>
        public int GetBatterSum()
        {
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()] == null)
            {
                Log.Error("没有实例化关卡的路径预制体");
                return 0;
            }
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].batteryList.Count;
        }

        public Vector3 GetBatteryPos(int index)
        {
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()] == null)
            {
                Log.Error("没有实例化关卡的路径预制体");
                return Vector3.zero;
            }
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].batteryList[index].position;
        }
        public Vector3 GetBatteryEuler(int index)
        {
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()] == null)
            {
                Log.Error("没有实例化关卡的路径预制体");
                return Vector3.zero;
            }
            // Local rotation, relative to the Battery parent.
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].batteryList[index].localEulerAngles;
        }

        /// <summary>
        /// Distance of the index-th cross point on the given track, measured along the segment it
        /// lies on. A track without cross points returns positive infinity, so any finite distance
        /// compares as smaller.
        /// </summary>
        public float GetCrossDis(int index,int roadIndex = 0)
        {
         
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[roadIndex].Count == 0)
            {
                return float.PositiveInfinity;
            }
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[roadIndex][index];
        }
     
        public List<VertexPath> GetVertexPath()
        {
            
            return currLevelPath;
        }
        /// <summary>
        /// Joined path per track of the current level, null until GetCurrPathInfo first runs.
        /// </summary>
        private List<VertexPath> currLevelPath;

        /// <summary>
        /// PathInfo of the current level; SetRoadProcess reads its materials and stored progress.
        /// </summary>
        private PathInfo currPathInfo ;

        private LineRenderer lineRenderer;
        /// <summary>
        /// Material currently on the line renderer; ChangeLineMaterial replaces it, so later color
        /// and tiling calls reach the active one.
        /// </summary>
        private Material lineMat;
        /// <summary>
        /// Integer value of the BallType whose line material is loaded; ChangeLineColor compares
        /// against it to avoid reloading.
        /// </summary>
        public int currLineTypeId = 0;
        /// <summary>
        /// Texture repeat count from the last DrawLine, applied again when the material changes.
        /// </summary>
        private float lineScale;
        public double ratio;
        private float scale;
        private int roadMatCount;
        /// <summary>
        /// Number of levels reported ready in the current InitMap batch.
        /// </summary>
        private int loadMapCount;
        /// <summary>
        /// 获取交叉口的数量
        /// </summary>
        /// <returns></returns>
        public int GetCrossNum()
        {     
            // Returns the largest cross count among the tracks, not the sum: tracks with 2 and 3
            // crosses give 3. It is zero when the list is absent or empty.
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList == null)
            {
                return 0;
            }
            int num = 0;
            for (int i = 0; i < LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList.Count; i++)
            {
                if (LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[i].Count > num)
                {
                    num = LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[i].Count;
                }
            }
            return num; 
        }

        public int GetRoadCrossNum(int roadIndex)
        {
            // Zero for a missing or empty list on that track, else its cross count, so valid
            // GetCrossDis indexes run from 0 to this value minus 1.
            if (LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList == null|| LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[roadIndex].Count==0||LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[roadIndex]==null)
            {
                return 0;
            }
       
            return LevelPathList[GameEntry.Level.GetCurrLevelName()].crossList[roadIndex].Count;
        }
        /// <summary>
        /// 获取当前轨道长度
        /// </summary>
        /// <returns></returns>
        public float GetCurrLevelLength(int roadIndex)
        {
            return currLevelPath[roadIndex].length;
        }
     /// <summary>
     /// 获取小球离终点的距离
     /// </summary>
     /// <param name="ball"></param>
     /// <returns></returns>
        public float GetNearEndBallDis(Ball ball,int roadIndex)
        {
            // ball.process is used as distance travelled along the same track, so the result is
            // the distance still left; it turns negative once the ball passes the end.
            return currLevelPath[roadIndex].length - ball.process;
        }


        /// <summary>
        /// 获取该关卡路径的某一点位置信息
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Vector3 GetCurrLevelPoint(float p,int roadIndex)
        {
            //防止大于
            if (p <= 0)
            {
                p = 0;
            }
            if (p >= currLevelPath[roadIndex].length)
            {
                p = currLevelPath[roadIndex].length;
            }
            // p is clamped to the range 0 to length first, so −2 reads the start and a value past
            // the end reads the end point; Stop keeps the lookup from wrapping around.
            return currLevelPath[roadIndex].GetPointAtDistance(p, EndOfPathInstruction.Stop);
        }

        public Quaternion GetCurrLevelPointRot(float p, int roadIndex)
        {
            //防止大于
            if (p <= 0)
            {
                p = 0;
            }
            if (p >= currLevelPath[roadIndex].length)
            {
                p = currLevelPath[roadIndex].length;
            }
            // Same clamping as GetCurrLevelPoint, so position and rotation match at both ends.
            return currLevelPath[roadIndex].GetRotationAtDistance(p);
        }
        /// <summary>
        /// 获取初始出生点
        /// </summary>
        /// <returns></returns>
        public Vector3 GetBornPos(int roadIndex = 0)
        {
            //currLevelpath可能为空的，需要先赋值
            if(currLevelPath==null)
            {
                return Vector3.zero;
            }
            // Start point of the track, at distance 0.
            return currLevelPath[roadIndex].GetPointAtDistance(0, EndOfPathInstruction.Stop);
        }

        public int GetVertexCount()
        {
            // Number of tracks in the current level, so valid roadIndex values run from 0 to this
            // value minus 1.
            return GetVertexPath().Count;
        }

        /// <summary>
        /// 画线
        /// </summary>
        /// <param name="fireBall"></param>
        public void DrawLine(FireBall fireBall, Vector3[] pos)
        {
            // Tiling follows the distance between the first two points only, so pos needs at least
            // two entries: a 7-unit segment gives lineScale 5, and the texture repeats five times
            // along it.
            float dis = Vector3.Distance(pos[1], pos[0]);
            lineScale = dis * 1 / 1.4f;
            lineMat.SetVector("_MainTex_ST", new Vector4(lineScale, 1, 0, 0));
            // The renderer gets every point of pos even though only the first two set the tiling.
            lineRenderer.positionCount = pos.Length;
            lineRenderer.SetPositions(pos);
        }

        /// <summary>
        /// 改变线条的颜色
        /// </summary>
        /// <param name="date"></param>
        public void ChangeLineColor(BallDate date)
        {
            // The material is swapped first so the color settings below land on the material that
            // matches the new ball type.
            if(currLineTypeId!= (int)date.BallType)
            {
                ChangeLineMaterial(date.BallType);
            }
            if (date.BallType == BallType.pillSpecial)
            {
                // The special line keeps its material's own look and gets no color.
                return;
            }
            if (date.BallType == BallType.normal || date.BallType == BallType.pillDye
            || date.BallType == BallType.pillStrong)
            {
                // ColorFlag takes the BallColor's integer value for these three types.
                lineMat.SetInt("ColorFlag", (int)date.BallColor);
            }
            else if (date.BallType == BallType.pillDoubleColor)
            {
                for (int i = 0; i < 2; i++)
                {
                    // Starts white, so a color missing from the switch leaves that side white; the
                    // two picks go to _Color0 and _Color1.
                    var color = Color.white;
                    switch (date.DoubleColor[i])
                    {
                        case BallColor.red:
                            ColorUtility.TryParseHtmlString("#BB3936", out color);
                            break;
                        case BallColor.blue:
                            ColorUtility.TryParseHtmlString("#4547D0", out color);
                            break;
                        case BallColor.green:
                            ColorUtility.TryParseHtmlString("#4D8D2A", out color);
                            break;
                        case BallColor.purple:
                            ColorUtility.TryParseHtmlString("#6E37CE", out color);
                            break;
                        case BallColor.white:
                            ColorUtility.TryParseHtmlString("#F19FB2", out color);
                            break;
                        case BallColor.yellow:
                            ColorUtility.TryParseHtmlString("#F7A72B", out color);
                            break;
                    }
                    lineMat.SetColor($"_Color{i}", color);
                }
            }
            else if (date.BallType == BallType.pillSingle)
            {
                lineMat.SetInt("ColorFlag",7);
            }
            else if (date.BallType == BallType.pillSame)
            {
                lineMat.SetInt("ColorFlag", 5);
            }
        }

        /// <summary>
        /// 清除线
        /// </summary>
        public void ClearLine()
        {
            // Zero positions hides the line without touching its material.
            lineRenderer.positionCount = 0;
        }
        /// <summary>
        /// 改变线材料
        /// </summary>
        public void ChangeLineMaterial(BallType ballType)
        {         
            // Picks an asset name and width multiplier per ball type; a type not listed keeps the
            // empty name and width 1.
            string name = "";       
            float widthMultiplier = 1;
            switch (ballType)
            {
                case BallType.normal:
                    name = "normal";
                    break;
                case BallType.pillDoubleColor:
                    widthMultiplier = 2;
                    name="doubleColor";
                    break;
                case BallType.pillDye:
                    widthMultiplier = 2;
                    name = "dye";
                    break;
                case BallType.pillSame:
                     widthMultiplier = 2f;
                    name = "same";
                    break;
                case BallType.pillSingle:
                    widthMultiplier = 2;
                    name = "single";
                    break;
                case BallType.pillSpecial:  
                    widthMultiplier = 3;
                    name = "special";
                    break;
                case BallType.pillStrong:
                    widthMultiplier = 1.5f;
                    name = "stronge"; 
                    break;    
            }
            currLineTypeId = (int)ballType;          
            // Loaded synchronously, so the new material is ready before the renderer and lineMat
            // switch to it.
            Material lineMat1 = GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetLineMaterialName(name), null, 40, null) as Material;
            lineRenderer.material = lineMat1;
            lineRenderer.widthMultiplier = widthMultiplier;
            lineMat = lineMat1;
            // A fresh material lacks the queue and tiling set earlier, so both are applied again
            // from the current cross count and the last lineScale.
            lineMat.renderQueue = GetCrossNum() * 100 + 3600;
            lineMat.SetVector("_MainTex_ST", new Vector4(lineScale, 1, 0, 0));
        }

        /// <summary>
        /// 获取新的材料
        /// </summary>
        /// <returns></returns>
        public Material GetRoadMaterial(string name)
        {
            // Returns a copy of the loaded material, so each caller can change its properties
            // without affecting the asset or other copies.
            return GameObject.Instantiate(GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset(name), null, 40, null) as Material);
        }

        /// <summary>
        /// 设置当前轨道进度
        /// </summary>
        /// <param name="process"></param>
        public void SetRoadProcess(float process, int duratime = 1)
        {

            // A process of 0 resets all materials of the current level. Any other value advances
            // only the first material whose stored progress is below 1, scanning tracks first,
            // then their segments.
            if (currPathInfo.matList.Count <= 0)
            {
                return;
            }
            if (process == 0)
            {
                // The reset tweens every material to 0 over duratime seconds and clears its stored
                // progress at once.
                for (int i = 0; i < currPathInfo.matList.Count; i++)
                {
                    for (int j = 0; j < currPathInfo.matList[i].Count; j++)
                    {
                        currPathInfo.matList[i][j].DOFloat(0, "_Process", duratime);
                        currPathInfo.matProcess[currPathInfo.matList[i][j]] = 0;
                    }
                }
                return;
            }
            

                //轨道的个数
                int roadCount = currPathInfo.matList.Count;
                bool IsFind = false;
                for (int i = 0; i < roadCount; i++)
                {
                    //每条轨道的材料个数
                    int matCount = currPathInfo.matList[i].Count;

                    // sumMatNum is the current track's segment count times the number of tracks,
                    // and its inverse is the share of process one material covers. For one track
                    // with one segment it is 1, the left share becomes 0, and _Process simply
                    // equals process.
                    int sumMatNum = matCount * roadCount;
                    //平均值
                    float currAverageProcess = 1f / sumMatNum == 1 ? 1 : 1f / sumMatNum;
                    float LeftAverageProcess = 1f / sumMatNum == 1 ? 0 : 1f / sumMatNum;
                    for (int j = 0; j < matCount; j++)
                    {
                        // Materials already recorded as full are snapped to 1 at once and skipped.
                        if (currPathInfo.matProcess[currPathInfo.matList[i][j]] >= 1)
                        {
                            currPathInfo.matList[i][j].DOFloat(1, "_Process", 0);
                            currPathInfo.matProcess[currPathInfo.matList[i][j]] = 1;
                            continue;
                        }

                        // last removes one share when process is above it. Worked: one track of 2
                        // segments gives sumMatNum 2 and share 0.5; process 0.3 leaves last at 0.3
                        // and sets the first material to 0.6.
                        float last = process > (LeftAverageProcess) ? process - (LeftAverageProcess) : process;
                        //防止误差
                        if (process > (currAverageProcess) && currPathInfo.matProcess[currPathInfo.matList[i][j]] < 1 && currPathInfo.matProcess[currPathInfo.matList[i][j]] >= 0.99f)
                        {
                            // A material within 0.01 of full, once process is past one share, is
                            // recorded as full without a tween and the scan moves on.
                            currPathInfo.matProcess[currPathInfo.matList[i][j]] = 1;
                            continue;
                        }
   
                        float processChange = last * sumMatNum;
                       
             
                        // The tween runs over duratime seconds while matProcess stores the target
                        // at once, so later calls read the target, not the animated value.
                        currPathInfo.matList[i][j].DOFloat(processChange, "_Process", duratime);
                        currPathInfo.matProcess[currPathInfo.matList[i][j]] = processChange;

                        IsFind = true;
                        // Only one material changes per call; the flag then ends the outer loop as
                        // well.
                        break;
                    }
                    if (IsFind)
                    {
                        break;
                    }
                }
        }
        /// <summary>
        /// 世界坐标转成界面坐标
        /// </summary>
        /// <param name="worldPos"></param>
        /// <returns></returns>
        public Vector3 WorldToUIPos(Vector3 worldPos)
        {
            // Screen pixels are scaled into rect units and shifted by half the rect, putting the
            // origin at the rect's center: with scale 2 and a 1080-wide rect, screen x 270 maps to
            // 0.
            Vector3 screenPos = GameEntry.Map.ModelCamera.WorldToScreenPoint(worldPos); //将三维宇宙坐标转屏幕上的真实分辨率坐标.
                                                                                                     //计算按照缩放系数后UI的坐标
            return new Vector3(screenPos.x * scale - Rect.width / 2,
                screenPos.y * scale - Rect.height / 2, 0f);
        }
    }
}
