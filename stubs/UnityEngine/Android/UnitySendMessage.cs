// Stand-in only: Engine.UnitySendMessage, by which the phone's native side calls a method of a named object (as Android's UnityPlayer.UnitySendMessage);
// the message is delivered at the start of the next frame to GameObject.Find(objectName).SendMessage(methodName, message).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static readonly List<KeyValuePair<int, string[]>> s_NativeMessages = new List<KeyValuePair<int, string[]>>();
        private static bool s_NativeHooked;

        public static void UnitySendMessage(string objectName, string methodName, string message) => SendLater(objectName, methodName, message, 1);

        // delivered at the start of the frame that many frames on
        internal static void SendLater(string objectName, string methodName, string message, int frames)
        {
            if (!s_NativeHooked)
            {
                s_NativeHooked = true;
                FrameStarting += DeliverNativeMessages;
                Resetting += s_NativeMessages.Clear;
            }
            s_NativeMessages.Add(new KeyValuePair<int, string[]>(Time.frameCount + frames, new[] { objectName, methodName, message }));
        }

        private static void DeliverNativeMessages()
        {
            foreach (KeyValuePair<int, string[]> m in s_NativeMessages.ToArray())
            {
                if (m.Key > Time.frameCount)
                {
                    continue;
                }
                s_NativeMessages.Remove(m);
                GameObject go = GameObject.Find(m.Value[0]);
                if (go == null)
                {
                    Debug.LogWarning("UnitySendMessage: object " + m.Value[0] + " not found");
                }
                else
                {
                    go.SendMessage(m.Value[1], m.Value[2]);
                }
            }
        }
    }
}
