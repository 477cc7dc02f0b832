// Stand-in only: the frame loop that plays Unity's player loop (clock, Start, FixedUpdate, Update, coroutines, await continuations, LateUpdate, end of frame, destruction), and the world's registry of live objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static string s_ContentRoot;
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Component> s_Tickers = new List<Component>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_DelayedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly LoopContext s_Context = new LoopContext();

        /// <summary>
        /// Each Step moves the clock on by this fixed amount, and Run steps frames back to back
        /// without waiting, unlike Unity, whose frame time follows the real clock.
        /// </summary>
        public static float FrameTime = 1f / 60f;
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();
        public static bool QuitRequested { get; internal set; }

        // other parts of the stand-in clear their static state here, and act at the start of each frame
        internal static event Action Resetting;
        internal static event Action FrameStarting;

        public static string ContentRoot
        {
            get
            {
                if (s_ContentRoot == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    {
                        if (File.Exists(Path.Combine(d.FullName, "DalviRia.sln")) || File.Exists(Path.Combine(d.FullName, "src", "DalviRia.csproj")))
                        {
                            s_ContentRoot = d.FullName;
                            break;
                        }
                    }
                    s_ContentRoot = s_ContentRoot ?? Directory.GetCurrentDirectory();
                }
                return s_ContentRoot;
            }
            set { s_ContentRoot = value; }
        }

        public static IEnumerable<GameObject> SceneRoots
        {
            get
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && (go.hideFlags & HideFlags.HideInHierarchy) == 0)
                    {
                        yield return go;
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static void RegisterTicker(Component c) => s_Tickers.Add(c);

        public static void Reset(string persistentDataPath)
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Tickers.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroys.Clear();
            s_Context.Clear();
            Time.Reset();
            Input.Reset();
            AssetFiles.Clear();
            QuitRequested = false;
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
            Guard(Resetting);
        }

        public static void Run(float seconds)
        {
            for (double t = 0; t < seconds - 1e-4; t += FrameTime)
            {
                Step();
            }
        }

        public static void Step()
        {
            // The loop context is set on the calling thread at each Step, where Unity installs its
            // own context on the main thread once.
            SynchronizationContext.SetSynchronizationContext(s_Context);
            Time.Advance(FrameTime);
            Input.BeginFrame();
            Guard(FrameStarting);

            int n = s_Tickers.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = s_Tickers[i];
                if (!c.m_Started && !c.m_Destroyed && c.IsActiveAndEnabled)
                {
                    c.m_Started = true;
                    Lifecycle.Invoke(c, Lifecycle.Of(c.GetType()).Start);
                }
            }
            // FixedUpdate catches up with the clock here with no limit, unlike Unity, which bounds
            // each frame's catch-up by Time.maximumDeltaTime.
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                Tick(m => m.FixedUpdate);
                Time.s_InFixed = false;
            }
            Tick(m => m.Update);
            RunCoroutines(false);
            s_Context.Drain();
            Tick(m => m.LateUpdate);
            // End-of-frame coroutines resume right after LateUpdate with nothing rendered in
            // between, where Unity resumes WaitForEndOfFrame only after the frame's cameras and
            // GUI have rendered.
            RunCoroutines(true);

            for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_DelayedDestroys[i].Value <= Time.time)
                {
                    s_DestroyQueue.Add(s_DelayedDestroys[i].Key);
                    s_DelayedDestroys.RemoveAt(i);
                }
            }
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                DestroyNow(s_DestroyQueue[i]);
            }
            s_DestroyQueue.Clear();
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Tickers.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void Guard(Action a)
        {
            try
            {
                a?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Tick(Func<Lifecycle.Messages, MethodInfo> pick)
        {
            int n = s_Tickers.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = s_Tickers[i];
                if (c.m_Started && !c.m_Destroyed && c.IsActiveAndEnabled)
                {
                    Lifecycle.Invoke(c, pick(Lifecycle.Of(c.GetType())));
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            int n = s_Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = s_Coroutines[i];
                if (!c.m_Done && c.IsDue(endOfFrame))
                {
                    c.Advance();
                }
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_DelayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
            else if (!s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.m_Live && go.activeInHierarchy)
                {
                    go.DeactivateTree();
                }
                DestroyTree(go);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                GameObject.Disable(c);
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
                if (c.m_Awoken)
                {
                    Lifecycle.Invoke(c, Lifecycle.Of(c.GetType()).OnDestroy);
                }
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                c.m_Destroyed = true;
                if (c.m_Awoken)
                {
                    Lifecycle.Invoke(c, Lifecycle.Of(c.GetType()).OnDestroy);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
        }

        // runs await continuations on the loop thread, in the frame after they were posted
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (m_Queue)
                {
                    m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void Clear()
            {
                lock (m_Queue)
                {
                    m_Queue.Clear();
                }
            }

            internal void Drain()
            {
                int n;
                lock (m_Queue)
                {
                    n = m_Queue.Count;
                }
                for (int i = 0; i < n; i++)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    lock (m_Queue)
                    {
                        item = m_Queue.Dequeue();
                    }
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
