// One run of the game as a player has it: a fresh world, the server stand-in, the scene, and the typed commands of the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace Host
{
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// Stays null when the session is offline, which is why Dispose uses the null-conditional
        /// call.
        /// </summary>
        private readonly RankServer m_Server;

        public Session(string saveFolder, bool online = true, int? seed = null)
        {
            // the game parses its tables' decimals with the current culture, as on a phone set to English
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The world is reset to the given save folder before the seed, the host map and the
            // scene are set up.
            Engine.Reset(saveFolder);
            if (seed.HasValue)
            {
                // With a seed, the random draws repeat from run to run; without one, the engine's
                // own seeding is left in place.
                UnityEngine.Random.InitState(seed.Value);
            }
            // Emptied first so no host entries survive from an earlier session.
            Engine.HostMap.Clear();
            string address = "127.0.0.1:9";
            if (online)
            {
                m_Server = new RankServer(Path.Combine(Engine.ContentRoot, "stubs", "Server", "cdn"));
                address = m_Server.Address;
            }
            // the hosts the game names, including the version address, all point at the stand-in (or at a closed port when offline)
            foreach (string host in new[] { "rank.example", "cdn.example", "127.0.0.1" })
            {
                Engine.HostMap[host] = address;
            }
            SceneBuilder.Build();
            // One step after the build, so the new components have run before the first command
            // arrives, just as Execute steps after each input command.
            Engine.Step();
        }

        public void Dispose()
        {
            m_Server?.Dispose();
        }

        // runs one command line; returns false on quit
        public bool Execute(string line)
        {
            // The split stops at four words, so the fourth keeps the rest of the line with its
            // inner spaces: "send Obj Method a b c" gives "send", "Obj", "Method", "a b c".
            string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line does nothing and keeps the loop in Main running.
                return true;
            }
            switch (words[0])
            {
                case "wait":
                    // Returns at once because Run advances the game itself, so no extra Step
                    // follows.
                    Engine.Run(Number(words[1]));
                    return true;
                case "click":
                    // The words after "click" are joined back with single spaces, so a path with
                    // spaces in its names still matches: "click UI/Start Button" looks for
                    // "UI/Start Button".
                    EventSystem.current.Tap(Find(string.Join(" ", words.Skip(1))));
                    break;
                case "down":
                case "up":
                    // Sets the pointer at screen coordinates, pressed for "down" and released for
                    // "up".
                    Input.SetPointer(new Vector2(Number(words[1]), Number(words[2])), words[0] == "down");
                    break;
                case "drag":
                    EventSystem.current.Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                    break;
                case "key":
                    // Enum.Parse matches the key name case-sensitively. An unknown name throws,
                    // and Main prints it as an "Error:" line and goes on.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    break;
                case "type":
                    // The text is cut from the raw line after the field path, so its inner spaces
                    // survive: "type Form/Input hello world" gives "hello world". With no text
                    // after the path it is empty.
                    string typed = words.Length > 2 ? line.Substring(line.IndexOf(words[1]) + words[1].Length + 1) : "";
                    GameObject field = Find(words[1]);
                    // Uses Get rather than GetComponent, so a placeholder object does not create a
                    // dropdown just by being asked for one.
                    Dropdown dropdown = Get<Dropdown>(field.transform);
                    if (dropdown != null)
                    {
                        // a dropdown: the option of that index picked
                        dropdown.value = int.Parse(typed, CultureInfo.InvariantCulture);
                        break;
                    }
                    // Anything that is not a dropdown must carry an InputField.
                    field.GetComponent<InputField>().text = typed;
                    break;
                case "send":
                    // Passes the object name, method name and optional argument (the rest of the
                    // line) to the engine's message entry.
                    Engine.UnitySendMessage(words[1], words[2], words.Length > 3 ? words[3] : "");
                    break;
                case "show":
                    GameObject root = words.Length > 1 ? Find(words[1]) : null;
                    Console.Write(Show(root));
                    // Only prints, so it returns without a step and the game does not advance.
                    return true;
                case "forms":
                    foreach (UIForm form in GameEntry.GetComponent<UIComponent>().GetAllLoadedUIForms())
                    {
                        // One line per loaded form: its serial id, then the class name of its
                        // logic.
                        Console.WriteLine("{0} {1}", form.SerialId, form.Logic.GetType().Name);
                    }
                    return true;
                case "quit":
                    // Main leaves its loop on false and disposes the session.
                    return false;
                default:
                    // Unknown commands print a notice and do not step the game.
                    Console.WriteLine("Unknown command: " + words[0]);
                    return true;
            }
            // Every input command that breaks out of the switch advances one step so the game
            // reacts to it. The method returns false if the game asked to quit during that step.
            Engine.Step();
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// Parsed with the invariant culture, so "0.5" reads the same whatever culture is current.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        // the active object whose hierarchy path ends with the given path; the last one found (the newest) wins
        public static GameObject Find(string path)
        {
            // A "/" is put before both the object's path and the search path, so "Button" matches
            // ".../Button" but not ".../StartButton". Because the walk is depth-first, the last
            // match is the last one in that order.
            GameObject found = Walk().LastOrDefault(go => ("/" + PathOf(go)).EndsWith("/" + path.Trim('/')));
            if (found == null)
            {
                // The exception reaches Main, which prints it as an "Error:" line.
                throw new ArgumentException("No active object at " + path);
            }
            return found;
        }

        /// <summary>
        /// Depth-first, pre-order walk that uses an explicit stack. An inactive object is skipped
        /// together with everything below it.
        /// </summary>
        private static IEnumerable<GameObject> Walk()
        {
            // The roots are reversed before pushing so the first root pops first.
            Stack<Transform> stack = new Stack<Transform>(Engine.SceneRoots.Where(go => go.activeSelf).Select(go => go.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                // Children are pushed last to first so they pop in their hierarchy order.
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    if (t.GetChild(i).gameObject.activeSelf)
                    {
                        stack.Push(t.GetChild(i));
                    }
                }
            }
        }

        private static string PathOf(GameObject go)
        {
            // Recurses up to the root and joins the names with "/", e.g. "UI/UI Form
            // Instances/LoadForm".
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        // the active hierarchy below root (or the whole scene) with the texts, values and toggles on it
        public static string Show(GameObject root)
        {
            StringBuilder text = new StringBuilder();
            // With a root, only that subtree is printed; without one, every active scene root is
            // printed in turn.
            foreach (GameObject go in root != null ? new[] { root } : Engine.SceneRoots.Where(g => g.activeSelf))
            {
                Show(go.transform, 0, text);
            }
            return text.ToString();
        }

        // a lookup that never makes a component (a placeholder answers GetComponent with a new one)
        private static T Get<T>(Transform t) where T : Component => t.GetComponents<Component>().OfType<T>().FirstOrDefault();

        private static void Show(Transform t, int depth, StringBuilder text)
        {
            // Each depth level indents by two spaces.
            text.Append(' ', depth * 2).Append(t.name);
            Text label = Get<Text>(t);
            // A disabled label is left out of the output.
            if (label != null && label.enabled)
            {
                text.Append(" \"").Append(label.text).Append('"');
            }
            InputField input = Get<InputField>(t);
            if (input != null)
            {
                text.Append(" [input \"").Append(input.text).Append("\"]");
            }
            Toggle toggle = Get<Toggle>(t);
            if (toggle != null)
            {
                text.Append(toggle.isOn ? " [on]" : " [off]");
            }
            Slider slider = Get<Slider>(t);
            if (slider != null)
            {
                // Prints at most two decimals: 0.5 prints "0.5" and 0.333 prints "0.33".
                text.Append(" [value ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
            }
            Button button = Get<Button>(t);
            if (button != null)
            {
                // Shown as off when the button is not interactable or its component is disabled.
                text.Append(button.interactable && button.enabled ? " [button]" : " [button off]");
            }
            text.AppendLine();
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                {
                    Show(t.GetChild(i), depth + 1, text);
                }
            }
        }
    }
}
