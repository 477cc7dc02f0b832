// The project's own preload procedure: loads the data tables, does the start-of-day work, goes to the main menu.
using System;
using GameFramework;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class ProcedurePreload : ProcedureBase
    {
        /// <summary>
        /// Each table's asset name is its type name without the first two letters, so DRSound loads
        /// "Sound" and DRUIForm loads "UIForm"; the type is also passed as userData so the success
        /// callback knows which table to create.
        /// </summary>
        private static readonly Type[] DataRowTypes =
        {
            typeof(DRTalent), typeof(DRTasks), typeof(DRTurntable), typeof(DRSound), typeof(DRSignPack),
            typeof(DREndlessInfo), typeof(DRLevelInfo), typeof(DRBigLevelInfo), typeof(DRNovicePack),
            typeof(DRIllustrate), typeof(DRProps), typeof(DRShopInfo), typeof(DRBuffStore), typeof(DRDialogue),
            typeof(DRUIForm),
        };

        //每日免费转盘次数
        private const int FreeTurntableTimes = 2;
        //每日视频体力次数
        private const int VideoPowerTimes = 4;

        /// <summary>
        /// Counts successful loads only; a failed load is logged but not counted, so OnUpdate keeps
        /// waiting and the procedure stays here.
        /// </summary>
        private int m_LoadedCount;

        public override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_LoadedCount = 0;
            LoadAssetCallbacks callbacks = new LoadAssetCallbacks(LoadDataTableSuccess, LoadDataTableFailure);
            for (int i = 0; i < DataRowTypes.Length; i++)
            {
                string name = DataRowTypes[i].Name.Substring(2);
                GameEntry.Resource.LoadAsset(AssetUtility.GetDataTableAsset(name, LoadType.Text), callbacks, DataRowTypes[i]);
            }
        }

        public override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (m_LoadedCount < DataRowTypes.Length)
            {
                return;
            }

            // Runs once, in the same update that switches to ProcedureMain, after every table has
            // been created.
            StartDay();
            ChangeState<ProcedureMain>(procedureOwner);
        }

        private void LoadDataTableSuccess(string assetName, object asset, float duration, object userData)
        {
            // The framework builds the table from the whole text and parses each row with that
            // type's ParseDataRow.
            GameEntry.DataTable.CreateDataTable((Type)userData, ((TextAsset)asset).text);
            m_LoadedCount++;
            Log.Info("Load data table '{0}' OK.", assetName);
        }

        private void LoadDataTableFailure(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Log.Error("Can not load data table '{0}' with error message '{1}'.", assetName, errorMessage);
        }

        /// <summary>
        /// 每次启动与每天第一次启动的初始化
        /// </summary>
        private void StartDay()
        {
            GameEntry.Talent.InitTalentData();
            // Volumes come from settings keyed by the SoundType name, with 1 as the default;
            // SetVolume writes to the same keys.
            GameEntry.Sound.SetVolume(SoundType.Music, "Music", GameEntry.Setting.GetFloat(SoundType.Music.ToString(), 1f));
            GameEntry.Sound.SetAllSoundVolume(GameEntry.Setting.GetFloat(SoundType.Sound.ToString(), 1f));

            DateTime lastTime;
            bool hasLastTime = DateTime.TryParse(GameEntry.Setting.GetString(SettingKey.LastSignInTime), out lastTime);
            GameDate.LastSignInTime = lastTime;
            // A missing or unparsable saved time leaves hasLastTime false and counts as a new day;
            // otherwise only the calendar date matters, so 23:50 yesterday then 00:10 today is a
            // new day, while 08:00 then 22:00 on the same day is not.
            GameDate.IsNewDay = !hasLastTime || lastTime.Date != DateTime.Now.Date;
            // Every launch overwrites the saved time after the comparison, so the next launch
            // compares against this one.
            GameEntry.Setting.SetString(SettingKey.LastSignInTime, DateTime.Now.ToString());
            if (GameDate.IsNewDay)
            {
                GameEntry.Task.InitTodayTask();
                GameEntry.Setting.SetInt(SettingKey.TodayFreeTurntableRemainTime, FreeTurntableTimes);
                GameEntry.Setting.SetInt(SettingKey.TodayVideoPowerRemainTimes, VideoPowerTimes);
                GameEntry.Video.TodayShopVideoLookSum = 0;
                // Each call passes the negated running total, for example -120 when TodayUseCoin
                // is 120, so an additive update lands on zero.
                GameEntry.Coin.UpdateTodayUseCoin(-GameEntry.Coin.TodayUseCoin);
                GameEntry.Diamond.UpdateTodayUseDiamond(-GameEntry.Diamond.TodayUseDiamond);
            }
        }
    }
}
