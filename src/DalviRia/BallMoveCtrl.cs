/*
 * Moves and edits the balls on one road. The road is kept as a list of segment heads, where each
 * segment is a chain linked through Pre and Next and process (distance along the road) grows along
 * Next; index 0 is the segment nearest the spawn end, and the last segment's tail is the
 * front-most ball. The per-frame methods spawn balls into segment 0 and push it forward, pull
 * same-colored segments back together, merge segments that touch, and reposition balls from their
 * process. A fired ball that crosses a chain is tracked while its neighbours are pushed apart for
 * the insert time. It is then linked in and queued in EliminateList, which CheckEliminate consumes
 * to delete runs of three or more and split segments around the gaps. Enter must run before the
 * other calls, and Leave drops the lists again.
 */
namespace DalviRia
{
    using UnityEngine;
    using System.Collections.Generic;
    using DG.Tweening;
    using System;

    /// <summary>
    /// Abstract: subclasses supply EnterLevelHandle and RuningTimeHandle, while all movement,
    /// insert and elimination logic shown here is shared.
    /// </summary>
    public abstract class BallMoveCtrl
    {
        /// <summary>
        /// Cached from GameBulletinBord at construction; used to create, insert, hide and count
        /// balls and to start combos and specials.
        /// </summary>
        private BallManager ballManager;


        /// <summary>
        /// Index of the road this controller drives; it is passed to the map, the ball manager and
        /// ball data so every call targets the same road.
        /// </summary>
        private int roadIndex;
        public int RoadIndex
        {
            get { return roadIndex; }
        }


        /// <summary>
        /// Each entry is the head ball of one segment, and later entries lie further along the
        /// road; Connect, CheckEliminate and AfterInsert replace or remove entries whenever a head
        /// changes, so entries stay heads.
        /// </summary>
        private List<Ball> m_SnakeSegment;//游戏模式中使用的数据集合，用来管理蛇身球
        public List<Ball> SnakeSegment
        {
            get { return m_SnakeSegment; }
        }


        /// <summary>
        /// Balls whose same-color run still has to be checked; filled by AfterInsert and
        /// CheckFallBackBall and emptied by CheckEliminate.
        /// </summary>
        private List<Ball> EliminateList;

        /// <summary>
        /// Segment heads being pulled back toward their BallTowards target; FallbackDis is kept
        /// index-aligned with it, and both are removed together through RemoveFallBackBall.
        /// </summary>
        private List<Ball> FallbackQueue;
        private List<float> FallbackDis;//之前球距离前方球的距离

        /// <summary>
        /// Starts as forward; SetBackToBornSpeed switches it to back.
        /// </summary>
        private int moveState = GameEntryExtension.MoveState.forward;
        public int MoveState
        { get { return moveState; } }

        /// <summary>
        /// Current speed, changed by SetSpeed, ChangeSpeed, ReduceEnterSpeed and knock-backs;
        /// RecoverSpeed resets it to originalSpeed.
        /// </summary>
        private float moveSpeed;
        public float MoveSpeed
        {
            get { return moveSpeed; }
        }

        private float originalSpeed;
        public float OriginalSpeed
        {
            get { return originalSpeed; }
        }

        /// <summary>
        /// Set once to MinDistance / InsertTime so the gap opens by one ball spacing over the
        /// insert, e.g. MinDistance 1 and InsertTime 0.25 give 4 per second.
        /// </summary>
        private float insertSpeed;

        /// <summary>
        /// insertBall is the chain ball that was hit, insertFireBall the fired ball being animated
        /// in, and insertTimer the time spent so far; they are meaningful only while isInsert is
        /// true.
        /// </summary>
        private Ball insertBall;
        private bool isInsert;
        private float insertTimer;

        private FireBall insertFireBall;
        /// <summary>
        /// -1;插入的球插入之前
        /// 1:插入后
        /// </summary>
        private int insertState;

        /// <summary>
        /// Non-zero once SetBackToBornSpeed has run, which keeps it from recomputing; Leave resets
        /// it to 0.
        /// </summary>
        private float backToBornSpeed;
        private bool isReduceEffectComplect = true;//策划减速特效

        /// <summary>
        /// Knock-back state, created or reused in CheckFallBackBall and advanced by HitBack while
        /// isHit is set; HitBack nulls it when the hit ends.
        /// </summary>
        private HitBack hitBack;
        public bool isHit;

        private bool isArriveReduceArea;
        public bool IsArriveReduceArea { get { return isArriveReduceArea; } }

        private bool isArriveDanger;
        public bool IsArriveDanger { get { return isArriveDanger; } }

        private bool isPlayDangerMusic;
        public bool IsPlayDangerMusic { get { return isPlayDangerMusic; } }

        /// <summary>
        /// Deceleration per second used by ReduceEnterSpeed, computed in Enter.
        /// </summary>
        private float reduceSpeed;

        /// <summary>
        /// Time since the last virus voice; speakTimer is the wait before the next one and starts
        /// at 3 seconds.
        /// </summary>
        private float speakTime;
        private float speakTimer = 3f;

        public abstract void EnterLevelHandle();
        public abstract bool RuningTimeHandle();

