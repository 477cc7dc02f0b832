// Stand-in of Unity's Debug: log lines on standard output (warnings prefixed "Warning: ", errors "Error: ", exceptions "Exception: "); drawing calls do nothing.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception)
        {
            while ((exception is TargetInvocationException || exception is AggregateException) && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            string[] frames = (exception.StackTrace ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
            string text = exception.GetType().Name + ": " + exception.Message;
            // Only the first three stack frames are kept, joined on one line; Unity's console gets
            // the whole trace.
            for (int i = 0; i < frames.Length && i < 3; i++)
            {
                text += " | " + frames[i].Trim();
            }
            Write("Exception: ", text);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static void Write(string prefix, object message)
        {
            Console.Out.WriteLine(prefix + (message ?? "Null").ToString().Replace("\r", "").Replace('\n', ' '));
        }
    }
}
