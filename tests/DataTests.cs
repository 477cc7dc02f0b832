/*
 * Starts the whole game, lets preloading reach ProcedureMain, then checks the loaded rows against
 * the ids and rules the code relies on. These cover levels and endless difficulties, sounds,
 * sign-in packs, turntable slots, shop wares, tasks, dialogue, handbook pages, talents and the
 * novice pack. Each test opens its game through Started inside a using block, so the game is
 * disposed afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DalviRia;
using GameFramework.DataTable;
using UnityEngine;
using UnityGameFramework.Runtime;
using Xunit;
using GameEntry = DalviRia.GameEntry;

namespace Tests
{
    // The tables ProcedurePreload loads on a start, read through GameEntry.DataTable as the rules read them
    public class DataTests
    {
        /// <summary>
        /// Unlike AtMainMenu, this builds a plain Game and waits 3 s for preloading, failing early
        /// if the main procedure has not been reached.
        /// </summary>
        private static Game Started()
        {
            Game game = new Game();
            game.Run("wait 3");
            Assert.IsType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
            return game;
        }

        private static IDataTable<T> Table<T>() where T : DataRowBase => GameEntry.DataTable.GetDataTable<T>();

        // the run of a colour is drawn in [0, 1) against the running sum of the five ratios
        private static float RatioSum(params float[] ratios) => ratios.Sum();

        [Fact]
        public void EveryChapterHasPlayableLevelsWithMapsAndTheEndlessDifficultiesClimbToTheLast()
        {
            using (Started())
            {
                // Chapter is set first; the process and level counts below are read after it.
                for (int chapter = 1; chapter <= 3; chapter++)
                {
                    GameEntry.Level.Chapter = chapter;
                    for (int process = 1; process <= GameEntry.Level.GetTotalProcess(); process++)
                    {
                        Assert.InRange(GameEntry.Level.GetLevelSum(process), 1, 99);
                        for (int level = 1; level <= GameEntry.Level.GetLevelSum(process); level++)
                        {
                            DRLevelInfo info = GameEntry.Level.GetLevelInfo(process, level);
                            Assert.NotNull(info);
                            Assert.InRange(info.ColorSum, 1, 6);
                            Assert.True(info.CustomValue > 0);
                            // The precision argument 3 compares the ratio sum to 1 at three
                            // decimal places.
                            Assert.Equal(1f, RatioSum(info.OneColorRatio, info.TwoColorRatio, info.ThreeColorRatio, info.FourColorRatio, info.FiveColorRatio), 3);
                            // A map's asset id is process * 100 + level; for example, process 2
                            // and level 7 give map 207, which must exist under the content root.
                            Assert.True(File.Exists(Path.Combine(Engine.ContentRoot, AssetUtility.GetLevelMapAsset(process * 100 + level))));
                        }
                    }
                }
                for (int difficulty = 1; difficulty <= 5; difficulty++)
                {
                    DREndlessInfo info = GameEntry.Level.GetEndLessInfo(difficulty);
                    Assert.InRange(info.ColorSum, 1, 6);
                    Assert.Equal(1f, RatioSum(info.OneColorRatio, info.TwoColorRatio, info.ThreeColorRatio, info.FourColorRatio, info.FiveColorRatio), 3);
                    // -1: the last difficulty is never left
                    Assert.True(difficulty < 5 ? info.UpgradeCount > 0 : info.UpgradeCount == -1);
                }
            }
        }

        [Fact]
        public void EverySoundTheCodeNamesHasARowInItsGroup()
        {
            using (Started())
            {
                int[] music = { SoundId.MainForm, SoundId.GameMusic, SoundId.DangerMusic };
                // GetRawConstantValue reads each public const of SoundId, so every named id is
                // checked.
                int[] named = typeof(SoundId).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (int)f.GetRawConstantValue()).ToArray();
                // 10-12: the viruses' voices (BallMoveCtrl); the combo sounds follow Combo1
                foreach (int id in named.Concat(new[] { 10, 11, 12 }).Concat(Enumerable.Range(SoundId.Combo1, 5)))
                {
                    DRSound sound = Table<DRSound>().GetDataRow(id);
                    Assert.True(sound != null, "sound " + id);
                    // Only the three music ids belong to the Music group and loop; every other id
                    // is a one-shot Sound.
                    Assert.Equal(music.Contains(id) ? "Music" : "Sound", sound.SoundGroup);
                    Assert.Equal(music.Contains(id), sound.Loop);
                }
            }
        }

        [Fact]
        public void RewardsAndWaresNameKnownPropsAndCurrencies()
        {
            using (Started())
            {
                for (int day = 1; day <= 7; day++)
                {
                    DRSignPack pack = Table<DRSignPack>().GetDataRow(day);
                    Assert.Equal(pack.PropsId.Length, pack.PropsNum.Length);
                    // Assert.All fails if GetPropsType throws for any id in a pack.
                    Assert.All(pack.PropsId, id => GameEntry.Props.GetPropsType(id));
                }
                for (int slot = 1; slot <= 8; slot++)
                {
                    DRTurntable turntable = Table<DRTurntable>().GetDataRow(slot);
                    Assert.True(turntable.Rate > 0);
                    // The PropsType column must equal the enum name of the row's prop, or "None"
                    // when PropsId is 0.
                    Assert.Equal(turntable.PropsId == 0 ? "None" : GameEntry.Props.GetPropsType(turntable.PropsId).ToString(), turntable.PropsType);
                }
                foreach (int id in new[] { 101, 102, 103, 104, 105, 201, 202, 203, 301, 302, 303, 304, 305 })
                {
                    DRShopInfo ware = Table<DRShopInfo>().GetDataRow(id);
                    PropType type = GameEntry.Props.GetPropsType(ware.PropsId);
                    // Ware ids are grouped by hundreds: 1xx are diamonds, 2xx are coins, and 3xx
                    // are props whose type value is above 1000.
                    Assert.True(id < 200 ? type == PropType.Diamond : id < 300 ? type == PropType.Coin : (int)type > 1000, "ware " + id);
                    // diamonds unlock after CurrencySum shop videos; coins cost diamonds; props cost diamonds or coins
                    Assert.Contains(ware.CurrencyId, id < 200 ? new[] { 0 } : id < 300 ? new[] { 102 } : new[] { 102, 103 });
                }
                DRTasks[] tasks = Table<DRTasks>().GetAllDataRows();
                // There must be at least as many task rows as the number of tasks drawn each day.
                Assert.True(tasks.Length >= GameEntry.Task.TodayTaskSum);
                // the rewards TaskUIForm grants: diamonds, coins, power
                Assert.All(tasks, task => Assert.Contains(task.TaskRwardPropId, new[] { 102, 103, 104 }));
                Assert.All(tasks, task => Assert.InRange(task.Id, 101, 121));
            }
        }

        [Fact]
        public void EachScreenFindsTheRowsItAsksFor()
        {
            using (Started())
            {
                for (int id = 1; id <= 7; id++)
                {
                    DRDialogue dialogue = Table<DRDialogue>().GetDataRow(id);
                    // Enum.Parse throws on a head image name that is not in DialogueHeadImgType,
                    // which fails the test.
                    Enum.Parse<DialogueHeadImgType>(dialogue.FirstSpeakerImgStr);
                    Enum.Parse<DialogueHeadImgType>(dialogue.SecondSpeakerImgStr);
                    Assert.True(dialogue.FirstSpeakerWordCount > 0 && dialogue.GetFirstSpeakerWordAt(0) != "0");
                }
                // the handbook's pages: 24 viruses, 10 NPCs, 4 props from the type's first id
                foreach ((IllustrateType type, int count) in new[] { (IllustrateType.Virus, 24), (IllustrateType.NPC, 10), (IllustrateType.Prop, 4) })
                {
                    // Each handbook page's ids start at the enum value of its type.
                    Assert.All(Enumerable.Range((int)type, count), id => Assert.True(Table<DRIllustrate>().GetDataRow(id) != null, "handbook " + id));
                }
                // the talent list's 3 rows of 3
                Assert.All(Enumerable.Range(101, 9), id => Assert.NotNull(GameEntry.Talent.GetTalent(id)));
                // The novice pack is read from row 1.
                Assert.NotNull(Table<DRNovicePack>().GetDataRow(1));
            }
        }
    }
}