        public BallMoveCtrl(int index)
        {
            this.roadIndex = index;
            ballManager = GameBulletinBord.BallManager;
        }


        /// <summary>
        /// Creates fresh lists and sets the entry speed. reduceSpeed is the rate that brings
        /// EnterSpeed down to MoveSpeed over EnterTime, e.g. (10 - 4) / 2 = 3 per second, which
        /// reaches the normal speed after two seconds.
        /// </summary>
        public void Enter(float originalSpeed)
        {
            m_SnakeSegment = new List<Ball>();
            EliminateList = new List<Ball>();
            FallbackQueue = new List<Ball>();
            FallbackDis = new List<float>();


            reduceSpeed = (GameDate.EnterSpeed - GameDate.MoveSpeed) / GameDate.EnterTime;
            this.moveSpeed = GameDate.EnterSpeed;
            this.originalSpeed = originalSpeed;
        }

        /// <summary>
        /// Clears insert, fallback and danger state and releases the lists. moveSpeed,
        /// originalSpeed, moveState and roadIndex are left as they are, and Enter must run again
        /// before the lists are used.
        /// </summary>
        public void Leave()
        {

            backToBornSpeed = 0;
            insertSpeed = 0;
            isInsert = false;
            insertTimer = 0;
            insertState = 0;
            insertBall = null;
            insertFireBall = null;
            isReduceEffectComplect = true;
            isArriveDanger = false;
            isArriveReduceArea = false;
            speakTime = 0;
            if (m_SnakeSegment != null)
            {
                m_SnakeSegment.Clear();
                m_SnakeSegment = null;
            }

            if (EliminateList != null)
            {
                EliminateList.Clear();
                EliminateList = null;
            }

            if (FallbackQueue != null)
            {
                FallbackQueue.Clear();
                FallbackQueue = null;
            }

            if (FallbackDis != null)
            {
                FallbackDis.Clear();
                FallbackDis = null;
            }

            isHit = false;
            if (hitBack != null)
            {
                hitBack.Leave();
            }
        }

        /// <summary>
        /// Works in three passes: it marks balls for deletion, cuts the marked runs out of every
        /// segment, and then queues pull-backs between segments whose facing ends now share a
        /// color. With specialEliminate true, the cutting pass runs even if no queued ball formed a
        /// run, so any ball already flagged IsNextDelete is still removed.
        /// </summary>
        public void CheckEliminate(bool specialEliminate = false)
        {
            int n = EliminateList.Count;
            bool find = false;
            while (n-- > 0)//如果球在消除队列中需要检测是否与相同颜色相连
            {
                //Head Shot取第一个球  Tail Shot 取队列中的第一个颜色与发射球相同的球
                Ball head;
                Ball tail;
                //获取相同颜色球队列中的头球和尾球
                int sameColorCount = EliminateList[n].TheSameColorQueue(out head, out tail);
                // The tail is marked separately because the do-while stops before reaching it;
                // each mark comes from IsCanEliminate for the ball that triggered the check.
                if (sameColorCount >= 3)//先消除3个球，返回这组小队的数量
                {
                    find = true;
                    tail.IsNextDelete = tail.IsCanEliminate(EliminateList[n]);
                    do
                    {
                        head.IsNextDelete = head.IsCanEliminate(EliminateList[n]);
                        head = head.Next;
                    } while (head != tail);
                }
            }
            // Emptied before the early return, so each queued ball is checked only once.
            EliminateList.Clear();

            if (!find && !specialEliminate)
            {
                return;
            }

            ballManager.StartCombo(roadIndex);

            // Segments are scanned from last to first. A split-off part is inserted just after the
            // current entry, which shifts only entries already visited.
            n = SnakeSegment.Count;
            int scanInx = 0;
            while (n-- > 0)
            {
                scanInx = n;
                List<Ball> deleteList = new List<Ball>();
                Ball ball = SnakeSegment[n].Head;
                // firstScan stays true until a surviving ball is seen; if it is still true at the
                // end, every ball from the head was deleted and the entry is removed.
                bool firstScan = true;
                while (ball != null)
                {
                    if (ball.IsNextDelete)
                    {
                        // Cuts the marked run off from the surviving ball before it and gathers
                        // every consecutive marked ball, unlinking each from its predecessor.
                        if (ball.Pre != null)
                        {
                            ball.Pre.SetNext(null);
                        }
                        ball.SetPre(null);
                        deleteList.Add(ball);
                        while (ball.Next != null && ball.Next.IsNextDelete)
                        {
                            deleteList.Add(ball.Next);
                            ball = ball.Next; //找到第二段
                            ball.Pre.SetNext(null);
                            ball.SetPre(null);

                        }


                        // Survivors follow the run. If survivors also came before it, the
                        // remainder becomes a new segment inserted after the current entry, and n
                        // advances with scanInx so the assignment below addresses that new entry;
                        // if the run began at the head, the remainder replaces the current entry.
                        // Example: in R-G-G-G-B with the greens marked, R keeps its entry and B
                        // starts a new one.
                        if (ball.Next != null)
                        {

                            if (!firstScan)
                            {
                                scanInx++;
                                m_SnakeSegment.Insert(scanInx, ball.Next);
                                n += 1;
                            }
                            ball = ball.Next;
                            m_SnakeSegment[n] = ball;
                            ball.Pre.SetNext(null);
                            ball.SetPre(null);
                            firstScan = false;
                        }
                        else
                        {
                            ball = null;
                        }
                    }
                    else
                    {
                        ball = ball.Next;
                        firstScan = false;
                    }
                }
                if (firstScan)
                {
                    m_SnakeSegment.RemoveAt(scanInx);
                }
                // Deleted balls are reported per segment: counted for the road, hidden, scored,
                // and announced with an Eliminate message.
                if (deleteList.Count != 0)
                {
                    ballManager.AddEliminateBall(roadIndex, deleteList.Count);
                    ballManager.HideBallList(roadIndex, deleteList, specialEliminate);
                    GameEntry.Score.AddScore(deleteList);
                    GameEntry.SimpleEvent.SendMsg("Eliminate", true);
                }
            }

            // Drops pull-backs whose ball or target has died before new ones are queued below.
            JudegeFallBackBall();

            n = SnakeSegment.Count;
            bool haveContinueCombo = false; //有新连击信息
            while (n-- > 1) //这里判断每个队列的前后两组串珠子颜色是否相同，相同的话回拉小组中的当前小组
            {
                // When both sides of a gap share a color, the later segment's head is pulled back
                // onto the earlier segment's tail. The combo continues only if that color has a
                // second ball on either side, so the rejoin forms a run of at least three.
                if (SnakeSegment[n].Head.BallDate.BallColor == SnakeSegment[n - 1].Tail.BallDate.BallColor)
                {
                    SnakeSegment[n].Head.BallTowards = SnakeSegment[n - 1].Tail;
                    AddFallBackBall(SnakeSegment[n].Head, SnakeSegment[n - 1].Tail);
                    if (!haveContinueCombo)//假如判断连击队列前后指针能否连上，如果是头连上尾   
                    {
                        if (SnakeSegment[n].Head.Next != null && SnakeSegment[n].Head.Next.BallDate.BallColor == SnakeSegment[n].Head.BallDate.BallColor)//head球的后置球存在并且和headball颜色相同，那么连击不会结束
                        {
                            haveContinueCombo = true;
                        }
                        if (!haveContinueCombo && SnakeSegment[n - 1].Tail.Pre != null && SnakeSegment[n - 1].Tail.Pre.BallDate.BallColor == SnakeSegment[n - 1].Tail.BallDate.BallColor)//tail球的前置球存在并且和headball颜色相同，那么连击不会结束
                        {
                            haveContinueCombo = true;
                        }
                    }
                }
            }
            if (!haveContinueCombo)//没有新的连击数据结束连击
            {
                GameEntry.SimpleEvent.SendMsg("ComboEnd");
            }
        }

