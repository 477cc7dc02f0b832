/*
 * Abstract base for the game's ball controller. The constructor registers the instance on the
 * global bulletin board, then builds one combo controller per map vertex (one per road) and a
 * single ball producer; the per-road move controllers are read here but never created. The shared
 * game state moves between running, stop, victory, fail and the environment state through the
 * state methods. JudgeArriveReduceArea ends by calling JudgeArriveAlarmArea, which calls
 * JudgeIsShowDangerRemain, so one call runs all three per-road checks in that order. Special fired
 * balls mark targets through IsNextDelete, then ask every road's move controller to run its
 * elimination check.
 */
using System;
using System.Collections.Generic;
using GameEntryExtension;
using UnityEngine;

namespace DalviRia
{
    public abstract class BallManager
    {
        protected GameState m_gameState;

        /// <summary>
        /// One entry per map vertex, filled in the constructor, so comboCtrl[i] lines up with road
        /// i.
        /// </summary>
        protected List<ComboCtrl> comboCtrl;

        /// <summary>
        /// Indexed by road like comboCtrl; nothing in this class assigns it, so it must be filled
        /// before Exit, Stop or the area checks index it.
        /// </summary>
        protected List<BallMoveCtrl> ballMoveCtrl;

        protected BallProductCtrl ballProductCtrl;

        /// <summary>
        /// True while the fail warning and alarm are active, so JudgeIsShowDangerRemain sends the
        /// on and off messages once per change rather than on every call.
        /// </summary>
        private bool isShowRemain;

        /// <summary>
        /// Handle of the alarm started by JudgeIsShowDangerRemain, kept so Exit, Victory, Fail,
        /// EndlessFail and the warning check can stop it.
        /// </summary>
        private int alarmSoundId;

        protected List<float> ratioList;

        public GameState GameState => m_gameState;
        public List<ComboCtrl> ComboCtrl => comboCtrl;
        public List<BallMoveCtrl> BallMoveCtrl => ballMoveCtrl;
        public BallProductCtrl BallProductCtrl => ballProductCtrl;
        public List<float> RatioList => ratioList;

        #region 抽象方法

        public abstract void Start();
        public abstract void Update();
        public abstract void FixedUpdate();
        public abstract void HideBallList(int roadIndex, List<Ball> balls, bool isSpecial = false);

        public abstract Ball CreateBall(int roadIndex);
        #endregion

        public BallManager()
        {
            // Registration comes first so that helpers reading GameBulletinBord.BallManager, such
            // as AnimationHelper, reach this instance; the combo count follows the map's vertex
            // count at this moment.
            GameBulletinBord.SetBallManager(this);
            comboCtrl = new List<ComboCtrl>();
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                comboCtrl.Add(new ComboCtrl(i));
            }
            ballProductCtrl = new BallProductCtrl();
        }

