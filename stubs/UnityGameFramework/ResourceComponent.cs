// Working replacement of UnityGameFramework's ResourceComponent and GameFramework.Resource's
// callbacks: written from the callers, not from the framework's sources. Assets come from
// AssetFiles at their asset paths; LoadAsset answers on a later frame. There is no remote version
// list, so the version members report that nothing needs updating.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Resource
{
    public enum LoadResourceStatus
    {
        NotExist,
    }

    public enum CheckVersionListResult
    {
        Updated,
        NeedUpdate,
    }

    public partial interface IResourceGroup
    {
    }

    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);

    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    public delegate void LoadAssetUpdateCallback(string assetName, float progress, object userData);

    public delegate void UpdateVersionListSuccessCallback(string downloadPath, string downloadUri);

    public delegate void UpdateVersionListFailureCallback(string downloadUri, string errorMessage);

    public delegate void CheckResourcesCompleteCallback(int removedCount, int updateCount, long updateTotalLength, long updateTotalZipLength);

    public delegate void UpdateResourcesCompleteCallback(IResourceGroup resourceGroup, bool result);

    public sealed partial class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback = null, LoadAssetUpdateCallback loadAssetUpdateCallback = null)
        {
            if (loadAssetSuccessCallback == null)
            {
                throw new GameFrameworkException("Load asset success callback is invalid.");
            }

            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
            LoadAssetUpdateCallback = loadAssetUpdateCallback;
        }

        public LoadAssetSuccessCallback LoadAssetSuccessCallback { get; private set; }

        public LoadAssetFailureCallback LoadAssetFailureCallback { get; private set; }

        public LoadAssetUpdateCallback LoadAssetUpdateCallback { get; private set; }
    }

    public sealed partial class UpdateVersionListCallbacks
    {
        // UpdateVersionList always succeeds, so the failure callback is not kept
        public UpdateVersionListCallbacks(UpdateVersionListSuccessCallback updateVersionListSuccessCallback, UpdateVersionListFailureCallback updateVersionListFailureCallback = null)
        {
            // The success callback is not checked for null, unlike the framework, which throws
            // when it is missing.
            UpdateVersionListSuccessCallback = updateVersionListSuccessCallback;
        }

        public UpdateVersionListSuccessCallback UpdateVersionListSuccessCallback { get; private set; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed partial class ResourceComponent : GameFrameworkComponent
    {
        private sealed class LoadRequest
        {
            public string AssetName;
            public LoadAssetCallbacks Callbacks;
            public object UserData;
            public int Frame;
            public float StartTime;
        }

        private readonly List<LoadRequest> m_Requests = new List<LoadRequest>();

        public string UpdatePrefixUri { get; set; }

        public CheckVersionListResult CheckVersionList(int latestInternalResourceVersion)
        {
            // Fixed to Updated whatever version is given, so NeedUpdate never comes from here,
            // while the framework compares against the version list it holds.
            return CheckVersionListResult.Updated;
        }

        public void UpdateVersionList(int versionListLength, int versionListHashCode, int versionListZipLength, int versionListZipHashCode, UpdateVersionListCallbacks updateVersionListCallbacks)
        {
            // Answers at once with an empty download path and ignores the lengths and hash codes,
            // while the framework downloads the list and answers later.
            updateVersionListCallbacks.UpdateVersionListSuccessCallback(string.Empty, UpdatePrefixUri);
        }

        public void CheckResources(CheckResourcesCompleteCallback checkResourcesCompleteCallback)
        {
            // Reports nothing removed and nothing to update, at once and without checking any
            // file.
            checkResourcesCompleteCallback(0, 0, 0L, 0L);
        }

        public void UpdateResources(UpdateResourcesCompleteCallback updateResourcesCompleteCallback)
        {
            // Reports success with no resource group, at once and without downloading anything.
            updateResourcesCompleteCallback(null, true);
        }

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks)
        {
            LoadAsset(assetName, 0, loadAssetCallbacks, null);
        }

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks, object userData)
        {
            LoadAsset(assetName, 0, loadAssetCallbacks, userData);
        }

        /// <summary>
        /// Loads an asset; its callbacks run on a later frame (the priority is not used).
        /// </summary>
        public void LoadAsset(string assetName, int priority, LoadAssetCallbacks loadAssetCallbacks, object userData)
        {
            if (string.IsNullOrEmpty(assetName) || loadAssetCallbacks == null)
            {
                throw new GameFrameworkException("Asset name or load asset callbacks is invalid.");
            }

            LoadRequest request = new LoadRequest();
            request.AssetName = assetName;
            request.Callbacks = loadAssetCallbacks;
            request.UserData = userData;
            request.Frame = Time.frameCount;
            request.StartTime = Time.realtimeSinceStartup;
            m_Requests.Add(request);
        }

        public object LoadAssetSynchronous(string assetName, Type assetType = null, int priority = 0, object userData = null)
        {
            return AssetFiles.Load(assetName, assetType);
        }

        public Sprite LoadsSpriteSynchronous(string assetName)
        {
            return AssetFiles.Load(assetName, typeof(Sprite)) as Sprite;
        }

        private void Update()
        {
            List<LoadRequest> due = m_Requests.FindAll(r => r.Frame < Time.frameCount);
            m_Requests.RemoveAll(r => r.Frame < Time.frameCount);
            foreach (LoadRequest request in due)
            {
                try
                {
                    Answer(request);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        private void Answer(LoadRequest request)
        {
            object asset = AssetFiles.Load(request.AssetName);
            if (asset == null)
            {
                string errorMessage = Utility.Text.Format("Can not load asset '{0}'.", request.AssetName);
                if (request.Callbacks.LoadAssetFailureCallback != null)
                {
                    request.Callbacks.LoadAssetFailureCallback(request.AssetName, LoadResourceStatus.NotExist, errorMessage, request.UserData);
                }
                else
                {
                    Log.Warning(errorMessage);
                }

                return;
            }

            if (request.Callbacks.LoadAssetUpdateCallback != null)
            {
                request.Callbacks.LoadAssetUpdateCallback(request.AssetName, 1f, request.UserData);
            }

            request.Callbacks.LoadAssetSuccessCallback(request.AssetName, asset, Time.realtimeSinceStartup - request.StartTime, request.UserData);
        }
    }
}
