/*
 * Runs one round of the game. Enter hooks the outcome and control handlers to named SimpleEvent
 * messages, then opens the main hall and prop forms. Exit unhooks those handlers. Victory and Fail
 * pass the result to the ball, fire, reward and optional NPC managers, stop the music and play a
 * result sound. NextLevel, Resurgence and Restart each run the subclass's EndGame, reset the main
 * hall form through its stored id, then call PrepareBeforeStart. The static token source is shared
 * with FireManager's awaits, so StartAsync must run before a pause countdown or a fire delay, and
 * CancelAsyncFun ends those pending waits.
 */
using System.Threading;
using GameFramework.DataTable;
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public abstract class ClassicGame : IGame
    {
        /// <summary>
        /// Shared by every instance and read by FireManager.Fire. It is null until StartAsync runs
        /// and becomes null again after CancelAsyncFun.
        /// </summary>
        public static CancellationTokenSource cts = null;
        protected BallManager ballManager;
        protected FireManager fireManager;
        /// <summary>
        /// A subclass may leave this null; Victory and Fail check it before using it.
        /// </summary>
        protected NPCManager npcManager;
        protected RewardManager rewardManager;
        
        //防止多次调用结束过程
        protected bool isStart = false;
        //处于游戏界面中
        protected bool isGaming = false;
        
        /// <summary>
        /// Id returned when GameMainHall opens. NextLevel, Resurgence and Restart use it to find
        /// that form and call its Restart.
        /// </summary>
        protected int gameMainFormId = 0; 

        /// <summary>
        /// Handlers are registered before the forms open, so they are already listening when the UI
        /// starts.
        /// </summary>
        public virtual void Enter()
        {
            RegisterEvent();
            OpenUI();
        }

        public virtual void Update()
        {
        }

        public virtual void Exit()
        {
            UnRegisterEvent();
        }

        public virtual void Victory()
        {
            ballManager.Victory();
            fireManager.Victory();
            if (npcManager != null)
            {
                npcManager.Victory();
            }
            rewardManager.Victory();
            isGaming = false;
            GameEntry.Sound.StopMusic();
            GameEntry.Sound.PlaySound(SoundId.Vector);
        }

        public virtual void Fail()
        {
            isGaming = false;
            GameEntry.Sound.StopMusic();
            GameEntry.Sound.PlaySound(SoundId.Failure);
            ballManager.Fail();
            fireManager.Fail();
            rewardManager.Fail();
            if (npcManager != null)
            {
                npcManager.Fail();
            }
        }

        public virtual void Stop()
        {
            ballManager.Stop();
            GameEntry.Sound.StopSoundAllLoadedSounds(0);
        }

        /// <summary>
        /// Handler for the Continue message, and obj must be a boxed bool. When it is true, the
        /// method captures the screen, shows the countdown form over the capture, waits on the
        /// shared token, closes that form and then resumes the balls. When it is false, the balls
        /// resume at once.
        /// </summary>
        public async void Continue(object obj)
        {
            if ((bool) obj)
            {
                // The capture callback fills in this id. CloseUIForm gets whatever value it holds
                // when the wait ends.
                int id = 0;
                GameEntry.UI.StartCoroutine(UIExtension.CatchScreen(tex =>
                {
                    UIBaseData data = new UIBaseData();
                    data.SetFuzzyTex(tex);
                    id = GameEntry.UI.OpenUIForm(UIType.CountDownForm, data);
                }));
            
                // Seconds are converted to milliseconds, so a PauseTime of 3 waits 3000 ms. The
                // wait is tied to cts, so CancelAsyncFun can end it.
                await GameEntry.Timer.WaitAsync((long)(GameDate.PauseTime * 1000), cts.Token);

                GameEntry.UI.CloseUIForm(id);
            }

            ballManager.Continue();
        }

        protected virtual void OpenUI()
        {
            gameMainFormId = GameEntry.UI.OpenUIForm(UIType.GameMainHall, false);
            GameEntry.UI.OpenUIForm(UIType.PropForm, false);
        }

        //游戏结束 进入下一个小关 重新开始上述过程
        public virtual void NextLevel()
        {
            // EndGame has to run before the hall resets and PrepareBeforeStart sets up the next
            // round. Resurgence and Restart repeat this same sequence.
            EndGame();
            UIForm ui = GameEntry.UI.GetUIForm(gameMainFormId);
            ui.GetComponent<GameMainHall>().Restart();

            PrepareBeforeStart();
        }
        
        public virtual void Resurgence()
        { 
            EndGame();
            UIForm ui = GameEntry.UI.GetUIForm(gameMainFormId);
            ui.GetComponent<GameMainHall>().Restart();

            PrepareBeforeStart();
        }
        
        public virtual void Restart()
        {
            EndGame();
            UIForm ui = GameEntry.UI.GetUIForm(gameMainFormId);
            ui.GetComponent<GameMainHall>().Restart();

            PrepareBeforeStart();
        }
        
        protected virtual void RegisterEvent()
        {
            // Each message name maps to one handler. Continue is the only handler that takes a
            // payload.
            GameEntry.SimpleEvent.AddSingleMsg("Victory", Victory);
            GameEntry.SimpleEvent.AddSingleMsg("NextLevel", NextLevel);
            GameEntry.SimpleEvent.AddSingleMsg("Restart", Restart);
            GameEntry.SimpleEvent.AddSingleMsg("Fail", Fail);
            GameEntry.SimpleEvent.AddSingleMsg("Resurgence", Resurgence);
            GameEntry.SimpleEvent.AddSingleMsg("Stop", Stop);
            GameEntry.SimpleEvent.AddSingleMsg("Continue", Continue);
        }

        protected virtual void UnRegisterEvent()
        {
            GameEntry.SimpleEvent.RemoveAllMsg("Victory", Victory);
            GameEntry.SimpleEvent.RemoveAllMsg("NextLevel", NextLevel);
            GameEntry.SimpleEvent.RemoveAllMsg("Fail", Fail);
            GameEntry.SimpleEvent.RemoveAllMsg("Resurgence", Resurgence);
            GameEntry.SimpleEvent.RemoveAllMsg("Stop", Stop);
            GameEntry.SimpleEvent.RemoveAllMsg("Continue", Continue);
            GameEntry.SimpleEvent.RemoveAllMsg("Restart", Restart);
        }

        /// <summary>
        /// 开始异步
        /// </summary>
        protected void StartAsync()
        {
            // Must run before Fire or Continue awaits, because both read ClassicGame.cts.Token.
            cts = new CancellationTokenSource();
        }

        /// <summary>
        /// 取消异步
        /// </summary>
        protected void CancelAsyncFun()
        {
            if (cts != null)
            {
                // Cancels pending waits, disposes the source and clears the static field, so later
                // callers see null.
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }
        }

        /// <summary>
        /// Subclass hook that sets up a fresh round. It runs after EndGame each time the level
        /// changes.
        /// </summary>
        protected abstract void PrepareBeforeStart();

        protected abstract void EndGame();
    }
}