        /// <summary>
        /// 检测头部蛇身前进，开始消除
        /// </summary>
        public void CheckFirstSegmentAttack()
        {
            // An empty road receives its first ball as a new segment and moves nothing this frame;
            // once production has finished, an empty road is left alone.
            if (LevelDate.IsProductFinish() && SnakeSegment.Count == 0) return;
            Ball ball;
            if (SnakeSegment.Count == 0 && !LevelDate.IsProductFinish())//SnakeSegment == 0说明没有蛇身球，创建一组
            {
                ball = ballManager.CreateBall(roadIndex);
                m_SnakeSegment.Add(ball);
            }
            else
            {
                //第一组小蛇移动
                Ball headBall = SnakeSegment[0];
                // A new ball starts at process 0. If the current head breaks the chain, the new
                // ball becomes its own segment at index 0, and on a color match the old head is
                // queued to be pulled back onto it; the frame ends without advancing. Otherwise
                // the new ball is prepended to segment 0 as its head.
                if (headBall.IsNotHoleExit() && !LevelDate.IsProductFinish())//位置不是过后或者失败
                {
                    ball = ballManager.CreateBall(roadIndex);//生成一个球
                    ball.process = 0;
                    if (headBall.IsBreakChain())
                    {
                        ball.SetPre(null);
                        ball.SetNext(null);
                        m_SnakeSegment.Insert(0, ball);
                        if (headBall.BallDate.BallColor == ball.BallDate.BallColor)
                        {
                            headBall.BallTowards = ball;
                            AddFallBackBall(headBall, ball);
                        }
                        return;
                    }
                    else
                    {
                        ball.SetPre(null);
                        ball.SetNext(headBall);
                        headBall.SetPre(ball);
                        m_SnakeSegment[0] = ball;
                        headBall = ball;
                        // Only set while still 0, so after the first prepend it keeps its value
                        // until Leave resets it.
                        if (insertSpeed == 0)
                        {
                            insertSpeed = GameDate.MinDistance * 1 / GameDate.InsertTime;
                        }
                    }
                    //除了第一个生成的球，其余全部球直接前进
                }
                // Only segment 0 is advanced here, by at most one spacing per frame: moveSpeed 10
                // over a 0.05 s frame gives 0.5, which is cut to MinDistance if that is smaller.
                float dis = Time.deltaTime * moveSpeed;
                if (dis > GameDate.MinDistance)
                {
                    dis = GameDate.MinDistance;
                }
                headBall.process += dis;
                while (headBall.Next != null)
                {
                    headBall = headBall.Next;
                    headBall.process += dis;
                }
            }
        }

