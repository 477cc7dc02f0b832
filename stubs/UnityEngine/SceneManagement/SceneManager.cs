// Stand-in of Unity's UnityEngine.SceneManagement: nothing in the code loads a Unity scene (the framework's SceneComponent loads nothing),
// so only the namespace that AdManager, LaunchUIForm, MainUIForm, TouchForm and LevelChoseForm import is kept, holding LoadSceneMode.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
    }
}
