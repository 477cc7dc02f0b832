/*
 * Working replacement of DOTween's Tween, Tweener and Sequence, written from the project's callers.
 * A tween plays over the engine's frame loop: it takes its start value on its first step, eases
 * with OutQuad (DOTween's default ease), plays every second loop backwards under LoopType.Yoyo
 * (-1 loops = forever) and calls OnComplete at its end. A Sequence plays appended tweens,
 * intervals and callbacks one after another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public abstract partial class Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal TweenCallback m_OnComplete;
        internal bool m_Active = true;
        internal bool m_Nested;
        internal int m_Frame;
        private float m_Elapsed;

        internal float FullDuration
        {
            get { return m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops; }
        }

        // A tween whose target was destroyed (Unity's null) stops.
        internal bool TargetLost
        {
            get { return (object)m_Target != null && m_Target == null; }
        }

        internal void Advance(float deltaTime)
        {
            // A little slack, so that a 1 s tween ends on the 60th frame of 1/60 s.
            m_Elapsed += deltaTime;
            if (m_Elapsed >= FullDuration - 0.0001f)
            {
                Complete();
            }
            else
            {
                Goto(m_Elapsed);
            }
        }

        internal void Complete()
        {
            Goto(FullDuration);
            if (!m_Active)
            {
                return;
            }
            m_Active = false;
            if (m_OnComplete != null)
            {
                m_OnComplete();
            }
        }

        // Shows the state at the given time of the whole tween (all loops).
        internal abstract void Goto(float time);
    }

    public partial class Tweener : Tween
    {
        private readonly Action m_Setup;
        private readonly Action<float> m_Apply;
        private bool m_Started;

        internal Tweener(UnityEngine.Object target, float duration, Action setup, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Setup = setup;
            m_Apply = apply;
        }

        internal override void Goto(float time)
        {
            if (TargetLost)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                m_Setup();
            }
            float f = 1f;
            if (m_Duration > 0f)
            {
                int loop = (int)(time / m_Duration);
                float local = time - loop * m_Duration;
                if (loop > 0 && local <= 0f)
                {
                    loop--;
                    local = m_Duration;
                }
                f = Mathf.Clamp01(local / m_Duration);
                if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    f = 1f - f;
                }
            }
            m_Apply(f * (2f - f));
        }
    }

    public sealed partial class Sequence : Tween
    {
        private sealed class Step
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Done;
        }

        private readonly List<Step> m_Steps = new List<Step>();

        internal Sequence Add(Tween tween, TweenCallback callback, float length)
        {
            m_Steps.Add(new Step { At = m_Duration, Tween = tween, Callback = callback });
            m_Duration += length;
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (Step step in m_Steps)
            {
                if (!m_Active)
                {
                    return;
                }
                if (step.Done || time < step.At)
                {
                    continue;
                }
                if (step.Callback != null)
                {
                    step.Done = true;
                    step.Callback();
                }
                else if (time - step.At < step.Tween.FullDuration)
                {
                    step.Tween.Goto(time - step.At);
                }
                else
                {
                    step.Done = true;
                    step.Tween.Goto(step.Tween.FullDuration);
                    if (step.Tween.m_OnComplete != null)
                    {
                        step.Tween.m_OnComplete();
                    }
                }
            }
        }
    }
}
