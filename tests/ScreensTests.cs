/*
 * Drives the game's menu screens in a Game session with scripted clicks, drags and waits, then
 * checks both what the screens show and the engine state behind them: sound volumes, open forms,
 * the shown entity and test values. Each test starts its own Game, most at the main menu, and
 * disposes it at the end; one test restarts on the same save to see what is kept. Screens are
 * reached by their clone paths, and their content is read with Game.TextAt or the Session.Show
 * dump. The Model helper reports which entity the handbook shows, so tests can check that the
 * model follows the tabs and goes away on close.
 */
using System.Linq;
using DalviRia;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScreensTests
    {
        [Fact]
        public void MusicSettingsSetTheVolumesLiveAndKeepThem()
        {
            Game first = Game.AtMainMenu();
            // The drag sets the music slider to 0.25 and the click sets the sound slider to 0.5.
            // Both volumes are read straight from the sound component before any confirm, so the
            // sliders act live.
            first.Run("click MainUIForm(Clone)/SettingBtn", "wait 0.5", "drag MusicSettingForm(Clone)/BgMusicVolumeSlider -100 0", "click MusicSettingForm(Clone)/SoundVolumeSlider");
            // The last argument makes xUnit compare to two decimal places, so small float steps
            // from the drag don't fail the check.
            Assert.Equal(0.25f, GameEntry.Sound.GetVolume("Music"), 2);
            Assert.Equal(0.5f, GameEntry.Sound.GetVolume("Sound"), 2);
            // Confirming closes the settings form; the restart below then checks that the volumes
            // outlive it.
            first.Run("click MusicSettingForm(Clone)/ConfirmBtn", "wait 0.5");
            Assert.False(GameEntry.UI.HasUIForm(UIType.MusicSettingForm));

            // Restart returns a new session on the same save, and this using disposes that new
            // one.
            using (Game game = first.Restart())
            {
                // A restart passes through the start-up screens, so the sign-in form must be
                // closed before the settings button can be reached.
                game.Run("wait 2", "click SignInForm(Clone)/CloseBtn", "wait 0.5", "click MainUIForm(Clone)/SettingBtn", "wait 0.5");
                // Session.Show prints the slider's name and value, so 0.25 means the saved value
                // came back into the slider; the next line checks that it reached the sound
                // component too.
                Assert.Equal("BgMusicVolumeSlider [value 0.25]", Session.Show(Session.Find("BgMusicVolumeSlider")).Trim());
                Assert.Equal(0.25f, GameEntry.Sound.GetVolume("Music"), 2);
            }
        }

        [Fact]
        public void HandbookShowsVirusesNpcsAndPropsWithTheirModels()
        {
            using (Game game = Game.AtMainMenu())
            {
                game.Run("click MainUIForm(Clone)/HandleBookBtn", "wait 0.5");
                // The handbook opens on the first virus, and Model checks that its entity is shown
                // with it.
                Assert.Equal("蓝色病毒", Game.TextAt("IllustrateForm(Clone)/NameText"));
                Assert.Equal("Normal", Model());
                game.Run("click IllustrateForm(Clone)/RightBtn", "wait 0.5");
                Assert.Equal("蓝色强壮病毒", Game.TextAt("IllustrateForm(Clone)/NameText"));
                Assert.Equal("Stronger", Model());
                // left from the first wraps to the last, the green boss
                game.Run("click IllustrateForm(Clone)/LeftBtn", "wait 0.5", "click IllustrateForm(Clone)/LeftBtn", "wait 0.5");
                Assert.Equal("绿色病毒首领", Game.TextAt("IllustrateForm(Clone)/NameText"));
                Assert.Equal("VirusBoss", Model());

                // Each tab opens on its own first entry, and that entry brings its own model
                // class.
                game.Run("click IllustrateForm(Clone)/Tabs/NPC", "wait 0.5");
                Assert.Equal("成功男士—Gates", Game.TextAt("IllustrateForm(Clone)/NameText"));
                Assert.Equal("NPC", Model());
                game.Run("click IllustrateForm(Clone)/Tabs/Prop", "wait 0.5");
                Assert.Equal("染色", Game.TextAt("IllustrateForm(Clone)/NameText"));
                // Props have no model, so no entity may stay active on the handbook layer after
                // leaving the virus tab.
                Assert.Null(Model());
                // The virus tab is picked again before closing, so it is the close itself, not the
                // prop tab, that must remove the model.
                game.Run("click IllustrateForm(Clone)/Tabs/Virus", "wait 0.5", "click IllustrateForm(Clone)/CloseBtn", "wait 0.5");
                Assert.False(GameEntry.UI.HasUIForm(UIType.IllustrateForm));
                Assert.Null(Model());
            }
        }

        [Fact]
        public void HandbookFromALevelOpensOnTheTippedVirusAndStepsOnFromIt()
        {
            using (Game game = new Game())
            {
                // the boss level tips the blue strong virus; the handbook opens on it and steps on to the next virus
                game.Play(1, 3);
                // The hall's illustrate button opens the same handbook form, here on the virus the
                // level tips.
                game.Run("click GameMainHall(Clone)/illustrate", "wait 0.5");
                Assert.Equal("蓝色强壮病毒", Game.TextAt("IllustrateForm(Clone)/NameText"));
                game.Run("click IllustrateForm(Clone)/RightBtn", "wait 0.5");
                Assert.Equal("蓝色变异病毒", Game.TextAt("IllustrateForm(Clone)/NameText"));

                // left on the props, which have no model, it opens again from the menu
                game.Run("click IllustrateForm(Clone)/Tabs/Prop", "wait 0.5", "click IllustrateForm(Clone)/CloseBtn", "wait 0.5");
                // Returns to the menu through the pause form; like a restart, the menu start shows
                // the sign-in form first.
                game.Run("click GameMainHall(Clone)/btn_stop", "wait 0.5", "click PauseForm(Clone)/MainMenuBtn", "wait 2", "click SignInForm(Clone)/CloseBtn", "wait 0.5");
                Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
                // The handbook reopens on the tab it was left on, the first prop. It must raise no
                // exception, even though props have no model to show.
                string log = game.Run("click MainUIForm(Clone)/HandleBookBtn", "wait 0.5");
                Assert.DoesNotContain("Exception", log);
                Assert.Equal("染色", Game.TextAt("IllustrateForm(Clone)/NameText"));
                Assert.Null(Model());
            }
        }

        // the class of the entity the handbook shows (on layer 12), if any
        private static string Model()
        {
            // Keeps every active entity on layer 12 and returns the class name of its logic.
            // SingleOrDefault gives null when there is none and throws when there are two, so each
            // check also proves that at most one model is shown.
            return Object.FindObjectsOfType<UnityGameFramework.Runtime.Entity>().Where(e => e.gameObject.activeInHierarchy && e.gameObject.layer == 12)
                .Select(e => e.Logic.GetType().Name).SingleOrDefault();
        }

        [Fact]
        public void AllGuideTabsShowTheirPageAndReopenOnTheFirst()
        {
            using (Game game = Game.AtMainMenu())
            {
                // ShareBtn opens the all-guide form; picking the virus tab leaves the virus page
                // as the only page shown under Pages.
                game.Run("click MainUIForm(Clone)/ShareBtn", "wait 0.5", "click AllGuideForm(Clone)/Tabs/Virus", "wait 0.5");
                // The dump is trimmed and its carriage returns are stripped, so the comparison
                // holds whatever line ending Show writes.
                Assert.Equal("Pages\n  Virus", Session.Show(Session.Find("AllGuideForm(Clone)/Pages")).Trim().Replace("\r", ""));
                Assert.True(Session.Find("Tabs/Virus/Checkmark").activeSelf);
                // Once closed and opened again, the form is back on its first tab, the combo page,
                // with that tab's checkmark on.
                game.Run("click AllGuideForm(Clone)/CloseBtn", "wait 0.5", "click MainUIForm(Clone)/ShareBtn", "wait 0.5");
                Assert.Equal("Pages\n  Combo", Session.Show(Session.Find("AllGuideForm(Clone)/Pages")).Trim().Replace("\r", ""));
                Assert.True(Session.Find("Tabs/Combo/Checkmark").activeSelf);
            }
        }

        [Fact]
        public void TestMenuSwitchesAndButtonsSetTheirTestValues()
        {
            using (Game game = Game.AtMainMenu())
            {
                // the hidden button, shown as a developer would
                Session.Find("MainUIForm(Clone)").GetComponent<MainUIForm>().TestBtn.gameObject.SetActive(true);
                // TestBtn opens the test menu. Each button below sets one test value, and all of
                // them are checked after the half-second wait.
                game.Run("click MainUIForm(Clone)/TestBtn", "wait 0.5");
                game.Run("click TestMainForm(Clone)/TestSignBtn", "click TestMainForm(Clone)/TestTurntableBtn", "click TestMainForm(Clone)/AddDiamondBtn",
                    "click TestMainForm(Clone)/Levels/L3", "click TestMainForm(Clone)/ClearGuideBtn", "wait 0.5");
                // The five clicks give, in order, a sign count of 1, seven free turntable turns,
                // 100 diamonds, level 3 and an unfinished guide.
                Assert.Equal(1, GameDate.TestSignNum);
                Assert.Equal(7, GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime));
                Assert.Equal(100, GameEntry.Diamond.CurDiamond);
                Assert.Equal(3, GameEntry.Level.CurLevel);
                Assert.False(GameEntry.Guide.IsFinishGuide);

                // Typing 5 into the dropdown selects turntable id 5, and the must-hit and
                // level-lock toggles switch their flags on.
                game.Run("type TestMainForm(Clone)/TestTurnTableDropdown 5", "click TestMainForm(Clone)/IsMustHitToggle",
                    "click TestMainForm(Clone)/IsLevelLockToggle", "click TestMainForm(Clone)/IsloopLevelToggle");
                Assert.Equal(5, GameDate.TestTurnTableId);
                Assert.True(GameDate.TestMustHit);
                Assert.True(GameDate.TestLevelUnLock);
                // After one click on the loop-level toggle TestReSetLevel still reads false; only
                // the second click sets it true.
                Assert.False(GameDate.TestReSetLevel);
                game.Run("click TestMainForm(Clone)/IsloopLevelToggle");
                Assert.True(GameDate.TestReSetLevel);

                // The clear button asks the engine to quit and removes the stored privacy consent,
                // so a later start would ask for it again.
                game.Run("click TestMainForm(Clone)/ClearBtn", "wait 0.5");
                Assert.True(Engine.QuitRequested);
                Assert.Equal("", PlayerPrefs.GetString("privacy"));
            }
        }
    }
}
