/*
 * Turns GameFramework's callback-based asset loading into an awaitable Task. LoadResourceAsync
 * passes the resource component a pair of callbacks that complete a TaskCompletionSource. The task
 * yields a LoadInfoSuccess holding the loaded asset, or a LoadInfoFail holding the status and
 * error message. A failed load still completes the task normally, so callers must check the
 * result's type rather than catch an exception.
 */
using GameFramework.Resource;
using System;
using System.Threading.Tasks;

namespace DalviRia
{
    public static class ResourcesUtiliy
    {
        /// <summary>
        /// 异步加载资源
        /// </summary>
        /// <param name="assetName">资源地址</param>
        /// <param name="priority">优先级</param>
        /// <param name="userData">附带数据</param>
        public static Task<LoadInfo> LoadResourceAsync(string assetName, int priority = 0, object userData = null)
        {
            // The returned task completes only when the resource component invokes one of the
            // callbacks below.
            TaskCompletionSource<LoadInfo> tcs = new TaskCompletionSource<LoadInfo>();
            LoadAssetCallbacks loadAssetCallbacks = new LoadAssetCallbacks(
                delegate (string AssetName, object asset, float duration, object data)
                {
                    try
                    {
                        // Carries the asset, the load duration and the userData given to
                        // LoadResourceAsync back to the awaiting caller.
                        LoadInfoSuccess loadInfoSuccess = new LoadInfoSuccess(AssetName, asset, duration, data);
                        tcs.SetResult(loadInfoSuccess);
                    }
                    catch (Exception ex)
                    {
                        // An exception while building the result faults the task instead of
                        // leaving it pending forever.
                        tcs.SetException(new Exception(string.Format("Error: {0}", ex)));
                    }
                },
                delegate (string AssetName, LoadResourceStatus status, string err, object data)
                {
                    try
                    {
                        LoadInfoFail loadInfoFail = new LoadInfoFail(AssetName, status, err, data);
                        // The failure is delivered as a normal result, so awaiting the task does
                        // not throw for a failed load.
                        tcs.SetResult(loadInfoFail);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(new Exception(string.Format("Error: {0}", ex)));
                    }
                });

            // The callbacks are wired up before the task is returned, so a load that finishes
            // inside this call leaves the task already completed.
            GameEntry.Resource.LoadAsset(assetName, priority, loadAssetCallbacks, userData);

            return tcs.Task;
        }
    }

    public class LoadInfoSuccess : LoadInfo
    {
        /// <summary>
        /// These properties are set once by the constructor and read-only outside the class.
        /// </summary>
        public string AssetName { get; private set; }
        public object Asset { get; private set; }
        public float Duration { get; private set; }
        public object UserData { get; private set; }

        public LoadInfoSuccess(string AssetName, object Asset, float duration, object userData)
        {
            this.AssetName = AssetName;
            this.Asset = Asset;
            this.Duration = duration;
            this.UserData = userData;
        }
    }

    public class LoadInfoFail : LoadInfo
    {
        /// <summary>
        /// Unlike LoadInfoSuccess, these are public fields that any holder of the object can
        /// overwrite.
        /// </summary>
        public string AssetName;
        public LoadResourceStatus Status;
        public string ErroMsg;
        public object UserData;

        public LoadInfoFail(string assetName, LoadResourceStatus status, string err, object userData)
        {
            AssetName = assetName;
            Status = status;
            ErroMsg = err;
            UserData = userData;
        }
    }
}
