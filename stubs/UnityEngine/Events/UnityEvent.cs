// Stand-in of Unity's UnityAction delegates and UnityEvent family: runtime listeners only, called
// in the order they were added. A copy made by Object.Instantiate has no listeners, as in Unity
// (the copier leaves delegates out, so a copied list holds only nulls, which are skipped).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        private List<Delegate> m_Calls;

        protected void AddCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }

            if (m_Calls == null)
            {
                m_Calls = new List<Delegate>();
            }

            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (m_Calls != null && call != null)
            {
                m_Calls.RemoveAll(c => c.Equals(call));
            }
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] GetCalls()
        {
            if (m_Calls == null)
            {
                return Array.Empty<Delegate>();
            }

            m_Calls.RemoveAll(c => c == null);
            return m_Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            if (m_Calls != null)
            {
                m_Calls.Clear();
            }
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }
}
