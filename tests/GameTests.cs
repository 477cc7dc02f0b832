/*
 * Plays whole features of the game end to end: first launch and guide, dialogues, chain movement
 * and slowdown, aiming and firing, matches and scoring, the charge bar, bosses, winning, losing,
 * props, chests, pause, endless mode and the test panel. Most tests start a level with Game.Play,
 * which returns once the chain runs and a battery exists. Checks either search the text that the
 * "forms" and "show" commands log, or read the game's static state in GameBulletinBord, LevelDate,
 * GameDate and GameEntry. The "key A" command is used to clear the screen. Several tests set
 * Time.timeScale to 4 so that long stretches pass in fewer real frames.
 */
using System.Linq;
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // One test a job of the game itself, played through the host's commands.
    public class GameTests
    {
        /// <summary>
        /// A getter, so each use reads the current level's manager rather than one captured
        /// earlier.
        /// </summary>
        private static BallManager Balls => GameBulletinBord.BallManager;

        /// <summary>
        /// Clicks through one line every 0.3 s until the form list no longer names DialogueForm. It
        /// returns at once when no dialogue is open, and it has no step limit.
        /// </summary>
        private static void ReadDialogue(Game game)
        {
            while (game.Run("forms").Contains("DialogueForm"))
            {
                game.Run("click NestBtn", "wait 0.3");
            }
        }

        [Fact]
        public void FirstPlayLoadsLevelOneThenRunsItsDialogueAndTheGuide()
        {
            using (Game game = new Game())
            {
                // Nine seconds of a fresh save's first launch; consent was already given by the
                // Game constructor.
                game.Run("wait 9");
                ReadDialogue(game);
                // Called a second time in case another dialogue opens after the first call saw
                // none.
                ReadDialogue(game);
                game.Run("click MapUIForm(Clone)/VirusBtnPa/V1");
                // Waits up to 15 s for the level's opening dialogue. By then the level's forms
                // must be listed and LoadForm deactivated.
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("DialogueForm"), 15));
                string forms = game.Run("forms");
                Assert.All(new[] { "GameMainHall", "GamePropForm", "FireForm" }, f => Assert.Contains(f, forms));
                Assert.False(Session.Find("UI Form Instances").transform.Find("LoadForm").gameObject.activeSelf);
                Assert.Contains("Level1", game.Run("show Level_101"));
                Assert.Contains("battery(Clone)", game.Run("show"));
                Assert.Contains("救命", game.Run("show DialogueForm(Clone)"));

                // the guide: a first shot at the marked viruses, a second, then the nurse's last words
                ReadDialogue(game);
                Assert.Contains("GuideForm", game.Run("forms"));
                // The first guided shot at the marked spot must start the next guide step within 3
                // s and eliminate at least three.
                game.Fire(GameEntry.Guide.TargetPos);
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("GuideForm"), 3));
                Assert.True(LevelDate.EliminateCount >= 3);
                game.Fire(GameEntry.Guide.TargetPos);
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("DialogueForm"), 3));
                // The second shot leads to the closing dialogue and stores the finished-guide flag
                // in settings. After that dialogue, the chain runs.
                Assert.True(GameEntry.Setting.GetBool(SettingKey.IsFinishGuide));
                ReadDialogue(game);
                Assert.Equal(GameState.runningTime, Balls.GameState);
            }
        }

        [Fact]
        public void AfterTheClosingWordsALevelsConversationNamesItsSpeakersAndShowsEveryLine()
        {
            using (Game game = Game.AtMainMenu())
            {
                // every chapter passed: the map plays the narrator's closing words, which name no speaker
                GameEntry.Level.SetCurrProcess(7);
                // Half a second after classic mode is chosen, the closing dialogue is already
                // showing.
                game.Run("click MainUIForm(Clone)/ClassicModeBtn", "wait 0.5");
                Assert.Contains("所有的病毒都被消灭了。", game.Run("show DialogueForm(Clone)"));
                Assert.DoesNotContain("SpeakerText", game.Run("show DialogueForm(Clone)"));
                ReadDialogue(game);

                // level 1's conversation, where the citizen has two lines more than the nurse
                string row = "\t3\tlevel 1\tFalse\tFalse\tFalse\tTrue\tNPC\t市民\tNurse\t护士\t3\tA1\tB1\tA2\t0\tA3";
                // Data row 3 is replaced in place by parsing a tab-separated row; its first field
                // is empty because of the leading tab. Per the expected "A1B1A2A3", the 0 field
                // between A2 and A3 produces no line.
                GameEntry.DataTable.GetDataTable<DRDialogue>().GetDataRow(3).ParseDataRow(new GameFramework.GameFrameworkSegment<string>(row, 0, row.Length));
                GameEntry.Setting.SetBool(SettingKey.IsFinishGuide, true);
                GameEntry.Level.CurLevel = 1;
                ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).StartGame();
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("DialogueForm"), 15));
                string shown = "";
                while (game.Run("forms").Contains("DialogueForm"))
                {
                    string form = game.Run("show DialogueForm(Clone)");
                    Assert.Contains("SpeakerText", form);
                    // Keeps the two characters after the opening quote of DialogueText, which is
                    // the whole line here. The lines are joined in the order they are shown.
                    shown += form.Split("DialogueText \"")[1][0..2];
                    game.Run("click NestBtn", "wait 0.3");
                }
                Assert.Equal("A1B1A2A3", shown);
            }
        }

        [Fact]
        public void ChainComesOutPushesOnSlowsNearTheEndAndRaisesTheAlarm()
        {
            using (Game game = new Game())
            {
                // Level 1-2 with the chain running.
                game.Play(1, 2);
                BallMoveCtrl road = Balls.BallMoveCtrl[0];
                Ball tail = road.SnakeSegment[0].Tail;
                float process = tail.process;
                game.Run("wait 1");
                // In one second the tail's progress grows by 0.8 to 1, which is the chain's normal
                // speed.
                Assert.InRange(tail.process - process, 0.8f, 1f);
                Assert.True(Balls.GetAllBall().Count > 10);

                // four times the clock: the tail reaches 70% of the track, the chain slows; at 90% the alarm flickers
                Time.timeScale = 4;
                // A MoveSpeed below GameDate.MoveSpeed marks the slowdown. At that moment the
                // tail's share of the track must already be at least ReduceArea.
                Assert.True(game.WaitFor(() => road.MoveSpeed < GameDate.MoveSpeed, 20));
                Assert.True(tail.ProcessRatio() >= LevelDate.ReduceArea);
                Assert.True(game.WaitFor(() => road.IsArriveDanger, 10));
                Assert.True(tail.ProcessRatio() >= LevelDate.DangerArea);
                // The "remain" text must appear in the hall within 1 s of the danger flag.
                Assert.True(game.WaitFor(() => game.Run("show GameMainHall(Clone)").Contains("remain"), 1));
            }
        }

        [Fact]
        public void ARoadSlowsNearItsEndWhileTheOtherRoadIsHeldByABreakVirus()
        {
            using (Game game = new Game())
            {
                // level 3-2 has two tracks
                game.Play(3, 2);
                // The result of this wait is not checked; it only gives production up to 30 s to
                // finish.
                game.WaitFor(() => LevelDate.IsProductFinish(), 30);
                game.Run("wait 1");
                BallMoveCtrl second = Balls.BallMoveCtrl[1];
                Assert.Single(second.SnakeSegment);
                // the first road stopped by a break virus, the second's chain at 75% of its track
                Balls.AddBreak(0, (int)BallType.virusStop);
                Ball tail = second.SnakeSegment[0].Tail;
                // Moves the chain so its tail sits at 75% of road 1's length. For example, with a
                // length of 40 and a tail at 10, the shift is 20. The loop walks Pre links from
                // the tail until null, so every ball moves by the same amount and the gaps stay
                // unchanged.
                float shift = 0.75f * GameEntry.Map.GetCurrLevelLength(1) - tail.process;
                for (Ball ball = tail; ball != null; ball = ball.Pre)
                {
                    ball.process += shift;
                }
                game.Run("wait 0.1");
                // After one 0.1 s step, road 0 is held by the break while road 1 has slowed on its
                // own, so the slowdown is worked out for each road separately.
                Assert.True(Balls.ComboCtrl[0].IsBreaking);
                Assert.True(second.MoveSpeed < GameDate.MoveSpeed);
            }
        }

        [Fact]
        public void AimTurnsTheBatteryDrawsTheLineAndThePillGoesInWhereItHits()
        {
            using (Game game = new Game())
            {
                // level 1: the chain comes along the top of the map, clear of the chests that swallow pills
                game.Play(1, 1);
                // Clicking the battery brings the waiting pill in, so the current pill takes the
                // colour that was next.
                BallColor next = Game.Pill(true).BallDate.BallColor;
                game.Run("click battery(Clone)");
                Assert.Equal(next, Game.Pill().BallDate.BallColor);

                // a colour the level does not have, so that nothing vanishes
                Game.Pill().BallDate.ChangeBallColor(BallColor.green);
                Ball tail = Balls.BallMoveCtrl[0].SnakeSegment[0].Tail;
                // The target is one unit past the tail along road 0.
                Vector3 target = GameEntry.Map.GetCurrLevelPoint(tail.process + 1f, 0);
                int count = Balls.GetAllBall().Count;
                Vector3 p = GameEntry.Map.ModelCamera.WorldToScreenPoint(target);
                // A press alone turns the battery to within 2 degrees of the target and draws a
                // two-point aim line. Releasing clears the line and fires.
                game.Run($"down {p.x:0} {p.y:0}");
                Transform battery = GameBulletinBord.FireManager.CurrBattery.CachedTransform;
                Assert.True(Vector3.Angle(battery.forward, target - battery.position) < 2);
                Assert.Equal(2, GameEntry.Map.GetComponent<LineRenderer>().positionCount);
                game.Run($"up {p.x:0} {p.y:0}", "wait 0.5");
                Assert.Equal(0, GameEntry.Map.GetComponent<LineRenderer>().positionCount);
                // The pill is inserted directly after the tail, at the tail's progress plus
                // GameDate.MinDistance, to three decimals.
                Ball pill = tail.Next;
                Assert.IsType<Pills>(pill);
                Assert.Equal(BallColor.green, pill.BallDate.BallColor);
                Assert.Equal(tail.process + GameDate.MinDistance, pill.process, 3);
                Assert.Contains(pill, Balls.GetAllBall());
            }
        }

        [Fact]
        public void ThreeOfAColourVanishTheChainClosesUpAndScoreAndFloatWordsShow()
        {
            using (Game game = new Game())
            {
                game.Play(1, 1);
                // The result is not checked; this only lets the level finish producing its
                // viruses.
                game.WaitFor(() => LevelDate.IsProductFinish(), 15);
                // a run of two or more viruses (level 1 has only plain ones) and a pill of its colour;
                // what follows the run is given a colour the level lacks, so that the ends do not pull together
                Ball target = Balls.GetAllBall().First(b => b.Next != null && b.BallDate.BallColor == b.Next.BallDate.BallColor);
                // Returns the run's length and its end balls. The head is checked afterwards to
                // prove that the whole run vanished, not only the hit ball.
                int run = target.TheSameColorQueue(out Ball head, out Ball tail);
                // The null-conditional covers a run that ends the chain.
                tail.Next?.BallDate.ChangeBallColor(BallColor.green);
                Game.Pill().BallDate.ChangeBallColor(target.BallDate.BallColor);
                Vector3 at = GameEntry.Map.GetCurrLevelPoint(target.process + 0.4f, 0);
                game.Fire(GameEntry.Map.GetCurrLevelPoint(target.process + 0.4f + 0.9f * at.magnitude / 40, 0));
                // Within 1 s the eliminated count must equal the run exactly, so the pill itself
                // is not counted.
                Assert.True(game.WaitFor(() => LevelDate.EliminateCount == run, 1));
                Assert.Contains("FloatWordForm", game.Run("wait 0.1", "forms"));
                game.Run("wait 0.5");
                Assert.DoesNotContain(target, Balls.GetAllBall());
                Assert.DoesNotContain(head, Balls.GetAllBall());
                // a kill is 100, the end of a combo of one 200
                Assert.Equal(run * 100 + 200, LevelDate.CurrScore);
                Assert.Contains($"\"{LevelDate.CurrScore}\"", game.Run("show TestScoreNumText"));
                // The virus counter shows the kills against a total of 16.
                Assert.Contains($"\"{run}/16\"", game.Run("show TestVirusNumText"));

                // the rear part pushes on until it meets the front part
                Assert.True(game.WaitFor(() => Balls.BallMoveCtrl[0].SnakeSegment.Count == 1, 8));
            }
        }

        [Fact]
        public void HoldingChargesTheBarHalfMakesACapsuleOrStrongPillFullASpecialOne()
        {
            using (Game game = new Game())
            {
                // Level 1-2; the press at screen point 540, 1400 is held.
                game.Play(1, 2);
                BallDate pill = Game.Pill().BallDate;
                BallColor next = Game.Pill(true).BallDate.BallColor;
                game.Run("down 540 1400", "wait 1");
                Image bar = Session.Find("GameMainHall(Clone)/accumulateProcess").GetComponent<Image>();
                // After one second of holding, the bar is between 0.2 and 0.3 full.
                Assert.InRange(bar.fillAmount, 0.2f, 0.3f);
                game.Run("wait 2.5");
                BallDate half = Game.Pill().BallDate;
                // At 3.5 s of holding, the result depends on the two pills recorded before the
                // press. The same colour gives a strong pill. Different colours give a two-colour
                // capsule holding the current colour and then the next.
                if (next == pill.BallColor)
                {
                    Assert.Equal(BallType.pillStrong, half.BallType);
                }
                else
                {
                    Assert.Equal(BallType.pillDoubleColor, half.BallType);
                    Assert.Equal(new[] { pill.BallColor, next }, half.DoubleColor);
                }
                // By 7 s of holding, the pill is special. Releasing empties the bar to 0.
                game.Run("wait 3.5");
                Assert.Equal(BallType.pillSpecial, Game.Pill().BallDate.BallType);
                Assert.True(Game.Pill().BallDate.IsSpecial);
                game.Run("up 540 1400");
                Assert.Equal(0, bar.fillAmount);
            }
        }

        [Fact]
        public void BossLevelBringsTheBossWithThirtyHealthItsBarAndItsChaptersSkill()
        {
            using (Game game = new Game())
            {
                game.Play(1, 3);
                // In a boss level, the boss is the first ball in the list.
                VirusBoss boss = Assert.IsType<VirusBoss>(Balls.GetAllBall()[0]);
                Assert.Equal(30, boss.CurrHeath);
                Assert.IsType<BlueBossSkill>(boss.SkillCtrl.Skill);
                Assert.Contains("Hp(Clone)", game.Run("show"));
                // chapter 1's skill: every 15 s the pills fly at half speed for 8 s
                Assert.True(game.WaitFor(() => GameDate.FireSpeed == 20, 16));
                Assert.True(game.WaitFor(() => GameDate.FireSpeed == 40, 9));
                // all five fever letters clear the screen; the boss loses 10
                game.Run("key A", "wait 1");
                Assert.Equal(20, boss.CurrHeath);
                // The clear leaves the boss with 20 health and as the only ball.
                Assert.Same(boss, Assert.Single(Balls.GetAllBall()));
            }
        }

        [Fact]
        public void QuotaKilledWithNoBallLeftWinsThenPassLevelFormGoesOnToTheNextLevel()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                // The result is not checked; it only waits for production to finish before
                // clearing.
                game.WaitFor(() => LevelDate.IsProductFinish(), 15);
                game.Run("key A", "wait 1");
                // The clear counts 20 eliminations and leaves no ball. The state then moves to
                // beginEnvirment, and the pass form follows within 5 s.
                Assert.Equal(20, LevelDate.EliminateCount);
                Assert.Empty(Balls.GetAllBall());
                Assert.Equal(GameState.beginEnvirment, Balls.GameState);
                game.Run("wait 5");
                Assert.Contains("PassLevelForm", game.Run("forms"));
                string form = game.Run("show PassLevelForm(Clone)");
                Assert.Contains("NextLevelBtn", form);
                Assert.False(GameDate.IsOpenChoseLevelForm);
                Assert.InRange(LevelDate.CurrStar, 1, 3);
                // CurLevel is already 3 while the pass form shows, before the next-level button is
                // clicked.
                Assert.Equal(3, GameEntry.Level.CurLevel);

                // The button closes the form and starts level 3 directly.
                game.Run("click NextLevelBtn", "wait 1");
                Assert.DoesNotContain("PassLevelForm", game.Run("forms"));
                Assert.Contains("\"第3关\"", game.Run("show currLevel"));
                Assert.Equal(24, LevelDate.CustomValue);
            }
        }

        [Fact]
        public void PassingAChaptersLastLevelUnlocksTheNextOnTheMapInTheSameSession()
        {
            using (Game game = new Game())
            {
                // Boss level 1-3 starts at 30 health, and each clear takes 10. The three clears
                // finish it, and the extra 5 s before the main-menu click let the pass form
                // appear.
                game.Play(1, 3);
                game.WaitFor(() => LevelDate.IsProductFinish(), 15);
                // the boss loses 10 each time the fever letters clear the screen
                game.Run("key A", "wait 1", "key A", "wait 1", "key A", "wait 6", "click PassLevelForm(Clone)/MainMenuBtn", "wait 1");
                // Passing the chapter's last level raises Process to 2.
                Assert.Equal(2, GameEntry.Level.Process);
                while (game.Run("forms").Contains("DialogueForm"))
                {
                    game.Run("click NestBtn", "wait 0.5");
                }
                game.Run("wait 2");
                string map = game.Run("show VirusBtnPa");
                // On the map, chapter 2's button is now active and chapter 3's is still off.
                Assert.Contains("V2 [button]", map);
                Assert.Contains("V3 [button off]", map);
                game.Run("click VirusBtnPa/V2", "wait 1");
                // Clicking V2 leaves ProcedureMain with chapter 2 as the current process.
                Assert.IsNotType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                Assert.Equal(2, GameEntry.Level.CurProcess);
            }
        }

        [Fact]
        public void ChainAtTheEndLosesThenRevivalCountsTenAndGameOverRestarts()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                // Four times speed brings the chain to the end sooner. The scale is set back to 1
                // before the countdown checks, so 5 s of waiting moves the counter by exactly 5.
                Time.timeScale = 4;
                Assert.True(game.WaitFor(() => game.Run("forms").Contains("RevivalForm"), 40));
                Time.timeScale = 1;
                Assert.Contains("倒计时:10", game.Run("show CountdownText"));
                game.Run("wait 5");
                Assert.Contains("倒计时:5", game.Run("show CountdownText"));
                // At 10 s the revival offer has run out and the game-over form replaces it.
                game.Run("wait 5");
                string forms = game.Run("forms");
                Assert.DoesNotContain("RevivalForm", forms);
                Assert.Contains("GameOverForm", forms);

                // Restarting resets the eliminated count to 0, and the chain runs again within 10
                // s.
                game.Run("click ReStartBtn", "wait 1");
                Assert.DoesNotContain("GameOverForm", game.Run("forms"));
                Assert.Equal(0, LevelDate.EliminateCount);
                Assert.True(game.WaitFor(() => Balls.GameState == GameState.runningTime, 10));
            }
        }

        [Fact]
        public void PropCardsAreCountedSpentAndTurnThePillOrClearTheScreen()
        {
            using (Game game = new Game())
            {
                // Three seconds let the Props component start, so the purchases are counted before
                // the level opens.
                game.Run("wait 3");
                foreach (PropType prop in new[] { PropType.Dye, PropType.SameColorElimination, PropType.FullScreenSkill, PropType.Single })
                {
                    GameEntry.Props.BuyProp(prop, 1);
                }
                game.Play(1, 1);
                Assert.Contains("sum \"1\"", game.Run("show Props/Dye"));
                // Dye and then Single each replace the current pill's type; the last click decides
                // it.
                game.Run("click Props/Dye", "wait 0.3");
                Assert.Equal(BallType.pillDye, Game.Pill().BallDate.BallType);
                game.Run("click Props/Single", "wait 0.3");
                Assert.Equal(BallType.pillSingle, Game.Pill().BallDate.BallType);

                // the same-colour pill takes every virus of the colour it hits
                game.Run("click Props/SameColorElimination", "wait 0.3");
                Assert.Equal(BallType.pillSame, Game.Pill().BallDate.BallType);
                Ball target = Balls.BallMoveCtrl[0].SnakeSegment[0].Tail;
                // Collects every ball of the tail's colour before firing, so the test can check
                // that none of them remain.
                Ball[] same = Balls.GetAllBall().Where(b => b.BallDate.BallColor == target.BallDate.BallColor).ToArray();
                Vector3 at = GameEntry.Map.GetCurrLevelPoint(target.process, 0);
                // The same lead as in the three-of-a-colour test, here aimed from the tail's own
                // position.
                game.Fire(GameEntry.Map.GetCurrLevelPoint(target.process + 0.9f * at.magnitude / 40, 0));
                game.Run("wait 1");
                Assert.True(LevelDate.EliminateCount >= same.Length);
                Assert.DoesNotContain(Balls.GetAllBall(), same.Contains);

                // The full-screen card empties the board. Afterwards, every bought card counts 0
                // in the store and in the panel's "sum" texts.
                game.Run("click Props/FullScreenSkill", "wait 1");
                Assert.Empty(Balls.GetAllBall());
                Assert.All(new[] { PropType.Dye, PropType.SameColorElimination, PropType.FullScreenSkill, PropType.Single }, p => Assert.Equal(0, GameEntry.Props.GetPropNum(p)));
                string props = game.Run("show Props");
                Assert.Contains("sum \"0\"", props);
                Assert.DoesNotContain("sum \"1\"", props);
                Assert.Contains("mask", props);
            }
        }

        [Fact]
        public void ChestsSwallowPillsASpecialOneOpensThemAndAnNPCWaitsAtItsPoint()
        {
            using (Game game = new Game())
            {
                game.Play(1, 1);
                // Only one chest lies at negative x, and Single requires exactly one.
                TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().Single(c => c.CachedTransform.position.x < 0);
                // (-300, 0, 100) / 64 is (-4.6875, 0, 1.5625). Only x and z are compared.
                Assert.Equal(new Vector3(-300, 0, 100) / 64, new Vector3(chest.CachedTransform.position.x, 0, chest.CachedTransform.position.z));
                Vector3 at = chest.CachedTransform.position;
                // The height is set to 0 so the tap aims at the map plane beneath the chest.
                at.y = 0;
                game.Fire(at);
                game.Run("wait 0.5");
                // A normal pill is swallowed: the chest stays visible and no pill is left in
                // flight.
                Assert.True(chest.Visible);
                Assert.Empty(GameBulletinBord.FireManager.GetActiveFireList());
                // Forcing a special pill opens the chest within 3 s. A fresh save then holds 50
                // coins.
                GameBulletinBord.FireManager.ChangeBall(BallType.pillSpecial);
                game.Fire(at);
                game.Run("wait 3");
                Assert.False(chest.Visible);
                Assert.Equal(50, GameEntry.Coin.CoinSum);

                NPC npc = Object.FindObjectsOfType<NPC>().Single();
                // The NPC stands at this fixed point once the chest has opened.
                Assert.Equal(new Vector3(-6.72f, 0, 12.97f), npc.CachedTransform.position);
                Assert.Contains("Tag1", game.Run("show NPCForm(Clone)"));
            }
        }

        [Fact]
        public void PauseStopsTheChainSwitchesSoundAndContinuesAfterACountdown()
        {
            using (Game game = new Game())
            {
                game.Play(1, 2);
                game.Run("click btn_stop", "wait 0.5");
                Assert.Contains("PauseForm", game.Run("forms"));
                Assert.Equal(GameState.stop, Balls.GameState);
                // The tail's progress must not change during 1 s of pause.
                Ball tail = Balls.BallMoveCtrl[0].SnakeSegment[0].Tail;
                float process = tail.process;
                // Each toggle flips its channel's volume between 1 and 0; the second pair of
                // clicks restores both.
                game.Run("click MusicToggle", "click SoundToggle", "wait 1");
                Assert.Equal(process, tail.process);
                Assert.Equal(0, GameEntry.Sound.GetVolume("Music"));
                Assert.Equal(0, GameEntry.Sound.GetVolume("Sound"));
                game.Run("click MusicToggle", "click SoundToggle");
                Assert.Equal(1, GameEntry.Sound.GetVolume("Music"));
                Assert.Equal(1, GameEntry.Sound.GetVolume("Sound"));

                game.Run("click ContinueBtn", "wait 0.5");
                // Half a second after Continue, the countdown shows 3 and the chain is still
                // stopped. After 3 more seconds the form has gone and the chain runs.
                Assert.Contains("\"3\"", game.Run("show CountDownForm(Clone)"));
                Assert.Equal(GameState.stop, Balls.GameState);
                game.Run("wait 3");
                Assert.DoesNotContain("CountDownForm", game.Run("forms"));
                Assert.Equal(GameState.runningTime, Balls.GameState);

                // Leaving from the pause form returns to the main menu within 2 s.
                game.Run("click btn_stop", "wait 0.5", "click MainMenuBtn", "wait 2");
                Assert.Contains("MainUIForm", game.Run("forms"));
            }
        }

        [Fact]
        public void EndlessGameRisesInDifficultyCountsKillsRevivesInPlaceAndRanksTheBest()
        {
            using (Game first = new Game())
            {
                first.Run("wait 3");
                // The restart is a later start of the same save, which is why the sign-in popup
                // has to be closed next.
                using (Game game = first.Restart())
                {
                    game.Run("wait 2", "click SignInForm(Clone)/CloseBtn", "wait 0.5", "click EndlessModeBtn");
                    Assert.True(game.WaitFor(() => Balls?.GameState == GameState.runningTime, 15));
                    Assert.Contains("当前难度:Simple", game.Run("show TestDifficultText"));
                    // the screen cleared every 5 s: after 40 viruses the next row of the table
                    Assert.True(game.WaitFor(() => game.Run("key A", "wait 5") != null && LevelDate.ProductCount > 40, 60));
                    Assert.Contains("当前难度:Medium", game.Run("show TestDifficultText"));
                    // The Medium row has 4 colours. At least 35 kills have been counted and shown,
                    // and this first endless run's total is also the best.
                    Assert.Equal(4, LevelDate.ColorSum);
                    int kills = GameEntry.Score.EndlessTotalKillSum;
                    Assert.True(kills >= 35);
                    Assert.Contains($"\"{kills}\"", game.Run("show virusNum"));
                    Assert.Equal(GameEntry.Score.EndlessTotalScore, GameEntry.Score.EndlessHighestScore);

                    Time.timeScale = 4;
                    Assert.True(game.WaitFor(() => game.Run("forms").Contains("RevivalForm"), 40));
                    Time.timeScale = 1;
                    // Right after the ad revival, the road's MoveState reads -1. Within 8 s it
                    // reads 1, and the kill count is kept.
                    game.Run("click AdsRevivalBtn", "wait 0.5");
                    BallMoveCtrl road = Balls.BallMoveCtrl[0];
                    Assert.Equal(-1, road.MoveState);
                    Assert.True(game.WaitFor(() => road.MoveState == 1, 8));
                    Assert.True(GameEntry.Score.EndlessTotalKillSum >= kills);

                    // the revived chain slows near the end again and is lost again
                    Time.timeScale = 4;
                    Assert.True(game.WaitFor(() => road.MoveSpeed < GameDate.MoveSpeed, 40));
                    Assert.True(game.WaitFor(() => game.Run("forms").Contains("RevivalForm"), 40));
                    // Closing the second revival offer ends the run. The endless game-over panel
                    // shows the best score, and this run ranks first.
                    game.Run("click RevivalForm(Clone)/CloseBtn", "wait 1");
                    string over = game.Run("show GameOverForm(Clone)");
                    Assert.Contains("EndlessNode", over);
                    Assert.Contains($"ScoreNumText \"{GameEntry.Score.EndlessHighestScore}\"", over);
                    Assert.Contains("Rank1", over);
                }
            }
        }

        [Fact]
        public void TestPanelAppliesWhatItsPanelsHoldWhenTheyClose()
        {
            using (Game game = new Game())
            {
                // Level 6-2 is played, and the test form is opened directly over it.
                game.Play(6, 2);
                GameEntry.UI.OpenUIForm(UIType.TestForm, false);
                // models: only red viruses once the run being made is out
                game.Run("wait 0.2", "click btn_testModel", "wait 0.2", "click toggleRed", "click btn_closeMode", "wait 0.2");
                // Closing the models panel applies its toggles, leaving only red in the model
                // list.
                Assert.Equal(new[] { (int)BallColor.red }, TestForm.modelList);
                // One clear and 9 s of frames bring new viruses. The three with the lowest
                // progress must be red.
                game.Run("key A", "wait 9");
                Assert.All(Balls.GetAllBall().OrderBy(b => b.process).Take(3), b => Assert.Equal(BallColor.red, b.BallDate.BallColor));

                // data: the chain's speed
                game.Run("click btn_Date", "wait 0.2", "type inputSpeed 2", "click btn_closeDate", "wait 0.2");
                // Closing the data panel applies the typed speed of 2.
                Assert.Equal(2, GameDate.MoveSpeed);
                // balls: a stop virus
                game.Run("click btn_testBall", "wait 0.2", "click btn_stop", "wait 0.2", "click btn_closeBall", "wait 0.2");
                // Closing the ball panel applies the stop virus; exactly one exists afterwards.
                Assert.Single(Balls.GetAllBall(), b => b.BallDate.BallType == BallType.virusStop);
                // game: victory
                game.Run("click btn_testProcedure", "wait 0.2", "click btn_victory", "wait 0.2", "click btn_closeProcedure", "wait 0.5");
                Assert.Equal(GameState.victory, Balls.GameState);
            }
        }

        [Fact]
        public void TestPanelsVictoryEndsAnEndlessGameThatHasNoNPCs()
        {
            using (Game game = Game.AtMainMenu())
            {
                // The endless game runs without the levels' NPCs.
                game.Run("click EndlessModeBtn");
                Assert.True(game.WaitFor(() => Balls?.GameState == GameState.runningTime, 15));
                GameEntry.UI.OpenUIForm(UIType.TestForm, false);
                // The log is captured so the victory path can be checked for exceptions when no
                // NPC exists.
                string log = game.Run("wait 0.2", "click btn_testProcedure", "wait 0.2", "click btn_victory", "click btn_closeProcedure", "wait 0.5");
                Assert.DoesNotContain("Exception", log);
                Assert.Equal(GameState.victory, Balls.GameState);
            }
        }
    }
}
