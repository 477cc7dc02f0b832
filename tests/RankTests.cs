/*
 * Checks the leaderboard, user-info and endless game-over screens against the ranking server the
 * game itself talks to. Send seeds other players' bests through GameEntry.HttpConnector, and
 * Ranking asks the same connector for a page of endless ranks and parses the JSON reply, so a test
 * can compare what a screen shows with what the server holds. Rows flattens a scroll list into
 * "rank name" strings, taking the active rank image's name for the top three and the rank text for
 * the rest. One test restarts with a stored server timestamp to check the daily reset, and the
 * last runs offline to check the no-network states.
 */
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
        // other players' bests, sent for their ids through the game's own connector
        private static void Send(Game game, params (string id, int score)[] players)
        {
            // Each best is sent as the score with score / 100 as the next argument (p14's 14000
            // sends 140) and no callback. The 0.1 s wait lets these requests finish before any
            // ranks are read.
            foreach ((string id, int score) in players)
            {
                GameEntry.HttpConnector.UpdateUserInfo(id, "Name" + id, score, score / 100, null);
            }
            game.Run("wait 0.1");
        }

        // the endless ranks as the server answers the game
        private static JsonData Ranking(Game game, int page)
        {
            string reply = null;
            // The callback stores "True <content>" or "False <error>", and the wait lets it run.
            // The StartsWith check therefore proves the request succeeded, and Substring(5) cuts
            // exactly "True " off before parsing. If the callback never runs, reply stays null and
            // the check fails.
            GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, page, 10, 2, (ok, content, error) => reply = ok + " " + (content ?? error));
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

        /// <summary>
        /// With bests of 1000 to 14000 and the player's 5500, nine players score higher, so the
        /// player's own row shows rank 10. A view holds six rows, and scrolling to the end loads
        /// page 2.
        /// </summary>
        [Fact]
        public void LeaderboardShowsEachTabTheTopThreeAndOwnRowAndLoadsPagesAsItScrolls()
        {
            using (Game game = Game.AtMainMenu())
            {
                Send(game, Enumerable.Range(1, 14).Select(i => ("p" + i.ToString("00"), i * 1000)).ToArray());
                GameEntry.HttpConnector.UpdateUserInfo(GameEntry.UserInfo.TrueUserId, GameEntry.UserInfo.UserName, 5500, 55, null);
                game.Run("click MainUIForm(Clone)/LeaderBoardBtn", "wait 1");
                Assert.Equal(6, Rows("StoryScrollView").Length);
                game.Run("click UnlimitedBattleRank", "wait 1");
                const string list = "RankForm(Clone)/UnlimitedScrollView";
                // Ranks 1 to 3 come from the active child of RankImg, named Rank1 to Rank3; from
                // rank 4 on they come from RankText.
                Assert.Equal(new[] { "Rank1 Namep14", "Rank2 Namep13", "Rank3 Namep12", "4 Namep11", "5 Namep10", "6 Namep09" }, Rows(list));
                Assert.Equal("10", Text("UnlimitedPlayBgImg/PlayRankText"));
                Assert.Equal(GameEntry.UserInfo.UserName, Text("UnlimitedPlayBgImg/PlayHeadImg/PlayNameText"));
                Assert.Equal("5500", Text("UnlimitedPlayBgImg/PlayScoreNumText"));

                Assert.Contains("请求第2页", game.Run("drag UnlimitedScrollView 0 900", "wait 1"));
                // After page 2 loads, the view shows rank 10 onward: the player's own row sits
                // after p06 (6000, rank 9) and before p05 (5000).
                Assert.Equal(new[] { "10 " + GameEntry.UserInfo.UserName, "11 Namep05", "12 Namep04", "13 Namep03", "14 Namep02", "15 Namep01" }, Rows(list));
            }
        }

        [Fact]
        public void SwitchingTabsShowsEachListOnce()
        {
            using (Game game = Game.AtMainMenu())
            {
                Send(game, Enumerable.Range(1, 15).Select(i => ("p" + i.ToString("00"), i)).ToArray());
                game.Run("click MainUIForm(Clone)/LeaderBoardBtn", "wait 1", "click UnlimitedBattleRank", "wait 1", "click ClassicBattleRank", "wait 1");
                game.Run("drag StoryScrollView 0 900", "wait 1");
                Assert.Equal(new[] { "10 Namep10", "11 Namep11", "12 Namep12", "13 Namep13", "14 Namep14", "15 Namep15" }, Rows("RankForm(Clone)/StoryScrollView"));

                // closed on the endless tab and opened again on the story list: a tap on the endless tab shows the endless list
                game.Run("click UnlimitedBattleRank", "wait 1", "click RankForm(Clone)/CloseBtn", "wait 0.5", "click MainUIForm(Clone)/LeaderBoardBtn", "wait 1", "click UnlimitedBattleRank", "wait 1");
                // The form reopens on the story list. A tap on the endless tab must show the
                // endless list from its top, each name once and no story rows.
                Assert.Equal(new[] { "Rank1 Namep15", "Rank2 Namep14", "Rank3 Namep13", "4 Namep12", "5 Namep11", "6 Namep10" }, Rows("RankForm(Clone)/UnlimitedScrollView"));
            }
        }
        [Fact]
        public void UserInfoShowsTheUserAndANewNameReachesTheServer()
        {
            using (Game game = Game.AtMainMenu())
            {
                GameEntry.Props.BuyProp(PropType.Dye, 2);
                game.Run("click MainUIForm(Clone)/HeadBtn", "wait 1", "click PropToggle", "wait 0.2");
                Assert.Equal("ID:" + GameEntry.UserInfo.ShowUserId, Text("UserInfoForm(Clone)/IDText"));
                Assert.Equal("称号;乡村卫士", Text("UserInfoForm(Clone)/TitleText"));
                Assert.Equal("已拥有:2", Text("PropsInfo/Dye/PropNum"));
                Assert.Equal("已拥有:0", Text("PropsInfo/Revival/PropNum"));

                // Typing and then closing the change-name form saves the name without any confirm
                // button.
                game.Run("click ChangeNameBtn", "wait 1", "type NameInputField Alpha Beta", "click ChangeNameForm(Clone)/CloseBtn", "wait 1");
                Assert.Equal("昵称:Alpha Beta", Text("UserInfoForm(Clone)/NameText"));
                // Index 1 of the player's server userInfo holds the name last sent.
                Assert.Equal("Alpha Beta", (string)Ranking(game, 1)["data"]["userInfo"][1]);
                // closed with the field empty: the name stays
                game.Run("click ChangeNameBtn", "wait 1", "click ChangeNameForm(Clone)/CloseBtn", "wait 1");
                Assert.Equal("Alpha Beta", GameEntry.UserInfo.UserName);
                Assert.Equal("昵称:Alpha Beta", Text("UserInfoForm(Clone)/NameText"));

                game.Run("click RandomNameBtn", "wait 0.2");
                Assert.NotEqual("Alpha Beta", GameEntry.UserInfo.UserName);
                Assert.Equal("昵称:" + GameEntry.UserInfo.UserName, Text("UserInfoForm(Clone)/NameText"));
            }
        }

        /// <summary>
        /// p1 to p3 hold bests far above this run and p4 holds 1, so any endless best above 1 ranks
        /// the player fourth, between p3 and p4. Key A scores during the run so that the best
        /// rises.
        /// </summary>
        [Fact]
        public void EndlessEndSendsTheNewBestAndGameOverShowsTheRanksAndThePlayersPlace()
        {
            using (Game game = Game.AtMainMenu())
            {
                Send(game, ("p1", 3000000), ("p2", 2000000), ("p3", 1000000), ("p4", 1));
                game.Run("click MainUIForm(Clone)/EndlessModeBtn", "wait 6", "key A", "wait 1");
                int best = GameEntry.Score.EndlessHighestScore;
                Assert.True(best > 1);
                // what the chain sends when it reaches the end of the track
                GameEntry.SimpleEvent.SendMsg("Fail");
                game.Run("wait 5", "click RevivalForm(Clone)/CloseBtn", "wait 1");
                string name = GameEntry.UserInfo.UserName;
                // The game-over rows keep the name at UserNameText directly, not under HeadImgBg.
                // Index 3 of the player's server userInfo holds the best sent at the end of the
                // run.
                Assert.Equal(new[] { "Rank1 Namep1", "Rank2 Namep2", "Rank3 Namep3", "4 " + name, "5 Namep4" }, Rows("EndlessNode/RankScrollView", "UserNameText"));
                Assert.Equal("4", Text("GameOverForm(Clone)/PlayerRankText"));
                Assert.False(Session.Find("EndlessNode/RankScrollView").transform.parent.Find("NotNetworkImg").gameObject.activeSelf);
                Assert.Equal(best, (int)Ranking(game, 1)["data"]["userInfo"][3]);
            }
        }

        [Fact]
        public void StartAsksTheServerTimeAndANewDayClearsTheEndlessBest()
        {
            Game game = new Game();
            // Each Restart reassigns game, so finally disposes whichever instance is current.
            try
            {
                game.Run("wait 3");
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                Assert.InRange(GameEntry.HttpConnector.SeverTimeStamp, now - 60000, now);
                Assert.InRange(GameEntry.HttpConnector.SurplusTimeRefresh, 1, Day);
                // today's noon in the zone where the client counts its days (UTC+8)
                long noon = (now + Zone) / Day * Day - Zone + Day / 2;
                // (now + Zone) / Day * Day floors to midnight on the UTC+8 calendar, still shifted
                // by 8 h. Subtracting Zone turns it back into a UTC instant, and adding half a day
                // gives noon. Example: now + Zone = 2.5 days floors to 2 days, giving 2 days − 8 h
                // + 12 h = 2 days + 4 h UTC, which is 12:00 in UTC+8. SetFloat rounds this value
                // by a minute or two, so noon stays on the same day.
                GameEntry.Setting.SetFloat(SettingKey.SeverTimeStamp, noon);
                GameEntry.Score.EndlessHighestScore = 500;
                game = game.Restart();
                game.Run("wait 1");
                Assert.Equal(500, GameEntry.Score.EndlessHighestScore);
                GameEntry.Setting.SetFloat(SettingKey.SeverTimeStamp, noon - Day);
                // A stored time one day earlier makes the start count a new day and clear the best
                // to 0.
                game = game.Restart();
                game.Run("wait 1");
                Assert.Equal(0, GameEntry.Score.EndlessHighestScore);
            }
            finally
            {
                game.Dispose();
            }
        }

        /// <summary>
        /// Milliseconds in one day and in the 8-hour offset of UTC+8. Both products fit in int
        /// before they widen to long.
        /// </summary>
        private const long Day = 24 * 3600 * 1000, Zone = 8 * 3600 * 1000;

        [Fact]
        public void OfflineTheLeaderboardAndGameOverShowTheirNoNetworkState()
        {
            using (Game game = Game.AtMainMenu(online: false))
            {
                Assert.Contains("Check version failure.", game.Log);
                string log = game.Run("click MainUIForm(Clone)/LeaderBoardBtn", "wait 1", "click UnlimitedBattleRank", "wait 1");
                Assert.Contains("Cannot connect to destination host", log);
                // The failed requests must be handled: no log line may name an exception, and the
                // endless list stays empty.
                Assert.DoesNotContain("Exception", log);
                Assert.Empty(Rows("RankForm(Clone)/UnlimitedScrollView"));

                game.Run("click RankForm(Clone)/CloseBtn", "wait 1", "click MainUIForm(Clone)/EndlessModeBtn", "wait 6");
                GameEntry.SimpleEvent.SendMsg("Fail");
                log = game.Run("wait 5", "click RevivalForm(Clone)/CloseBtn", "wait 1");
                Assert.True(Session.Find("EndlessNode/NotNetworkImg").activeSelf);
                // The log names neither GameOverForm.cs nor EndlessGame.cs, as a stack trace from
                // either would.
                Assert.DoesNotContain("GameOverForm.cs", log);
                Assert.DoesNotContain("EndlessGame.cs", log);
            }
        }
    }
}
