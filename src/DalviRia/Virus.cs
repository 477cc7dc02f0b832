/*
 * Base class for virus balls. It caches the body, shadow, cube and effect anchors, an optional
 * cover and an optional time model from fixed child paths, then builds an AnimaCtrl over the body
 * animator and, when present, the time model's animator. On show it may start walking, spawn a
 * cube child for a changed ball and a fever child for a letter ball, and it hides the cover,
 * broken cover and shadow. Render queues are layered on the base value: cubes +10, cube white
 * parts +20, cover +30, effects equal. Non-immediate animation changes wait a random delay on a
 * per-instance cancellation source.
 */
using UnityEngine;

namespace DalviRia
{
    public abstract class Virus : Ball
    {
        private GameObject js;
        private AnimaCtrl animaCtrl;
        private System.Threading.CancellationTokenSource cts;
        private string cubeParent = "cube";

        private int cubeId;
        private Cube cube;

        private int feverId;
        private Fever fever;

        /// <summary>
        /// 封面
        /// </summary>
        protected GameObject cover;
        /// <summary>
        /// 封面破裂的状态
        /// </summary>
        protected GameObject coverBroken;
        /// <summary>
        /// 封面材质
        /// </summary>
        private Material coverMat;

        /// <summary>
        /// 翅膀
        /// </summary>
        protected GameObject wing;

        /// <summary>
        /// 时间模型
        /// </summary>
        protected GameObject timeModel;
        /// <summary>
        /// 时间模型材质
        /// </summary>
        protected Material timeMaterial;

        /// <summary>
        /// 小方块坐标
        /// </summary>
        public Transform cubeTran;
        /// <summary>
        /// 特效坐标
        /// </summary>
        public Transform effectTran;
        /// <summary>
        /// 阴影
        /// </summary>
        private GameObject circleShadow;

        /// <summary>
        /// 动画
        /// </summary>
        public AnimaCtrl AnimaCtrl
        {
            get
            {
                return animaCtrl;
            }
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            js = transform.Find("js").gameObject;
            mat = transform.Find("js/model").GetComponent<SkinnedMeshRenderer>().material;
            circleShadow = transform.Find("js/model/shadow").gameObject;
            cubeTran = transform.Find("cube");
            effectTran = transform.Find("js/deathEffect");
            // Cover and broken cover are optional; missing paths leave them null, and the later
            // uses check for that.
            cover = transform.Find("js/cover")?.gameObject;
            coverBroken = transform.Find("js/coverBroken")?.gameObject;
            coverMat = cover?.GetComponent<MeshRenderer>().material;

            // Only Variation subclasses look for a wing bone.
            if (this is Variation)
            {
                GetWing();
            }

            if (transform.Find("js/timeModel") != null)
            {
                timeModel = transform.Find("js/timeModel").gameObject;
                // The time model is scaled 10% larger than its authored size, e.g. a scale of 1
                // becomes 1.1.
                timeModel.transform.localScale = Vector3.one * 1.1f;
                timeMaterial = timeModel.transform.Find("model").GetComponent<SkinnedMeshRenderer>().material;
                animaCtrl = new AnimaCtrl(js.GetComponent<Animator>(), timeModel.GetComponent<Animator>());
            }
            else
            {
                animaCtrl = new AnimaCtrl(js.GetComponent<Animator>(), null);
            }
        }

        public override void OnShow(object userData)
        {
            base.OnShow(userData);

            // Fresh cancellation source for each show; OnHide cancels it.
            cts = new System.Threading.CancellationTokenSource();
            // Walking starts only for balls not flagged IsDisplay, and only when a ball manager
            // exists.
            if (!date.IsDisplay && GameBulletinBord.BallManager != null)
            {
                ChangeAnimationState(JsAnimaState.Walk, AnimaStatus.Normal);
            }
            if (date.IsChange)
            {
                // Passing true keeps the ball type already stored in date instead of picking a
                // random one.
                BreakingBall(true);
            }

            if (date.IsLetter)
            {
                ProductFever(true);
            }

            // The cover always starts hidden; SetCoverActive(true) is what shows it.
            cover?.SetActive(false);
            coverBroken?.SetActive(false);

            circleShadow.SetActive(false);
        }

