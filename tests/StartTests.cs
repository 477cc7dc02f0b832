/*
 * Covers how the game starts: the privacy consent dialog, the procedure chain through version
 * check and preload to the main procedure, the first-start intro and later starts. It also covers
 * messages sent to game objects, ad callbacks and the daily setup. Each test builds a Game, with
 * or without consent already given, drives it with script commands and mostly checks the log text
 * those commands return. Tests that restart hold the current Game in a variable and dispose it in
 * finally, because Restart returns a new Game on the same save.
 */
using System;
using System.Linq;
using DalviRia;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartAsksConsentThenRunsTheProceduresToTheFirstScreen()
        {
            using (Game game = new Game(consent: false))
            {
                // Without consent the sdk dialog is shown, and no procedure runs until it is
                // confirmed.
                Assert.Contains("Privacy policy", game.Run("wait 1", "show sdk"));
                Assert.Null(GameEntry.Procedure.CurrentProcedure);
                // Confirming starts the ads and the procedure chain; with equal versions the
                // version list is not updated, and preload comes next.
                string log = game.Run("click confirm", "wait 3");
                Assert.Contains("InitAd", log);
                Assert.Contains("Latest game version is '1.0', local game version is '1.0'.\nVersion list no need to update.", log);
                Assert.Contains("check version complete.\nEnter ProcedurePreload.", log);
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                // The stored consent is what lets later starts skip the dialog.
                Assert.Equal("1", PlayerPrefs.GetString("privacy"));
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("<html>portal</html>")]
        public void AVersionReplyThatIsNoVersionInfoEndsTheCheckAndTheStartGoesOn(string reply)
        {
            // A fresh folder name for each run keeps the two cases from reading each other's file.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dalviria-version-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "version"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "version", "version.txt"), reply);
            // The stub server serves this folder, so version/version.txt is the reply to the
            // version request.
            using (Stubs.RankServer server = new Stubs.RankServer(folder))
            using (Game game = new Game(consent: false))
            {
                // Requests to the loopback host are sent to the stub's address instead.
                Engine.HostMap["127.0.0.1"] = server.Address;
                string log = game.Run("wait 1", "click confirm", "wait 3");
                // Whether the reply is empty or a web page, parsing fails and the failure is
                // logged, yet the start still reaches the main procedure.
                Assert.Contains("Parse VersionInfo failure.", log);
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
            }
        }

        [Fact]
        public void FirstStartPlaysTheIntroIntoTheMapAndALaterStartOpensTheMenu()
        {
            // Not in a using because Restart below replaces game; finally disposes whichever Game
            // is current.
            Game game = new Game();
            try
            {
                Assert.Contains("LaunchUIForm", game.Run("wait 2", "forms"));
                // A larger line count in the VirusParent dump three seconds later shows that the
                // viruses are added over time, not all at once.
                int shown = Lines(game.Run("show VirusParent"));
                Assert.True(Lines(game.Run("wait 3", "show VirusParent")) > shown, "the viruses appear one by one");
                Assert.Contains("病毒入侵了我们的城市！", game.Run("wait 5", "show DialogueForm(Clone)"));
                // By this point the init screen is hidden.
                Assert.False(GameObject.Find("UI/UI Form Instances/UIInit").activeSelf);
                // Three clicks on the dialogue's next button end the intro and open the map with
                // its own dialogue.
                for (int i = 0; i < 3; i++)
                {
                    game.Run("click DialogueForm(Clone)/NestBtn", "wait 0.5");
                }
                Assert.Contains("MapUIForm", game.Run("forms"));
                Assert.Contains("这是城市地图", game.Run("show DialogueForm(Clone)"));
                // On the map the V2 button starts switched off.
                Assert.Contains("V2 [button off]", game.Run("show VirusBtnPa"));

                // a later start: no consent dialog, the ads still inited, the menu
                game = game.Restart();
                string forms = game.Run("wait 3", "forms");
                Assert.Contains("InitAd", game.Log);
                // Session.Find throws ArgumentException for a path it can't find, so this proves
                // the consent canvas was never built.
                Assert.Throws<ArgumentException>(() => Session.Find("sdk/SDKCanvas"));
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                Assert.Contains("MainUIForm", forms);
                Assert.DoesNotContain("LaunchUIForm", forms);
                // Init without a callback on a later start inits the ads too
                int start = game.Log.Length;
                ADSDK.Instance().Init();
                Assert.Contains("InitAd", game.Log.Substring(start));
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void DeclineQuitsWithoutConsentAndALaterStartAsksAgain()
        {
            string saveFolder;
            using (Game game = new Game(consent: false))
            {
                // The save folder is kept so that the second Game starts on the same save.
                saveFolder = game.SaveFolder;
                // Declining asks the engine to quit, stores no consent and starts no procedure.
                game.Run("wait 1", "click noConfirm", "wait 1");
                Assert.True(Engine.QuitRequested);
                Assert.Equal("", PlayerPrefs.GetString("privacy"));
                Assert.Null(GameEntry.Procedure.CurrentProcedure);
            }
            // On the same save the dialog comes back, since no consent was stored.
            using (Game again = new Game(consent: false, saveFolder: saveFolder))
            {
                Assert.Contains("Privacy policy", again.Run("wait 1", "show sdk"));
            }
        }

        [Fact]
        public void NativeMessagesToTheProcedureManagerAreLogged()
        {
            using (Game game = new Game())
            {
                // The initialize message to ProcedureManager logs an id and places a banner at the
                // bottom centre; any other message places none.
                string log = game.Run("wait 2", "send ProcedureManager AndroidCallBackMessage @Initialize");
                Assert.Contains("AndorId:", log);
                Assert.Contains("TTAdManager: banner at the bottom centre", log);
                Assert.DoesNotContain("banner", game.Run("send ProcedureManager AndroidCallBackMessage @Other"));
                // In these event messages the second part is logged as the id, and a first part of
                // 4, 1 or 0 gives the reward video, interstitial or banner callback. The AdManager
                // object accepts the same message.
                log = game.Run("send ProcedureManager AndroidCallBackEvenId 4_17_2_3");
                Assert.Contains("id: 17", log);
                Assert.Contains("RewardVideo回调", log);
                Assert.Contains("Inters回调", game.Run("send AdManager AndroidCallBackEvenId 1_5_1_0"));
                // the harmless mistake: a part missing is logged as an exception and the game goes on
                Assert.Contains("IndexOutOfRangeException", game.Run("send ProcedureManager AndroidCallBackEvenId 4_17_2"));
                Assert.Contains("Banner回调", game.Run("send ProcedureManager AndroidCallBackEvenId 0_1_1_2", "wait 1"));
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                // the notch height: a form opened afterwards moves its top down by as much
                Assert.Contains("刘海屏的高度为90", game.Run("send ProcedureManager ScreenAdaptation 90"));
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("DialogueForm"), 10));
                Assert.Equal(-90f, Session.Find("DialogueForm(Clone)/top").transform.localPosition.y, 3);
            }
        }

        [Fact]
        public void TheAndroidBridgeRoutesAdCallbacksAndEscapeAsksToQuit()
        {
            using (Game game = new Game())
            {
                game.Run("wait 2");
                object reward = null;
                // Once the video plays, the callback receives the object passed with the request,
                // here gift.
                ADSDK.Instance().ShowRewardVideo(o => reward = o, "gift");
                Assert.Contains("RewardVideo: Reward", game.Run("wait 1"));
                Assert.Equal("gift", reward);
                // Sent to UnityAndroid, 3_2 shows the native express ad, and 0_2 and 1_2 must be
                // handled without an exception.
                Assert.Contains("NativeExpress: Show", game.Run("send UnityAndroid AndroidToUnity 3_2"));
                Assert.DoesNotContain("Exception", game.Run("send UnityAndroid AndroidToUnity 0_2", "send UnityAndroid AndroidToUnity 1_2"));
                // Escape opens the quit confirmation.
                Assert.Contains("ConfirmQuit", game.Run("key Escape"));
            }
        }

        [Fact]
        public void AVideoClosedBeforeItsRewardGivesNothingAndCallsTheFailure()
        {
            using (Game game = new Game())
            {
                game.Run("wait 2");
                int rewards = 0, fails = 0;
                // Both callbacks only count their calls, so the test can prove which one ran and
                // how often.
                RewardVideoAd.Instance().SetCallBack(o => rewards++, null);
                RewardVideoAd.Instance().FailCallBack = () => fails++;
                // This pair of messages closes the video before its reward: no reward is paid and
                // the failure runs once.
                game.Run("send UnityAndroid AndroidToUnity 4_3", "send UnityAndroid AndroidToUnity 4_4");
                Assert.Equal(0, rewards);
                Assert.Equal(1, fails);
            }
        }

        [Fact]
        public void TheDayIsSetUpOnItsFirstStartOnly()
        {
            Game game = new Game();
            try
            {
                game.Run("wait 2");
                // The first start is a new day: it picks eight distinct tasks and sets two free
                // turntable turns and four video-power turns.
                Assert.True(GameDate.IsNewDay);
                string tasks = string.Join(",", GameEntry.Task.TodayTaskIdList);
                Assert.Equal(8, GameEntry.Task.TodayTaskIdList.Distinct().Count());
                Assert.Equal(2, GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime));
                Assert.Equal(4, GameEntry.Video.TodayVideoPowerRemainTime);
                // Stop time is read before the talent is saved, so the next start can show what
                // the talent adds.
                float stopTime = GameDate.StopTime;
                // The day state is changed from here on, so the restart can show what is kept and
                // what is reset.
                GameEntry.Setting.SetObject(SettingKey.TalentKey + (int)TalentType.Stop, new TalentItem { IsUnLock = true, Level = 2 });
                int task = GameEntry.Task.TodayTaskIdList[0];
                GameEntry.Task.CompleteTask(task);
                GameEntry.Setting.SetInt(SettingKey.TodayFreeTurntableRemainTime, 0);
                GameEntry.Video.TodayShopVideoLookSum = 3;
                GameEntry.Coin.UpdateTodayUseCoin(30);

                // the same day: nothing is set up again
                game = game.Restart();
                game.Run("wait 2");
                Assert.False(GameDate.IsNewDay);
                // On the same day the tasks are the same, the finished task still counts once, no
                // turntable turns come back and the coins used are kept.
                Assert.Equal(tasks, string.Join(",", GameEntry.Task.TodayTaskIdList));
                Assert.Equal(1, GameEntry.Task.GetTaskItem(task).FinishSum);
                Assert.Equal(0, GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime));
                Assert.Equal(30, GameEntry.Coin.TodayUseCoin);
                // talent data is set up on every start
                Assert.Equal(stopTime + 2 * GameEntry.Talent.GetTalentValue(TalentType.Stop), GameDate.StopTime, 3);

                // the next day
                GameEntry.Setting.SetString(SettingKey.LastSignInTime, DateTime.Now.AddDays(-1).ToString());
                game = game.Restart();
                game.Run("wait 2");
                Assert.True(GameDate.IsNewDay);
                // The new day picks eight tasks again and resets the finish count, turntable
                // turns, shop videos and today's coin use.
                Assert.Equal(8, GameEntry.Task.TodayTaskIdList.Count);
                Assert.Equal(0, GameEntry.Task.GetTaskItem(task).FinishSum);
                Assert.Equal(2, GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime));
                Assert.Equal(0, GameEntry.Video.TodayShopVideoLookSum);
                Assert.Equal(0, GameEntry.Coin.TodayUseCoin);
            }
            finally
            {
                game.Dispose();
            }
        }

        /// <summary>
        /// Splits on \n only and drops empty entries, so a trailing newline adds no line.
        /// </summary>
        private static int Lines(string text) => text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
    }
}
