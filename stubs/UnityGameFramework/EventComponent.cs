// Working replacement of UnityGameFramework's BaseComponent, EventComponent and the event args the
// code uses: written from the callers, not from the framework's sources. Fire queues an event for
// the event component's next Update; FireNow delivers it at once.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using UnityEngine;

namespace GameFramework.Event
{
    public abstract partial class GameEventArgs : EventArgs
    {
        public abstract int Id { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed partial class BaseComponent : GameFrameworkComponent
    {
        public void ResetNormalGameSpeed()
        {
            Time.timeScale = 1f;
        }
    }

    public sealed partial class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<KeyValuePair<object, GameEventArgs>> m_Events = new Queue<KeyValuePair<object, GameEventArgs>>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handler == null)
            {
                throw new GameFrameworkException("Event handler is invalid.");
            }

            List<EventHandler<GameEventArgs>> handlers;
            if (!m_Handlers.TryGetValue(id, out handlers))
            {
                handlers = new List<EventHandler<GameEventArgs>>();
                m_Handlers.Add(id, handlers);
            }

            // A handler already subscribed to the id is skipped here, while the framework's event
            // component does not allow duplicate handlers and throws instead.
            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Removing a handler that is not subscribed does nothing (procedures unsubscribe twice).
        /// </summary>
        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            List<EventHandler<GameEventArgs>> handlers;
            if (m_Handlers.TryGetValue(id, out handlers))
            {
                // The framework throws when the handler is not subscribed to the id (or is null),
                // while here the remove simply finds nothing.
                handlers.Remove(handler);
            }
        }

        public void Fire(object sender, GameEventArgs e)
        {
            m_Events.Enqueue(new KeyValuePair<object, GameEventArgs>(sender, e));
        }

        public void FireNow(object sender, GameEventArgs e)
        {
            List<EventHandler<GameEventArgs>> handlers;
            if (!m_Handlers.TryGetValue(e.Id, out handlers))
            {
                return;
            }

            foreach (EventHandler<GameEventArgs> handler in handlers.ToArray())
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// The framework's event pool dequeues until its queue is empty, so events fired by
        /// handlers during the update are handled in that same update, not on the next one as here.
        /// </summary>
        private void Update()
        {
            // Only the events queued before this update; those fired by handlers wait for the next.
            for (int count = m_Events.Count; count > 0; count--)
            {
                KeyValuePair<object, GameEventArgs> e = m_Events.Dequeue();
                FireNow(e.Key, e.Value);
            }
        }
    }

    public sealed partial class OpenUIFormSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormSuccessEventArgs).GetHashCode();

        /// <summary>
        /// Built with new here, while the framework's event args come from a reference pool through
        /// a static Create and are released after handling.
        /// </summary>
        public OpenUIFormSuccessEventArgs(UIForm uiForm)
        {
            UIForm = uiForm;
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public UIForm UIForm { get; private set; }
    }

    public sealed partial class ShowEntitySuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ShowEntitySuccessEventArgs).GetHashCode();

        public ShowEntitySuccessEventArgs(Entity entity)
        {
            Entity = entity;
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public Entity Entity { get; private set; }
    }

    public sealed partial class LoadSceneSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneSuccessEventArgs).GetHashCode();

        public LoadSceneSuccessEventArgs(string sceneAssetName, object userData)
        {
            SceneAssetName = sceneAssetName;
            UserData = userData;
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public string SceneAssetName { get; private set; }

        public object UserData { get; private set; }
    }

    public sealed partial class LoadSceneFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneFailureEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public string SceneAssetName { get; private set; }

        public string ErrorMessage { get; private set; }

        public object UserData { get; private set; }
    }

    public sealed partial class LoadSceneUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneUpdateEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public string SceneAssetName { get; private set; }

        public float Progress { get; private set; }

        public object UserData { get; private set; }
    }

    public sealed partial class LoadSceneDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneDependencyAssetEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public string SceneAssetName { get; private set; }

        public string DependencyAssetName { get; private set; }

        public int LoadedCount { get; private set; }

        public int TotalCount { get; private set; }

        public object UserData { get; private set; }
    }

    public sealed partial class WebRequestSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestSuccessEventArgs).GetHashCode();

        private readonly byte[] m_WebResponseBytes;

        public WebRequestSuccessEventArgs(byte[] webResponseBytes, object userData)
        {
            m_WebResponseBytes = webResponseBytes;
            UserData = userData;
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public object UserData { get; private set; }

        public byte[] GetWebResponseBytes()
        {
            return m_WebResponseBytes;
        }
    }

    public sealed partial class WebRequestFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestFailureEventArgs).GetHashCode();

        public WebRequestFailureEventArgs(object userData)
        {
            UserData = userData;
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public object UserData { get; private set; }
    }
}
