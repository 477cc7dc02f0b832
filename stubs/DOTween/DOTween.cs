/*
 * Working replacement of DOTween's DOTween class and its runner, written from the project's callers.
 * Running tweens are advanced by Time.deltaTime in the Update of a hidden runner on a
 * DontDestroyOnLoad object, made with the first tween and made again (dropping the tweens of the
 * old world) once Engine.Reset has destroyed it. A tween starts on the frame after it was made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static TweenRunner s_Runner;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static void Kill(object targetOrId)
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if ((object)tween.m_Target == targetOrId)
                {
                    tween.Kill();
                }
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (s_Runner == null)
            {
                s_Tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<TweenRunner>();
            }
            tween.m_Frame = Time.frameCount;
            s_Tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (!tween.m_Active || tween.m_Nested || tween.m_Frame == Time.frameCount)
                {
                    continue;
                }
                if (tween.TargetLost)
                {
                    tween.m_Active = false;
                    continue;
                }
                tween.Advance(deltaTime);
            }
            s_Tweens.RemoveAll(t => !t.m_Active || t.m_Nested);
        }
    }

    internal sealed partial class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
