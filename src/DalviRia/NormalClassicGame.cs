/*
 * Runs a classic level on top of ClassicGame. Enter completes play-count tasks, builds new ball,
 * fire, NPC and reward managers, and queues a start effect on each road; the last road's callback
 * calls Start. On ordinary levels the fire manager enters at once. On level 1 and boss levels it
 * waits until after the intro effect and dialogue, unless CurProcess is 6. Update drives all four
 * managers while isStart and isGaming hold. Victory and Fail wait 5000 ms before scoring stars or
 * opening the revival form.
 */
using System;
using UnityEngine;

namespace DalviRia
{
    class NormalClassicGame : ClassicGame
    {
        /// <summary>
        /// 过场特效完成，开始游戏逻辑
        /// </summary>
        /// <param name="roadIndex"></param>
        private async void Start(int roadIndex)
        {
            ballManager.Start();
            rewardManager.Start();
            GameEntry.Sound.PlaySound(SoundId.VirusBorn);
            // Level 1 and boss levels get a delayed battery and an intro dialogue. CurProcess 6
            // skips this, since PrepareBeforeStart has already entered the fire manager in that
            // case.
            if (GameEntry.Level.CurLevel == 1 || GameEntry.Level.GetCurrLevelInfo().IsBossLevel)
            {
                if (GameEntry.Level.CurProcess != 6)
                {
                    // Waits EnterTime converted to milliseconds plus 200; for example, EnterTime
                    // 1.5 gives 1700. The wait uses cts.Token.
                    await GameEntry.Timer.WaitAsync((long) (GameDate.EnterTime*1000 + 200), cts.Token);
                    fireManager.Enter();
                    Stop();
                    // Dialogue form type 3 is used on level 1 and 4 on boss levels.
                    var formType = GameEntry.Level.CurLevel == 1 ? 3 : 4;
                    var dialog = new DialogueFormData(formType, () =>
                    {
                        // When the dialogue closes, it opens guide step 0 while the guide is
                        // unfinished, otherwise it calls Continue(false).
                        if (!GameEntry.Guide.IsFinishGuide)
                        {
                            GameEntry.Guide.OpenGuideForm(0);
                        }
                        else
                        {
                            Continue(false);
                        }
                    });
                    GameEntry.UI.OpenUIForm(UIType.DialogueForm, dialog);
                }
            }
        }

        /// <summary>
        /// 普通模式游戏开始前准备
        /// </summary>
        protected override void PrepareBeforeStart()
        {
            // All three play-count tasks are reported on every level start.
            GameEntry.Task.CompleteTask((int)TaskType.OneClassicGame);
            GameEntry.Task.CompleteTask((int)TaskType.TwoClassicGame);
            GameEntry.Task.CompleteTask((int)TaskType.ThreeClassicGame);
            StartAsync();
            GameEntry.Sound.PlayGameMusic(false);
            GameEntry.Map.InitMapInfo();
            ballManager = new NormalBallManager();
            fireManager = new NormalFireManager();
            npcManager = new NPCManager();
            rewardManager = new RewardManager();
            rewardManager.Enter();
            npcManager.Enter();
            // The fire manager is left out here; the branch below enters it now or leaves it to
            // Start.
            ballManager.Enter();
            //注册过场特效
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                if (i == GameEntry.Map.GetVertexCount() - 1)
                {
                    // Only the last road passes Start, so the intro logic runs once per level.
                    GameEntry.Effect.StartEffect(Start, i);
                }
                else
                {
                    GameEntry.Effect.StartEffect(null, i);
                }
            }

            isGaming = true;
            isStart = true;
            //第一关时等待特效播放完，再显示炮台和打开引导
            if (GameEntry.Level.CurLevel != 1 && !GameEntry.Level.GetCurrLevelInfo().IsBossLevel)
            {
                fireManager.Enter();
            }
            else
            {
                if (GameEntry.Level.CurProcess == 6)
                {
                    fireManager.Enter();
                }
            }
        }

        protected override void EndGame()
        {
            GameEntry.Sound.StopMusic();
            ballManager.Exit();
            fireManager.Leave();
            npcManager.Leave();
            rewardManager.Leave();
            LevelDate.ResetData();
            GameEntry.Score.ClearScore();
            CancelAsyncFun();
            isStart = false;
            isGaming = false;
        }

        /// <summary>
        /// 监听、注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
        }

        /// <summary>
        /// 取消监听
        /// </summary>
        protected override void UnRegisterEvent()
        {
            base.UnRegisterEvent();
        }

        protected override void OpenUI()
        {
            base.OpenUI();
        }

        public override void Enter()
        {
            base.Enter();
            PrepareBeforeStart();
        }

        public override void Exit()
        {
            base.Exit();
            EndGame();
        }

        public override void Update()
        {
            if (isStart && isGaming)
            {
                fireManager.Update();
                ballManager.Update();
                npcManager.Update();
                rewardManager.Update();
            }
        }

        public override async void Victory()
        {
            base.Victory();
            // Waits with cts.Token before rating stars, while Fail's wait below passes no token.
            await GameEntry.Timer.WaitAsync(5000, cts.Token);
            AfterVictory();
        }

        public override async void Fail()
        {
            base.Fail();
            await GameEntry.Timer.WaitAsync(5000);
            AfterFail();
        }

        public override void NextLevel()
        {
            base.NextLevel();
        }

        public override void Restart()
        {
            // Resets level state before ClassicGame's restart runs.
            GameEntry.Level.ResertLevel();
            base.Restart();
        }

        public void AfterFail()
        {
            CancelAsyncFun();

            GameEntry.UI.OpenUIForm(UIType.RevivalForm, true);
        }

        public void AfterVictory()
        {
            CancelAsyncFun();

            // Thresholds are checked from the highest down. For example, with ThreeStar 300 and
            // TwoStar 200, a score of 250 earns 2 stars and anything under 200 earns 1.
            if (LevelDate.CurrScore >= LevelDate.ThreeStarScore)
            {
                LevelDate.CurrStar = 3;
            }
            else if (LevelDate.CurrScore >= LevelDate.TwoStarScore)
            {
                LevelDate.CurrStar = 2;
            }
            else
            {
                LevelDate.CurrStar = 1;
            }

            GameEntry.UI.OpenPassLevelForm(GameEntry.Level.PassLevel());
        }
    }
}
