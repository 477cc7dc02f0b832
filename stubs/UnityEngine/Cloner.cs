// Stand-in only: the deep copy behind Object.Instantiate; serialized fields are copied and references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneNode(source, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Value is ISerializationCallbackReceiver r)
                {
                    r.OnAfterDeserialize();
                }
            }
            return clone;
        }

        private static GameObject CloneNode(GameObject s, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(s.m_Name, false, s.m_Transform is RectTransform);
            g.m_ActiveSelf = s.m_ActiveSelf;
            g.m_Placeholder = s.m_Placeholder;
            g.tag = s.tag;
            g.layer = s.layer;
            map[s] = g;
            map[s.m_Transform] = g.m_Transform;
            g.m_Transform.CopyFrom(s.m_Transform);
            foreach (Component c in s.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = g;
                g.m_Components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in s.m_Transform.m_Children)
            {
                GameObject cg = CloneNode(child.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        private static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Behaviour sb)
            {
                ((Behaviour)d).m_Enabled = sb.m_Enabled;
            }
            foreach (FieldInfo f in SerializedFields(s.GetType(), true))
            {
                object v = CloneValue(f.GetValue(s), map, 0);
                if (v != Skip)
                {
                    f.SetValue(d, v);
                }
            }
        }

        // fields that Unity would serialize (delegates and plain collections other than List<> are left out); every field of the stand-in's own component types (their state is what Unity keeps natively)
        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool withEngineState)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if ((engine && withEngineState) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, whereas Unity's serializer fills a null field
            // of a serializable class type with a new instance.
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                Object n;
                return map.TryGetValue(o, out n) ? n : o;
            }
            if (depth > 8)
            {
                return Skip;
            }
            // The copy takes the runtime type of the value, while Unity, outside
            // SerializeReference, serializes by the declared type of the field.
            Type t = v.GetType();
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CloneValue(a.GetValue(i), map, depth + 1);
                    r.SetValue(e == Skip ? null : e, i);
                }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = CloneValue(e, map, depth + 1);
                    if (c != Skip)
                    {
                        r.Add(c);
                    }
                }
                return r;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Assembly != typeof(object).Assembly)
            {
                object r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                {
                    // Every instance field of a nested serializable object is copied, private and
                    // NonSerialized ones included, while Unity carries only public and
                    // SerializeField fields.
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object e = CloneValue(f.GetValue(v), map, depth + 1);
                        if (e != Skip)
                        {
                            f.SetValue(r, e);
                        }
                    }
                }
                return r;
            }
            return Skip;
        }
    }
}