        /// <summary>
        /// 最后球运行
        /// </summary>
        public void CheckLastSegmentAttack()
        {
            // Moves every segment back by moveSpeed times the frame time, walking from each tail
            // toward its head. The walk stops at the first predecessor whose process drops below
            // zero; that ball and all before it are cut off, the ball after it becomes the segment
            // head, and the cut-off balls are reported as out and hidden.
            int n = SnakeSegment.Count;
            while (n-- > 0)
            {
                Ball ball = SnakeSegment[n].Tail;
                Ball outBall = null; //这个球滑出当前组
                float value = Time.deltaTime * moveSpeed;
                ball.process -= value;
                while (ball.Pre != null)
                {
                    ball.Pre.process -= value;
                    ball = ball.Pre;
                    if (ball.process < 0)
                    {
                        outBall = ball;
                        break;
                    }

                }
                if (outBall != null) //刚好滑出
                {
                    ball = outBall;
                    m_SnakeSegment[n] = ball.Next;
                    ball.Next.SetPre(null);
                    while (ball != null)
                    {
                        ballManager.AddOutBall(RoadIndex, ball);
                        ballManager.HideBall(ball);

                        ball = ball.Pre;
                    }
                }
                else if (ball.process < 0) //单球小组滑出
                {
                    m_SnakeSegment.RemoveAt(n);
                    ballManager.AddOutBall(RoadIndex, ball);
                    ballManager.HideBall(ball);
                }
            }
            // Counts every ball from GetAllBall, not only this road's segments.
            if (ballManager.GetAllBall().Count <= 1)
            {
                GameEntry.SimpleEvent.SendMsg("RemoveBreakEffect");
                GameEntry.SimpleEvent.SendMsg("AllBallReturnBorn");
            }
        }

        /// <summary>
        /// Tests each active fired ball against every ball of every segment and handles at most one
        /// crossing per call. Returns true only when a plain fired ball is taken for insertion, and
        /// false when nothing crossed or the crossing was refused or passed on as a special.
        /// </summary>
        public bool CheckFireBallCross()
        {
            List<FireBall> queue = GameBulletinBord.FireManager.GetActiveFireList();
            if (queue == null) return false;
            int queueInx = queue.Count;
            bool hasDye = false;
            while (queueInx-- > 0)
            {
                int snakeInx = SnakeSegment.Count;
                while (snakeInx-- > 0)
                {
                    Ball firstBall = SnakeSegment[snakeInx];
                    do
                    {
                        if (queue[queueInx].IsCross(firstBall,  GameDate.InsertDistance))
                        {
                            // When inserting into purple viruses fails, the fired ball is faded
                            // and flagged once through SetInsert, and the scan ends without an
                            // insert.
                            if (LevelDate.IsInsertFail && firstBall is Virus && firstBall.BallDate.BallColor == BallColor.purple)
                            {
                                if (!queue[queueInx].IsInInsert)
                                {
                                    queue[queueInx].Mat.SetFloat("_AlphaFlag", -1);
                                    queue[queueInx].Mat.SetFloat("_AlphaReduceValue", 0.5f);
                                    queue[queueInx].SetInsert(true);
                                }
                                return false;
                            }
                            // Special fired balls go to StartSpecial with the hit ball's color;
                            // hasDye limits the dye sound to one per call.
                            if (queue[queueInx].BallDate.IsSpecial)
                            {
                                if (queue[queueInx].BallDate.BallType == BallType.pillDye && !hasDye)
                                {
                                    SoundExtension.PlaySound(GameEntry.Sound, SoundId.Dye, null, null);
                                    hasDye = true;
                                }
                                ballManager.StartSpecial(queue[queueInx], queueInx, firstBall.BallDate.BallColor, roadIndex, firstBall);
                                return false;
                            }
                            else
                            {
                                // A running insert is finished first because insertBall,
                                // insertFireBall and insertState are about to be overwritten.
                                if (isInsert)
                                {
                                    Debug.Log("之前的插入数据没处理完");
                                    AfterInsert();
                                }
                                SoundExtension.PlaySound(GameEntry.Sound, SoundId.PillsEnter, null, null);
                                // The sign of the angle about world up, between the hit ball's
                                // facing and the direction from the fired ball to it, picks the
                                // side. Zero or more inserts after the ball, aiming one spacing
                                // ahead of it; a negative angle inserts before it, aiming at its
                                // own process from the point one spacing behind. Pills use
                                // moveDir.up as the facing.
                                float signedAngle = 0;
                                if (firstBall.GetType() == typeof(Pills))
                                {
                                    signedAngle = Vector3.SignedAngle((firstBall as Pills).moveDir.up, firstBall.CachedTransform.position - queue[queueInx].CachedTransform.position, Vector3.up);
                                }
                                else
                                {
                                    signedAngle = Vector3.SignedAngle(firstBall.CachedTransform.up, firstBall.CachedTransform.position - queue[queueInx].CachedTransform.position, Vector3.up);
                                }
                                float process;
                                Vector3 position;
                                if (signedAngle >= 0)
                                {
                                    insertState = 1;
                                    process = firstBall.process + GameDate.MinDistance;
                                    position = firstBall.CachedTransform.position;
                                }
                                else
                                {
                                    insertState = -1;
                                    process = firstBall.process;
                                    //必须要减去前一段距离,因为前一段单位化之后有误差
                                    position = GameEntry.Map.GetCurrLevelPoint(process - GameDate.MinDistance, roadIndex);
                                }

                                // dir is -1 when the facing and the fire-to-ball direction are
                                // more than 90 degrees apart; the angle between the road direction
                                // at the target and the fired ball's offset is handed to
                                // MoveToOrbital.
                                int dir = Mathf.Abs(signedAngle) > 90 ? -1 : 1;
                                Vector3 forward = GameEntry.Map.GetCurrLevelPoint(process, roadIndex) - position;
                                Vector3 toward = queue[queueInx].CachedTransform.position - position;
                                float angle = Vector3.Angle(forward, toward);
                                queue[queueInx].MoveToOrbital(angle, toward, position, dir);
                            }
                            // The fired ball is removed from the active list and tracked through
                            // insertFireBall until AfterInsert.
                            isInsert = true;
                            insertBall = firstBall;
                            insertFireBall = queue[queueInx];
                            queue.RemoveAt(queueInx);
                            return true;
                        }
                        else
                        {
                            firstBall = firstBall.Next;
                        }
                    } while (firstBall != null);
                }
            }
            return false;
        }

