/*
 * Plays the game through the Game helper's typed host commands and checks the framework pieces by
 * what they visibly do. These include form lookups by id and by asset, the map joining its road
 * pieces into one path, pooled batteries, battery materials, health bars, the Move component, a
 * tail effect on long frames, and pending waits when a level is left. Level1 is the shared way
 * into a running first level. Every test owns its Game in a using block, so the session is
 * disposed and console output is restored even when an assertion throws. Each new Game resets the
 * game's static state, and these tests read that state through GameEntry and GameBulletinBord.
 */
using System.Linq;
using DalviRia;
using Host;
using PathCreation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameEntry = DalviRia.GameEntry;

namespace Tests
{
    // The engine, framework and library replacements and the project's own parts, seen through the game's first-commit code
    public class FoundationTests
    {
        // the first level of the first chapter entered from the chapter map (5 power spent), past its loading
        // (2-4 s at random), its start effect and the battery's coming
        private const string EnterLevel1 = "click MapUIForm(Clone)/VirusBtnPa/V1";

        /// <summary>
        /// The caller owns the returned Game and must dispose it. The half-second wait lets the
        /// chapter map open before EnterLevel1 clicks its button.
        /// </summary>
        private static Game Level1()
        {
            Game game = Game.AtMainMenu();
            // The final 11 s covers the longest random loading of 4 s plus the start effect and
            // the battery's arrival, so the level is ready when the caller continues.
            game.Run("click MainUIForm(Clone)/ClassicModeBtn", "wait 0.5", EnterLevel1, "wait 11");
            return game;
        }

        /// <summary>
        /// Looks a form up by its asset name. The checks at 44-47 and 55-56 use numeric ids
        /// instead, so both kinds of lookup are exercised.
        /// </summary>
        private static bool IsOpen(string form) => GameEntry.UI.HasUIForm(AssetUtility.GetUIFormAsset(form));

        [Fact]
        public void ThePowerTipRisesHoldsAndClosesItself()
        {
            // The first session only creates the save. The tip is polled for on the later start
            // that Restart makes, and Restart disposes this first Game itself.
            Game first = new Game();
            first.Run("wait 3");
            using (Game game = first.Restart())
            {
                // Polls at most 60 steps of 0.1 s, which is 6 s of game time. The loop ends either
                // way, and the lookups below show whether the tip came.
                for (int i = 0; i < 60 && !IsOpen(UIType.NormalTipForm); i++)
                {
                    game.Run("wait 0.1");
                }
                Transform text = Session.Find("NormalTipForm(Clone)/text").transform;
                Assert.Equal("体力恢复50点", text.GetComponent<Text>().text);
                // the UIForm table finds a form by its id
                Assert.Same(text.parent.GetComponent<NormalTipForm>(), GameEntry.UI.GetUIForm(UIFormId.NormalTipForm));
                Assert.True(GameEntry.UI.HasUIForm(902));
                Assert.False(GameEntry.UI.HasUIForm(UIFormId.ChoseTipForm));
                Assert.False(GameEntry.UI.HasUIForm(UIFormId.StartForm));
                Assert.Null(GameEntry.UI.GetUIForm(UIFormId.StartForm));
                // The rise in numbers: 0.5 s after opening, the text is partway up, strictly
                // between 501 and 599. At 1.2 s it rests at 600 to two decimals with the form
                // still open. By 1.6 s the form has closed itself.
                game.Run("wait 0.5");
                Assert.InRange(text.localPosition.y, 501f, 599f);
                game.Run("wait 0.7");
                Assert.Equal(600f, text.localPosition.y, 2);
                Assert.True(IsOpen(UIType.NormalTipForm));
                game.Run("wait 0.4");
                Assert.False(IsOpen(UIType.NormalTipForm));
                Assert.False(GameEntry.UI.HasUIForm(902));
                Assert.Null(GameEntry.UI.GetUIForm(UIFormId.NormalTipForm));
            }
        }

        [Fact]
        public void ALevelsMapJoinsItsTrackPiecesIntoOnePath()
        {
            using (Game game = Level1())
            {
                // Each road piece's points are turned from local to world space and laid end to
                // end, road1's first. The loop below sums the polyline, so the step from road1's
                // last point to road2's first point counts toward the length.
                Vector3[] points = new[] { "road1", "road2" }
                    .Select(name => Session.Find("Level_101/mapCanva/Level1/" + name).GetComponent<PathCreator>())
                    .SelectMany(piece => piece.points.Select(p => piece.transform.TransformPoint(p)))
                    .ToArray();
                float length = 0f;
                for (int i = 1; i < points.Length; i++)
                {
                    length += Vector3.Distance(points[i - 1], points[i]);
                }
                // Road index 0's length must equal that summed polyline, to two decimals.
                Assert.Equal(length, GameEntry.Map.GetCurrLevelLength(0), 2);
                Assert.Equal(points[0], GameEntry.Map.GetBornPos());
                // Distances before the start or past the end clamp to the first and last points.
                // They do not extrapolate.
                Assert.Equal(points[0], GameEntry.Map.GetCurrLevelPoint(-1f, 0));
                Assert.Equal(points[points.Length - 1], GameEntry.Map.GetCurrLevelPoint(length + 1f, 0));
                // Half the first segment's length must land on that segment's midpoint, within
                // 0.001. This shows that positions interpolate linearly between points.
                float half = Vector3.Distance(points[0], points[1]) / 2f;
                Assert.True(Vector3.Distance((points[0] + points[1]) / 2f, GameEntry.Map.GetCurrLevelPoint(half, 0)) < 0.001f);
            }
        }

