/*
 * Drives the main menu through a Host Game session using text commands (wait, click, show, forms),
 * then checks the top form, the counters, and each mode's power cost and procedure change. Top
 * reads the first line of the forms listing and takes its second space-separated field as the form
 * name. Settings such as coins, diamonds and the sign-in time persist across Restart, which the
 * first two tests depend on. Most tests start from Game.AtMainMenu with power 50.
 */
using System;
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        // the newest open form
        private static string Top(Game game) => game.Run("forms").Split('\n')[0].Trim().Split(' ')[1];

        [Fact]
        public void TheMenuShowsTheCountersAndEveryButtonOpensItsScreen()
        {
            // Coins and diamonds are added during a first session and read back after Restart,
            // showing they were saved.
            Game first = new Game();
            first.Run("wait 2");
            GameEntry.Coin.AddCoin(120, false);
            GameEntry.Diamond.UpdateDiamond(30);
            // a later start: the menu, with its once-a-day sign-in popup closed
            using (Game game = first.Restart())
            {
                // On a later start the sign-in popup covers the menu, so it is closed before the
                // menu is read.
                game.Run("wait 2", "click SignInForm(Clone)/CloseBtn", "wait 0.5");
                string menu = game.Run("show MainUIForm(Clone)");
                Assert.Contains("CoinText \"120\"", menu);
                Assert.Contains("DiamondText \"30\"", menu);
                Assert.Contains("PowText \"50\"", menu);
                (string Button, string Form)[] buttons =
                {
                    ("PowBtn", "PowerUIForm"), ("SettingBtn", "MusicSettingForm"), ("LeaderBoardBtn", "RankForm"),
                    ("TurntableBtn", "TurntableForm"), ("SignInBtn", "SignInForm"), ("ShopBtn", "ShopForm"),
                    ("DiamondBtn", "ShopForm"), ("CoinBtn", "ShopForm"), ("TaskBtn", "TaskUIForm"),
                    ("TalentBtn", "TalentForm"), ("HandleBookBtn", "IllustrateForm"), ("HeadBtn", "UserInfoForm"),
                    ("ShareBtn", "AllGuideForm"),
                };
                // Each button must put its form on top. The form is then closed through
                // GetAllLoadedUIForms()[0], and the test expects the menu to be on top again
                // before the next button.
                foreach ((string button, string form) in buttons)
                {
                    game.Run("click MainUIForm(Clone)/" + button, "wait 0.5");
                    Assert.Equal(form, Top(game));
                    if (button == "CoinBtn")
                    {
                        // The coin button opens the shop on its Coin tab, not the default one.
                        Assert.True(Session.Find("ShopForm(Clone)/Tabs/Coin").GetComponent<Toggle>().isOn);
                    }
                    GameEntry.UI.CloseUIForm(GameEntry.UI.GetAllLoadedUIForms()[0]);
                    game.Run("wait 0.5");
                    Assert.Equal("MainUIForm", Top(game));
                }
                // the test menu's button is hidden; its listener still opens the test menu
                MainUIForm main = (MainUIForm)GameEntry.UI.GetUIForm("Assets/GameMain/Res/UI/MainUIForm.prefab").Logic;
                Assert.False(main.TestBtn.gameObject.activeSelf);
                main.TestBtn.onClick.Invoke();
                game.Run("wait 0.5");
                Assert.Equal("TestMainForm", Top(game));
            }
        }

        [Fact]
        public void TheSignInPopsOnALaterStartUntilTodayIsSigned()
        {
            Game game = Game.AtMainMenu();
            try
            {
                // A sign-in time of today means no popup on the next start. Yesterday's time
                // brings it back.
                GameEntry.Setting.SetString(SettingKey.SignTimeStr, DateTime.Now.ToString());
                // Restart returns a new Game, so the variable is reassigned and finally disposes
                // the latest session.
                game = game.Restart();
                game.Run("wait 2");
                Assert.Equal("MainUIForm", Top(game));
                GameEntry.Setting.SetString(SettingKey.SignTimeStr, DateTime.Now.AddDays(-1).ToString());
                game = game.Restart();
                game.Run("wait 2");
                Assert.Equal("SignInForm", Top(game));
            }
            finally
            {
                game.Dispose();
            }
        }

        [Fact]
        public void ClassicModeOpensTheMapWhoseChapterStartsItsLevelForFivePower()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/ClassicModeBtn", "wait 0.5");
                Assert.Equal("MapUIForm", Top(game));
                string map = game.Run("show VirusBtnPa");
                // With no progress only the first chapter is a live button; V2 through V6 are off.
                Assert.Contains("V1 [button]", map);
                Assert.Contains("V2 [button off]", map);
                Assert.Contains("V6 [button off]", map);
                game.Run("click VirusBtnPa/V1", "wait 0.5");
                // Starting the level costs 5 power: 50 becomes 45.
                Assert.Equal(45, GameEntry.Power.CurPower);
                Assert.Equal(1, GameEntry.Level.CurProcess);
                Assert.Equal("ProcedureGame", GameEntry.Procedure.CurrentProcedure.GetType().Name);
                Assert.True(GameObject.Find("UI/UI Form Instances/LoadForm").activeSelf);
                // the load takes 2 to 4 s, then the level's dialogue opens 1.7 s after the start
                Assert.Contains("DialogueForm", game.Run("wait 8", "forms"));
                // Once loading is over, the load form is hidden again.
                Assert.False(GameObject.Find("UI/UI Form Instances/LoadForm").activeSelf);

                // back from the game to the menu
                GameEntry.Procedure.CurrentProcedure.GetType().GetMethod("EndGame").Invoke(GameEntry.Procedure.CurrentProcedure, null);
                game.Run("wait 0.5");
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                Assert.Equal("MainUIForm", Top(game));
            }
        }

        [Fact]
        public void TheMapUnlocksChaptersUpToTheProgressAndReturnsToTheMenu()
        {
            using (Game game = Game.AtMainMenu())
            {
                // With progress 3, chapters V1 through V3 are unlocked, and V4 stays off with its
                // lock graphic shown.
                GameEntry.Level.Process = 3;
                game.Run("click MainUIForm(Clone)/ClassicModeBtn", "wait 0.5");
                string map = game.Run("show VirusBtnPa");
                Assert.Contains("V3 [button]", map);
                Assert.Contains("V4 [button off]", map);
                Assert.True(Session.Find("VirusBtnPa/V4/LockSkeletonGraphic").activeSelf);
                // a locked chapter answers nothing
                game.Run("click VirusBtnPa/V4", "wait 0.5");
                // Clicking the locked chapter spends no power and stays in ProcedureMain.
                Assert.Equal(50, GameEntry.Power.CurPower);
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                game.Run("click MapUIForm(Clone)/ReturnBtn", "wait 0.5");
                Assert.Equal("MainUIForm", Top(game));
            }
        }

        [Fact]
        public void EndlessModeTakesFivePowerAndStartsAnEndlessGame()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/EndlessModeBtn", "wait 0.5");
                Assert.Equal(45, GameEntry.Power.CurPower);
                // The endless mode sets GameId 1, the value under which BuffData reports zeros.
                Assert.Equal(1, GameDate.GameId);
                Assert.Equal("ProcedureGame", GameEntry.Procedure.CurrentProcedure.GetType().Name);
                Assert.Contains("GameMainHall", game.Run("wait 6", "forms"));
            }
        }

        [Fact]
        public void BothModesNeedFivePowerElseThePowerScreenOpens()
        {
            using (Game game = Game.AtMainMenu())
            {
                // With 4 power, below the cost of 5, each mode opens the power screen instead. It
                // spends nothing and stays in ProcedureMain, and the screen is closed before the
                // next mode is tried.
                GameEntry.Power.CurPower = 4;
                foreach (string mode in new[] { "ClassicModeBtn", "EndlessModeBtn" })
                {
                    game.Run("click MainUIForm(Clone)/" + mode, "wait 0.5");
                    Assert.Equal("PowerUIForm", Top(game));
                    Assert.Equal(4, GameEntry.Power.CurPower);
                    Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                    game.Run("click PowerUIForm(Clone)/CloseBtn", "wait 0.5");
                }
            }
        }
    }
}