        /// <summary>
        /// 检测相邻蛇身小队是否相连
        /// </summary>
        public void CheckSnakeConnect()
        {
            // Walks neighbouring segment pairs from the last down and merges them when the earlier
            // tail comes within one spacing of the later head. Walking downward keeps Connect's
            // removal of entry n from shifting entries still to be checked; when entry 1 merges,
            // its balls return to the walk animation.
            int n = SnakeSegment.Count;
            while (n-- > 1)
            {
                if (Vector3.Distance(SnakeSegment[n - 1].Tail.CachedTransform.position, SnakeSegment[n].CachedTransform.position) <= GameDate.MinDistance)
                {
                    if (n == 1)
                    {
                        AnimationHelper.AllNextChangeAni(SnakeSegment[n], JsAnimaState.Walk, AnimaStatus.Normal);
                    }
                    Connect(SnakeSegment[n], SnakeSegment[n - 1].Tail);
                }
            }
        }

        /// <summary>
        /// Appends ballNext's segment to ballPre's chain, drops ballNext as a head, and re-spaces
        /// every ball after ballPre, e.g. a tail at 4.0 with MinDistance 0.5 puts the next balls at
        /// 4.5, 5.0 and so on.
        /// </summary>
        private void Connect(Ball ballNext, Ball ballPre)
        {
            ballPre.SetNext(ballNext);
            ballNext.SetPre(ballPre);
            m_SnakeSegment.Remove(ballNext);
            UpdateBallAndBallDistance(ballPre);
        }

        /// <summary>
        /// 更新全部蛇身球的位置
        /// </summary>
        public void UpdateBallMove()
        {
            // Changes no process value; callers adjust process first and then call this to refresh
            // each ball and check crossings.
            int n = SnakeSegment.Count;
            while (n-- > 0)
            {
                Ball ball = SnakeSegment[n];
                do
                {
                    ball.UpdateBall();
                    ball.IsArriveCross();
                    ball = ball.Next;
                } while (ball != null);
            }
        }

