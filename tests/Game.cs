// Plays the game as the host does: a fresh save folder, the scene, the server stand-in, and the host's typed commands; the log is captured.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
                if (type.TypeInitializer != null)
                {
                    // Invoke runs a type initializer only the first time; its code is called again directly
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    unsafe { ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
                }
            }
            Session = new Session(SaveFolder, online, 1);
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

        // runs 0.1 s steps until the condition holds or max seconds have passed; returns whether it holds
        public bool WaitFor(Func<bool> condition, float max)
        {
            for (float t = 0; t < max && !condition(); t += 0.1f)
            {
                Run("wait 0.1");
            }
            return condition();
        }

        // starts a level as a chapter button does, the guide done, reads a first or boss level's dialogue through, and runs until the chain moves
        public void Play(int process, int level)
        {
            Run("wait 3");
            GameEntry.Setting.SetBool(SettingKey.IsFinishGuide, true);
            GameEntry.Level.SetCurrProcess(process);
            GameEntry.Level.CurLevel = level;
            ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).StartGame();
            Func<bool> running = () => GameBulletinBord.BallManager?.GameState == GameState.runningTime && GameBulletinBord.FireManager.CurrBattery != null;
            while (!WaitFor(() => running() || Run("forms").Contains("DialogueForm"), 15) || !running())
            {
                Run("click NestBtn", "wait 0.3");
            }
        }

        // taps at the screen point of a map point and lets go: the battery aims there and fires
        public string Fire(Vector3 world)
        {
            Vector3 p = GameEntry.Map.ModelCamera.WorldToScreenPoint(world);
            string at = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0} {1:0}", p.x, p.y);
            return Run("down " + at, "up " + at);
        }

        // the pill in the battery, or the one after it
        public static FireBall Pill(bool next = false)
        {
            Battery battery = GameBulletinBord.FireManager.CurrBattery;
            return (next ? battery.NextTran : battery.FireTran).GetComponentInChildren<FireBall>();
        }

        // a later start of a fresh save (online or not): the main menu, its daily sign-in popup closed
        public static Game AtMainMenu(bool online = true)
        {
            Game first = new Game();
            first.Run("wait 2");
            first.Dispose();
            Game game = new Game(true, online, first.SaveFolder);
            game.Run("wait 2", "click SignInForm(Clone)/CloseBtn", "wait 0.5");
            return game;
        }

        // taps an object that a path cannot tell apart (an item of a list), then half a second of frames
        public void Tap(Transform target)
        {
            EventSystem.current.Tap(target.gameObject);
            Run("wait 0.5");
        }

        // the text at the path, e.g. "NormalTipForm(Clone)/text"
        public static string TextAt(string path) => Session.Find(path).GetComponent<Text>().text;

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
