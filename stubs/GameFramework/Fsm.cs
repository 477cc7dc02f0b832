// Working replacement of GameFramework's finite state machine (IFsm<T>, FsmState<T>, Variable,
// VarInt) and procedures (IProcedureManager, ProcedureBase): written from the callers, not from the
// framework's sources. Lifecycle methods are public virtual because the project overrides them public.
using System;
using System.Collections.Generic;
using GameFramework.Procedure;

namespace GameFramework
{
    /// <summary>
    /// A value kept in a state machine's data.
    /// </summary>
    public abstract partial class Variable
    {
    }

    public abstract partial class Variable<T> : Variable
    {
        public T Value { get; set; }

        public override string ToString()
        {
            return Value == null ? "<Null>" : Value.ToString();
        }
    }
}

namespace GameFramework.Fsm
{
    public partial interface IFsm<T> where T : class
    {
        FsmState<T> CurrentState { get; }

        TData GetData<TData>(string name) where TData : Variable;
    }

    public abstract partial class FsmState<T> where T : class
    {
        public virtual void OnInit(IFsm<T> fsm)
        {
        }

        public virtual void OnEnter(IFsm<T> fsm)
        {
        }

        public virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        public virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        public virtual void OnDestroy(IFsm<T> fsm)
        {
        }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            Fsm<T> target = fsm as Fsm<T>;
            if (target == null)
            {
                throw new GameFrameworkException("FSM is invalid.");
            }

            target.ChangeState(typeof(TState));
        }
    }

    /// <summary>
    /// States keyed by type; the current one is updated each frame by its owner's component.
    /// </summary>
    internal sealed partial class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> m_States = new Dictionary<Type, FsmState<T>>();
        private FsmState<T> m_CurrentState;

        public Fsm(FsmState<T>[] states)
        {
            foreach (FsmState<T> state in states)
            {
                if (state == null || m_States.ContainsKey(state.GetType()))
                {
                    throw new GameFrameworkException("FSM states are invalid.");
                }

                m_States.Add(state.GetType(), state);
            }

            foreach (FsmState<T> state in states)
            {
                state.OnInit(this);
            }
        }

        public FsmState<T> CurrentState
        {
            get
            {
                return m_CurrentState;
            }
        }

        public void Start(Type stateType)
        {
            Enter(GetState(stateType));
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.OnUpdate(this, elapseSeconds, realElapseSeconds);
            }
        }

        public void ChangeState(Type stateType)
        {
            FsmState<T> state = GetState(stateType);
            m_CurrentState.OnLeave(this, false);
            Enter(state);
        }

        // each state entered is logged, so a run shows the procedures it goes through
        private void Enter(FsmState<T> state)
        {
            m_CurrentState = state;
            UnityGameFramework.Runtime.Log.Info("Enter {0}.", state.GetType().Name);
            m_CurrentState.OnEnter(this);
        }

        // nothing sets data (only ProcedureChangeScene reads it, and nothing enters that procedure)
        public TData GetData<TData>(string name) where TData : Variable
        {
            return null;
        }

        private FsmState<T> GetState(Type stateType)
        {
            FsmState<T> state;
            if (stateType == null || !m_States.TryGetValue(stateType, out state))
            {
                throw new GameFrameworkException(Utility.Text.Format("FSM can not find state '{0}'.", stateType));
            }

            return state;
        }
    }
}

namespace GameFramework.Procedure
{
    public partial interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }
    }

    public abstract partial class ProcedureBase : GameFramework.Fsm.FsmState<IProcedureManager>
    {
    }
}
