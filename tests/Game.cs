// Plays the game as the host does: a fresh save folder, the scene, the server stand-in, and the host's typed commands; the log is captured.
using System;
using System.IO;
using System.Reflection.Emit;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Game : IDisposable
    {
        private readonly TextWriter m_Console = Console.Out;
        private readonly StringWriter m_Log = new StringWriter();
        public readonly string SaveFolder;
        public Session Session { get; private set; }

        // consent: answer the first start's privacy dialog with confirm
        public Game(bool consent = true, bool online = true, string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "dalviria-test-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(m_Log);
            // a new process for the game: its static state starts over
            foreach (Type type in typeof(DalviRia.GameEntry).Assembly.GetTypes())
            {
                if (type.TypeInitializer != null && !type.ContainsGenericParameters)
                {
                    // ConstructorInfo.Invoke runs a type initializer only once a process; a call in IL runs it again
                    DynamicMethod initializer = new DynamicMethod("cctor", null, Type.EmptyTypes, typeof(Game).Module, true);
                    ILGenerator il = initializer.GetILGenerator();
                    il.Emit(OpCodes.Call, type.TypeInitializer);
                    il.Emit(OpCodes.Ret);
                    initializer.Invoke(null, null);
                }
            }
            Session = new Session(SaveFolder, online);
            if (consent && PlayerPrefs.GetString("privacy") == "")
            {
                Run("wait 1", "click confirm");
            }
        }

        // runs the commands and returns what they logged
        public string Run(params string[] commands)
        {
            int start = m_Log.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                Session.Execute(command);
            }
            return m_Log.ToString().Substring(start);
        }

        public string Log => m_Log.ToString();

        // the same save folder started again, as a player restarting the app
        public Game Restart()
        {
            Dispose();
            return new Game(true, true, SaveFolder);
        }

        public void Dispose()
        {
            Session.Dispose();
            Console.SetOut(m_Console);
        }
    }
}
