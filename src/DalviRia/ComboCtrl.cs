/*
 * Tracks the combo count and timed break effects for one road. Enter must run before FixedUpdate,
 * because it creates the break lists and the token source and registers the message handlers;
 * Leave unregisters them and cancels pending waits. AddBreak pushes a ball type index and a
 * started flag onto two parallel lists. FixedUpdate starts the top entry once while the game is
 * running, and each effect waits its duration and then pops that top entry. Combos grow through
 * StartCombo and are settled into score and extra balls when the ComboEnd message arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DalviRia
{
    public class ComboCtrl
    {
        private BallManager ballManager;

        /// <summary>
        /// 路的编号
        /// </summary>
        private int roadIndex;
        public int RoadIndex
        {
            get { return roadIndex; }
        }
        private int eliminateBallCount;//当前消除的球的数量
        /// <summary>
        /// breakStateList and breakList work as parallel stacks, holding an effect's ball type
        /// index and whether it has started. Only the last entry is ever started or removed.
        /// </summary>
        List<int> breakStateList;
        List<bool> breakList;//破环状态是否执行

        bool isBreaking;
        public bool IsBreaking
        {
            get { return isBreaking; }
        }

        int comboCount;
        public int ComboCount
        {
            get { return comboCount; }
        }
        /// <summary>
        /// Holds only the most recently started break sound, which RemoveBreakList stops.
        /// </summary>
        int breakSoundId;

        /// <summary>
        /// Token for the effect waits. Replacing it in RemoveBreakEffect cancels every wait started
        /// before.
        /// </summary>
        private CancellationTokenSource cts;

        public ComboCtrl(int index)
        {
            roadIndex = index;
            ballManager =GameBulletinBord. BallManager;
        }
        public void Enter()
        {
            breakStateList = new List<int>();
            breakList = new List<bool>();
            StartAsync();
            RegisterEvent();
        }
        public void FixedUpdate()
        {
            if (ballManager.GameState == GameState.runningTime)
            {
                BreakingBall();
            }
        }
        public void Leave()
        {
            UnRegisterEvent();
            CancelAsync();
            eliminateBallCount = 0;
            comboCount = 0;
            if (breakStateList != null)
            {
                breakStateList.Clear();
                breakStateList = null;
            }
            if (breakList != null)
            {
                breakList.Clear();
                breakList = null;
            }
            isBreaking = false;
        }
        /// <summary>
        /// From the third combo on, each call switches the fire ball to a special pill.
        /// </summary>
        public void StartCombo()
        {
            comboCount++;

            SoundExtension.PlayComboSound(GameEntry.Sound, comboCount);
            if (comboCount >= 3)
            {
                GameBulletinBord.FireManager.ChangeBall(BallType.pillSpecial);
            }
        }

        void ComboEnd()
        {
            if (ballManager.GameState == GameState.runningTime)
            {
                // The combo is capped at 5 for scoring. A combo of exactly 2 yields a breaking
                // ball; 3 or more yields a letter ball only in a normal game with no letter ball
                // present.
                if (comboCount > 5)
                {
                    comboCount = 5;
                }
                if (comboCount == 2)
                {
                    ballManager.ProductBreakingBall();
                }else if(comboCount>=3)
                {
                    if (!LevelDate.IsHaveLetter&& GameDate.IsNormalGame())
                    {
                        ballManager.ProductLetterBall();
                    }
                }


                if (GameDate.IsNormalGame())
                {
                    GameEntry.Score.AddComboScore(comboCount);
                }
                else
                {
                    GameEntry.Score.AddEndlessScore(comboCount);
                }

                // The counts reset only while the game is running, so a ComboEnd received in any
                // other state keeps them.
                comboCount = 0;
                eliminateBallCount = 0;
            }
           
        }

        /// <summary>
        /// Clears the letter flag so that a later ComboEnd can produce a new letter ball.
        /// </summary>
        void Fever()
        {
            LevelDate.IsHaveLetter = false;
        }

        public void AddEliminateBall(int count)
        {
            eliminateBallCount += count;
        }



        public void AddBreak(int index)
        {
            breakStateList.Add(index);
            breakList.Add(false);
            isBreaking = true;
        }









        void RegisterEvent()
        {
            GameEntry.SimpleEvent.AddMsg("RemoveBreakEffect", new System.Action(RemoveBreakEffect));
            GameEntry.SimpleEvent.AddMsg("ComboEnd", new System.Action(ComboEnd));
            GameEntry.SimpleEvent.AddMsg("Fever", new System.Action(Fever));
        }

        void UnRegisterEvent()
        {
            GameEntry.SimpleEvent.RemoveAllMsg("RemoveBreakEffect", new System.Action(RemoveBreakEffect));
            GameEntry.SimpleEvent.RemoveAllMsg("ComboEnd", new System.Action(ComboEnd));
            GameEntry.SimpleEvent.RemoveAllMsg("Fever", new System.Action(Fever));

        }

        /// <summary>
        /// 初始化异步块
        /// </summary>
        void StartAsync()
        {
            cts = new CancellationTokenSource();
        }
        /// <summary>
        /// 取消异步
        /// </summary>  
        void CancelAsync()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }
        }

        /// <summary>
        /// 一个公共的接口去 停止所有协程
        /// </summary>
        void RemoveBreakEffect()
        {
            //重开异步块
            CancelAsync();
            // The count is taken first because RemoveBreakList shrinks the list. Each entry is
            // popped once.
            int sum = breakStateList.Count;
            while (sum-- > 0)
            {
                RemoveBreakList();
            }
            // A fresh token source must exist before any later effect can wait.
            StartAsync();
            ballManager.RemoveBreakingBall(RoadIndex, BreakBallType.All);
        }

        void BreakingBall()
        {
            if (breakStateList != null && breakStateList.Count >= 1)
            {
                // The flag makes the top effect start only once across FixedUpdate calls. Entries
                // below it start only after it is popped.
                if (!breakList[breakList.Count - 1])
                {
                    breakList[breakList.Count - 1] = true;
                    switch (breakStateList[breakStateList.Count - 1])
                    {
                        case (int)BallType.virusStop:
                            StopBall();
                            break;
                        case (int)BallType.virusReduce:
                            ReduceBal();
                            break;
                        case (int)BallType.virusBack:
                            BackBall();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public async void StopBall()
        {
            ballManager.BreakingBall(RoadIndex, BreakBallType.Stop);
            breakSoundId = GameEntry.Sound.PlaySound(SoundId.StopBallEffect).Value;
            await GameEntry.Timer.WaitAsync((long)(GameDate.StopTime * 1000), cts.Token);
            ballManager.RemoveBreakingBall(RoadIndex, BreakBallType.Stop);
            RemoveBreakList();
        }
        public async void BackBall()
        {
            // The back duration is distance over speed: MinDistance 1 times BackDistance 3 at
            // speed 2 gives 1.5 s, waited as 1500 ms.
            float backTime = GameDate.MinDistance * GameDate.BackDistance / ballManager.GetMoveSpeed(RoadIndex);
            ballManager.BreakingBall(RoadIndex, BreakBallType.Back);
            breakSoundId = GameEntry.Sound.PlaySound(SoundId.BackEffect).Value;
            await GameEntry.Timer.WaitAsync((long)(backTime * 1000), cts.Token);
            ballManager.RemoveBreakingBall(RoadIndex, BreakBallType.Back);
            RemoveBreakList();
        }
        public async void ReduceBal()
        {
            ballManager.BreakingBall(RoadIndex, BreakBallType.Reduce);
            breakSoundId = GameEntry.Sound.PlaySound(SoundId.SlowDownEfect).Value;
            await GameEntry.Timer.WaitAsync((long)(GameDate.ReduceTime * 1000), cts.Token);
            ballManager.RemoveBreakingBall(RoadIndex, BreakBallType.Reduce);
            RemoveBreakList();
        }
        /// <summary>
        /// An empty stack is tolerated here. isBreaking turns false only when the last entry is
        /// popped.
        /// </summary>
        void RemoveBreakList()
        {
            GameEntry.Sound.StopSound(breakSoundId);
            if (breakStateList.Count == 0)
            {
                return;
            }
            breakStateList.RemoveAt(breakStateList.Count - 1);
            breakList.RemoveAt(breakList.Count - 1);

            if (breakStateList.Count == 0)
                isBreaking = false;
        }

    }
}
