// Stand-in of Unity's Component and Behaviour, and the message dispatch that calls Awake, OnEnable, Start, Update and the rest by name, at any access level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnabledCalled;
        internal bool m_Started;

        /// <summary>
        /// A destroyed component still gives its GameObject here; Unity throws a
        /// MissingReferenceException on access to a destroyed component.
        /// </summary>
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        /// <summary>
        /// Only compares the strings; Unity reports an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => m_GameObject.tag == t;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_GameObject.GetComponentsInChildren(includeInactive, result);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        internal virtual bool IsActiveAndEnabled => m_GameObject.activeInHierarchy;
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (!m_GameObject.m_Live || !m_GameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    GameObject.Awaken(this);
                    GameObject.Enable(this);
                }
                else
                {
                    GameObject.Disable(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;

        internal override bool IsActiveAndEnabled => isActiveAndEnabled;
    }

    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
            public bool Ticks;
        }

        private static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

        internal static Messages Of(Type type)
        {
            Messages m;
            if (!s_Cache.TryGetValue(type, out m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake", null),
                    OnEnable = Find(type, "OnEnable", null),
                    Start = Find(type, "Start", null),
                    Update = Find(type, "Update", null),
                    FixedUpdate = Find(type, "FixedUpdate", null),
                    LateUpdate = Find(type, "LateUpdate", null),
                    OnDisable = Find(type, "OnDisable", null),
                    OnDestroy = Find(type, "OnDestroy", null)
                };
                m.Ticks = m.Start != null || m.Update != null || m.FixedUpdate != null || m.LateUpdate != null;
                s_Cache[type] = m;
            }
            return m;
        }

        // the most derived instance method of that name taking nothing, or one argument that accepts value
        internal static MethodInfo Find(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMember(name, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        internal static void Invoke(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                object r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here;
                // Unity allows this for Start but not for Update, FixedUpdate or LateUpdate.
                if (r is IEnumerator e && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
