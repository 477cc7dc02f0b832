/*
 * Drives the player's cannon. It spawns batteries and keeps two balls on the current battery: a
 * fire ball at its fire point and a smaller next ball at its next point. It aims the battery from
 * mouse raycasts or a joystick direction, draws an aim line and launches the fire ball. Launched
 * balls move in mActiveBallQueue on each Update until they leave range. Enter must run before
 * Update because it creates the lists and sets isStart, while Leave tears everything down and
 * closes the fire form. Holding a touch starts an accumulate effect, and AccumulateHalf and
 * AccumulateComplete then turn the fire ball into strong, double-colour or special kinds through
 * ChangeBall(BallType); subclasses only decide how ordinary and guide balls are created.
 */
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public abstract class FireManager
    {
        /// <summary>
        /// Balls already fired and in flight. It is null outside the span from Enter to Leave.
        /// </summary>
        private List<FireBall> mActiveBallQueue;
        private List<Battery> batteryList;
        private Battery currBattery;
        protected FireBall fireBall;
        /// <summary>
        /// Queued ball, shown at the battery's NextTran at nextBallScale. It becomes fireBall after
        /// a shot or a swap.
        /// </summary>
        protected FireBall nextBall;
        protected FireForm fireForm;
        /// <summary>
        /// The queued ball is drawn at 0.65 of full size.
        /// </summary>
        private float nextBallScale = 0.65f;
        private Vector3 touchPos;
        /// <summary>
        /// ReadyFire(0) sets this and Fire clears it. It gates mouse aiming and the accumulate
        /// effect.
        /// </summary>
        private bool isTouch;
        /// <summary>
        /// ReadyFire sets this for any non-zero index. It gates JoyStickConfirmDir.
        /// </summary>
        private bool isJoystick;
        //游戏是否结束
        private bool isEnd;
        //isRayCast 在Battery上 则为true
        private bool isClickBattery;
        
        private float reduceSpeed = 3;
        
        private Camera modelCamera;
        /// <summary>
        /// Last mouse position used for aiming. Aiming is skipped until the pointer moves at least
        /// 0.01 pixels away from it.
        /// </summary>
        private Vector3 inputPos;

        public List<Battery> BatteryList => batteryList;

        public Battery CurrBattery => currBattery;

        public abstract FireBall CreateBall();

        private bool isStart;

        /// <summary>
        /// True once the accumulate effect has been spawned for the current hold. Fire clears it.
        /// </summary>
        private bool isProductEffect;
        private int effectId;
        /// <summary>
        /// AccumulateComplete sets this so the next shot plays the Fire2 animation.
        /// </summary>
        private bool isAccumulateComplete;
        private float reduceAlpha;
        /// <summary>
        /// Aim-line material whose _AlphaFlag SetAlpha sets to the same value as the fire ball's.
        /// </summary>
        private Material lineMat;
        
        /// <summary>
        /// Registers itself on GameBulletinBord and needs a scene object named ModelCamera that has
        /// a Camera. It opens the fire form synchronously, so fireForm exists before Enter.
        /// </summary>
        public FireManager()
        {
            GameBulletinBord.SetFireManager(this);
            modelCamera = GameObject.Find("ModelCamera").GetComponent<Camera>();
            CreateFireForm();
            lineMat = GameEntry.Map.LineMat;
        }

        /// <summary>
        /// The lists are created here, so Update and Leave depend on Enter having run first.
        /// </summary>
        public void Enter()
        {
            mActiveBallQueue = new List<FireBall>();
            batteryList = new List<Battery>();
            StartGame();
            fireForm.StartGame();
        }

        /// <summary>
        /// Each frame runs in order: move fired balls, update mouse aim, then possibly start the
        /// accumulate effect.
        /// </summary>
        public void Update()
        {
            if (!isStart)
            {
                return;
            }
            
            
            UpdatePillPos();
            TouchConfirmFireDir();
			AutoChangeBall();
        }

        /// <summary>
        /// Unlike EndGame, this also hides both held balls and all batteries, nulls both lists and
        /// closes the fire form. The flags are reset so a later Enter starts from a clean state.
        /// </summary>
        public void Leave()
        { 
            isTouch = false;
            isJoystick = false;
            isEnd = true;
            isStart = false;
            isProductEffect = false;
            isAccumulateComplete = false;
            if (GameEntry.Entity.GetEntity(effectId) != null)
            {
                GameEntry.Entity.HideEntity(effectId);
            }

            // Tells listeners that accumulation has stopped, whether or not it was running.
            GameEntry.SimpleEvent.SendMsg("Accumulate",false);
            
            HideBall(ref fireBall);
            HideBall(ref nextBall);
            UnRegisterEvent();
            HideAllBattery();
            GameEntry.Map.ClearLine();
            
            if (mActiveBallQueue != null)
            {
                for (int i = 0; i < mActiveBallQueue.Count; i++)
                {
                    var item = mActiveBallQueue[i];
                    HideBall(ref item);
                }
                mActiveBallQueue.Clear();
                mActiveBallQueue = null;
            }

            if (batteryList != null)
            {
                batteryList.Clear();
                batteryList = null;
            }

            reduceAlpha = 0;
            GameEntry.UI.CloseUIForm(fireForm);
        }
        
        public virtual void Resurgence()
        {
            
        }
        
        private void UpdatePillPos()
        {
            // The loop runs backward because RemoveAt(i) only shifts later items, which have
            // already been visited.
            for (int i = mActiveBallQueue.Count; i-- > 0;)
            {
                FireBall ball = mActiveBallQueue[i];
                // Distance per frame is deltaTime times FireSpeed; for example, a FireSpeed of 10
                // at 0.02 s moves the ball 0.2 units.
                ball.UpdateMove(Time.deltaTime * GameDate.FireSpeed);

                //清除仍未出现碰撞的，飞出屏幕外的Fire
                if (ball.IsOutDistance(Time.deltaTime * GameDate.FireSpeed))
                {
                    mActiveBallQueue.RemoveAt(i);
                    HideBall(ref ball);
                }

            }
        }

        /// <summary>
        /// 鼠标方向瞄准
        /// </summary>
        public void TouchConfirmFireDir()
        {
			// Nothing happens when the round has ended, touch is not held, there is no ball, or
			// the pointer has not moved.
			if (isEnd ||! isTouch || fireBall == null || Vector3.Distance(Input.mousePosition, inputPos) < 0.01)
            {
                return;
            }
            inputPos = Input.mousePosition;
            if (Physics.Raycast(modelCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                // The hit point is flattened to y = 0 so aiming stays on the horizontal plane. On
                // a miss, touchPos keeps its last value and aiming still uses it.
                touchPos = new Vector3(hit.point.x, 0, hit.point.z);
                // Pointing at a battery clears the line and sets isClickBattery, which makes Fire
                // refuse to shoot.
                if (hit.collider.tag == "Battery")
                {
                    isClickBattery = true;
                    GameEntry.Map.ClearLine();
                    return;
                }
                else
                {
                    isClickBattery = false;
                }
            }

            //Guide
            if (!IsCanOperateInGuide())
            {
                return;
            }

            GaveDirection(touchPos);
            DrawFireLine();
        }

        /// <summary>
        /// 摇杆方向瞄准.
        /// </summary>
        public void JoyStickConfirmDir(Vector3 dir)
        {
			if (isEnd ||! isJoystick || fireBall == null)
            {
                return;
            }

            isClickBattery = false;
            
            // Joystick x and y become world x and z. The battery turns without any guide check,
            // unlike mouse aiming.
            currBattery.CachedTransform.forward = new Vector3(dir.x, 0, dir.y);
            DrawFireLine();
        }

        private void StartGame()
        {
            isTouch = false;
            isJoystick = false;
            isEnd = false;
            isStart = true;
            PrductBattery(0);
            //产生炮
            ProductBall(ref fireBall, 0);
            //下一个
            ProductBall(ref nextBall, 1);
            //注册方法
            RegisterEvent();
        }

        /// <summary>
        /// Clears the line, the effect and the in-flight balls. It keeps the held balls, the
        /// batteries and the list objects; Leave does the full teardown.
        /// </summary>
        private void EndGame()
        {
            GameEntry.Map.ClearLine();
            if (GameEntry.Entity.GetEntity(effectId) != null)
            {
                GameEntry.Entity.HideEntity(effectId);
            }

            GameEntry.SimpleEvent.SendMsg("Accumulate",false);
            if (mActiveBallQueue != null)
            {
                for (int i = 0; i < mActiveBallQueue.Count; i++)
                {
                    var item = mActiveBallQueue[i];
                    HideBall(ref item);
                }
                mActiveBallQueue.Clear();
            }
        }

        private void RegisterEvent()
        {
        }

        private void UnRegisterEvent()
        {
        }

        public List<FireBall> GetActiveFireList()
        {
            return mActiveBallQueue;
        }

        //这里的index和Update循环的mActiveBallQueue.Count倒叙删Fire。对应相同的Fire
        public void RemoveActiveFireList(int index)
        {
            mActiveBallQueue.RemoveAt(index);
        }

        private void GaveDirection(Vector3 touchPos)
        {
            // Only the x and z of the direction are used, so the battery never tilts.
            Vector3 vec = touchPos - currBattery.CachedTransform.position;
            currBattery.CachedTransform.forward = new Vector3(vec.x, 0, vec.z);
        }

        private void DrawFireLine()
        {
            // Layer 9 is left out of the aim raycast, and the inverted mask hits every other
            // layer.
            int layerMask = 1 << 9;
            //绘制线段会穿过火炮 画出当前火炮长度的线条
            if (Physics.Raycast(
                new Ray(fireBall.CachedTransform.position, fireBall.CachedTransform.forward)
                , out RaycastHit hitInfo, Mathf.Infinity, ~layerMask))
            {
                var goCollider = hitInfo.collider.gameObject;
                // A line is drawn only to another Model, a ReboundArea or a Coin. The fire ball's
                // own collider is skipped, and any other tag draws nothing.
                if ((hitInfo.collider.tag == "Model" && goCollider != fireBall.gameObject) ||
                    hitInfo.collider.tag == "ReboundArea" || hitInfo.collider.tag == "Coin")
                {
                    // A Model ball that is under a mask stops here, so no new line is drawn for
                    // this aim.
                    if (hitInfo.collider.tag == "Model"
                        && hitInfo.collider.gameObject.GetComponent<Ball>() != null 
                        && hitInfo.collider.gameObject.GetComponent<Ball>().IsUnderMask())
                    {
                        return;
                    }
                    GameEntry.Map.DrawLine(fireBall,new[] {fireBall.CachedTransform.position, hitInfo.point});
                }
            }
        }

        
        /// <summary>
        /// 切换炮
        /// </summary>
        public void ChangeBall(Battery battery)
        {
            // Only a tap on the active battery swaps balls; taps on other batteries are ignored.
            if (battery != currBattery)
            {
                return;
            }

            if (fireBall == null)
            {
                return;
            }

            GameEntry.Sound.PlaySound(SoundId.SwitchPill);
            // The old next ball becomes the fire ball. The old fire ball is hidden and a newly
            // produced next ball takes its place, so the swapped-out colour is not kept.
            FireBall oldBall = fireBall;
            fireBall = nextBall;
            nextBall = oldBall;
            AttachBall(fireBall, 0);
            HideBall(ref nextBall);
            ProductBall(ref nextBall, 1);
            fireBall.CachedTransform.localScale = Vector3.one;
            nextBall.CachedTransform.localScale = Vector3.one * nextBallScale;
            GameEntry.Map.ChangeLineColor(fireBall.BallDate);
        }

        public void ComboEndSpecial()
        {
        }

        public virtual FireBall CreateGuideBall(int colorIndex)
        {
            return null;
        }
        
        /// <summary>
        /// Takes the ball by ref and nulls the caller's variable after hiding it. A null or already
        /// hidden ball is left alone, and so is the caller's reference to it.
        /// </summary>
        public void HideBall(ref FireBall ball)
        {
            if (ball == null || !ball.Visible)
            {
                return;
            }
            GameEntry.Entity.HideEntity(ball.Entity);
            ball = null;
        }

        /// <summary>
        /// Index 0 means touch input and any other value means joystick input. The call is ignored
        /// after the round ends.
        /// </summary>
        public void ReadyFire(int index)
        {
            if (isEnd)
            {
                return;
            }

            if (index == 0)
            {
                isTouch = true;
            }
            else
            {
                isJoystick = true;
            }
        }

        private void AutoChangeBall()
        {
            // Same and special balls never start accumulating.
            if (fireBall == null || fireBall.BallDate.BallType == BallType.pillSame || fireBall.BallDate.BallType == BallType.pillSpecial)
            {
                return;
            }
            
            // Starts the effect once per hold, and only after the guide is finished. Its duration
            // is AccumulateTime - 1.5; for example, an AccumulateTime of 3 gives 1.5 s.
            if (isTouch && !isProductEffect && GameEntry.Guide.IsFinishGuide)
            {
                isProductEffect = true;
                effectId = GameEntry.Effect.ChangePillEffect(currBattery.Id, "effect", GameDate.AccumulateTime - 1.5f);
                GameEntry.SimpleEvent.SendMsg("Accumulate",true);
            }
        }

        /// <summary>
        /// Needs both fireBall and nextBall, since Compound reads both colours. It then broadcasts
        /// the resulting ball data for the double-colour display.
        /// </summary>
        public void AccumulateHalf()
        {
            Compound();
            GameEntry.SimpleEvent.SendMsg("ShowDoubleColor",fireBall.BallDate);
        }

        /// <summary>
        /// Makes the fire ball special and flags the Fire2 animation for the next shot.
        /// </summary>
        public void AccumulateComplete()
        {
            ChangeBall(BallType.pillSpecial);
            isAccumulateComplete = true;
            GameEntry.Task.CompleteTask((int)TaskType.TwoAccumulate);
        }

        /// <summary>
        /// Also resets reduceAlpha to 0. The fire ball and the line material get the same flag
        /// value.
        /// </summary>
        private void SetAlpha(int alpha)
        {
            reduceAlpha = 0;
            if (fireBall != null)
            {
                fireBall.Mat.SetInt("_AlphaFlag",alpha);
            }

            if (lineMat != null)
            {
                lineMat.SetInt("_AlphaFlag",alpha);
            }
            
        }

        /// <summary>
        /// Steps run in order: guide check, end the guide, clear input and effect, restore alpha,
        /// then refuse if needed. After that it launches the ball, and after FireInsertTime it
        /// moves the next ball up and produces a new next ball.
        /// </summary>
        public async void Fire()
        {
            if (!IsCanOperateInGuide())
            {
                return;
            }

            // The first valid shot during the guide ends the guide.
            if (!GameEntry.Guide.IsFinishGuide)
            {
                GameEntry.Guide.GuideEnd();
            }
            // Input and effect state are reset before the refusal check below, so even a refused
            // shot ends the current hold.
            isTouch = false;
            isJoystick = false;
            isProductEffect = false;

            if (GameEntry.Guide.IsFinishGuide)
            {
                if (GameEntry.Entity.GetEntity(effectId) != null)
                {
                    GameEntry.Entity.HideEntity(effectId);
                }
                GameEntry.SimpleEvent.SendMsg("Accumulate",false);
            }

            
            SetAlpha(1);

            //不可以发射
            if (isEnd || fireBall == null || isClickBattery)
            {
                return;
            }
            
            GameEntry.Map.ClearLine();
            if (isAccumulateComplete)
            {

                // Consumes the accumulate flag so that only this one shot uses Fire2.
                currBattery.ChangeAnimation(BatteryAnimation.Fire2);
                isAccumulateComplete = false;
            }
            else
            {
                currBattery.ChangeAnimation(BatteryAnimation.Fire);
            }
            GameEntry.Sound.PlaySound(SoundId.NurseServe2);
            FireBall oldBall = fireBall;
            oldBall.Fire();
            // The fired ball joins the in-flight list and is detached from the battery so it moves
            // on its own.
            mActiveBallQueue.Add(oldBall);
            GameEntry.Entity.DetachEntity(fireBall.Id);

            //火炮为空
            fireBall = null;
            
            //等待火炮喷射
            if (ClassicGame.cts == null)
            {
                Debug.LogError("没有开启异步");
                return;
            }

            var ct = ClassicGame.cts.Token;
            // FireInsertTime is in seconds; for example, 0.5 waits 500 ms before the next ball
            // moves up.
            await GameEntry.Timer.WaitAsync((long)(GameDate.FireInsertTime * 1000), ct);
            
            fireBall = nextBall;
            AttachBall(fireBall, 0);
            GameEntry.Map.ChangeLineColor(fireBall.BallDate);
            ProductBall(ref nextBall, 1);
            // Replaces the new next ball if its colour no longer exists on the board.
            CheckDeputyPill();
        }

        //生成电池组
        public void PrductBattery(int index)
        {
            // Creates one battery synchronously and positions and rotates it by index. Index 0
            // becomes the current battery, and batteryList must already exist.
            int entityId = GameEntry.Entity.GenerateSerialId();
            BatteryDate bat = new BatteryDate(entityId, index);
            var battery =
                GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(Battery),
                        AssetUtility.GetBatteryAsset(), "battery", bat)
                    .Logic as Battery;

            
            battery.SetPosition(index);
            battery.SetRation(index);
            battery.LookAtBorn();

            if (index == 0)
            {
                currBattery = battery;
            }

            batteryList.Add(battery);
        }

        private void ProductAllBattery()
        {
            // Builds GetBatterSum batteries the same way as PrductBattery but does not call
            // LookAtBorn.
            for (int i = 0; i < GameEntry.Map.GetBatterSum(); i++)
            {
                int entityId = GameEntry.Entity.GenerateSerialId();
                BatteryDate bat = new BatteryDate(entityId, i);
                var battery =
                    GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(Battery),
                            AssetUtility.GetBatteryAsset(), "battery", bat)
                        .Logic as Battery;

                battery.SetPosition(i);
                battery.SetRation(i);

                if (i == 0)
                {
                    currBattery = battery;
                }

                batteryList.Add(battery);
            }
        }

        /// <summary>
        /// 确保备用颜色火炮存在
        /// </summary>
        public void CheckDeputyPill()
        {
			if (isEnd)
            {
                return;
            }

            // Colours still on the board come from the ball manager. A next ball whose colour is
            // missing from that list is hidden and rerolled once.
            List<BallColor> existColorList = GameBulletinBord.BallManager.GetExistColor();
            if (nextBall != null && !existColorList.Contains(nextBall.BallDate.BallColor))
            {
                GameEntry.Entity.HideEntity(nextBall.Entity);
                ProductBall(ref nextBall, 1);
            }
        }
        
        /// <summary>
        /// 更换炮台
        /// </summary>
        public void ChangeBattery(Battery battery)
        {
			if (isEnd ||(currBattery == battery))
            {
                return;
            }

            // The active battery gets status 0 and every other battery gets 1. Both held balls are
            // then reattached to the new battery.
            currBattery = battery;
            for (int i = 0; i < batteryList.Count; i++)
            {
                if (currBattery == batteryList[i])
                {
                    currBattery.SetStatus(0);
                }
                else
                {
                    batteryList[i].SetStatus(1);
                }
            }

            if (fireBall != null)
            {
                AttachBall(fireBall, 0);
            }

            if (nextBall != null)
            {
                AttachBall(nextBall, 1);
            }
        }

        private void HideAllBattery()
        {
            //如果当前游戏是消消是清楚场景 则为空
            if (batteryList == null)
            {
                return;
            }
            for (int i = 0; i < batteryList.Count; i++)
            {
                GameEntry.Entity.HideEntity(batteryList[i].Id);
            }
        }
        
        /// <summary>
        /// Outside the guide, the subclass's CreateBall picks the ball. Inside the guide, slot 0
        /// gets colour GuideColorIndexArray[0] and slot 1 gets [2], and producing slot 1 marks the
        /// guide's fire-ball step complete.
        /// </summary>
        protected void ProductBall(ref FireBall ball, int index)
        {
            //不在引导阶段则随机产生
            if (GameEntry.Guide.IsCompleteFireBall)
            {
                ball = CreateBall();
            }
            else
            {
                if (index == 0)
                {
                    ball = CreateGuideBall(GameEntry.Guide.GuideColorIndexArray[0]);
                }
                else
                {
                    ball = CreateGuideBall(GameEntry.Guide.GuideColorIndexArray[2]);
                    GameEntry.Guide.CompleteFireBall();
                }
            }

            // The base CreateGuideBall returns null, so a subclass that does not override it
            // leaves the slot empty.
            if (ball == null)
            {
                return;
            }

            AttachBall(ball, index);
            // Only the firing slot sets the line colour.
            if (index == 0)
            {
                GameEntry.Map.ChangeLineColor(ball.BallDate);
            }
        }

        /// <summary>
        /// 将下一个火炮和待发射的火炮绑定在炮台
        /// </summary>
        /// <param name="ball"></param>
        /// <param name="index">下一个火炮，如果为0则为当前发射火炮</param>
        private void AttachBall(FireBall ball, int index)
        {
            if (index == 0)
            {
                GameEntry.Entity.AttachEntity(ball.Id, currBattery.Id, currBattery.FireTran);
                ball.CachedTransform.localScale = Vector3.one;
            }
            else
            {
                GameEntry.Entity.AttachEntity(ball.Id, currBattery.Id, currBattery.NextTran);
                // The queued ball is offset -0.1 on x and turned 90 degrees about z, relative to
                // NextTran.
                ball.CachedTransform.localPosition = new Vector3(-0.1f, 0, 0);
                ball.CachedTransform.localScale = Vector3.one * nextBallScale;
                ball.CachedTransform.localEulerAngles = new Vector3(0, 0, 90);
            }
        }

        /// <summary>
        /// Turns the battery toward the camera (true here, false in Fail), then blocks input and
        /// clears in-flight balls.
        /// </summary>
        public void Victory()
        {
            currBattery?.LookAtCamera(true);
            End();
        }

        public void Fail()
        {
            currBattery.LookAtCamera(false);
            End();
        }
        
        /// <summary>
        /// Only turns the battery. It does not set isEnd or clear any balls.
        /// </summary>
        public void EndlessFail()
        {
            currBattery.LookAtCamera(false);
        }

        private void End()
        {
            isEnd = true;
            EndGame();
        }

        /// <summary>
        /// 创建火炮UI
        /// </summary>
        protected void CreateFireForm()
        {
            var uiForm = GameEntry.UI.OpenUIFormSynchronous(UIType.FireForm);
            fireForm = (FireForm) uiForm.Logic;
        }

        public void ReadyEnterReward()
        {
            // Blocks further aiming and firing without clearing anything.
            isEnd = true;
        }

        /// <summary>
        /// 判定在Guide中是否可以操作
        /// 1、火炮方向是否瞄准爪子方向
        /// 2、有效瞄准距离是否有效
        /// </summary>
        /// <returns></returns>
        private bool IsCanOperateInGuide()
        {
            if (!GameEntry.Guide.IsFinishGuide)
            {
                //方向
                float distance = Vector3.Distance(currBattery.CachedTransform.position, GameEntry.Guide.TargetPos) * 100;
                if (!IsInSector(currBattery.CachedTransform, GameEntry.Guide.TargetPos, touchPos, distance, GameEntry.Guide.Angle))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 到圆心的距离小于半径并且与赛段的夹角小于角度才返回True
        /// 赛段即圆心与矩心连接的一条虚拟直线
        /// </summary>
        /// <param name="source">圆心位置</param>
        /// <param name="sourceTargetPos">赛段位置</param>
        /// <param name="targetPos">触点位置</param>
        /// <param name="radius">圆半径,距离</param>
        /// <param name="angle">扇形角度</param>
        /// <returns></returns>
        private bool IsInSector(Transform source, Vector3 sourceTargetPos, Vector3 targetPos, float radius, float angle)
        {
            //距离
            float distance = Vector3.Distance(source.position,targetPos);
            // 方向差
            Vector3 direction = targetPos - source.position;
            // Debug.DrawLine shows only in the Scene view, as red for the target line and green
            // for the touch line.
            Debug.DrawLine(source.position, sourceTargetPos, Color.red);
            Debug.DrawLine(source.position, targetPos, Color.green);
            // 朝向判断有正负 所以取绝对值
            float includedAngle = System.Math.Abs(Vector3.SignedAngle(sourceTargetPos - source.position, direction, Vector3.up));
            //判断圆弧有效范围/赛段有效像素距离
            if(distance < radius && includedAngle <= angle * 0.5f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 主动换色
        /// </summary>
        public void ChangeBall(BallType ballType)
        {
            if (fireBall == null)
            {
                return;
            }

            // Each helper runs before the type change below, so it still sees the previous
            // BallType. For example, ProductStrong rebuilds only a ball that was double-colour.
            switch (ballType)
            {
                case BallType.pillStrong:
                    ProductStrong();
                    break;
                case BallType.pillDoubleColor:
                    ProductDoubleColorPill();
                    break;
                case BallType.pillSame:
                    ProductSamePill();
                    break;
                case BallType.pillSpecial:
                    ProductSpecial();
                    break;
                case BallType.pillDye:
                    ProductDye();
                    break;
                case BallType.pillSingle:
                    ProductSingle();
                    break;
            }
            
            // Read from the fire ball after it may have been replaced. Its type is set, and the
            // material is refreshed for every type except dye.
            BallDate rawBallData = fireBall.BallDate;
            rawBallData.ChangeBallType(ballType);
            if (ballType != BallType.pillDye)
            {
                fireBall.SetMaterial(rawBallData);
            }
            GameEntry.Map.ChangeLineMaterial(fireBall.BallDate.BallType);
            GameEntry.Map.ChangeLineColor(fireBall.BallDate);
        }

        public void Compound()
        {
            // Matching colours make a strong ball, and different colours make a double-colour
            // ball.
            if (fireBall.BallDate.BallColor == nextBall.BallDate.BallColor)
            {
                ChangeBall(BallType.pillStrong);
                GameEntry.Task.CompleteTask((int)TaskType.TwoStrongPill);
                return;
            }

            ChangeBall(BallType.pillDoubleColor);
            GameEntry.Task.CompleteTask((int)TaskType.TwoDoublePill);
        }

        private void ProductStrong()
        {
            // A double-colour ball is replaced by a freshly produced ball before it becomes
            // strong. Other types are kept as they are.
            if (fireBall.BallDate.BallType == BallType.pillDoubleColor)
            {
                HideBall(ref fireBall);
                ProductBall(ref fireBall, 0);
            }
        }

        private void ProductDoubleColorPill()
        {
            // Records the fire and next colours, then rebuilds the capsule as a new entity. The
            // fire ball's colour stays its main colour.
            fireBall.BallDate.SetDoubleColor(fireBall.BallDate.BallColor, nextBall.BallDate.BallColor);
            int entityId = GameEntry.Entity.GenerateSerialId();
            BallDate ballDate = new BallDate(entityId, BallType.pillDoubleColor, fireBall.BallDate.BallColor, 0);
            ballDate.SetDoubleColor(fireBall.BallDate.DoubleColor[0],fireBall.BallDate.DoubleColor[1]);
            HideBall(ref fireBall);
            fireBall = GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall),
                AssetUtility.GetPillAsset("capsule"), "FireBall", ballDate).Logic as FireBall;
            AttachBall(fireBall, 0);
        }


        private void ProductSamePill()
        {
            // Replaces the fire ball with a same-model ball of the current colour, flagged
            // special.
            int entityId = GameEntry.Entity.GenerateSerialId();
            BallDate ballDate = new BallDate(entityId, BallType.pillSame, 
                fireBall.BallDate.BallColor, -1);
            ballDate.SetSpecial(true);
            HideBall(ref fireBall);
            fireBall = GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall), 
                AssetUtility.GetPillAsset("same"), "FireBall", ballDate).Logic as FireBall;
            AttachBall(fireBall, 0);
        }

        private void ProductSpecial()
        {
            if (fireBall.BallDate.BallType == BallType.pillDoubleColor)
            {
                HideBall(ref fireBall);
                ProductBall(ref fireBall, 0);
                // The freshly produced replacement is given pillSpecial directly.
                fireBall.BallDate.ChangeBallType(BallType.pillSpecial);
            }

            fireBall.BallDate.SetSpecial(true);
        }

        private void ProductDye()
        {
            if (fireBall != null)
            {
                // A normal ball is only flagged special. Any other type is rebuilt as a dye pill
                // of the current colour.
                if (fireBall.BallDate.BallType == BallType.normal)
                {
                    fireBall.BallDate.SetSpecial(true);
                    return;
                }
                
                int entityId = GameEntry.Entity.GenerateSerialId();
                BallDate ballDate = new BallDate(entityId, BallType.pillDye,
                    fireBall.BallDate.BallColor, -1);
                ballDate.SetSpecial(true);
                HideBall(ref fireBall);
                fireBall =  GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall), 
                    AssetUtility.GetPillAsset("pill"), "FireBall", ballDate).Logic as FireBall;
                
                AttachBall(fireBall, 0);
            }
        }

        private void ProductSingle()
        {
            if (fireBall != null)
            {
                int entityId = GameEntry.Entity.GenerateSerialId();
                BallDate ballDate = new BallDate(entityId, BallType.pillSingle,
                    fireBall.BallDate.BallColor, -1);
                ballDate.SetSpecial(true);
                HideBall(ref fireBall);
                fireBall = GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall),
                    AssetUtility.GetPillAsset("single"), "FireBall", ballDate).Logic as FireBall;
                AttachBall(fireBall, 0);
            }
        }
    }
}
