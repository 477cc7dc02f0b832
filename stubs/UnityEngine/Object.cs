// Stand-in of Unity's Object: names, Instantiate (deep copy of a hierarchy with references remapped), Destroy and Unity's null semantics for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        HideAndDontSave = 61
    }

    public partial class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { return this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c && c.m_GameObject != null)
                {
                    c.m_GameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        // reference identity, as object's own; declared beside the == below
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.m_Destroyed;
            bool bn = (object)b == null || b.m_Destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        // copy of a non-hierarchy object (asset); types holding collections override it
        internal virtual Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.m_Name = m_Name + "(Clone)";
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        private static Object Clone(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneTree(source, map);
            clone.m_Name = source.m_Name + "(Clone)";
            clone.m_Placeholder = source.IsPlaceholder;
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            else if (source.transform.m_Parent != null)
            {
                clone.transform.position = source.transform.position;
                clone.transform.rotation = source.transform.rotation;
                clone.transform.localScale = source.transform.lossyScale;
            }
            clone.MakeLive();
            return map[original];
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        /// <summary>
        /// The body is empty here, so nothing is marked, while Unity keeps the target alive when a
        /// new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindAll(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        private static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
