// Stand-in of Unity's SceneManager, Scene and LoadSceneMode: scenes are not files here, so loading one loads no objects and unloading one destroys none;
// the manager only keeps the names of the loaded scenes, and an asynchronous load or unload is done at the start of the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public partial struct Scene
    {
        public string name { get; internal set; }

        public bool IsValid() => name != null;
    }

    public static partial class SceneManager
    {
        private static readonly List<string> s_Loaded = new List<string>();
        private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();

        static SceneManager()
        {
            Engine.FrameStarting += () =>
            {
                foreach (AsyncOperation o in s_Operations)
                {
                    o.isDone = true;
                }
                s_Operations.Clear();
            };
            Engine.Resetting += () =>
            {
                s_Loaded.Clear();
                s_Operations.Clear();
            };
        }

        public static int sceneCount => s_Loaded.Count;

        public static Scene GetActiveScene() => new Scene { name = s_Loaded.Count == 0 ? "" : s_Loaded[0] };

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                s_Loaded.Clear();
            }
            s_Loaded.Remove(sceneName);
            s_Loaded.Add(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
            return Later();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            s_Loaded.Remove(sceneName);
            return Later();
        }

        private static AsyncOperation Later()
        {
            AsyncOperation o = new AsyncOperation();
            s_Operations.Add(o);
            return o;
        }
    }
}
