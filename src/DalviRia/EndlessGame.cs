/*
 * Runs endless mode on top of ClassicGame. Enter completes the endless task, builds fresh ball,
 * fire and reward managers, applies Simple difficulty, and queues a start effect on every road;
 * the last road's effect calls Start to release balls and rewards. Update drives the managers only
 * while both isStart and isGaming are true. Each EndlessUpgrade event raises difficulty one step
 * and loads that data row into the ball manager. Fail stops play, waits, and then AfterFail may
 * upload the score and opens the revival form.
 */
using System;
using GameFramework.DataTable;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class EndlessGame : ClassicGame
    {
        /// <summary>
        /// Fetched once in the constructor, so the data table must already be loaded when this game
        /// is created.
        /// </summary>
        private IDataTable<DREndlessInfo> dtEndlessInfo;
        
        //默认简单
        private int currDifficult = (int)Difficult.Simple;

        public EndlessGame()
        {
            dtEndlessInfo = GameEntry.DataTable.GetDataTable<DREndlessInfo>();
        }

        public override void Enter()
        {
            base.Enter();
            GameEntry.Task.CompleteTask((int)TaskType.Endless);
            PrepareBeforeStart();
        }
        
        public override void Exit()
        {
            base.Exit();
            EndGame();
        }

        protected override void PrepareBeforeStart()
        {
            StartAsync();
            GameEntry.Map.InitMapInfo();
            ballManager = new EndlessBallManager();
            fireManager = new EndlessFireManager();
            rewardManager = new RewardManager();
            //无尽模式从难度简单开始配置
            SetEndlessInfo(Difficult.Simple);
            ballManager.Enter();
            fireManager.Enter();
            rewardManager.Enter();
            // These flags are set before the start effects finish, so Update ticks all three
            // managers before Start calls ballManager.Start.
            isGaming = true;
            isStart = true;
            
            //注册过渡特效
            for (int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                // Only the last road passes Start as its callback, so Start runs once. For
                // example, with 3 roads, indices 0 and 1 pass null and index 2 passes Start.
                if (i == GameEntry.Map.GetVertexCount() - 1)
                {
                    GameEntry.Effect.StartEffect(Start, i);
                }
                else
                {
                    GameEntry.Effect.StartEffect(null, i);
                }
            }
        }

        protected override void EndGame()
        {
            ballManager.Exit();
            fireManager.Leave();
            rewardManager.Leave();
            LevelDate.ResetData();
            GameEntry.Score.EndlessClearTotalScore();
            GameEntry.Score.ClearScore();
            CancelAsyncFun();
            isStart = false;
            isGaming = false;
            // Resets difficulty so the next session begins at Simple.
            currDifficult = (int)Difficult.Simple;
        }
        
        /// <summary>
        /// 过渡特效完成后开始游戏
        /// </summary>
        /// <param name="roadIndex"></param>
        private void Start(int roadIndex)
        {
            GameEntry.Sound.PlaySound(SoundId.VirusBorn);
            ballManager.Start();
            rewardManager.Start();
        }

        public override void Update()
        {
            if (isStart && isGaming)
            {
                fireManager.Update();
                ballManager.Update();
                rewardManager.Update();
            }   
        }
        
        public override void Victory()
        {
            base.Victory();
        }

        public override async void Fail()
        {
            // Clearing isGaming first stops Update from driving the managers during the 4000 ms
            // wait. Unlike the waits that pass cts.Token, this one passes no token.
            isGaming = false;
            GameEntry.Sound.StopMusic();
            GameEntry.Sound.PlaySound(SoundId.Failure);
            fireManager.EndlessFail();
            ballManager.EndlessFail();
            rewardManager.EndlessFail();
            // PrepareBeforeStart here creates no NPC manager, so the null check guards that case.
            if (npcManager != null) npcManager.Fail();
            await GameEntry.Timer.WaitAsync(4000);
            AfterFail();
        }

        public override void Restart()
        {
            // Hides the balls and fails the fire and reward managers before ClassicGame's restart
            // runs.
            ballManager.BallProductCtrl.HideAllBalls();
            fireManager.Fail();
            rewardManager.Fail();
            if (npcManager != null) npcManager.Fail();
            base.Restart();
        }
        
        public override void Resurgence()
        {
            GameEntry.Sound.PlayGameMusic(false);
            isGaming = true;
            StartAsync();
            ballManager.Resurgence();
            fireManager.Resurgence();
            GameEntry.SimpleEvent.SendMsg(UiEvent.StartGame);
        }

        public void AfterFail()
        {
            CancelAsyncFun();

            // Uploads only when this run's total reaches the stored best, and >= means a tie also
            // uploads. The form below opens whether or not an upload happens.
            if (GameEntry.Score.EndlessTotalScore >= GameEntry.Score.EndlessHighestScore)
            {
                GameEntry.HttpConnector.UpdateUserInfo(GameEntry.UserInfo.TrueUserId, GameEntry.UserInfo.UserName, GameEntry.Score.EndlessHighestScore, GameEntry.Score.EndlessHightestKillSum, UpdateUserInfoCallback);
            }
            
            GameEntry.UI.OpenUIForm(UIType.RevivalForm, true);
        }
        
        private void UpdateUserInfoCallback(bool isSuccess, string responseContent, string responseError)
        {
            // A failure or null response only logs a warning.
            if (!isSuccess || responseContent == null)
            {
                UnityEngine.Debug.LogWarning(responseError);
            }
        }

        public void AfterVictory()
        {
            CancelAsyncFun();
            // An endless victory always awards three stars.
            LevelDate.CurrStar = 3;
            GameEntry.UI.OpenPassLevelForm(GameEntry.Level.PassLevel());
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            
            GameEntry.SimpleEvent.AddMsg(UiEvent.EndlessUpgrade,UpgradeEndless);
        }

        protected override void UnRegisterEvent()
        {
            base.UnRegisterEvent();
            
            GameEntry.SimpleEvent.RemoveAllMsg(UiEvent.EndlessUpgrade,UpgradeEndless);
        }
        
        /// <summary>
        /// 设置无尽模式
        /// </summary>
        /// <param name="difficult">难度</param>
        private void SetEndlessInfo(Difficult difficult)
        {
            (ballManager as EndlessBallManager).SetEndlessInfo(dtEndlessInfo.GetDataRow((int) difficult));
            GameEntry.SimpleEvent.SendMsg(UiEvent.CurrentDifficult, difficult);
        }

        /// <summary>
        /// 关卡升级
        /// </summary>
        private void UpgradeEndless()
        {
            // Each event advances difficulty by one step and loads the data row whose id is that
            // enum value; for example, the first upgrade from Simple loads the row for Simple plus
            // one.
            currDifficult++;
            SetEndlessInfo((Difficult)currDifficult);
        }
    }
}