        public override void OnAttached(UnityGameFramework.Runtime.EntityLogic childEntity, Transform parentTransform, object userData)
        {
            base.OnAttached(childEntity, parentTransform, userData);
            // Child ids are matched against the ids saved when ProductBreak or ProductFever
            // spawned them.
            if (childEntity.Entity.Id == cubeId)
            {
                cube = childEntity.Entity.Logic as Cube;
            }
            else if (childEntity.Entity.Id == feverId)
            {
                fever = childEntity.Entity.Logic as Fever;
            }

            if (childEntity is Cube || childEntity is Fever)
            {
                // Reapplies the cube offset on attach, so a cube or fever that arrives after the
                // last SetRenderQueue still gets base + 10.
                SetCubeRender(GetRenderQueue() + 10);
            }

            if (childEntity is Effect)
            {
                SetEffectRender(GetRenderQueue());
            }
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            // The animation controller is hidden first, then any pending delayed animation change
            // is cancelled.
            animaCtrl.OnHide();
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }
        }

        /// <summary>
        /// 显示底部阴影
        /// </summary>
        public void ShowCircleShader(int orderLayer)
        {
            circleShadow.SetActive(true);
            circleShadow.GetComponent<SpriteRenderer>().sortingOrder = orderLayer;
        }

        /// <summary>
        /// 消除封面
        /// </summary>
        /// <returns></returns>
        public bool EliminateCover()
        {
            // Returns true only when this call breaks an active cover: it plays the sound, hides
            // the cover and shows the broken one. No cover, or a cover already hidden, returns
            // false, which lets Normal allow elimination.
            if (cover == null)
            {
                return false;
            }

            if (cover.activeSelf)
            {
                SoundExtension.PlaySound(GameEntry.Sound, SoundId.CoverBroken);
                cover?.SetActive(false);
                coverBroken?.SetActive(true);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否已经有封面了
        /// </summary>
        /// <returns></returns>
        public bool IsExitCover()
        {
            if (cover == null)
            {
                return false;
            }
            return cover.activeSelf;
        }

        public override void UpdateBall()
        {
            base.UpdateBall();
            // Faces the ball along the road at its current progress.
            transform.rotation = GameEntry.Map.GetCurrLevelPointRot(process, BallDate.RoadIndex);
        }

        /// <summary>
        /// 改变动画状态
        /// </summary>
        /// <param name="animaState"></param>
        /// <param name="status"></param>
        public override async void ChangeAnimationState(JsAnimaState animaState, AnimaStatus status)
        {
            base.ChangeAnimationState(animaState, status);

            // Death and the trapped states switch at once; the cleanup at the end also cancels any
            // delayed change still pending.
            if (animaState == JsAnimaState.Death || animaState == JsAnimaState.Trapped || animaState == JsAnimaState.TrappedOver)
            {  //死亡、束缚、束缚完成
                animaCtrl.ChangeAnimationState(animaState, status); //不用写时间异步，直接来
            }
            else
            {
                // Cancelling the previous source leaves only the latest delayed request able to
                // apply.
                if(cts != null)
                {
                    cts.Cancel();
                }
                cts = new System.Threading.CancellationTokenSource();
                var cancelToken = cts.Token;
                // Random delay of 0 to 1000 ms, e.g. 0.37 waits 370 ms.
                var pTime = Random.Range(0f, 1f);//每秒多个相同动作会卸载，加个间隔
                await GameEntry.Timer.WaitAsync((long)(pTime * 1000), cancelToken);
                // Skips the change if the entity was hidden during the wait.
                if (Visible)
                {
                    animaCtrl.ChangeAnimationState(animaState, status);
                }
            }

            // Cancels and clears whatever source cts holds when the call finishes, so the next
            // show or delayed change creates a new one.
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }
        }

        public override void ResetAnimationState()
        {
            base.ResetAnimationState();
            animaCtrl.ResetAnimationState();
        }

        /// <summary>
        /// 翅膀特殊处理，依次查找可能的骨骼节点
        /// </summary>
        private void GetWing()
        {
            // Tries three skeleton roots in order and takes the first that has a wing child.
            var wingTran = transform.Find("js/Bip001/wing");
            if (wingTran == null)
            {
                wingTran = transform.Find("js/Bone026/wing");
            }

            if (wingTran == null)
            {
                wingTran = transform.Find("js/Bone01/wing");
            }

            wing = wingTran.gameObject;
        }

        /// <summary>
        /// 设置渲染层级
        /// </summary>
        /// <param name="value"></param>
        public override void SetRenderQueue(int value)
        {
            // Example offsets with value 3000: cubes 3010, their white parts 3020, cover 3030,
            // effects 3000.
            base.SetRenderQueue(value);

            SetCubeRender(value + 10);
            SetCoverRender(value + 30);
            SetEffectRender(value);
        }

        /// <summary>
        /// 设置小方块渲染层级
        /// </summary>
        /// <param name="value"></param>
        private void SetCubeRender(int value)
        {
            for (int i = 0; i < cubeTran.childCount; i++)
            {
                var tran = cubeTran.GetChild(i);
                tran.GetComponent<MeshRenderer>().material.renderQueue = value;
                // Every child under the cube anchor needs a MeshRenderer and a "white" child that
                // has one too.
                tran.Find("white").GetComponent<MeshRenderer>().material.renderQueue = value + 10;

            }
        }

        /// <summary>
        /// 设置特效渲染层级
        /// </summary>
        /// <param name="value"></param>
        private void SetEffectRender(int value)
        {
            for (int i = 0; i < effectTran.childCount; i++)
            {
                effectTran.GetChild(i).GetComponent<Renderer>().material.renderQueue = value;
            }
        }

        /// <summary>
        /// 设置封面
        /// </summary>
        /// <param name="value"></param>
        private void SetCoverRender(int value)
        {
            if (coverMat != null)
            {
                coverMat.renderQueue = value;
            }
        }

        public void SetCoverActive(bool isActive)
        {
            if (isActive)
            {
                cover?.SetActive(true);
                coverBroken?.SetActive(false);
            }
            else
            {
                cover?.SetActive(false);
                coverBroken?.SetActive(true);
                SoundExtension.PlaySound(GameEntry.Sound, SoundId.CoverBroken);
            }
            // Here the cover goes 60 above the base queue, e.g. base 3000 gives 3060, higher than
            // the +30 that SetRenderQueue uses.
            SetCoverRender(GetRenderQueue() + 60);
        }

        /// <summary>
        /// 变成破碎的
        /// </summary>
        public void BreakingBall(bool isBefore = false)
        {
            if (!isBefore)
            {
                // The integer Random.Range excludes its upper bound, so the new type is 1, 2 or 3.
                var typeIndex = Random.Range(1, 4);
                date.SetChange(true);
                date.ChangeBallType((BallType)typeIndex);
            }

            ProductBreak();
        }

        /// <summary>
        /// 测试选中球像素破碎
        /// </summary>
        /// <param name="index"></param>
        public void TestBreakingBall(int index)
        {
            date.SetChange(true);
            date.ChangeBallType((BallType)index);
            ProductBreak();
        }

        private void ProductBreak()
        {
            // A new serial id is made on each call and kept, so OnAttached and HideBreak can find
            // this cube.
            cubeId = EntityExtension.GenerateSerialId(GameEntry.Entity);
            var cubeData = new CubeData(BallDate.Id, cubeParent, cubeId);
            GameEntry.Entity.ShowEntity(cubeId, typeof(Cube), AssetUtility.GetCubeAsset(date.BallType), "cube", cubeData);
            SoundExtension.ProductBreakSound(GameEntry.Sound, date.BallType);
            GameEntry.Effect.ChangeFeverEffect(Entity.Id);
        }

        public void HideBreak()
        {
            // Hides only if the entity still exists, so a second call does nothing.
            if (GameEntry.Entity.GetEntity(cubeId) != null)
            {
                GameEntry.Entity.HideEntity(cubeId);
            }
        }

        /// <summary>
        /// 生产火晶
        /// </summary>
        public void ProductFever(bool isBefore = false)
        {
            feverId = EntityExtension.GenerateSerialId(GameEntry.Entity);
            var feverData = new FeverData(BallDate.Id, cubeParent, feverId);
            // The fever asset is chosen by GameDate.FeverSum + 1, and the fever gets the same
            // "cube" parent name as the break cube.
            GameEntry.Entity.ShowEntity(feverId, typeof(Fever), AssetUtility.GetFeverAsset(GameDate.FeverSum + 1), "cube", feverData);
            SoundExtension.PlaySound(GameEntry.Sound, SoundId.ProduceFever);
            GameEntry.Effect.ChangeFeverEffect(Entity.Id);
        }

        public void HideFever()
        {
            if (GameEntry.Entity.GetEntity(feverId) != null)
            {
                GameEntry.Entity.HideEntity(feverId);
            }
        }

        /// <summary>
        /// 发送消除病毒数量
        /// </summary>
        public void SendVirusNum(int sum)
        {
            // Broadcasts the count under the "EliminateVirusSum" message name.
            GameEntry.SimpleEvent.SendMsg("EliminateVirusSum", sum);
        }
    }
}
