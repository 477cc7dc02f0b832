// Stand-in only: builds a prefab's hierarchy from its view file (one node a line, indented two spaces a level; component types, member values, @active/@tag/@layer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class ViewFile
    {
        private static readonly string[] s_Namespaces = { "DalviRia", null, "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems", "Spine.Unity", "PathCreation", "PathCreation.Examples" };
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Build(string file)
        {
            GameObject root = null;
            List<KeyValuePair<int, Transform>> stack = new List<KeyValuePair<int, Transform>>();
            List<Tuple<GameObject, string, int>> sets = new List<Tuple<GameObject, string, int>>();
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                string body = line.TrimStart(' ');
                if (body.Trim().Length == 0 || body.StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - body.Length) / 2;
                List<string> items = Tokenize(body.Trim());
                while (stack.Count > 0 && stack[stack.Count - 1].Key >= depth)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                Transform parent = stack.Count > 0 ? stack[stack.Count - 1].Value : null;
                if (parent == null && root != null)
                {
                    Error(file, n, "a second root");
                    continue;
                }
                GameObject go = new GameObject(Unquote(items[0]), false, parent is RectTransform || items.Contains("RectTransform"));
                if (parent == null)
                {
                    root = go;
                }
                else
                {
                    go.m_Transform.m_Parent = parent;
                    parent.m_Children.Add(go.m_Transform);
                }
                stack.Add(new KeyValuePair<int, Transform>(depth, go.m_Transform));
                for (int i = 1; i < items.Count; i++)
                {
                    if (items[i].Contains("="))
                    {
                        sets.Add(Tuple.Create(go, items[i], n));
                        continue;
                    }
                    Type t = FindType(items[i]);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Error(file, n, "no component type " + items[i]);
                    }
                    else
                    {
                        go.AddComponent(t);
                    }
                }
            }
            foreach (Tuple<GameObject, string, int> s in sets)
            {
                try
                {
                    Set(s.Item1, s.Item2, root);
                }
                catch (Exception e)
                {
                    Error(file, s.Item3, s.Item2 + ": " + e.Message);
                }
            }
            return root;
        }

        private static void Error(string file, int line, string message)
        {
            Debug.LogError("View " + file + ":" + (line + 1) + ": " + message);
        }

        private static void Set(GameObject go, string item, GameObject root)
        {
            int eq = item.IndexOf('=');
            string lhs = item.Substring(0, eq);
            string value = item.Substring(eq + 1);
            switch (lhs)
            {
                case "@active":
                    go.m_ActiveSelf = bool.Parse(value);
                    return;
                case "@tag":
                    go.tag = Unquote(value);
                    return;
                case "@layer":
                    go.layer = int.Parse(value, CultureInfo.InvariantCulture);
                    return;
            }
            int dot = lhs.LastIndexOf('.');
            Type type = FindType(lhs.Substring(0, dot));
            Component target = type == null ? null : go.GetComponentNoPlaceholder(type);
            if (target == null)
            {
                throw new Exception("no component " + lhs.Substring(0, dot) + " on " + go.name);
            }
            string member = lhs.Substring(dot + 1);
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, flags);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(member, flags);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, root));
                    return;
                }
            }
            throw new Exception("no member " + member + " on " + target.GetType().Name);
        }

        internal static object Convert(string raw, Type t, GameObject root)
        {
            if (raw.StartsWith("&"))
            {
                string path = raw.Substring(1);
                Transform node = path == "." ? root.m_Transform : root.m_Transform.FindChild(path, false);
                if (node == null)
                {
                    throw new Exception("no node " + path);
                }
                if (t == typeof(GameObject) || t == typeof(Object))
                {
                    return node.gameObject;
                }
                return node.gameObject.GetComponentNoPlaceholder(t) ?? throw new Exception("no " + t.Name + " on " + path);
            }
            if (raw.StartsWith("\""))
            {
                raw = Unquote(raw);
            }
            else if (raw.StartsWith("[") && raw.EndsWith("]"))
            {
                bool isArray = t.IsArray;
                Type e = isArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                string inner = raw.Substring(1, raw.Length - 2);
                if (inner.Trim().Length > 0)
                {
                    foreach (string part in Split(inner, ';'))
                    {
                        list.Add(Convert(part.Trim(), e, root));
                    }
                }
                if (!isArray)
                {
                    return list;
                }
                Array a = Array.CreateInstance(e, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (t == typeof(string))
            {
                return raw;
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, raw, true);
            }
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Quaternion))
            {
                float[] v = new float[4];
                string[] parts = raw.Split(',');
                for (int i = 0; i < parts.Length && i < 4; i++)
                {
                    v[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
                }
                if (t == typeof(Vector2))
                {
                    return new Vector2(v[0], v[1]);
                }
                if (t == typeof(Vector3))
                {
                    return new Vector3(v[0], v[1], v[2]);
                }
                if (t == typeof(Vector4))
                {
                    return new Vector4(v[0], v[1], v[2], v[3]);
                }
                if (t == typeof(Quaternion))
                {
                    return Quaternion.Euler(v[0], v[1], v[2]);
                }
                return new Color(v[0], v[1], v[2], parts.Length > 3 ? v[3] : 1f);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return AssetFiles.Load(raw, t);
            }
            return System.Convert.ChangeType(raw, t, CultureInfo.InvariantCulture);
        }

        // a type by full name, or by short name in the preferred namespaces first
        internal static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            int best = int.MaxValue;
            foreach (Type t in LoadedTypes())
            {
                if (t.FullName != name && t.Name != name)
                {
                    continue;
                }
                int rank = t.FullName == name && name.Contains(".") ? -1 : Array.IndexOf(s_Namespaces, t.Namespace);
                rank = rank == -1 && t.FullName != name ? s_Namespaces.Length : rank;
                if (!typeof(Component).IsAssignableFrom(t))
                {
                    rank += 100;
                }
                if (rank < best)
                {
                    best = rank;
                    found = t;
                }
            }
            if (found != null)
            {
                s_Types[name] = found;
            }
            return found;
        }

        // every type of the loaded assemblies
        internal static IEnumerable<Type> LoadedTypes()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null)
                    {
                        yield return t;
                    }
                }
            }
        }

        // items separated by spaces; an item may hold a double-quoted part with spaces
        private static List<string> Tokenize(string line) => Split(line, ' ');

        private static List<string> Split(string text, char separator)
        {
            List<string> list = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted && ch == '\\' && i + 1 < text.Length)
                {
                    sb.Append(ch).Append(text[++i]);
                    continue;
                }
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                if (ch == separator && !quoted)
                {
                    if (sb.Length > 0)
                    {
                        list.Add(sb.ToString());
                    }
                    sb.Clear();
                    continue;
                }
                sb.Append(ch);
            }
            if (sb.Length > 0)
            {
                list.Add(sb.ToString());
            }
            return list;
        }

        private static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"')
            {
                return s;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                char ch = s[i];
                if (ch == '\\' && i + 1 < s.Length - 1)
                {
                    ch = s[++i];
                    ch = ch == 'n' ? '\n' : ch == 't' ? '\t' : ch;
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
