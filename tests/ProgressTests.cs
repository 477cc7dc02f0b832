/*
 * Drives the talent and power screens through a running game and checks both what the forms show
 * and the GameEntry state behind them. Each test opens a Game at the main menu and steps it with
 * Run commands such as clicks and waits, reading GameEntry values between steps. The talent tests
 * start with no coins, so every upgrade is paid from coins the test adds. The power tests start at
 * 50 power and change it both through the forms and through direct UpdatePower calls, the last one
 * across a restart after writing the saved power time.
 */
using System;
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProgressTests
    {
        [Fact]
        public void TalentUpgradeTakesItsCoinsAndRaisesAnUnlockedTalent()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/TalentBtn", "wait 0.5");
                Transform firstRow = Session.Find("TalentForm(Clone)/TalentSV").transform.GetChild(1);
                Assert.Equal("Level_1", firstRow.Find("T1/Level").GetComponent<Text>().text);
                // CoinSumText shows the cost of the next upgrade, not the coins held: 500 here
                // with no coins, and 1000 after the first upgrade, because the second upgrade
                // costs 2 × 500.
                Assert.Equal("500", Game.TextAt("TalentForm(Clone)/CoinSumText"));
                game.Run("click TalentForm(Clone)/UpgradeBtn", "wait 0.5");
                // the component's tip
                Assert.Equal("金币不足！", Game.TextAt("NormalTipForm(Clone)/text"));
                // With too few coins, neither the upgrade count nor the talent's level moves.
                Assert.Equal(0, GameEntry.Talent.UpgradeTime);
                Assert.Equal(1, GameEntry.Talent.GetTalentItem(101).Level);

                GameEntry.Coin.AddCoin(600);
                game.Run("click TalentForm(Clone)/UpgradeBtn", "wait 6");
                Assert.Equal(100, GameEntry.Coin.CoinSum);
                Assert.Equal(1, GameEntry.Talent.UpgradeTime);
                // FindIndex gives the position of the first talent now at level 2, so 101 + raised
                // is its id; if none was raised, −1 fails the InRange check.
                int raised = Array.FindIndex(new[] { 101, 102, 103 }, id => GameEntry.Talent.GetTalentItem(id).Level == 2);
                Assert.InRange(raised, 0, 2);
                string name = GameEntry.Talent.GetTalent(101 + raised).TalentName;
                Assert.Equal("升级" + name + "天赋成功!", Game.TextAt("NormalTipForm(Clone)/text"));
                Assert.Equal("1000", Game.TextAt("TalentForm(Clone)/CoinSumText"));
                Assert.Equal("已升级次数：1", Game.TextAt("TalentForm(Clone)/UpgradeTimesText"));

                // a locked talent's tip (the last row's last talent)
                game.Run("click Row(Clone)/T3", "wait 0.5");
                Assert.Equal("尚未解锁", Game.TextAt("DescribeTran/DescribeText"));
            }
        }

        [Fact]
        public void TalentsCostMoreEachTimeStopAtLevelFiveAndUnlockByChapter()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/TalentBtn", "wait 0.5");
                // 12 upgrades take row 1 (levels 1 to 5): 500 + 1000 + ... + 6000 coins
                GameEntry.Coin.AddCoin(39000 + 100);
                for (int i = 0; i < 12; i++)
                {
                    // The cost grows by 500 for each upgrade done: before upgrade i (counting from
                    // 0) it is (i + 1) × 500, so 500 for the first and 6000 for the twelfth.
                    Assert.Equal((i + 1) * 500, GameEntry.Talent.GetUpgradeNeedCoin());
                    Assert.InRange(GameEntry.Talent.UpgradeTalent(), 101, 103);
                }
                // 39100 added minus 39000 spent, which is 500 × (1 + 2 + … + 12) = 500 × 78,
                // leaves 100.
                Assert.Equal(100, GameEntry.Coin.CoinSum);
                for (int id = 101; id <= 103; id++)
                {
                    Assert.Equal(5, GameEntry.Talent.GetTalentItem(id).Level);
                    Assert.True(GameEntry.Talent.GetTalentItem(id).IsFullLevel);
                }

                // nothing left to raise: no coins taken, no upgrade counted
                GameEntry.Coin.AddCoin(6500);
                // −1 means no unlocked talent can be raised. The 6500 added is exactly the
                // thirteenth cost, so seeing 6600 unchanged shows that nothing was taken.
                Assert.Equal(-1, GameEntry.Talent.UpgradeTalent());
                Assert.Equal(6600, GameEntry.Coin.CoinSum);
                Assert.Equal(12, GameEntry.Talent.UpgradeTime);

                // passing chapter 1 unlocks row 2, the next upgrade goes there
                GameEntry.Level.SetCurrProcess(1);
                // SetCurrProcess(1) makes chapter 1 current before PassProcess passes it; only the
                // next row unlocks, so 104 opens while 107 stays locked.
                GameEntry.Level.PassProcess();
                Assert.True(GameEntry.Talent.GetTalentItem(104).IsUnLock);
                Assert.False(GameEntry.Talent.GetTalentItem(107).IsUnLock);
                Assert.InRange(GameEntry.Talent.UpgradeTalent(), 104, 106);
                Assert.Equal(100, GameEntry.Coin.CoinSum);
            }
        }

        [Fact]
        public void PowerBuysTwentyForDiamondsElseOpensTheShopAndFiveForAVideo()
        {
            using (Game game = Game.AtMainMenu())
            {
                // 50 − 40 leaves 10, which leaves room for both buys below.
                GameEntry.Power.UpdatePower(-40);
                game.Run("click MainUIForm(Clone)/PowBtn", "wait 0.5", "click PowerUIForm(Clone)/DiamondPowerBtn", "wait 0.5");
                Assert.True(Session.Find("ShopForm(Clone)/Lists/Diamond").activeSelf);
                Assert.Equal(10, GameEntry.Power.CurPower);

                GameEntry.Diamond.UpdateDiamond(20);
                game.Run("click ShopForm(Clone)/BtnClose", "wait 0.5", "click PowerUIForm(Clone)/DiamondPowerBtn", "wait 0.5");
                Assert.Equal(30, GameEntry.Power.CurPower);
                Assert.Equal(0, GameEntry.Diamond.CurDiamond);
                // A successful diamond buy closes the power form, and the main menu's power text
                // shows the new 30.
                Assert.False(GameEntry.UI.HasUIForm(UIType.PowerUIForm));
                Assert.Equal("30", Game.TextAt("MainUIForm(Clone)/PowText"));

                string log = game.Run("click MainUIForm(Clone)/PowBtn", "wait 0.5", "click PowerUIForm(Clone)/VideoPowerBtn", "wait 1");
                Assert.Contains("RewardVideo: Reward", log);
                Assert.Equal(35, GameEntry.Power.CurPower);
                // The video takes one use from today's remaining count.
                Assert.Equal(3, GameEntry.Video.TodayVideoPowerRemainTime);
                Assert.Equal("成功获得5体力！", Game.TextAt("NormalTipForm(Clone)/text"));
            }
        }

        [Fact]
        public void PowerStaysWithinZeroAndFiftyAndRegainsFiveEveryFiveMinutesAlsoOffline()
        {
            Game first = Game.AtMainMenu();
            GameEntry.Power.UpdatePower(-100);
            Assert.Equal(0, GameEntry.Power.CurPower);
            Assert.False(GameEntry.Power.IsCanEnterGame());
            GameEntry.Power.UpdatePower(5);
            Assert.True(GameEntry.Power.IsCanEnterGame());
            GameEntry.Power.UpdatePower(100);
            Assert.Equal(50, GameEntry.Power.CurPower);

            // the game's clock 20 times as fast: 320 s, then 300 s more
            Time.timeScale = 20f;
            // Dropping to 40 starts the regain. 16 s at time scale 20 is 320 s of game time, one
            // 5-minute step, giving 45.
            GameEntry.Power.UpdatePower(-10);
            first.Run("wait 16");
            Assert.Equal(45, GameEntry.Power.CurPower);
            GameEntry.Power.UpdatePower(3);
            // 48 plus another 300 s (620 s in all, past the second 5-minute mark) would give 53,
            // which clamps at 50.
            first.Run("wait 15");
            Assert.Equal(50, GameEntry.Power.CurPower);

            // 32 minutes away with 10 power: 6 times 5 regained at the next start
            GameEntry.Power.UpdatePower(-40);
            // The restart counts whole 5-minute steps since the saved time: 32 / 5 gives 6 steps
            // of 5, so 10 + 30 = 40.
            GameEntry.Setting.SetString(SettingKey.PowerTime, DateTime.Now.AddMinutes(-32).ToString());
            using (Game game = first.Restart())
            {
                // Polls for up to 30 × 0.1 s and stops as soon as the tip form is open.
                for (int i = 0; i < 30 && !GameEntry.UI.HasUIForm(UIType.NormalTipForm); i++)
                {
                    game.Run("wait 0.1");
                }
                Assert.Equal(40, GameEntry.Power.CurPower);
                Assert.Equal("体力恢复30点", Game.TextAt("NormalTipForm(Clone)/text"));
            }
        }
    }
}
