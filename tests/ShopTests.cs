/*
 * Checks the shop's diamond, coin and prop tabs against the currencies and prop counts they
 * change. Each test opens the shop from the main menu of a fresh Game, presses rows either by
 * clone path or by tapping a button found by child index, and compares balances before and after.
 * A purchase that can't be paid must leave every balance unchanged.
 */
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        [Fact]
        public void DiamondTabPaysDiamondsForAVideoAndUnlocksTheNextRow()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/ShopBtn", "wait 0.5");
                // Rows begin at child index 1, so GetChild(2) is the second row, the 20-diamond
                // one.
                Transform rows = Session.Find("ShopForm(Clone)/Lists/Diamond").transform;
                // Before any shop video, the second row shows its unlock rule and hides its video
                // button.
                Assert.Equal("观看商店视频满1次，可解锁", rows.GetChild(2).Find("MoneyText").GetComponent<Text>().text);
                Assert.False(rows.GetChild(2).Find("videoBtn").gameObject.activeSelf);
                // The first row's video pays 10 diamonds, counts one shop video for today and
                // completes task 104.
                string log = game.Run("click Lists/Diamond/Item(Clone)/videoBtn", "wait 1");
                Assert.Contains("RewardVideo: Reward", log);
                Assert.Equal(10, GameEntry.Diamond.CurDiamond);
                Assert.Equal(1, GameEntry.Video.TodayShopVideoLookSum);
                Assert.True(GameEntry.Task.GetTaskItem(104).IsComplete);
                // the second row (20 diamonds) is open now, and its video pays 20
                Assert.Equal("已解锁", rows.GetChild(2).Find("MoneyText").GetComponent<Text>().text);
                // Taps the second row's own button: its 20 diamonds on top of the 10 already paid
                // give the 30 checked below.
                game.Tap(rows.GetChild(2).Find("videoBtn"));
                game.Run("wait 1");
                Assert.Equal(30, GameEntry.Diamond.CurDiamond);
                Assert.Equal("观看视频成功，获得20颗钻石!", Game.TextAt("NormalTipForm(Clone)/text"));
                // After two videos the third row's button is shown, while the fourth row's stays
                // hidden.
                Assert.True(rows.GetChild(3).Find("videoBtn").gameObject.activeSelf);
                Assert.False(rows.GetChild(4).Find("videoBtn").gameObject.activeSelf);
            }
        }

        [Fact]
        public void CoinsAndPropsCostTheirPriceAndTooFewPaysNothing()
        {
            using (Game game = Game.AtMainMenu())
            {
                // coin tab: 3000 coins for 45 diamonds, with none
                game.Run("click MainUIForm(Clone)/CoinBtn", "wait 0.5", "click Lists/Coin/Item(Clone)/BuyBtn", "wait 0.5");
                // With no diamonds either of the two failure tips may show; in both cases no coins
                // are given and no diamond use is counted for today.
                Assert.Contains(Game.TextAt("NormalTipForm(Clone)/text"), new[] { "钻石不足，请商店购买", "购买失败！" });
                Assert.Equal(0, GameEntry.Coin.CoinSum);
                Assert.Equal(0, GameEntry.Diamond.TodayUseDiamond);

                // 100 diamonds pay the 45 needed for 3000 coins, leaving 55.
                GameEntry.Diamond.UpdateDiamond(100);
                game.Run("click Lists/Coin/Item(Clone)/BuyBtn", "wait 0.5");
                Assert.Equal(3000, GameEntry.Coin.CoinSum);
                Assert.Equal(55, GameEntry.Diamond.CurDiamond);

                // prop tab: dye for 200 coins (first row), revival for 30 diamonds (last row)
                game.Run("click ShopForm(Clone)/Tabs/Prop", "wait 0.5");
                Transform props = Session.Find("ShopForm(Clone)/Lists/Prop").transform;
                int dye = GameEntry.Props.GetPropNum(PropType.Dye);
                int revival = GameEntry.Props.GetPropNum(PropType.Revival);
                // Dye costs 200 of the 3000 coins, leaving 2800; revival then takes 30 of the 55
                // diamonds, leaving 25.
                game.Tap(props.GetChild(1).Find("BuyBtn"));
                Assert.Equal(2800, GameEntry.Coin.CoinSum);
                Assert.Equal(dye + 1, GameEntry.Props.GetPropNum(PropType.Dye));
                game.Run("click Lists/Prop/Item(Clone)/BuyBtn", "wait 0.5");
                Assert.Equal(25, GameEntry.Diamond.CurDiamond);
                Assert.Equal(revival + 1, GameEntry.Props.GetPropNum(PropType.Revival));

                // 25 diamonds do not pay a second revival
                game.Run("click Lists/Prop/Item(Clone)/BuyBtn", "wait 0.5");
                // The refused purchase shows the not-enough-diamonds tip and changes neither the
                // diamonds nor the revival count.
                Assert.Equal("钻石不足，请商店购买", Game.TextAt("NormalTipForm(Clone)/text"));
                Assert.Equal(25, GameEntry.Diamond.CurDiamond);
                Assert.Equal(revival + 1, GameEntry.Props.GetPropNum(PropType.Revival));
            }
        }
    }
}
