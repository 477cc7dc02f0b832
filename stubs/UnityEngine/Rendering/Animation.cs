// Stand-in of Unity's Animator, RuntimeAnimatorController, AnimationClip, AnimationState and ParticleSystem: nothing animates or emits; the particles' simulation speed is kept.
// An animator has a controller whose clips "death" and "turn1" (the names AnimaCtrl looks up) last 1 s each.
namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();

        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetInteger(string name, int value)
        {
        }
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

        public MainModule main => new MainModule(this);

        public void Play()
        {
        }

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
