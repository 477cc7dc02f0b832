using System;
using System.Linq;
using DalviRia;
using Host;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RankTests
    {
        // a second start (the first one plays the intro) at the main menu, the sign-in closed
        private static Game AtMainMenu(bool online = true)
        {
            Game first = new Game();
            first.Run("wait 3");
            first.Dispose();
            Game game = new Game(true, online, first.SaveFolder);
            game.Run("wait 3", "click SignInForm(Clone)/CloseBtn", "wait 1");
            return game;
        }

        // other players' bests, sent for their ids through the game's own connector
        private static void Send(Game game, params (string id, int score)[] players)
        {
            foreach ((string id, int score) in players)
            {
                GameEntry.HttpConnector.UpdateUserInfo(id, "Name" + id, score, score / 100, null);
            }
            game.Run("wait 0.1");
        }

        private static JsonData Ranking(Game game, int page, int type = 2)
        {
            string reply = null;
            GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, page, 10, type, (ok, content, error) => reply = ok + " " + (content ?? error));
            game.Run("wait 0.1");
            Assert.StartsWith("True ", reply);
            return JsonMapper.ToObject(reply.Substring(5));
        }

        private static string Text(string path) => Session.Find(path).GetComponent<Text>().text;

        // each row in view: its rank image (the top three) or rank text, then the name
        private static string[] Rows(string list, string nameText = "HeadImgBg/UserNameText") =>
            Session.Find(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(item =>
                (item.Find("RankText").gameObject.activeSelf ? item.Find("RankText").GetComponent<Text>().text : item.Find("RankImg").Cast<Transform>().Single(t => t.gameObject.activeSelf).name)
                + " " + item.Find(nameText).GetComponent<Text>().text).ToArray();

        [Fact]
        public void LeaderboardShowsEachTabTheTopThreeAndOwnRowAndLoadsPagesAsItScrolls()
        {
            using (Game game = AtMainMenu())
            {
                Send(game, Enumerable.Range(1, 14).Select(i => ("p" + i.ToString("00"), i * 1000)).ToArray());
                GameEntry.HttpConnector.UpdateUserInfo(GameEntry.UserInfo.TrueUserId, GameEntry.UserInfo.UserName, 5500, 55, null);
                game.Run("click MainUIForm(Clone)/LeaderBoardBtn", "wait 1");
                Assert.Equal(6, Rows("StoryScrollView").Length);
                game.Run("click UnlimitedBattleRank", "wait 1");
                const string list = "RankForm(Clone)/UnlimitedScrollView";
                Assert.Equal(new[] { "Rank1 Namep14", "Rank2 Namep13", "Rank3 Namep12", "4 Namep11", "5 Namep10", "6 Namep09" }, Rows(list));
                Assert.Equal("10", Text("UnlimitedPlayBgImg/PlayRankText"));
                Assert.Equal(GameEntry.UserInfo.UserName, Text("UnlimitedPlayBgImg/PlayHeadImg/PlayNameText"));
                Assert.Equal("5500", Text("UnlimitedPlayBgImg/PlayScoreNumText"));

                Assert.Contains("请求第2页", game.Run("drag UnlimitedScrollView 0 900", "wait 1"));
                Assert.Equal(new[] { "10 " + GameEntry.UserInfo.UserName, "11 Namep05", "12 Namep04", "13 Namep03", "14 Namep02", "15 Namep01" }, Rows(list));
            }
        }

        [Fact]
        public void SwitchingTabsShowsEachListOnce()
        {
            using (Game game = AtMainMenu())
            {
                Send(game, Enumerable.Range(1, 15).Select(i => ("p" + i.ToString("00"), i)).ToArray());
                game.Run("click MainUIForm(Clone)/LeaderBoardBtn", "wait 1", "click UnlimitedBattleRank", "wait 1", "click ClassicBattleRank", "wait 1");
                game.Run("drag StoryScrollView 0 900", "wait 1");
                Assert.Equal(new[] { "10 Namep10", "11 Namep11", "12 Namep12", "13 Namep13", "14 Namep14", "15 Namep15" }, Rows("RankForm(Clone)/StoryScrollView"));
            }
        }
    }
}
