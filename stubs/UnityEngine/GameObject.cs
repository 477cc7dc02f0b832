// Stand-in of Unity's GameObject: components, activity, tag and layer, lookups by name and type, SendMessage; drives the components' lifecycle.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Live;
        internal bool m_Placeholder;

        /// <summary>
        /// Any string is kept as the tag here, unlike Unity, whose tag setter throws when the tag
        /// is not defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only layers 0 through 31 and logs
        /// an error for others.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool live, bool rect = false)
        {
            m_Name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (live)
            {
                m_Live = true;
                Engine.Register(this);
            }
        }

        // stand-in only: lookups on a placeholder-mode object make what is missing (see AssetFiles)
        public bool IsPlaceholder
        {
            get { return m_Placeholder || (m_Transform.m_Parent != null && m_Transform.m_Parent.m_GameObject.IsPlaceholder); }
            set { m_Placeholder = value; }
        }

        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (m_Live && was != activeInHierarchy)
            {
                if (value)
                {
                    ActivateTree();
                }
                else
                {
                    DeactivateTree();
                }
            }
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/', 2);
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.m_Name != parts[0] || !go.activeInHierarchy || (rooted && go.m_Transform.m_Parent != null))
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                // as Unity: the first name among active objects, the rest of the path walked whatever its activity
                Transform t = go.m_Transform.FindChild(parts[1], false);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return m_Transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponentNoPlaceholder(r.m_Type) == null)
                {
                    AddComponent(r.m_Type);
                }
            }
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (!(m_Transform is RectTransform))
                {
                    m_Transform.ReplaceWith(new RectTransform());
                }
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (IsPlaceholder)
            {
                AssetFiles.FillFields(c);
            }
            if (m_Live && activeInHierarchy)
            {
                Awaken(c);
                if (activeInHierarchy)
                {
                    Enable(c);
                }
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            Component c = GetComponentNoPlaceholder(type);
            // On a placeholder object, a missing component is added and returned if its type is a
            // concrete Component from this assembly. Unity's GetComponent gives null when the
            // component is missing.
            if (c == null && IsPlaceholder && type.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                c = AddComponent(type);
            }
            return c;
        }

        internal Component GetComponentNoPlaceholder(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(list, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, true, includeInactive);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, true, includeInactive);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(result, true, includeInactive);
        }

        /// <summary>
        /// This walk ignores activity and also returns components on inactive objects. Unity's
        /// GetComponentInParent, without includeInactive, passes over inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (!c.m_Destroyed && c is T r)
                    {
                        return r;
                    }
                }
            }
            return default(T);
        }

        private void Collect<T>(List<T> list, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T r)
                {
                    list.Add(r);
                }
            }
            if (children)
            {
                foreach (Transform child in m_Transform.m_Children)
                {
                    child.m_GameObject.Collect(list, true, includeInactive);
                }
            }
        }

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>
        /// Components on inactive objects are reached here too, whereas Unity does not send
        /// messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour))
                {
                    continue;
                }
                MethodInfo m = Lifecycle.Find(c.GetType(), methodName, value);
                if (m != null)
                {
                    found = true;
                    Lifecycle.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // lifecycle ------------------------------------------------------------

        internal static void Awaken(Component c)
        {
            if (c.m_Awoken)
            {
                return;
            }
            c.m_Awoken = true;
            Lifecycle.Messages m = Lifecycle.Of(c.GetType());
            if (m.Ticks)
            {
                Engine.RegisterTicker(c);
            }
            Lifecycle.Invoke(c, m.Awake);
        }

        internal static void Enable(Component c)
        {
            if (c.m_EnabledCalled || c.m_Destroyed || (c is Behaviour b && !b.m_Enabled))
            {
                return;
            }
            c.m_EnabledCalled = true;
            Lifecycle.Invoke(c, Lifecycle.Of(c.GetType()).OnEnable);
        }

        internal static void Disable(Component c)
        {
            if (!c.m_EnabledCalled)
            {
                return;
            }
            c.m_EnabledCalled = false;
            Lifecycle.Invoke(c, Lifecycle.Of(c.GetType()).OnDisable);
        }

        internal void ActivateTree()
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (!activeInHierarchy)
                {
                    return;
                }
                if (!c.m_Destroyed)
                {
                    Awaken(c);
                    if (activeInHierarchy)
                    {
                        Enable(c);
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && activeInHierarchy)
                {
                    child.m_GameObject.ActivateTree();
                }
            }
        }

        internal void DeactivateTree()
        {
            foreach (Component c in m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    child.m_GameObject.DeactivateTree();
                }
            }
        }

        internal void MakeLive()
        {
            SetLive(this);
            if (activeInHierarchy)
            {
                ActivateTree();
            }
        }

        private static void SetLive(GameObject go)
        {
            go.m_Live = true;
            Engine.Register(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                SetLive(child.m_GameObject);
            }
        }
    }
}
