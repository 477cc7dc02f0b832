/*
 * Working replacement of Spine's SkeletonGraphic, written from the project's callers: a behaviour
 * that draws nothing and holds an AnimationState (empty at first), advanced by Time.deltaTime in
 * its Update, so a disabled or inactive one stands still as in Unity.
 */
using System;
using UnityEngine;

namespace Spine.Unity
{
    public partial class SkeletonGraphic : MonoBehaviour
    {
        [NonSerialized]
        private Spine.AnimationState m_AnimationState;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (m_AnimationState == null)
                {
                    m_AnimationState = new Spine.AnimationState();
                }
                return m_AnimationState;
            }
        }

        private void Update()
        {
            if (m_AnimationState != null)
            {
                m_AnimationState.Update(Time.deltaTime);
            }
        }
    }
}
