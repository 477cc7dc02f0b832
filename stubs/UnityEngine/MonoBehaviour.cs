// Stand-in of Unity's MonoBehaviour: coroutines on the frame loop of Engine; the messages are called by name (see Component.cs).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null here and nothing runs; Unity throws a
            // NullReferenceException instead.
            if (routine == null)
            {
                return null;
            }
            if (!m_GameObject.m_Live || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.s_Coroutines)
            {
                if (c.m_Owner == this)
                {
                    c.Stop();
                }
            }
        }
    }

    public partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
        private object m_Wait;
        private float m_WakeTime;
        private Coroutine m_Waiter;
        internal int m_Frame = -1;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
        }

        internal bool IsDue(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || m_Frame == Time.frameCount)
            {
                return false;
            }
            if (m_Wait is WaitForSeconds)
            {
                return Time.time >= m_WakeTime;
            }
            if (m_Wait is Coroutine c)
            {
                return c.m_Done;
            }
            return !(m_Wait is YieldInstruction y) || !y.KeepWaiting;
        }

        internal void Advance()
        {
            m_Frame = Time.frameCount;
            m_Wait = null;
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    Finish();
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (y is Coroutine c)
                {
                    if (c.m_Done)
                    {
                        continue;
                    }
                    c.m_Waiter = this;
                }
                else if (y is WaitForSeconds w)
                {
                    m_WakeTime = Time.time + w.m_Seconds;
                }
                else if (y is YieldInstruction yi && !(y is WaitForEndOfFrame) && !yi.KeepWaiting)
                {
                    continue;
                }
                m_Wait = y;
                return;
            }
        }

        private void Finish()
        {
            m_Done = true;
            Coroutine w = m_Waiter;
            m_Waiter = null;
            if (w != null && !w.m_Done && w.m_Wait == this)
            {
                w.Advance();
            }
        }
    }

    public partial class YieldInstruction
    {
        // stand-in only: a yield instruction that holds its coroutine while this is true (e.g. an AsyncOperation not done)
        internal virtual bool KeepWaiting => false;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }
}
