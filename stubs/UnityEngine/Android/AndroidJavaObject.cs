// Stand-in of Unity's AndroidJavaObject and AndroidJavaClass, with a plain stand-in of the phone's native side behind them (the vivo ad SDK that VIVO.VIVOSdk calls):
// every call is logged; "ShowRewardVideo" answers as the SDK would, through UnitySendMessage("UnityAndroid", "AndroidToUnity", "4_<state>") on the next three frames:
// shown (2), rewarded (4), closed (3) - AnroidToUnityType.RewardVideo and AdCallBackState in src/AdManager.cs.
namespace UnityEngine
{
    public partial class AndroidJavaObject
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args) => Native(methodName, args);

        // an object field (e.g. UnityPlayer.currentActivity) is a new object of that name
        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
        }

        private void Native(string methodName, object[] args)
        {
            Debug.Log("Android " + m_ClassName + "." + methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "ShowRewardVideo")
            {
                Engine.SendLater("UnityAndroid", "AndroidToUnity", "4_2", 1);
                Engine.SendLater("UnityAndroid", "AndroidToUnity", "4_4", 2);
                Engine.SendLater("UnityAndroid", "AndroidToUnity", "4_3", 3);
            }
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
