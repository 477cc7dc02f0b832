// Stand-in of Unity's Screen and Application: a 1080x1920 portrait screen unless the host calls Screen.SetResolution; Application.Quit only raises Engine.QuitRequested.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static partial class Application
    {
        public static string persistentDataPath { get; internal set; } = "";

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }
}