        #region 开始状态结束状态暂停状态
        public virtual void Enter()
        {
            RegisterEvent();
        }
        public virtual void Exit()
        {
            // Teardown order: events off, alarm stopped, each road's move and combo controller
            // left, the producer left, then all loaded sounds stopped. Clearing the flag lets the
            // next round raise the warning again.
            UnRegisterEvent();
            GameEntry.Sound.StopSound(alarmSoundId);
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                BallMoveCtrl[i].Leave();
                comboCtrl[i].Leave();
            }
            ballProductCtrl.Leave();
            GameEntry.Sound.StopAllLoadedSounds();
            isShowRemain = false;
        }
        public virtual void Victory()
        {
            GameEntry.Sound.StopSound(alarmSoundId);
            m_gameState = GameState.victory;
            // With balls left, they are hidden with an effect and the state stays victory; only an
            // empty board moves straight to the environment state here.
            if (ballProductCtrl.AllBalls.Count > 0)
            {
                ballProductCtrl.HideAllBallsWitchEffect();
                return;
            }

            m_gameState = GameState.beginEnvirment;
        }

        public async void Fail()
        {
            GameEntry.Sound.StopSound(alarmSoundId);
            m_gameState = GameState.fail;
            AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Disco, AnimaStatus.Normal);
            // All balls dance for FailDiscoTime seconds, turned into milliseconds (1.5 becomes
            // 1500), before they are hidden. The state stays fail during the wait, and control
            // returns to the caller at this await.
            await GameEntry.Timer.WaitAsync((long)(GameDate.FailDiscoTime * 1000));
            BallProductCtrl.HideAllBallsWitchEffect();
            m_gameState = GameState.beginEnvirment;
        }

        public void EndlessFail()
        {
            GameEntry.Sound.StopSound(alarmSoundId);
            // Unlike Fail, the state changes at once and the balls stay visible in the disco state
            // without being hidden.
            m_gameState = GameState.beginEnvirment;
            AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Disco, AnimaStatus.Normal);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Stop()
        {
            m_gameState = GameState.stop;

            // Clears each road's danger music and danger flags and the shared warning flag, so the
            // next warning check raises the message and alarm again if a road is still in danger.
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                BallMoveCtrl[i].SetDangerMusic(false);
                BallMoveCtrl[i].SetArriveDanger(false);
            }
            isShowRemain = false;
        }

        /// <summary>
        /// 继续
        /// </summary>
        public void Continue()
        {
            m_gameState = GameState.runningTime;
        }
        #endregion

        #region 复活

        public virtual void Resurgence()
        {

        }
        #endregion

        #region EventHandle
        public virtual void RegisterEvent()
        {

        }

        public virtual void UnRegisterEvent()
        {

        }
        #endregion

        #region 帮助方法

        /// <summary>
        /// Counts the ball plus every ball reachable through Next: null gives 0, a lone ball gives
        /// 1.
        /// </summary>
        public int GetBallNextCount(Ball ball)
        {
            int count = 0;
            while (ball != null)
            {
                count++;
                ball = ball.Next;
            }

            return count;
        }
        #endregion

        #region 减速区域


        protected void JudgeArriveReduceArea()
        {
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                if (ballMoveCtrl[i].SnakeSegment.Count == 0)
                {
                    continue;
                }

                if (comboCtrl[i].IsBreaking || ballMoveCtrl[i].SnakeSegment == null || ballMoveCtrl[i].SnakeSegment.Count == 0)
                {
                    continue;
                }

                // Only a road with a single segment slows down, and only while its reduce-area
                // flag is set.
                if (BallMoveCtrl[i].SnakeSegment.Count == 1 && BallMoveCtrl[i].IsArriveReduceArea)
                {
                    // Speed falls linearly from OriginalSpeed at ReduceArea to half of it at
                    // DangerArea, based on the tail's progress ratio. With OriginalSpeed 4,
                    // ReduceArea 0.6, DangerArea 0.8 and ratio 0.7: 4 - 0.1 * (2 / 0.2) = 3.
                    float speed = BallMoveCtrl[i].OriginalSpeed - (BallMoveCtrl[i].SnakeSegment[0].Tail.ProcessRatio() - LevelDate.ReduceArea) *
                                  (BallMoveCtrl[i].OriginalSpeed * 0.5f / (LevelDate.DangerArea - LevelDate.ReduceArea));

                    BallMoveCtrl[i].SetSpeed(speed);

                    // Reaching half speed clears the flag; the block below sets it again while the
                    // tail is still in the reduce area.
                    if (speed <= BallMoveCtrl[i].OriginalSpeed / 2)
                    {
                        BallMoveCtrl[i].SetArriveReduceArea(false);
                    }
                }

                if (BallMoveCtrl[i].SnakeSegment.Count == 1 && BallMoveCtrl[i].SnakeSegment[0].Tail.IsArriveReduceArea())
                {
                    if (!BallMoveCtrl[i].IsArriveReduceArea)
                    {
                        BallMoveCtrl[i].SetArriveReduceArea(true);
                    }
                    // The completion flag lets only one reduce effect run per road at a time. The
                    // callback gets the road index passed as the last argument and reopens the
                    // flag.
                    if (BallMoveCtrl[i].IsReduceEffectComplect)
                    {
                        BallMoveCtrl[i].SetReduceEffectComplect(false);
                        GameEntry.Effect.ReduceEffect(BallMoveCtrl[i].SnakeSegment[0].Tail.process, (index) =>
                        {
                            BallMoveCtrl[index].SetReduceEffectComplect(true);
                        }, i);
                    }
                }
                else if (BallMoveCtrl[i].IsArriveReduceArea)
                {
                    BallMoveCtrl[i].RecoverSpeed();
                    BallMoveCtrl[i].SetArriveReduceArea(false);
                    BallMoveCtrl[i].SetReduceEffectComplect(true);
                }
            }

            JudgeArriveAlarmArea();
        }

        protected void JudgeArriveAlarmArea()
        {
            bool isPlayDangerMusic = false;  //判断是否播放危险背景
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                if (BallMoveCtrl[i].SnakeSegment.Count == 0)
                {
                    continue;
                }

                // Danger music is judged by the tail of the last segment, while the fail warning
                // below uses the first segment's tail.
                if (BallMoveCtrl[i].SnakeSegment[BallMoveCtrl[i].SnakeSegment.Count - 1].Tail.IsArriveDangerArea() &&
                    !BallMoveCtrl[i].IsPlayDangerMusic)
                {
                    BallMoveCtrl[i].SetDangerMusic(true);
                }

                // Without GameDate.IsSwitch, a danger-music flag once set is not cleared here when
                // the tail leaves the danger area.
                if (GameDate.IsSwitch &&
                    !BallMoveCtrl[i].SnakeSegment[BallMoveCtrl[i].SnakeSegment.Count - 1].Tail.IsArriveDangerArea() &&
                    BallMoveCtrl[i].IsPlayDangerMusic)
                {
                    BallMoveCtrl[i].SetDangerMusic(false);
                }
                // The first road still flagged switches the music to danger mode and ends the
                // scan, so later roads are not checked in this call; if no road is flagged, normal
                // music plays.
                if (BallMoveCtrl[i].IsPlayDangerMusic)
                {
                    GameEntry.Sound.PlayGameMusic(true);
                    isPlayDangerMusic = true;
                    break;
                }
            }
            if (!isPlayDangerMusic)
            {
                GameEntry.Sound.PlayGameMusic(false);
            }

            JudgeIsShowDangerRemain();
        }

        private void JudgeIsShowDangerRemain()
        {
            bool isShowFailRemain = false;
            // A road counts as in danger only while it has exactly one segment and that segment's
            // tail is inside the danger area; any such road turns the shared warning on.
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                if (BallMoveCtrl[i].SnakeSegment.Count == 0)
                {
                    continue;
                }

                if (BallMoveCtrl[i].SnakeSegment[0].Tail.IsArriveDangerArea() &&
                    !BallMoveCtrl[i].IsArriveDanger)
                {
                    BallMoveCtrl[i].SetArriveDanger(true);
                }

                if (BallMoveCtrl[i].IsArriveDanger)
                {
                    if (!ballMoveCtrl[i].SnakeSegment[0].Tail.IsArriveDangerArea() ||
                        ballMoveCtrl[i].SnakeSegment.Count != 1)
                    {
                        BallMoveCtrl[i].SetArriveDanger(false);
                    }
                }

                if (BallMoveCtrl[i].IsArriveDanger)
                {
                    isShowFailRemain = true;
                }
            }

            // Sends FailRemain true and starts the alarm only on the change from no warning to
            // warning; the block below does the reverse, so each change sends one message.
            if (!isShowRemain & isShowFailRemain)
            {
                GameEntry.SimpleEvent.SendMsg("FailRemain", true);
                alarmSoundId = GameEntry.Sound.PlaySound(SoundId.Alarm).Value;
                isShowRemain = true;
            }

            if (isShowRemain && !isShowFailRemain)
            {
                GameEntry.SimpleEvent.SendMsg("FailRemain", false);
                GameEntry.Sound.StopSound(alarmSoundId);
                isShowRemain = false;
            }
        }
        #endregion

        #region 后面球状态装换

        public void AfterChangeBallAnimaChange(int roadIndex)
        {
            // The first segment's chain walks and every later segment's chain sleeps.
            for (int i = 0, l = BallMoveCtrl[roadIndex].SnakeSegment.Count; i < l; i++)
            {
                if (i == 0)
                {
                    AnimationHelper.AllNextChangeAni(ballMoveCtrl[roadIndex].SnakeSegment[i], JsAnimaState.Walk);
                }
                else
                {
                    AnimationHelper.AllNextChangeAni(ballMoveCtrl[roadIndex].SnakeSegment[i], JsAnimaState.Sleep);
                }
            }
        }
        #endregion

        #region 打断球
        public void BreakingBall(int roadIndex, BreakBallType breakBallType)
        {
            // Stop passes -1 to ChangeSpeed and puts the road to sleep; Reduce passes the negated
            // reduce rate; Back reverses the move state, passes 2 and plays the back animation.
            // Any other type changes nothing here.
            switch (breakBallType)
            {
                case BreakBallType.Stop:
                    BallMoveCtrl[roadIndex].ChangeSpeed(-1);
                    AnimationHelper.AllBallsChangeAni(roadIndex, JsAnimaState.Sleep);
                    break;
                case BreakBallType.Reduce:
                    BallMoveCtrl[roadIndex].ChangeSpeed(-GameDate.ReduceRate);
                    break;
                case BreakBallType.Back:
                    BallMoveCtrl[roadIndex].SetMoveState(MoveState.back);
                    BallMoveCtrl[roadIndex].ChangeSpeed(2f);
                    AnimationHelper.AllBallsChangeAni(roadIndex, JsAnimaState.Back);
                    break;
            }
        }

        public void RemoveBreakingBall(int index, BreakBallType breakBallType)
        {
            // Every type, including Reduce and unlisted ones, ends with RecoverSpeed. All and Back
            // also set forward movement, and All, Stop and Back restore the walk and sleep
            // animations.
            switch (breakBallType)
            {
                case BreakBallType.All:
                    BallMoveCtrl[index].SetMoveState(MoveState.forward);
                    AfterChangeBallAnimaChange(index);
                    break;
                case BreakBallType.Stop:
                    AfterChangeBallAnimaChange(index);
                    break;
                case BreakBallType.Back:
                    BallMoveCtrl[index].SetMoveState(MoveState.forward);
                    AfterChangeBallAnimaChange(index);
                    break;
                case BreakBallType.Reduce:
                    break;
            }

            BallMoveCtrl[index].RecoverSpeed();
        }
        #endregion

        #region 发射弹特殊效果
        /// <summary>
        /// 根据开始类型
        /// </summary>
        public void StartSpecial(FireBall fire, int index, BallColor ballColor, int roadIndex, Ball virus)
        {
            // For special, same-colour and single pills, the fire ball is hidden and removed from
            // the active fire list at index, so index must be its current position there; dye
            // pills leave that list untouched here.
            switch (fire.BallDate.BallType)
            {
                case BallType.pillSpecial:
                    SoundExtension.PlaySound(GameEntry.Sound, SoundId.VirusBoom);
                    SpecialBall(fire);
                    GameBulletinBord.FireManager.HideBall(ref fire);
                    GameBulletinBord.FireManager.GetActiveFireList().RemoveAt(index);
                    break;

                case BallType.pillSame:
                    SameEliminateBall(fire, ballColor);
                    GameBulletinBord.FireManager.HideBall(ref fire);
                    GameBulletinBord.FireManager.GetActiveFireList().RemoveAt(index);
                    break;

                case BallType.pillDye:
                    DyeBall(fire, virus, roadIndex);

                    break;

                case BallType.pillSingle:
                    SingleBall(fire, virus);
                    GameBulletinBord.FireManager.HideBall(ref fire);
                    GameBulletinBord.FireManager.GetActiveFireList().RemoveAt(index);
                    break;
            }
        }

        /// <summary>
        /// 爆炸
        /// </summary>
        /// <param name="boom">爆炸弹</param>
        private void SpecialBall(FireBall boom)
        {
            bool isCanEliminate = false;

            // Each ball within BoomDistance of the blast gets its own IsCanEliminate answer. If at
            // least one ball was in range, every road runs its elimination check, even when none
            // was marked.
            for (int i = 0; i < GetAllBall().Count; i++)
            {
                if (Vector3.Distance(GetAllBall()[i].CachedTransform.position, boom.CachedTransform.position) <= GameDate.BoomDistance)
                {
                    GetAllBall()[i].IsNextDelete = GetAllBall()[i].IsCanEliminate(boom);

                    isCanEliminate = true;
                }
            }
            if (isCanEliminate)
            {
                for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
                {
                    CheckEliminate(i, true);
                }
            }
        }

        /// <summary>
        /// 一种颜色消除
        /// </summary>
        /// <param name="fireBall"></param>
        /// <param name="color"></param>
        private void SameEliminateBall(FireBall fireBall, BallColor color)
        {
            bool isCanEliminate = false;
            for (int i = 0; i < GetAllBall().Count; i++)
            {
                // Variation balls of the chosen colour are left out.
                if (GetAllBall()[i].BallDate.BallColor == color && !(GetAllBall()[i] is Variation))
                {
                    GetAllBall()[i].IsNextDelete = GetAllBall()[i].IsCanEliminate(fireBall);
                    isCanEliminate = true;
                }
            }
            if (isCanEliminate)
            {
                for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
                {
                    CheckEliminate(i, true);
                }
            }
        }

        private void DyeBall(FireBall fireBall, Ball virus, int roadIndex)
        {
            // Boss viruses cannot be dyed.
            if (virus is VirusBoss)
            {
                return;
            }
            // Read before the producer builds the dyed ball from the target's data, so HideBall
            // gets the colour the target had when this call began.
            BallColor originalColor = virus.BallDate.BallColor;
            Ball ball = ballProductCtrl.DyeBall(fireBall, virus.BallDate);
            ball.ReplaceBall(virus);

            // The dyed ball replaces the target wherever the target is an entry of the road's
            // segment list, then the old ball is hidden and the product count drops by one.
            for (int i = 0; i < ballMoveCtrl[roadIndex].SnakeSegment.Count; i++)
            {
                if (ballMoveCtrl[roadIndex].SnakeSegment[i] == virus)
                {
                    ballMoveCtrl[roadIndex].SnakeSegment[i] = ball;
                }
            }

            ballProductCtrl.HideBall(virus, originalColor);
            LevelDate.ProductCount -= 1;
        }

        private void SingleBall(FireBall fireBall, Ball virus)
        {
            SoundExtension.PlaySound(GameEntry.Sound, SoundId.Single);
            GameEntry.Task.CompleteTask((int)TaskType.SinglePill);
            // Only the hit ball is marked, but every road runs its check; coins are then rewarded
            // at that ball's position.
            virus.IsNextDelete = virus.IsCanEliminate(fireBall);
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                CheckEliminate(i, true);
            }

            GameBulletinBord.RewardManager.SingleRewardCoin(virus.CachedTransform.position);
        }
        #endregion
        public void FullScreenKill()
        {
            for (int i = 0; i < ballProductCtrl.AllBalls.Count; i++)
            {
                // Bosses lose 10 health and are marked only at zero or below; other balls are
                // marked by IsCanEliminate(true). All roads are then checked.
                if (ballProductCtrl.AllBalls[i] is VirusBoss)
                {
                    (ballProductCtrl.AllBalls[i] as VirusBoss).ReduceHp(10);
                    if ((ballProductCtrl.AllBalls[i] as VirusBoss).CurrHeath <= 0)
                    {
                        ballProductCtrl.AllBalls[i].IsNextDelete = true;
                    }
                }
                else
                {
                    ballProductCtrl.AllBalls[i].IsNextDelete = ballProductCtrl.AllBalls[i].IsCanEliminate(true);
                }
            }
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                CheckEliminate(i, true);
            }
        }

        public void CompleteFever()
        {
            FullScreenKill();
        }

        public void StartCombo(int index)
        {
            comboCtrl[index].StartCombo();
        }

        public void AddBreak(int roadIndex, int breakType)
        {
            comboCtrl[roadIndex].AddBreak(breakType);
        }

        public void AddEliminateBall(int index, int count)
        {
            comboCtrl[index].AddEliminateBall(count);
        }

        public int GetComboCount(int roadIndex)
        {
            return comboCtrl[roadIndex].ComboCount;
        }

        public void CheckEliminate(int roadIndex, bool isEliminate)
        {
            BallMoveCtrl[roadIndex].CheckEliminate(isEliminate);
        }

        public float GetMoveSpeed(int roadIndex)
        {
            return BallMoveCtrl[roadIndex].MoveSpeed;
        }

        #region 对外方法

        /// <summary>
        /// 生成打断球
        /// </summary>
        public void ProductBreakingBall()
        {
            ballProductCtrl.ProductBreakingBall();
        }
        /// <summary>
        /// 生成字母球
        /// </summary>
        public void ProductLetterBall()
        {
            ballProductCtrl.ProductFever();
        }

        public List<Ball> GetAllBall()
        {
            return ballProductCtrl.AllBalls;
        }

        public List<BallColor> GetExistColor()
        {
            // A new list of the producer's colour keys, so callers can change it without touching
            // AllColor.
            return new List<BallColor>(ballProductCtrl.AllColor.Keys);
        }

        public void AddOutBall(int roadIndex, Ball ball)
        {
            // The ball is added to the road's out-ball list, and only a Virus lowers the product
            // count.
            ballProductCtrl.OutBalls[roadIndex].Add(ball);

            if ((bool)(ball as Virus))
            {
                LevelDate.ProductCount--;
            }
        }

        public void HideBall(Ball ball)
        {
            ballProductCtrl.HideBall(ball, ball.BallDate.BallColor);
        }

        public Ball InsertBall(BallDate ballDate)
        {
            return ballProductCtrl.InsertBall(ballDate);
        }

        public void SetCoverActive(bool isActive)
        {
            if (ballProductCtrl.AllBalls == null)
            {
                return;
            }
            for (int i = 0; i < ballProductCtrl.AllBalls.Count; i++)
            {
                // Only yellow viruses that are not bosses get their cover toggled.
                if (!(ballProductCtrl.AllBalls[i] is VirusBoss) && ballProductCtrl.AllBalls[i] is Virus && ballProductCtrl.AllBalls[i].BallDate.BallColor == BallColor.yellow)
                {
                    (ballProductCtrl.AllBalls[i] as Virus).SetCoverActive(isActive);
                }
            }
        }

        public void Translucent()
        {

        }

        public void DetoxifyBossSkill()
        {
            ballProductCtrl.DetoxifyBossSkill();
        }

        #endregion
    }
}