        [Fact]
        public void TheBatteryTheGamePreloadedIsShownAndAfterTheLevelReusedFromThePool()
        {
            using (Game game = Level1())
            {
                // The GameObject is kept so that, after the level is left, this exact object can
                // be checked as inactive and then as reused.
                GameObject battery = GameBulletinBord.FireManager.CurrBattery.gameObject;
                // Before and after the replay, the pooled instance count equals the preload
                // number, so entering the level again creates no extra battery.
                Assert.Equal(GameEntry.Entity.PreLoadDic["battery"], GameEntry.Entity.GetEntityGroupInstancePoolCount("battery"));
                // Pause, then back to the main menu; 3 s lets the level finish closing.
                game.Run("click GameMainHall(Clone)/btn_stop", "wait 0.5", "click PauseForm(Clone)/MainMenuBtn", "wait 3");
                Assert.False(battery.activeSelf);
                game.Run("click MainUIForm(Clone)/ClassicModeBtn", "wait 0.5", EnterLevel1, "wait 11");
                // Same object and active again: the second entry took the pooled instance rather
                // than instantiating a new one.
                Assert.Same(battery, GameBulletinBord.FireManager.CurrBattery.gameObject);
                Assert.True(battery.activeSelf);
                Assert.Equal(GameEntry.Entity.PreLoadDic["battery"], GameEntry.Entity.GetEntityGroupInstancePoolCount("battery"));
            }
        }

        [Fact]
        public void LeavingALevelDuringThePauseCountdownCancelsItsWait()
        {
            using (Game game = Level1())
            {
                game.Run("click GameMainHall(Clone)/btn_stop", "wait 0.5", "click PauseForm(Clone)/ContinueBtn", "wait 1");
                Assert.True(IsOpen(UIType.CountDownForm));
                // Run returns only the text logged by these commands, so earlier output cannot
                // satisfy or break the checks below.
                string log = game.Run("click GameMainHall(Clone)/btn_stop", "wait 0.5", "click PauseForm(Clone)/MainMenuBtn", "wait 4");
                Assert.True(IsOpen(UIType.MainForm));
                // the wait's continuation would close the countdown form that leaving the level has closed already
                Assert.DoesNotContain("Can not find UI form", log);
                Assert.DoesNotContain("Exception", log);
            }
        }

