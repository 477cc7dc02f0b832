// Working replacement of UnityGameFramework's SceneComponent and WebRequestComponent: written from
// the callers, not from the framework's sources. Scenes load nothing and report success; web
// requests are real HTTP through UnityWebRequest, answered by events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityGameFramework.Runtime
{
    public sealed partial class SceneComponent : GameFrameworkComponent
    {
        private readonly List<string> m_LoadedSceneAssetNames = new List<string>();

        public string[] GetLoadedSceneAssetNames()
        {
            return m_LoadedSceneAssetNames.ToArray();
        }

        /// <summary>
        /// Loads nothing: the name is recorded, loading an already loaded name is accepted where
        /// the framework throws, the success event is queued at once and the priority is ignored.
        /// </summary>
        public void LoadScene(string sceneAssetName, int priority, object userData)
        {
            if (!m_LoadedSceneAssetNames.Contains(sceneAssetName))
            {
                m_LoadedSceneAssetNames.Add(sceneAssetName);
            }

            GameEntry.GetComponent<EventComponent>().Fire(this, new LoadSceneSuccessEventArgs(sceneAssetName, userData));
        }

        public void UnloadScene(string sceneAssetName)
        {
            // No unload event is fired, unlike the framework.
            m_LoadedSceneAssetNames.Remove(sceneAssetName);
        }
    }

    public sealed partial class WebRequestComponent : GameFrameworkComponent
    {
        private sealed class WebRequestInfo
        {
            public UnityWebRequest Request;
            public object UserData;
        }

        private readonly List<WebRequestInfo> m_Requests = new List<WebRequestInfo>();
        private int m_Serial;

        /// <summary>
        /// Sends a GET; its answer comes as a WebRequestSuccess or WebRequestFailure event.
        /// </summary>
        public int AddWebRequest(string webRequestUri, object userData)
        {
            WebRequestInfo info = new WebRequestInfo();
            info.Request = UnityWebRequest.Get(webRequestUri);
            info.UserData = userData;
            info.Request.SendWebRequest();
            m_Requests.Add(info);
            return ++m_Serial;
        }

        private void Update()
        {
            foreach (WebRequestInfo info in m_Requests.ToArray())
            {
                UnityWebRequest request = info.Request;
                if (!request.isDone)
                {
                    continue;
                }

                m_Requests.Remove(info);
                EventComponent eventComponent = GameEntry.GetComponent<EventComponent>();
                if (request.isNetworkError || request.isHttpError)
                {
                    eventComponent.Fire(this, new WebRequestFailureEventArgs(info.UserData));
                }
                else
                {
                    eventComponent.Fire(this, new WebRequestSuccessEventArgs(request.downloadHandler.data, info.UserData));
                }

                request.Dispose();
            }
        }
    }
}
