/*
 * Loads the scene whose id is stored in the FSM data "NextSceneId", after stopping sounds and
 * clearing out entities, UI forms and every loaded scene. Once that scene is loaded, it hands
 * control to ProcedureMain for the main scene id or to ProcedureGame for any other id. OnEnter
 * subscribes four scene-load handlers and starts the load with this procedure as user data. Each
 * handler ignores events whose user data is not this instance. Only the success handler sets the
 * completion flag that OnUpdate polls, and OnLeave removes the same four subscriptions.
 */
using System;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class ProcedureChangeScene : ProcedureBase
    {
        /// <summary>
        /// Scene id in the DRScene table that routes to ProcedureMain; every other id routes to
        /// ProcedureGame.
        /// </summary>
        private const int MainSceneId = 1;

        private bool m_ChangeToMain=false;
        /// <summary>
        /// Reset on every entry so a load completed during an earlier visit cannot trigger an
        /// immediate switch.
        /// </summary>
        private bool m_IsChangeSceneComplete = false;
        private int m_BackgroundMusicId;
        
        public override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            m_IsChangeSceneComplete = false;

            // Subscribing before LoadScene is called ensures no event from this load arrives
            // unhandled; OnLeave must unsubscribe exactly these handlers.
            GameEntry.Event.Subscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            GameEntry.Event.Subscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            GameEntry.Event.Subscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            GameEntry.Event.Subscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependencyAsset);
            //停止所有声音
            GameEntry.Sound.StopAllLoadingSounds();
            GameEntry.Sound.StopAllLoadedSounds();
            //卸载实体
            GameEntry.Entity.HideAllLoadingEntities();
            GameEntry.Entity.HideAllLoadedEntities();
            //卸载界面
            GameEntry.UI.CloseAllLoadingUIForms();
            GameEntry.UI.CloseAllLoadedUIForms();
            //卸载场景
            string[] loadedSceneAssetNames = GameEntry.Scene.GetLoadedSceneAssetNames();
            for (int i=0
                ;i < loadedSceneAssetNames.Length; i++)
            {
                GameEntry.Scene.UnloadScene(loadedSceneAssetNames[i]);
            }
            GameEntry.Base.ResetNormalGameSpeed();
            // The caller must store a VarInt under "NextSceneId" before changing to this
            // procedure. For example, a value of 1 routes to ProcedureMain once the load succeeds.
            int sceneId = procedureOwner.GetData<VarInt>("NextSceneId").Value;
            m_ChangeToMain = sceneId == MainSceneId;
            // If the id has no row, a warning is logged and no load starts, so the completion flag
            // stays false and the procedure remains here.
            DRScene drScene = GameEntry.DataTable.GetDataTable<DRScene>().GetDataRow(sceneId);
            if (drScene == null)
            {
                Log.Warning("Can not load scene '{0}' from data table.", sceneId.ToString());
                return;
            }
            // Passing this as user data is what lets the handlers below match events to this
            // request; the priority argument is 0.
            GameEntry.Scene.LoadScene(AssetUtility.GetSceneAsset(drScene.AssetName), 0, this);

            m_BackgroundMusicId = drScene.BackgroundMusicId;
        }

        public override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            GameEntry.Event.Unsubscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            GameEntry.Event.Unsubscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            GameEntry.Event.Unsubscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependencyAsset);

            base.OnLeave(procedureOwner, isShutdown);
        }

        public override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);

            // Waits for the success handler; a load failure only logs an error and leaves this
            // flag false.
            if (!m_IsChangeSceneComplete)
            {
                return;
            }
            if (m_ChangeToMain)
            {
                ChangeState<ProcedureMain>(procedureOwner);
            }
            else
            {
                ChangeState<ProcedureGame>(procedureOwner);
            }
        }
        private void OnLoadSceneSuccess(object sender, GameEventArgs e)
        {
            LoadSceneSuccessEventArgs ne = (LoadSceneSuccessEventArgs)e;
            // Events from loads started by other callers carry different user data and are
            // ignored.
            if (ne.UserData != this)
            {
                return;
            }

            Log.Info("Load scene '{0}' OK.", ne.SceneAssetName);
            m_IsChangeSceneComplete = true;
        }

        private void OnLoadSceneFailure(object sender, GameEventArgs e)
        {
            LoadSceneFailureEventArgs ne = (LoadSceneFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            Log.Error("Load scene '{0}' failure, error message '{1}'.", ne.SceneAssetName, ne.ErrorMessage);
        }

        private void OnLoadSceneUpdate(object sender, GameEventArgs e)
        {
            LoadSceneUpdateEventArgs ne = (LoadSceneUpdateEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            Log.Info("Load scene '{0}' update, progress '{1}'.", ne.SceneAssetName, ne.Progress.ToString("P2"));
        }

        private void OnLoadSceneDependencyAsset(object sender, GameEventArgs e)
        {
            LoadSceneDependencyAssetEventArgs ne = (LoadSceneDependencyAssetEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            Log.Info("Load scene '{0}' dependency asset '{1}', count '{2}/{3}'.", ne.SceneAssetName, ne.DependencyAssetName, ne.LoadedCount.ToString(), ne.TotalCount.ToString());
        }
    }
}
