/*
 * Pins down the ball rules by playing real levels and acting on the running BallManager directly.
 * Each test builds a Game and starts a chapter level with Play. It then either drives input (Fire,
 * keys, touches) or edits the chain itself, changing colours, types, links and track positions.
 * Finally it checks what the manager, LevelDate, GameDate and the score and prop components
 * report. Show and Fired make standalone balls and fired pills through the entity system, so a
 * virus's kill rule can be asked without a track. Many checks wait with WaitFor or Run("wait")
 * because the effects play out over frames.
 */
using System.Linq;
using DalviRia;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rules the game's jobs rest on: where a pill goes in, what a run is, what kills each virus, combos and fever, win and loss, score, revival.
    public class RulesTests
    {
        /// <summary>
        /// Read on each access, so it always gives the manager of the level currently running, also
        /// after a restart.
        /// </summary>
        private static BallManager Balls => GameBulletinBord.BallManager;

        // a ball of that kind off the track, shown as the game shows it
        private static T Show<T>(BallType type, BallColor colour = BallColor.red) where T : Ball
        {
            int id = GameEntry.Entity.GenerateSerialId();
            // The last argument is true only when T is Pills, so pills and viruses get data of
            // their own kind.
            BallDate date = new BallDate(id, type, colour, 0, false, typeof(T) == typeof(Pills));
            // Every non-pill takes the normal virus asset in that colour; the type reaches only
            // the data, not the asset.
            string asset = typeof(T) == typeof(Pills) ? AssetUtility.GetPillAsset("pill") : AssetUtility.GetJsAsset(BallType.normal, colour);
            // ShowEntitySynchronous returns the entity at once, so its Logic can be cast to T and
            // used in the same frame.
            return (T)GameEntry.Entity.ShowEntitySynchronous(id, typeof(T), asset, colour.ToString(), date).Logic;
        }

        /// <summary>
        /// A red pill of the given type with FireBall logic, so a virus can be asked how it takes a
        /// fired pill.
        /// </summary>
        private static FireBall Fired(BallType type)
        {
            int id = GameEntry.Entity.GenerateSerialId();
            BallDate date = new BallDate(id, type, BallColor.red, 0);
            return (FireBall)GameEntry.Entity.ShowEntitySynchronous(id, typeof(FireBall), AssetUtility.GetPillAsset("pill"), "FireBall", date).Logic;
        }

        [Fact]
        public void PillGoesInBeforeABallItHitsFromBehindAndAfterOneItHitsFromAhead()
        {
            using (Game game = new Game())
            {
                game.Play(1, 1);
                game.WaitFor(() => LevelDate.IsProductFinish(), 15);
                game.Run("wait 1");
                foreach (bool behind in new[] { true, false })
                {
                    Ball segment = Balls.BallMoveCtrl[0].SnakeSegment[0];
                    // The segment's first ball is its rearmost (its Pre sits at a lower process)
                    // and Tail is its foremost, so each aim falls 0.6 outside one end.
                    Ball end = behind ? segment : segment.Tail;
                    Game.Pill().BallDate.ChangeBallColor(BallColor.green);
                    float process = end.process + (behind ? -0.6f : 0.6f);
                    // leading the chain by what it moves while the pill flies
                    Vector3 at = GameEntry.Map.GetCurrLevelPoint(process, 0);
                    // The aim adds 0.9 × the point's distance from the origin / 40 to the process,
                    // so the shot lands where the chain will be.
                    game.Fire(GameEntry.Map.GetCurrLevelPoint(process + 0.9f * at.magnitude / 40, 0));
                    game.Run("wait 0.5");
                    Ball pill = behind ? end.Pre : end.Next;
                    Assert.IsType<Pills>(pill);
                    Assert.Equal(BallColor.green, pill.BallDate.BallColor);
                    // The pill must join exactly MinDistance from the ball it hit, on the side it
                    // came from, to 3 decimals.
                    Assert.Equal(GameDate.MinDistance, behind ? end.process - pill.process : pill.process - end.process, 3);
                }
                // The pill from the behind shot is still the segment's first ball after the ahead
                // shot.
                Assert.IsType<Pills>(Balls.BallMoveCtrl[0].SnakeSegment[0]);
            }
        }

        [Fact]
        public void RunsCountNeighboursOfAColourAndACapsuleBridgesItsTwoColours()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                game.Run("wait 3");
                Ball[] chain = new Ball[5];
                chain[0] = Balls.BallMoveCtrl[0].SnakeSegment[0].Next;
                for (int i = 1; i < 5; i++)
                {
                    chain[i] = chain[i - 1].Next;
                }
                // TheSameColorQueue returns the run's length and its two end balls. The white ball
                // before and the purple ball after bound the run to these five.
                BallColor[] colours = { BallColor.red, BallColor.red, BallColor.red, BallColor.blue, BallColor.green };
                for (int i = 0; i < 5; i++)
                {
                    chain[i].BallDate.ChangeBallColor(colours[i]);
                }
                chain[0].Pre.BallDate.ChangeBallColor(BallColor.white);
                chain[4].Next.BallDate.ChangeBallColor(BallColor.purple);

                // red red red blue green
                Assert.Equal(3, chain[1].TheSameColorQueue(out Ball head, out Ball tail));
                // Counting from the middle red finds the run from chain[0] to chain[2], while the
                // lone blue counts 1.
                Assert.Same(chain[0], head);
                Assert.Same(chain[2], tail);
                Assert.Equal(1, chain[3].TheSameColorQueue(out head, out tail));

                // red red [red|blue] blue green: the capsule joins both sides
                chain[2].BallDate.ChangeBallType(BallType.pillDoubleColor);
                // As a red|blue capsule, chain[2] matches the reds on its left and the blue on its
                // right, so the run has 4 balls from either side, from chain[0] to chain[3].
                chain[2].BallDate.SetDoubleColor(BallColor.red, BallColor.blue);
                Assert.Equal(4, chain[0].TheSameColorQueue(out head, out tail));
                Assert.Same(chain[0], head);
                Assert.Same(chain[3], tail);
                Assert.Equal(4, chain[3].TheSameColorQueue(out head, out tail));

                // red red [yellow|green] blue green: a capsule of neither colour breaks the run
                chain[2].BallDate.SetDoubleColor(BallColor.yellow, BallColor.green);
                // With yellow|green and yellow as its colour, the capsule matches neither
                // neighbour. The reds then count 2 ending at chain[1], and the blue counts 1
                // again.
                chain[2].BallDate.ChangeBallColor(BallColor.yellow);
                Assert.Equal(2, chain[0].TheSameColorQueue(out head, out tail));
                Assert.Same(chain[1], tail);
                Assert.Equal(1, chain[3].TheSameColorQueue(out head, out tail));
            }
        }

        [Fact]
        public void AVirusMadeInAGivenColourIsOfThatColourAndCountedUnderIt()
        {
            using (Game game = new Game())
            {
                // level 1 has blue, red and yellow viruses only
                game.Play(1, 1);
                // Green is outside level 1's colours, so finding it in GetExistColor shows the
                // count comes from the new ball. Hiding the ball removes it again.
                Ball ball = Balls.BallProductCtrl.CreateBall(0, BallColor.green);
                Assert.Equal(BallColor.green, ball.BallDate.BallColor);
                Assert.Contains(BallColor.green, Balls.GetExistColor());
                Balls.HideBall(ball);
                Assert.DoesNotContain(BallColor.green, Balls.GetExistColor());
            }
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click EndlessModeBtn");
                // Balls stays null until the endless level has built its manager, hence the ?.
                // inside the wait.
                Assert.True(game.WaitFor(() => Balls?.GameState == GameState.runningTime, 15));
                Ball ball = Balls.BallProductCtrl.CreateEndLessBall(0, BallColor.green);
                Assert.Equal(BallColor.green, ball.BallDate.BallColor);
                Balls.HideBall(ball);
                Assert.DoesNotContain(BallColor.green, Balls.GetExistColor());
            }
        }

        [Fact]
        public void EachVirusKindTakesItsOwnHitsToDie()
        {
            using (Game game = new Game())
            {
                game.Play(1, 3);
                Pills normalPill = Show<Pills>(BallType.normal);
                Pills strongPill = Show<Pills>(BallType.pillStrong);

                // a cover takes the first hit
                Normal normal = Show<Normal>(BallType.normal);
                Assert.True(normal.IsCanEliminate(normalPill));
                // With the cover on, the first hit answers false and the second true, so the cover
                // takes exactly one hit.
                normal.SetCoverActive(true);
                Assert.False(normal.IsCanEliminate(normalPill));
                Assert.True(normal.IsCanEliminate(normalPill));

                // a stronger virus: two runs, or one with a strong pill, or a fired special, same or single pill
                Stronger stronger = Show<Stronger>(BallType.virusStonger);
                // A stronger virus answers false to its first normal run and true to the second.
                // Each later check shows a fresh one so that earlier hits don't carry over.
                Assert.False(stronger.IsCanEliminate(normalPill));
                Assert.True(stronger.IsCanEliminate(normalPill));
                Assert.True(Show<Stronger>(BallType.virusStonger).IsCanEliminate(strongPill));
                // A fired double-colour capsule doesn't kill a stronger virus, while a fired same
                // pill does.
                Assert.False(Show<Stronger>(BallType.virusStonger).IsCanEliminate(Fired(BallType.pillDoubleColor)));
                Assert.True(Show<Stronger>(BallType.virusStonger).IsCanEliminate(Fired(BallType.pillSame)));

                // a variation: never by a run; a fired special or single pill, not a same-colour one
                Variation variation = Show<Variation>(BallType.virusVariation);
                // Even two runs with a strong pill leave a variation alive, which shows its kills
                // come only from fired pills.
                Assert.False(variation.IsCanEliminate(strongPill));
                Assert.False(variation.IsCanEliminate(strongPill));
                Assert.False(variation.IsCanEliminate(Fired(BallType.pillSame)));
                Assert.True(variation.IsCanEliminate(Fired(BallType.pillSpecial)));
                Assert.True(variation.IsCanEliminate(Fired(BallType.pillSingle)));

                // the boss: 30 health; a run 1, with a strong pill 2; fired special 3, same 1, single 0; all five letters 10
                VirusBoss boss = Balls.GetAllBall().OfType<VirusBoss>().Single();
                // Level 1 3 has exactly one VirusBoss. From 30 health: a normal run leaves 29, a
                // strong run 27, then fired special (3), same (1) and single (0) leave 23.
                Assert.False(boss.IsCanEliminate(normalPill));
                Assert.Equal(29, boss.CurrHeath);
                Assert.False(boss.IsCanEliminate(strongPill));
                Assert.Equal(27, boss.CurrHeath);
                Assert.False(boss.IsCanEliminate(Fired(BallType.pillSpecial)));
                Assert.False(boss.IsCanEliminate(Fired(BallType.pillSame)));
                Assert.False(boss.IsCanEliminate(Fired(BallType.pillSingle)));
                Assert.Equal(23, boss.CurrHeath);
                // The full-screen kill takes 10, leaving 13, but the boss stays in play.
                Balls.FullScreenKill();
                Assert.Equal(13, boss.CurrHeath);
                Assert.Contains(boss, Balls.GetAllBall());
                // Six strong runs take 12 and leave 1, so the last normal run takes the boss to 0
                // and the answer turns true.
                for (int i = 0; i < 6; i++)
                {
                    Assert.False(boss.IsCanEliminate(strongPill));
                }
                Assert.True(boss.IsCanEliminate(normalPill));
            }
        }

        [Fact]
        public void CombosOfTwoMakeABreakVirusOfThreeAFeverLetterAndFiveLettersClearTheScreen()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                game.WaitFor(() => LevelDate.IsProductFinish(), 15);
                // Two StartCombo calls raise road 0's count to 2. The ComboEnd message resets it
                // to 0 and turns exactly one ball into a break virus, which carries a Cube child.
                Balls.StartCombo(0);
                Balls.StartCombo(0);
                Assert.Equal(2, Balls.GetComboCount(0));
                GameEntry.SimpleEvent.SendMsg("ComboEnd");
                game.Run("wait 0.1");
                Assert.Equal(0, Balls.GetComboCount(0));
                Ball broken = Assert.Single(Balls.GetAllBall(), b => b.BallDate.IsChange);
                Assert.NotNull(broken.GetComponentInChildren<Cube>());

                // killed, a break virus stops the chain, sends it back or slows it for a while
                BallType type = broken.BallDate.BallType;
                // Marking the ball and calling CheckEliminate kills it as a run would; the 0.6 s
                // wait lets the break take hold.
                broken.IsNextDelete = true;
                Balls.CheckEliminate(0, true);
                game.Run("wait 0.6");
                BallMoveCtrl road = Balls.BallMoveCtrl[0];
                Assert.True(Balls.ComboCtrl[0].IsBreaking);
                // The expected speed depends on which break kind was drawn: 0 for stop, 2.7 for
                // back and 0.45 otherwise. Only back turns MoveState to −1.
                Assert.Equal(type == BallType.virusStop ? 0 : type == BallType.virusBack ? 2.7f : 0.45f, road.MoveSpeed, 3);
                Assert.Equal(type == BallType.virusBack ? -1 : 1, road.MoveState);
                // The break ends within 4 s, and the road returns to the normal speed and forward
                // direction.
                Assert.True(game.WaitFor(() => !Balls.ComboCtrl[0].IsBreaking, 4));
                Assert.Equal(GameDate.MoveSpeed, road.MoveSpeed);
                Assert.Equal(1, road.MoveState);

                // a third combo turns the pill special; its end puts a fever letter on a virus
                for (int i = 0; i < 3; i++)
                {
                    // ComboEnd reset the count, so these three calls reach combo 3, which makes
                    // the ready pill special.
                    Balls.StartCombo(0);
                }
                Assert.Equal(BallType.pillSpecial, Game.Pill().BallDate.BallType);
                GameEntry.SimpleEvent.SendMsg("ComboEnd");
                game.Run("wait 0.1");
                // ComboEnd after combo 3 leaves exactly one lettered ball and sets
                // LevelDate.IsHaveLetter.
                Ball letter = Assert.Single(Balls.GetAllBall(), b => b.BallDate.IsLetter);
                Assert.True(LevelDate.IsHaveLetter);

                // the fifth letter killed flies to the bar, and all five clear the screen
                GameDate.FeverSum = 4;
                // With FeverSum at 4, this letter is the fifth. The snapshot lets the wait check
                // that every ball present before the kill is gone.
                Ball[] before = Balls.GetAllBall().ToArray();
                letter.IsNextDelete = true;
                Balls.CheckEliminate(0, true);
                Assert.True(game.WaitFor(() => !before.Any(Balls.GetAllBall().Contains), 5));
                // The clear resets both the fever count and the letter flag.
                Assert.Equal(0, GameDate.FeverSum);
                Assert.False(LevelDate.IsHaveLetter);
            }
        }

        [Fact]
        public void ABallAloneInItsPartLeavesAtTheStartWhenTheChainIsSentBack()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                game.Run("wait 1");
                BallMoveCtrl road = Balls.BallMoveCtrl[0];
                // the chain's first ball on its own, the rest two units ahead of it
                Ball first = road.SnakeSegment[0];
                Ball rest = first.Next;
                // Unlinking both sides and inserting the rest as segment 1 makes two segments, and
                // adding 2 to the process of every following ball opens the gap.
                first.SetNext(null);
                rest.SetPre(null);
                road.SnakeSegment.Insert(1, rest);
                for (Ball ball = rest; ball != null; ball = ball.Next)
                {
                    ball.process += 2;
                }
                // sent back at three times the speed: the lone ball leaves before the rest comes near it
                Balls.BreakingBall(0, BreakBallType.Back);
                // Within 0.4 s the lone ball is gone from the manager and from the segment list,
                // and the rest becomes segment 0.
                Assert.True(game.WaitFor(() => !Balls.GetAllBall().Contains(first), 0.4f));
                Assert.DoesNotContain(first, road.SnakeSegment);
                Assert.Same(rest, road.SnakeSegment[0]);
            }
        }

        [Fact]
        public void WinNeedsTheQuotaKilledAndNoBallLeftLossNeedsTheChainAtTheEnd()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                // all killed before the quota is made: the chain comes on
                Balls.FullScreenKill();
                game.Run("wait 1");
                // After the full kill, the count is still below the level's quota, so the state
                // stays running and new balls keep coming.
                Assert.True(LevelDate.EliminateCount < LevelDate.CustomValue);
                Assert.Equal(GameState.runningTime, Balls.GameState);
                Assert.NotEmpty(Balls.GetAllBall());

                // the tail just short of the end, then at it
                Ball tail = Balls.BallMoveCtrl[0].SnakeSegment.Last().Tail;
                float length = GameEntry.Map.GetCurrLevelLength(0);
                // 0.5 short of the track's length the game still runs. At the length itself the
                // state turns to fail, and the revival form opens within 6 s.
                tail.process = length - 0.5f;
                game.Run("wait 0.1");
                Assert.Equal(GameState.runningTime, Balls.GameState);
                tail.process = length;
                game.Run("wait 0.1");
                Assert.Equal(GameState.fail, Balls.GameState);
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("RevivalForm"), 6));
            }
        }

        [Fact]
        public void ChaptersLastLevelGivesItsRewardAndGoesBackToTheMap()
        {
            using (Game game = new Game())
            {
                game.Play(1, 3);
                game.WaitFor(() => LevelDate.IsProductFinish(), 15);
                int coins = GameEntry.Coin.CoinSum;
                // three times the five letters: the boss loses 10 each time
                game.Run("key A", "wait 0.5", "key A", "wait 0.5", "key A", "wait 6");
                // Three presses of A, each worth five letters and 10 off the boss, finish level 1
                // 3, the chapter's last; its pass form has no next-level button.
                Assert.Contains("PassLevelForm", game.Run("forms"));
                string form = game.Run("show PassLevelForm(Clone)");
                Assert.DoesNotContain("NextLevelBtn", form);
                // At least 100 coins are added as the chapter reward.
                Assert.True(GameEntry.Coin.CoinSum >= coins + 100);
                // Progress moves to 2 both in memory and in the saved setting, and the total score
                // is back to 0.
                Assert.Equal(2, GameEntry.Level.Process);
                Assert.Equal(2, GameEntry.Setting.GetInt(SettingKey.Process));
                Assert.Equal(0, GameEntry.Score.TotalScore);

                // The main menu button on the pass form leads to the chapter map.
                game.Run("click MainMenuBtn", "wait 2");
                Assert.Contains("MapUIForm", game.Run("forms"));
            }
        }

        [Fact]
        public void ScoreIsEachKillsWorthPlusTwoToTheComboTimesAHundredAndIsKept()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                Ball[] killed = { Show<Normal>(BallType.normal), Show<Stronger>(BallType.virusStonger), Show<Variation>(BallType.virusVariation), Show<Pills>(BallType.normal) };
                killed[2].BallDate.ChangeBallType(BallType.virusVariation);
                GameEntry.Score.AddScore(killed.ToList());
                GameEntry.Score.AddComboScore(3);
                // The four kills give 100 + 500 + 1000 = 1600, and a combo of 3 adds 2^3 × 100 =
                // 800, for 2400.
                Assert.Equal(100 + 500 + 1000 + 800, LevelDate.CurrScore);
                GameEntry.Score.AddComboScore(2);
                // A combo of 2 adds nothing, so the score stays 2400.
                Assert.Equal(2400, LevelDate.CurrScore);
                Assert.Equal(2400, GameEntry.Score.TotalScore);
                // HightestScoreChange(1) saves the best with process 1, and the restart below
                // checks that the total and the best were both kept.
                GameEntry.Score.HightestScoreChange(1);

                Game again = game.Restart();
                using (again)
                {
                    again.Run("wait 1");
                    Assert.Equal(2400, GameEntry.Score.TotalScore);
                    Assert.Equal(2400, GameEntry.Score.HightestScore.score);
                    Assert.Equal(1, GameEntry.Score.HightestScore.process);
                }
            }
        }

        [Fact]
        public void RevivalCardOrVideoRestartsTheLevelNoCardOpensTheShopAndStopsTheCount()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                // Putting the tail at the track's length triggers the loss and the revival form.
                Balls.BallMoveCtrl[0].SnakeSegment.Last().Tail.process = GameEntry.Map.GetCurrLevelLength(0);
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("RevivalForm"), 6));

                // no card: the shop, and the count waits for it to close
                game.Run("wait 2", "click GoldRevivalBtn", "wait 0.5");
                Assert.Contains("ShopForm", game.Run("forms"));
                // The countdown is read before and after 3 s with the shop open; equal readings
                // show that it paused.
                string count = game.Run("show CountdownText");
                game.Run("wait 3");
                Assert.Equal(count, game.Run("show CountdownText"));
                // The Continue message resumes the countdown, which changes within 1.1 s.
                GameEntry.SimpleEvent.SendMsg("Continue", false);
                game.Run("wait 1.1");
                Assert.NotEqual(count, game.Run("show CountdownText"));

                // the video: the level starts over
                game.Run("click AdsRevivalBtn");
                Assert.True(game.WaitFor(() => !game.Run("forms").Contains("RevivalForm"), 3));
                Assert.True(game.WaitFor(() => Balls.GameState == GameState.runningTime, 8));
                // EliminateCount back at 0 shows the level started over instead of resuming.
                Assert.Equal(0, LevelDate.EliminateCount);

                // a card: spent, and the level starts over
                GameEntry.Props.BuyProp(PropType.Revival, 1);
                Balls.BallMoveCtrl[0].SnakeSegment.Last().Tail.process = GameEntry.Map.GetCurrLevelLength(0);
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("RevivalForm"), 6));
                game.Run("click GoldRevivalBtn");
                Assert.True(game.WaitFor(() => !game.Run("forms").Contains("RevivalForm"), 3));
                // The one card bought is spent by the revival.
                Assert.Equal(0, GameEntry.Props.GetPropNum(PropType.Revival));
                Assert.True(game.WaitFor(() => Balls.GameState == GameState.runningTime, 8));
            }
        }

        [Fact]
        public void ACapsuleChargedToHalfAgainWithANextPillOfItsColourBecomesAStrongPill()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                // a finger held to half charge and lifted on the battery keeps its capsule
                game.Run("down 540 1400", "wait 3.5", "down 540 960", "up 540 960", "wait 0.5");
                // Game.Pill() is the pill ready to fire and Game.Pill(true) is the next one; the
                // next one is given the capsule's colour.
                BallDate capsule = Game.Pill().BallDate;
                Assert.Equal(BallType.pillDoubleColor, capsule.BallType);
                Game.Pill(true).BallDate.ChangeBallColor(capsule.BallColor);
                game.Run("down 540 1400", "wait 3.5");
                // After a second hold, the ready pill is strong and carries new data, not the
                // capsule's.
                Assert.Equal(BallType.pillStrong, Game.Pill().BallDate.BallType);
                Assert.NotSame(capsule, Game.Pill().BallDate);
            }
        }
    }
}
