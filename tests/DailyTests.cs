/*
 * Drives the game from its main menu with scripted clicks and waits, then checks the daily
 * features (sign-in, turntable and daily tasks) through on-screen text, saved settings and the
 * GameEntry components. Each test opens a Game at the main menu inside a using block, so it is
 * disposed when the test ends. Test switches on GameDate (TestSignNum, TestMustHit,
 * TestTurnTableId) set the sign-in day and where the wheel stops. The game's log is searched for
 * reward-video messages to tell rewards paid for a video from free ones.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DailyTests
    {
        [Fact]
        public void SignInGivesTodaysRewardOnceAndDoubleForAVideo()
        {
            // The coin and diamond checks below assume a fresh save that starts at 0 coins, so the
            // first reward of 100 is the whole total.
            using (Game game = Game.AtMainMenu())
            {
                // Each 0.5 s wait gives the clicked form time to open or close before the next
                // click or check.
                game.Run("click MainUIForm(Clone)/SignInBtn", "wait 0.5", "click SignInForm(Clone)/ReceiveBtn", "wait 0.5");
                // The tip names the reward (coins X100) and confirms the claim, and the count
                // saved under SignNumStr becomes 1.
                Assert.Equal("金币X100\n领取成功", Game.TextAt("ChoseTipForm(Clone)/tipLabel"));
                Assert.Equal(100, GameEntry.Coin.CoinSum);
                Assert.Equal(1, GameEntry.Setting.GetInt(SettingKey.SignNumStr));
                Assert.False(GameEntry.UI.HasUIForm(UIType.SignInForm));

                // the same day: nothing more
                game.Run("click ChoseTipForm(Clone)/midBtn", "click MainUIForm(Clone)/SignInBtn", "wait 0.5", "click SignInForm(Clone)/DoubleBtn", "wait 1");
                // A second claim on the same day only shows the already-signed-in tip, even
                // through the double button.
                Assert.Equal("今日已签到", Game.TextAt("NormalTipForm(Clone)/text"));
                // No ShowRewardVideo line in the log means the double button never asked for a
                // video once today was signed.
                Assert.DoesNotContain("ShowRewardVideo", game.Log);
                Assert.Equal(100, GameEntry.Coin.CoinSum);

                // the next day (the test menu's day switch): day 2's 10 diamonds, doubled by a video
                GameDate.TestSignNum = 1;
                // The form is closed and reopened after the day switch; day 2 must then carry the
                // CurrentBg marker.
                game.Run("click SignInForm(Clone)/CloseBtn", "wait 0.5", "click MainUIForm(Clone)/SignInBtn", "wait 0.5");
                Assert.True(Session.Find("SignInForm(Clone)/Days/Day2/CurrentBg").activeSelf);
                // Only the string that Run returns for these two steps is searched for the video's
                // reward line.
                string log = game.Run("click SignInForm(Clone)/DoubleBtn", "wait 1");
                Assert.Contains("RewardVideo: Reward", log);
                // Day 2 pays 10 diamonds, and the video doubles that to 20 from a start of 0.
                Assert.Equal(20, GameEntry.Diamond.CurDiamond);
                Assert.Equal(2, GameEntry.Setting.GetInt(SettingKey.SignNumStr));
                // Signing in also completes task 107.
                Assert.True(GameEntry.Task.GetTaskItem(107).IsComplete);
            }
        }

        /// <summary>
        /// Example: 3 days signed and last sign-in yesterday gives Day4, 200 coins, one more
        /// SameColorElimination card and a count of 4. With 7 signed, or with the last sign-in 3
        /// days ago, the count goes back to 1 and today is Day1 with 100 coins.
        /// </summary>
        [Theory]
        [InlineData(3, -1, "Day4", 200)]  // a streak goes on the next day: day 4, 200 coins and a same-colour card
        [InlineData(7, -1, "Day1", 100)]  // after day 7 the cycle starts again
        [InlineData(3, -3, "Day1", 100)]  // a missed day starts it again
        public void SignInCycleRunsSevenDaysAndStartsOverAfterTheSeventhOrAMissedDay(int signed, int daysAgo, string today, int coins)
        {
            using (Game game = Game.AtMainMenu())
            {
                GameEntry.Setting.SetInt(SettingKey.SignNumStr, signed);
                // The sign time is stored as local DateTime text, shifted by daysAgo, so -1 means
                // yesterday.
                GameEntry.Setting.SetString(SettingKey.SignTimeStr, DateTime.Now.AddDays(daysAgo).ToString());
                // The card count is read before the claim so that only the increase is checked.
                int same = GameEntry.Props.GetPropNum(PropType.SameColorElimination);
                game.Run("click MainUIForm(Clone)/SignInBtn", "wait 0.5");
                Assert.True(Session.Find("SignInForm(Clone)/Days/" + today + "/CurrentBg").activeSelf);
                game.Run("click SignInForm(Clone)/ReceiveBtn", "wait 0.5");
                Assert.Equal(coins, GameEntry.Coin.CoinSum);
                // Only the day-4 pack adds a card; the other cases must leave the count unchanged.
                Assert.Equal(today == "Day4" ? same + 1 : same, GameEntry.Props.GetPropNum(PropType.SameColorElimination));
                Assert.Equal(today == "Day4" ? 4 : 1, GameEntry.Setting.GetInt(SettingKey.SignNumStr));
            }
        }

        [Fact]
        public void TurntableSpinsFreeTwiceThenForAVideoAndCreditsThePrize()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/TurntableBtn", "wait 0.5");
                // Two free spins a day are shown as remaining/total.
                Assert.Equal("(2/2)", Game.TextAt("StartBtn/FreeTimeNum"));
                // the test menu's switch: the wheel stops on slot 1, 100 coins
                GameDate.TestMustHit = true;
                GameDate.TestTurnTableId = 1;
                // The 6 s wait lets the spin finish and the prize form open.
                game.Run("click TurntableForm(Clone)/StartBtn", "wait 6");
                Assert.Equal("恭喜抽中:金币", Game.TextAt("GetRewardForm(Clone)/RewardNameText"));
                Assert.Equal("X100", Game.TextAt("GetRewardForm(Clone)/RewardNumText"));
                Assert.Equal(100, GameEntry.Coin.CoinSum);
                // One free spin is used, so the label drops to 1 of 2.
                Assert.Equal("(1/2)", Game.TextAt("StartBtn/FreeTimeNum"));
                // A spin completes task 108.
                Assert.True(GameEntry.Task.GetTaskItem(108).IsComplete);

                // The switches stay set, so the second free spin also lands on slot 1 and pays 100
                // more coins.
                game.Run("click GetRewardForm(Clone)/ConfirmBtn", "wait 0.5", "click TurntableForm(Clone)/StartBtn", "wait 6");
                Assert.Equal(0, GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime));
                // With no free spins left, the video label reads "开始" (start).
                Assert.Equal("开始", Game.TextAt("StartBtn/VideoTimeNum"));
                // Neither of the two free spins requested a video.
                Assert.DoesNotContain("ShowRewardVideo", game.Log);
                string log = game.Run("click GetRewardForm(Clone)/ConfirmBtn", "wait 0.5", "click TurntableForm(Clone)/StartBtn", "wait 6");
                Assert.Contains("RewardVideo: Reward", log);
                // The third spin is paid for by a video and adds the third 100, for 300 in all.
                Assert.Equal(300, GameEntry.Coin.CoinSum);
            }
        }

        [Fact]
        public void WeightedPrizeLandsOnARealSlotAsOftenAsItsRateAndSlotZeroPaysNothing()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/TurntableBtn", "wait 0.5");
                TurntableForm form = Session.Find("TurntableForm(Clone)").GetComponent<TurntableForm>();
                // The private weighted chooser is reached by reflection. It takes the slot rows
                // and their rate total and returns a list index.
                MethodInfo choose = typeof(TurntableForm).GetMethod("GetTurntableRate", BindingFlags.NonPublic | BindingFlags.Instance);
                List<DRTurntable> slots = new List<DRTurntable>();
                float total = 0f;
                // Rows 1 to 8 are the wheel's slots, and total is the sum of their Rate values.
                for (int id = 1; id <= 8; id++)
                {
                    slots.Add(GameEntry.DataTable.GetDataTable<DRTurntable>().GetDataRow(id));
                    total += slots[id - 1].Rate;
                }
                // The hit counts are indexed by the returned value, so any index outside 0 to 7
                // throws here.
                int[] hits = new int[8];
                const int draws = 20000;
                for (int i = 0; i < draws; i++)
                {
                    hits[(int)choose.Invoke(form, new object[] { slots, total })]++;
                }
                for (int i = 0; i < 8; i++)
                {
                    // Each slot's share of the 20000 draws must be within 0.02 of Rate/total. For
                    // example, a slot holding a quarter of the total must land between 23% and 27%
                    // of the draws.
                    Assert.InRange((float)hits[i] / draws, slots[i].Rate / total - 0.02f, slots[i].Rate / total + 0.02f);
                }

                // slot 0, "thanks for playing": a spin used, no prize form, nothing credited
                GameDate.TestMustHit = true;
                GameDate.TestTurnTableId = 0;
                game.Run("click TurntableForm(Clone)/StartBtn", "wait 6");
                Assert.False(GameEntry.UI.HasUIForm(UIType.GetRewardForm));
                Assert.Equal(0, GameEntry.Coin.CoinSum);
                // The forced spin on slot 0 still uses a free spin, taking the count from 2 to 1.
                Assert.Equal(1, GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime));
            }
        }

        [Fact]
        public void TasksShowProgressPayTheirRewardOnceAndGoWhereTheyName()
        {
            using (Game game = Game.AtMainMenu())
            {
                // today's tasks, as the start of the day would store them
                GameEntry.Setting.SetString("todayTaskKey", "104_112_107_108_101_105_106_113");
                // Watching a video on a diamond ware in the shop is the action that task 104
                // counts.
                game.Run("click MainUIForm(Clone)/ShopBtn", "wait 0.5", "click Lists/Diamond/Item(Clone)/videoBtn", "wait 1", "click ShopForm(Clone)/BtnClose", "wait 0.5");
                game.Run("click MainUIForm(Clone)/TaskBtn", "wait 0.5");
                Transform list = Session.Find("TaskForm(Clone)/TaskSV").transform;
                Transform video = list.GetChild(1);
                // The task text reads "watch 1 video in the shop", and its bar is full at 1/1.
                Assert.Equal("在商店观看1次视频", video.Find("TaskText").GetComponent<Text>().text);
                Assert.Equal("1/1", video.Find("TaskProcessSlider/TaskProcessText").GetComponent<Text>().text);
                Assert.Equal(1f, video.Find("TaskProcessSlider").GetComponent<Slider>().value);
                Assert.Equal("0/1", list.GetChild(2).Find("TaskProcessSlider/TaskProcessText").GetComponent<Text>().text);
                // Task 112 has no progress, so its receive button stays hidden.
                Assert.False(list.GetChild(2).Find("ReceiveBtn").gameObject.activeSelf);

                // task 104 pays 5 diamonds, once
                game.Tap(video.Find("ReceiveBtn"));
                // The second tap must pay nothing: 15 holds the shop video's diamonds plus task
                // 104's 5 taken once, and a second payment would make it 20.
                game.Tap(video.Find("ReceiveBtn"));
                Assert.Equal(15, GameEntry.Diamond.CurDiamond);
                Assert.Equal("恭喜获得5个钻石", Game.TextAt("NormalTipForm(Clone)/text"));
                game.Run("click TaskForm(Clone)/CloseBtn", "wait 0.5", "click MainUIForm(Clone)/TaskBtn", "wait 0.5");
                Assert.False(video.Find("ReceiveBtn").gameObject.activeSelf);
                // After the form is reopened, the task shows as received instead of claimable.
                Assert.True(video.Find("HaveReceiveBtn").gameObject.activeSelf);

                // "spend 500 coins" goes to the coin tab of the shop
                game.Tap(list.GetChild(2).Find("GoBtn"));
                Assert.False(GameEntry.UI.HasUIForm(UIType.TaskForm));
                Assert.True(Session.Find("ShopForm(Clone)/Lists/Coin").activeSelf);
            }
        }

        [Fact]
        public void EndlessTaskGoesToAnEndlessGameForFivePowerElseToThePowerScreen()
        {
            using (Game game = Game.AtMainMenu())
            {
                GameEntry.Setting.SetString("todayTaskKey", "111_112_107_108_101_105_106_113");
                // The start of 50 power drops to 4, short of the 5 an endless game costs.
                GameEntry.Power.UpdatePower(-46);
                game.Run("click MainUIForm(Clone)/TaskBtn", "wait 0.5");
                Transform endless = Session.Find("TaskForm(Clone)/TaskSV").transform.GetChild(1);
                game.Tap(endless.Find("GoBtn"));
                Assert.True(GameEntry.UI.HasUIForm(UIType.PowerUIForm));
                // Without enough power, only the power screen opens and the main procedure stays.
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);

                GameEntry.Power.UpdatePower(46);
                game.Run("click PowerUIForm(Clone)/CloseBtn", "wait 0.5", "click MainUIForm(Clone)/TaskBtn", "wait 0.5");
                game.Tap(endless.Find("GoBtn"));
                // The wait gives the procedure time to switch into the game.
                game.Run("wait 2");
                // With power back at 50, the start costs 5 and leaves 45.
                Assert.Equal(45, GameEntry.Power.CurPower);
                Assert.Equal(1, GameDate.GameId);
                Assert.Equal("ProcedureGame", GameEntry.Procedure.CurrentProcedure.GetType().Name);
            }
        }

        [Fact]
        public void TasksCompleteAtTheirCountAndAtTheSpendingThresholds()
        {
            using (Game game = Game.AtMainMenu())
            {
                // "three classic games": done at the third, and no further
                GameEntry.Task.CompleteTask(103);
                GameEntry.Task.CompleteTask(103);
                Assert.False(GameEntry.Task.GetTaskItem(103).IsComplete);
                GameEntry.Task.CompleteTask(103);
                GameEntry.Task.CompleteTask(103);
                Assert.True(GameEntry.Task.GetTaskItem(103).IsComplete);
                Assert.Equal(3, GameEntry.Task.GetTaskItem(103).FinishSum);

                // coins spent today: 500 and 1000
                GameEntry.Coin.AddCoin(2000);
                // Spending 499 coins is one short of task 112's 500; the next coin completes it,
                // and 1000 in all completes task 113.
                GameEntry.Coin.UseCoin(499);
                Assert.False(GameEntry.Task.GetTaskItem(112).IsComplete);
                GameEntry.Coin.UseCoin(1);
                Assert.True(GameEntry.Task.GetTaskItem(112).IsComplete);
                Assert.False(GameEntry.Task.GetTaskItem(113).IsComplete);
                GameEntry.Coin.UseCoin(500);
                Assert.True(GameEntry.Task.GetTaskItem(113).IsComplete);

                // diamonds spent today: 10 and 50; too few spends nothing
                GameEntry.Diamond.UpdateDiamond(60);
                // A spend of 61 against 60 diamonds returns false and takes nothing.
                Assert.False(GameEntry.Diamond.UseDiamond(61));
                // A spend of 9 + 1 reaches task 106's 10, and 40 more reaches task 105's 50. The
                // 10 left over shows the failed spend of 61 took nothing.
                GameEntry.Diamond.UseDiamond(9);
                Assert.False(GameEntry.Task.GetTaskItem(106).IsComplete);
                GameEntry.Diamond.UseDiamond(1);
                Assert.True(GameEntry.Task.GetTaskItem(106).IsComplete);
                Assert.False(GameEntry.Task.GetTaskItem(105).IsComplete);
                GameEntry.Diamond.UseDiamond(40);
                Assert.True(GameEntry.Task.GetTaskItem(105).IsComplete);
                Assert.Equal(10, GameEntry.Diamond.CurDiamond);
            }
        }
    }
}
