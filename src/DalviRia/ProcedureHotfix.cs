/*
 * Loads one Lua text asset through the resource component and then moves to ProcedurePreload. The
 * callbacks object is created on entry and dropped on leave. A successful load, an asset that is
 * not a TextAsset, and a load failure all end in HotfixComplete. That method sets the flag
 * OnUpdate polls, so a missing or invalid asset does not stop startup.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class ProcedureHotfix : ProcedureBase
    {
        private bool m_HotfixComplete = false;
        private LoadAssetCallbacks m_LoadAssetCallbacks;

        public override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            // Must exist before StartHotfix, which passes it to LoadAsset.
            m_LoadAssetCallbacks = new LoadAssetCallbacks(LoadAssetSuccessCallback, LoadAssetFailureCallback, LoadAssetUpdateCallback);


            StartHotfix();
        }

        public override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            m_LoadAssetCallbacks = null;
        }

        public override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);

            // Waits until one of the load callbacks has marked completion.
            if (!m_HotfixComplete)
            {
                return;
            }

            ChangeState<ProcedurePreload>(procedureOwner);
        }

        private void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData)
        {
            TextAsset data = asset as TextAsset;
            // A failed type check only logs a warning; both paths mark the hotfix complete.
            if (data == null)
            {
                Log.Warning("Config asset '{0}' is invalid.", assetName);
                HotfixComplete();
                return;
            }
            HotfixComplete();
        }

        private void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Log.Warning(Utility.Text.Format("Load lua asset failure status:{0} error:{1} userData:{2}", status, errorMessage, userData));
            // The failure is logged with its status and message, and the hotfix still completes so
            // startup continues.
            HotfixComplete();
        }

        private void LoadAssetUpdateCallback(string assetName, float progress, object userData)
        {
        }

        private void StartHotfix()
        { 
            Log.Info("Hotfix Start.");
            GameEntry.Resource.LoadAsset("Assets/Res/Lua/HotfixBug.lua.txt", m_LoadAssetCallbacks);
        }

        private void HotfixComplete()
        {
            Log.Info("Hotfix complete.");
            m_HotfixComplete = true;
        }
    }
}
