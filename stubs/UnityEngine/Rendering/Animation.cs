// Stand-in of Unity's Animator, RuntimeAnimatorController, AnimationClip, AnimationState and ParticleSystem: nothing animates or emits; parameters and play state are kept.
// An animator has a controller whose clips "death" and "turn1" (the names AnimaCtrl looks up) last 1 s each.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();

        public void SetTrigger(string name) => m_Parameters[name] = true;
        public void ResetTrigger(string name) => m_Parameters.Remove(name);
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = { new AnimationClip { name = "death" }, new AnimationClip { name = "turn1" } };
    }

    public partial class AnimationClip : Object
    {
        public float length = 1f;
    }

    // AnimaCtrl declares an unused field of this type
    public sealed partial class AnimationState
    {
    }

    public partial class ParticleSystem : Component
    {
        private float m_SimulationSpeed = 1f;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float simulationSpeed
            {
                get { return m_System.m_SimulationSpeed; }
                set { m_System.m_SimulationSpeed = value; }
            }
        }
    }
}
