/*
 * Checks for content updates at startup and then moves to ProcedurePreload. A web request fetches
 * a version file, which is parsed as JSON into VersionInfo. Its resource URL prefix and internal
 * resource version drive a chain of resource component calls: update the version list if needed,
 * check resources, then update resources if any need downloading. Every end of that chain, success
 * or failure, calls CheckVersionComplete, which sets the flag OnUpdate polls. So a failed request
 * or parse still lets startup continue with local resources. Web events are filtered by user data
 * so only this procedure's request is handled.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Localization;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityGameFramework.Runtime;
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace DalviRia
{
    public class ProcedureCheckVersion : ProcedureBase
    {
        /// <summary>
        /// Set only by CheckVersionComplete; once true, the next update switches to
        /// ProcedurePreload.
        /// </summary>
        private bool m_UpdateComplete = false;

        public override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);

            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);

            OpenUI();

            // Issued after subscribing, so the success or failure event for this request reaches
            // the handlers.
            RequestVersion();
        }

        public override void OnLeave(ProcedureOwner procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
        }

        public override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);

            if (!m_UpdateComplete)
            {
                return;
            }

            ChangeState<ProcedurePreload>(procedureOwner);
        }

        private void OpenUI()
        {
        }

        private void RequestVersion()
        {
            string versionInfoFilePath = "http://127.0.0.1/version/version.txt";
            // this is passed as user data so the handlers can tell this request's events apart
            // from others.
            GameEntry.WebRequest.AddWebRequest(versionInfoFilePath, this);
        }

        private void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs ne = (WebRequestSuccessEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }
            byte[] webData = ne.GetWebResponseBytes();
            VersionInfo jsonData = null;
            // Parse exceptions are swallowed here and handled the same as a null result below.
            try
            {
                jsonData = GameFramework.Utility.Json.ToObject<VersionInfo>(GameFramework.Utility.Converter.GetString(webData));
            }
            catch (System.Exception)
            {
            }
            // An unparseable response still completes the check, so startup continues without any
            // update.
            if (jsonData==null)
            {
                Log.Error("Parse VersionInfo failure.");
                CheckVersionComplete();
                return;
            }
            Log.Info("Latest game version is '{0}', local game version is '{1}'.", jsonData.LatestGameVersion, GameFramework.Version.GameVersion);

            // Set before the version list or resources are updated so their downloads use the
            // prefix from the response.
            GameEntry.Resource.UpdatePrefixUri = jsonData.ResUpdateUrl;

            // The version list is downloaded only when the framework reports NeedUpdate for the
            // internal resource version; for any other result, resources are checked against the
            // current list.
            if (GameFramework.Resource.CheckVersionListResult.NeedUpdate == GameEntry.Resource.CheckVersionList(jsonData.InternalResourceVersion))
            {
                // The lengths and hash codes from the response are passed on for the resource
                // component to check the downloaded list against, in both compressed and
                // uncompressed form.
                GameEntry.Resource.UpdateVersionList(jsonData.VersionListLength, jsonData.VersionListHashCode, jsonData.VersionListZipLength, jsonData.VersionListZipHashCode, new UpdateVersionListCallbacks(UpdateVersionListSuccessCallback, UpdateVersionListFailureCallback));
            }
            else
            {
                Log.Info("Version list no need to update.");
                GameEntry.Resource.CheckResources(CheckResourcesCompleteCallback);
            }
        }

        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs ne = (WebRequestFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            Log.Warning("Check version failure.");
            CheckVersionComplete();
        }

        private void UpdateVersionListSuccessCallback(string downloadPath, string downloadUri)
        {
            Log.Info("Update version list success.");
            // Resources are checked only after the new list is in place, so the set of downloads
            // is computed from it.
            GameEntry.Resource.CheckResources(CheckResourcesCompleteCallback);
        }

        private void UpdateVersionListFailureCallback(string downloadUri, string errorMessage)
        {
            Log.Warning("Update version list failure.");
            CheckVersionComplete();
        }
        private void CheckResourcesCompleteCallback(int removedCount, int updateCount, long updateTotalLength, long updateTotalZipLength)
        {
            Log.Info(Utility.Text.Format("Check resources complete removedCount:{0} updateCount:{1} updateTotalLength:{2} updateTotalZipLength:{3}", removedCount, updateCount, updateTotalLength, updateTotalZipLength));

            // If no resources need updating, the check completes at once; otherwise completion
            // waits for the update callback.
            if (updateCount <= 0)
            {
                CheckVersionComplete();
            }
            else
            {
                GameEntry.Resource.UpdateResources(UpdateResourcesCompleteCallback);
            }
        }
        private void UpdateResourcesCompleteCallback(IResourceGroup resourceGroup, bool result)
        {
            Log.Info(Utility.Text.Format("Update resources complete: result:{0}", result));
            // Completion is signalled whatever the result, so a failed resource update does not
            // hold up startup.
            CheckVersionComplete();
        }

        private void CheckVersionComplete()
        {
            Log.Info("check version complete.");
            m_UpdateComplete = true;
        }
    }
}