        /// <summary>
        /// Only the front-most ball, the last segment's tail, is tested, and an empty road never
        /// counts as failed.
        /// </summary>
        public bool CheckGameFailurePoint()
        {
            int n = SnakeSegment.Count;
            if (n == 0) return false;
            if (SnakeSegment[n - 1].Tail.IsArriveFailurePoint())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same front-most-ball test as CheckGameFailurePoint, made against the end point.
        /// </summary>
        public bool CheckArriveEnd()
        {
            int n = SnakeSegment.Count;
            if (n == 0) return false;
            if (SnakeSegment[n - 1].Tail.IsArriveEnd())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hides the front-most ball once it reaches the failure point, one ball per call; its
        /// predecessor becomes the new tail, or, if it was alone, its segment is dropped.
        /// </summary>
        public void HideEndPoint()
        {
            int n = SnakeSegment.Count;
            if (n == 0) return;
            Ball lastSegment = SnakeSegment[n - 1];
            if (lastSegment.Tail.IsArriveFailurePoint())
            {
                ballManager.HideBall(lastSegment.Tail);
                if (lastSegment.Tail.Pre != null)
                {
                    lastSegment.Tail.Pre.SetNext(null);
                    return;
                }
                m_SnakeSegment.Remove(lastSegment);
            }
        }

        /// <summary>
        /// 失败后全部球向终点移动
        /// </summary>
        public void FailRunToEnd()
        {
            // Pushes every segment forward by moveSpeed times the frame time without a clamp, then
            // merges, repositions and hides at most one ball that reached the failure point.
            for (int i = 0; i < SnakeSegment.Count; i++)
            {
                Ball ball = SnakeSegment[i];
                float dis = Time.deltaTime * moveSpeed;
                ball.process += dis;
                while (ball.Next != null)
                {
                    ball.Next.process += dis;
                    ball = ball.Next;
                }
            }
            CheckSnakeConnect();
            UpdateBallMove();

            int n = SnakeSegment.Count;
            if (n == 0) return;
            Ball lastSegment = SnakeSegment[n - 1];
            if (lastSegment.Tail.IsArriveFailurePoint())
            {
                ballManager.HideBall(lastSegment.Tail);
                if (lastSegment.Tail.Pre != null)
                {
                    lastSegment.Tail.Pre.SetNext(null);
                    return;
                }
                m_SnakeSegment.Remove(lastSegment);
            }
        }

        /// <summary>
        /// 蛇身球插入
        /// </summary>
        public bool JudgeInserting()
        {
            // While an insert is pending, pushes balls by insertSpeed each frame and animates the
            // fired ball; after InsertTime the total push is about one spacing and AfterInsert
            // links the ball in. Returns whether the insert is still running.
            if (isInsert)
            {
                UpdateInsertBall(insertBall, insertSpeed * Time.deltaTime);
                insertTimer += Time.deltaTime;
                insertFireBall.UpdateInsert();
                if (insertTimer >= GameDate.InsertTime)
                {
                    AfterInsert();
                }
            }
            return isInsert;
        }

        /// <summary>
        /// 更新插入球的信息
        /// </summary>
        private void UpdateInsertBall(Ball b, float value)
        {
            // With insertState 1 the hit ball stays and only the balls after it move, opening the
            // gap behind it; otherwise the hit ball moves too, opening the gap in front of it.
            if (insertState == 1)
            {
                b = b.Next;
            }
            while (b != null)
            {
                b.process += value;
                b = b.Next;
            }
            UpdateBallMove();
        }

        /// <summary>
        /// 插入之后的数据处理
        /// </summary>
        private void AfterInsert()
        {
            // Flags are cleared first so that no return below leaves an insert pending; an empty
            // road only hides the fired ball.
            insertTimer = 0;
            isInsert = false;
            if (SnakeSegment.Count == 0) //2,1段魔法球中间被击破了，取消自动插入，但所有连接全部断开以免影响
            {
                GameBulletinBord.FireManager.HideBall(ref insertFireBall);
                return;
            }
            // The fired ball's data is given this road and turned into a chain ball before the
            // fired ball is hidden.
            insertFireBall.BallDate.SetRoadIndex(roadIndex);
            Ball newBall = ballManager.InsertBall(insertFireBall.BallDate);

            GameBulletinBord.FireManager.HideBall(ref insertFireBall);
            switch (insertState)
            {
                // Before the hit ball: as a new head, the ball takes the hit ball's list entry and
                // sits one spacing behind it, roughly where the hit ball stood before the push; in
                // the middle of a chain, it is linked between the two balls and the chain is
                // re-spaced from its predecessor.
                case -1:
                    if (insertBall.Pre == null)
                    {
                        newBall.SetNext(insertBall);
                        insertBall.SetPre(newBall);
                        for (int i = 0; i < SnakeSegment.Count; i++)
                        {
                            if (m_SnakeSegment[i] == insertBall)
                            {
                                m_SnakeSegment[i] = newBall;
                                break;
                            }
                        }
                        newBall.process = insertBall.process + GameDate.MinDistance * insertState;
                        UpdateBallAndBallDistance(newBall);//插入到球队列更改距离
                    }
                    else
                    {
                        insertBall.Pre.SetNext(newBall);
                        newBall.SetPre(insertBall.Pre);
                        insertBall.SetPre(newBall);
                        newBall.SetNext(insertBall);
                        UpdateBallAndBallDistance(newBall.Pre);
                    }
                    break;
                // After the hit ball: linked as its next, and the chain from the hit ball on is
                // re-spaced, which sets the new ball's process.
                case 1:
                    if (insertBall.Next == null)
                    {
                        newBall.SetPre(insertBall);
                        insertBall.SetNext(newBall);
                    }
                    else
                    {
                        insertBall.Next.SetPre(newBall);
                        newBall.SetNext(insertBall.Next);
                        insertBall.SetNext(newBall);
                        newBall.SetPre(insertBall);
                    }
                    UpdateBallAndBallDistance(insertBall);
                    break;
            }
            // Takes the hit ball's render queue and next crossing index, is placed on the map at
            // its process, and is queued for CheckEliminate.
            newBall.SetRenderQueue(insertBall.GetRenderQueue());
            newBall.SetNextCrossIndex(insertBall.NextCrossIndex);
            newBall.CachedTransform.position = GameEntry.Map.GetCurrLevelPoint(newBall.process, roadIndex);
            EliminateList.Add(newBall); //主动插入的球添加到消除队列，消除代码在MoveState为STATE_RUN状态下执行

            // The new ball always has the hit ball as a neighbour, so at most one of these end
            // checks applies; each returns early when no segment exists on that side.
            if (newBall.Next == null)//插入球位于小队尾部，检测后一小队头球颜色
            {
                int teamIndex = GetTeamIndex(newBall);
                if (teamIndex == SnakeSegment.Count - 1) return;
                if (SnakeSegment[teamIndex + 1].BallDate.BallColor == newBall.BallDate.BallColor)
                {
                    SnakeSegment[teamIndex + 1].BallTowards = newBall;
                    AddFallBackBall(SnakeSegment[teamIndex + 1], newBall);
                }
            }
            if (newBall.Pre == null)//插入球位于小队头部，检测前一小队尾球颜色
            {
                int teamIndex = GetTeamIndex(newBall);
                if (teamIndex == 0) return;
                if (SnakeSegment[teamIndex - 1].Tail.BallDate.BallColor == newBall.BallDate.BallColor)
                {
                    newBall.BallTowards = SnakeSegment[teamIndex - 1].Tail;
                    AddFallBackBall(newBall, SnakeSegment[teamIndex - 1].Tail);
                }
            }
        }

        /// <summary>
        /// 设置回退速度
        /// </summary>
        public void SetBackToBornSpeed()
        {
            // Runs once per level and needs at least one segment. The speed carries the front-most
            // tail to one spacing before process 0 in BackBornTime, e.g. tail 20, MinDistance 1
            // and BackBornTime 3 give 7 per second.
            if (backToBornSpeed != 0) return;
            float tailProcess = SnakeSegment[SnakeSegment.Count - 1].Tail.process;
            float backDistance = tailProcess + GameDate.MinDistance;
            backToBornSpeed = backDistance / GameDate.BackBornTime; //调整回退速度

            SetMoveState(GameEntryExtension.MoveState.back);
            SetSpeed(backToBornSpeed);
        }

        /// <summary>
        /// 检测滑子球击退位置
        /// </summary>
        public void HitBack()
        {
            // Requires isHit, since hitBack is dereferenced. moveSpeed is negative during a hit,
            // so adding it moves the hit ball's chain, from its tail backwards. When hitTime has
            // passed, the speed, animation and hit state are restored and hitBack is released.
            hitBack.hitTimer += Time.deltaTime;
            UpdateBallPreConnectDistance(hitBack.hitHeadBall.Tail, moveSpeed * Time.deltaTime);//根据速度为负增加间距    
            if (hitBack.hitTimer >= hitBack.hitTime)
            {
                RecoverSpeed();
                AnimationHelper.AllNextChangeAni(hitBack.hitHeadBall, JsAnimaState.Walk, AnimaStatus.Normal);
                hitBack.hitTimer = 0;
                isHit = false;
                hitBack.hitCount = 0;
                hitBack.hitHeadBall = null;
                hitBack = null;
            }
        }

        /// <summary>
        /// 回拉球队列
        /// </summary>
        public void CheckFallBackBall()
        {
            // Entries whose ball gained a predecessor or whose target gained a successor are no
            // longer segment ends and are dropped.
            int n = FallbackQueue.Count;
            while (n-- > 0)
            {
                if (FallbackQueue[n].Pre != null || FallbackQueue[n].BallTowards.Next != null)
                {
                    RemoveFallBackBall(n);
                    continue;
                }
                // On contact the segments are merged first, so CheckBackBallIsEliminate sees the
                // joined run. With fewer than three matching balls, a knock-back starts at speed
                // -HitSpeed times the count from GetBallNextCount and lasts HitSpeed times that
                // count over HitA seconds, e.g. 2, 3 and 4 give -6 for 1.5 s. Either way the ball
                // is queued for CheckEliminate.
                if (Vector3.Distance(FallbackQueue[n].CachedTransform.position, FallbackQueue[n].BallTowards.CachedTransform.position) <= GameDate.MinDistance)
                {
                    //当回退小段敌方与前面敌方黏住时，检测回退小段的头尾颜色如果不是三个颜色短就受到击退
                    Connect(FallbackQueue[n], FallbackQueue[n].BallTowards);

                    if (!CheckBackBallIsEliminate(FallbackQueue[n]))
                    {
                        if (hitBack != null)
                        {
                            hitBack.Leave();
                        }
                        else
                        {
                            hitBack = new HitBack();
                        }
                        isHit = true;
                        hitBack.hitCount = ballManager.GetBallNextCount(FallbackQueue[n]);
                        hitBack.hitTimer = 0;
                        hitBack.hitTime = GameDate.HitSpeed * hitBack.hitCount / GameDate.HitA;
                        hitBack.hitHeadBall = FallbackQueue[n];
                        SetSpeed(-GameDate.HitSpeed * hitBack.hitCount);
                    }
                    EliminateList.Add(FallbackQueue[n]);

                    RemoveFallBackBall(n);
                }
                else
                {
                    // Otherwise the segment slides back by ChainBackSpeed per second, clamped so
                    // process stays at or above 0: at process 0.3 with a step of 0.5 it moves only
                    // 0.3. The following balls shift by the same amount, so spacing is kept.
                    float dis = Time.deltaTime * GameDate.ChainBackSpeed;
                    if (FallbackQueue[n].process - dis <= 0)
                    {
                        dis = FallbackQueue[n].process;
                    }
                    FallbackQueue[n].process -= dis;
                    UpdateBallConnectDistance(FallbackQueue[n], -dis);
                }
            }
        }

        /// <summary>
        /// 往回退队列中添加球
        /// </summary>
        private void AddFallBackBall(Ball back, Ball pre)
        {
            // FallbackDis records the spare gap beyond one spacing, e.g. back at 5, target at 3
            // and MinDistance 1 give 1; the pulled segment switches to the back animation.
            FallbackQueue.Add(back);
            FallbackDis.Add(back.process - pre.process - GameDate.MinDistance);
            AnimationHelper.AllNextChangeAni(back, JsAnimaState.Back, AnimaStatus.Normal);
        }

        /// <summary>
        /// 移除对应数据
        /// </summary>
        /// <param name="index"></param>
        private void RemoveFallBackBall(int index)
        {
            FallbackQueue.RemoveAt(index);
            FallbackDis.RemoveAt(index);
        }

        private void JudegeFallBackBall()
        {
            // Iterates backwards so each removal leaves the entries still to be visited in place.
            int n = FallbackQueue.Count;
            while (n-- > 0)
            {
                if (FallbackQueue[n].BallTowards.IsDeath || FallbackQueue[n].IsDeath)
                {
                    RemoveFallBackBall(n);
                    continue;
                }
            }
        }

        /// <summary>
        /// 从该开始小队到结束小队以此增加连带距离
        /// </summary>
        private void UpdateBallConnectDistance(Ball b, float value)
        {
            // Adds value to every ball after b but not to b itself; callers move b separately.
            while (b != null)
            {
                if (b.Next != null)
                {
                    b.Next.process += value;
                }
                b = b.Next;
            }
        }

        private void UpdateBallPreConnectDistance(Ball b, float value)
        {
            // Adds value to b and to every ball before it along Pre.
            while (b != null)
            {
                b.process += value;
                b = b.Pre;
            }
        }

        private void UpdateBallAndBallDistance(Ball b)
        {
            // b keeps its process; each later ball is set to exactly one MinDistance past its
            // predecessor.
            while (b != null)
            {
                if (b.Next != null)
                {
                    b.Next.process = b.process + GameDate.MinDistance;
                }
                b = b.Next;
            }
        }

        public void UpdateAllBallAtHit(float value)
        {
            // Shifts every ball held by the production controller, not only this road's segments.
            for (int n = 0; n < ballManager.BallProductCtrl.AllBalls.Count; n++)
            {
                ballManager.BallProductCtrl.AllBalls[n].process += value;
            }
        }

        public void JudgePlayVirusSpeakSound() //播放病毒说话声音
        {
            speakTime += Time.deltaTime;
            if(speakTime >= speakTimer)
            {
                speakTime = 0;
                // Waits a random 3 to 5 seconds before the next voice; the integer Range excludes
                // its upper bound, so the sound id is 10, 11 or 12.
                speakTimer = UnityEngine.Random.Range(3f, 5f);
                int soundId = UnityEngine.Random.Range(10, 13);
                SoundExtension.PlaySound(GameEntry.Sound, soundId, null, null);
            }
        }

        /// <summary>
        /// 检测总回退小段里相同颜色连续数量超过3个
        /// </summary>
        private bool CheckBackBallIsEliminate(Ball ball)
        {
            Ball head;
            Ball tail;
            // True when the same-colored run around ball, as counted by TheSameColorQueue, holds
            // three or more.
            int sameColorCount = ball.TheSameColorQueue(out head, out tail);
            if (sameColorCount >= 3)
            {
                return true;
            }
            return false;
        }

        private int GetTeamIndex(Ball ball)
        {
            // Finds the segment holding ball by matching its head against the list, and throws
            // when that head is not listed.
            Ball head = ball.Head;

            int n = SnakeSegment.Count;
            while (n-- > 0)
            {
                if (SnakeSegment[n] == head)
                {
                    return n;
                }
            }
            throw new Exception("有问题!");
        }

        public void ReduceEnterSpeed()//当从左侧地狱出口移动到右侧入口时,有一个2s减速效果
        {
            // Lowers the speed by reduceSpeed per second of frame time; nothing here stops it at
            // MoveSpeed.
            SetSpeed(moveSpeed - Time.deltaTime * reduceSpeed);
        }

        public void RecoverSpeed()
        {
            // HitBack calls this when a knock-back ends.
            moveSpeed = originalSpeed;
        }

        //======================================SET-GET======================================		
        public void ChangeSpeed(float rate)
        {
            // Scales the speed by 1 + rate: rate 0.2 turns 5 into 6, and rate -0.5 halves it.
            moveSpeed += moveSpeed * rate;
        }

        public void SetSpeed(float speed)
        {
            moveSpeed = speed;
        }

        public void SetMoveState(int state)
        {
            moveState = state;
        }

        public bool IsReduceEffectComplect { get { return isReduceEffectComplect; } }

        public void SetReduceEffectComplect(bool b) { isReduceEffectComplect = b; }

        public void SetArriveReduceArea(bool b) { isArriveReduceArea = b; }

        public void SetArriveDanger(bool b) { isArriveDanger = b; }

        public void SetDangerMusic(bool b) { isPlayDangerMusic = b; }
    }
}
