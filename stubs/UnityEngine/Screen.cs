// Stand-in of Unity's Screen and Application: a 1080x1920 portrait screen; Application.Quit only raises Engine.QuitRequested.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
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