        [Fact]
        public void ASecondBatteryShownHalfClearLeavesTheFirstOpaque()
        {
            using (Game game = Level1())
            {
                Battery first = GameBulletinBord.FireManager.CurrBattery;
                // The id comes from the entity component's serial counter, so it does not collide
                // with entities the level already shows.
                int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                // BatteryDate is found by name in Battery's assembly and built by reflection with
                // the id and 1.
                object data = System.Activator.CreateInstance(typeof(Battery).Assembly.GetType("DalviRia.BatteryDate"), id, 1);
                // A synchronous show makes the Battery logic available at once, with no frames
                // run.
                Battery second = (Battery)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Battery), AssetUtility.GetBatteryAsset(), "battery", data).Logic;
                // The second battery's flag is -1 while the first keeps 1 with a reduce value of
                // 0, so setting up the second does not change the first's material values.
                Assert.Equal(-1f, second.Mat.GetFloat("_AlphaFlag"));
                Assert.Equal(1f, first.Mat.GetFloat("_AlphaFlag"));
                Assert.Equal(0f, first.Mat.GetFloat("_AlphaReduceValue"));
            }
        }

        [Fact]
        public void TwoFollowersHealthBarsShowTheirOwnHealth()
        {
            // No level is needed; two seconds of frames are enough for the Hp component to be
            // ready.
            using (Game game = new Game())
            {
                game.Run("wait 2");
                GameObject a = new GameObject("a");
                GameObject b = new GameObject("b");
                // Placing b 5 units from a puts the two bars 5 units apart, so the 0.01 distance
                // test in Bar matches exactly one renderer each.
                b.transform.position = new Vector3(5f, 0f, 0f);
                GameEntry.Hp.ProductHp(a);
                GameEntry.Hp.ProductHp(b);
                // The half second lets both bars appear before the health change is applied.
                game.Run("wait 0.5");
                GameEntry.Hp.ReduceHp(a, 10, 30);
                // each bar floats 2 units above its follower
                Material Bar(GameObject follower) => Object.FindObjectsOfType<MeshRenderer>()
                    .Single(r => r.name == "Hp(Clone)" && Vector3.Distance(r.transform.position, follower.transform.position + new Vector3(0f, 2f, 0f)) < 0.01f).sharedMaterial;
                // a's bar reads 10/30 = 0.333 to three decimals, while b's stays at 1, so changing
                // one follower's health leaves the other bar's material untouched.
                Assert.Equal(1f / 3f, Bar(a).GetFloat("_CurrValue"), 3);
                Assert.Equal(1f, Bar(b).GetFloat("_CurrValue"), 3);
            }
        }

        [Fact]
        public void AMoveGoesItsWholeWayAlongItsTurnedUpEachTimeItIsEnabled()
        {
            using (Game game = new Game())
            {
                game.Run("wait 2");
                // The object is kept inactive while the component is added and AllTime is set to 1
                // s, so the first enable already uses that duration.
                GameObject mover = new GameObject("mover");
                mover.SetActive(false);
                mover.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                // Move is looked up by name through reflection. AllTime is a public field, so it
                // is set with SetValue.
                Behaviour move = (Behaviour)mover.AddComponent(typeof(Battery).Assembly.GetType("DalviRia.Move"));
                move.GetType().GetField("AllTime").SetValue(move, 1f);
                mover.SetActive(true);
                // The expected distances below are multiples of this height; the tolerances are
                // height/30 and then height/15.
                float height = GameEntry.Map.Rect.height;
                // Dir Top: the map's height in a second along the object's up, world -x when it is turned 90 degrees about z
                game.Run("wait 1.5");
                // After 1.5 s the one-second move has finished and disabled itself.
                Assert.False(move.enabled);
                Assert.True(Vector3.Distance(new Vector3(-height, 0f, 0f), mover.transform.position) < height / 30f);
                // Enabling it again starts another whole way from where the object now is. Half a
                // second in, it is still running. At 1.5 s it stands at -2 × height on x.
                move.enabled = true;
                game.Run("wait 0.5");
                Assert.True(move.enabled);
                game.Run("wait 1");
                Assert.True(Vector3.Distance(new Vector3(-2f * height, 0f, 0f), mover.transform.position) < height / 15f);
            }
        }

        [Fact]
        public void AnEffectThatStepsPastItsEndOnALongFrameStillArrives()
        {
            using (Game game = Level1())
            {
                bool arrived = false;
                int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                // 10 units a second on frames of 0.15 s: steps of 1.5 that land 0.75 before and 0.75 past the end
                TailEffectData data = new TailEffectData(id, Vector3.zero, new Vector3(5.25f, 0f, 0f), Vector3.right, 10, 0.2f, () => arrived = true);
                // The frame time is saved and restored in finally, so later tests do not run with
                // 0.15 s frames even if the show throws.
                float frame = Engine.FrameTime;
                Engine.FrameTime = 0.15f;
                try
                {
                    GameEntry.Entity.ShowEntitySynchronous(id, typeof(TailEffect), AssetUtility.GetEffectAssest("tailEffect_fever"), "effect", data);
                    game.Run("wait 1.5");
                }
                finally
                {
                    Engine.FrameTime = frame;
                }
                // From x = 0, steps of 1.5 reach 4.5 and then 6, missing the end at 5.25 by 0.75
                // on each side. The callback must fire anyway, and the entity must then be gone.
                Assert.True(arrived);
                Assert.Null(GameEntry.Entity.GetEntity(id));
            }
        }

        [Fact]
        public void LeavingAFirstLevelDuringItsIntroWaitOpensNoDialogueAfterwards()
        {
            using (Game game = Game.AtMainMenu())
            {
                // The level is entered without the 11 s wait, so the test can act during the
                // intro.
                game.Run("click MainUIForm(Clone)/ClassicModeBtn", "wait 0.5", EnterLevel1);
                // the pause button answers once the chain runs, a moment before the intro's dialogue
                for (int i = 0; i < 900 && GameBulletinBord.BallManager?.GameState != GameState.runningTime; i++)
                {
                    game.Run("wait 0.016");
                }
                // Pause and leave take less than a fifth of a second, so the intro's pending wait
                // is still outstanding when the level closes.
                game.Run("click GameMainHall(Clone)/btn_stop", "wait 0.06", "click PauseForm(Clone)/MainMenuBtn", "wait 0.1");
                Assert.True(game.WaitFor(() => IsOpen(UIType.MainForm), 5));
                // Two more seconds give any continuation left from the intro time to run before
                // the dialogue check.
                game.Run("wait 2");
                Assert.False(IsOpen(UIType.DialogueForm));
            }
        }
    }
}
