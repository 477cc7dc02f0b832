/*
 * Working replacement of DOTween's shortcut and settings extension methods, written from the
 * project's callers: moves, scales, rotations (RotateMode.Fast takes the short way on each axis,
 * FastBeyond360 turns through the whole given angle), UI fades and material properties, plus
 * OnComplete, SetLoops, the Sequence appends, Kill and DOKill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return To(target, duration, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue);
        }

        public static Tweener DOVector(this Material target, Vector4 endValue, string property, float duration)
        {
            return To(target, duration, () => target.GetVector(property), v => target.SetVector(property, v), endValue);
        }

        /// <summary>
        /// DOTween's DOKill also takes an optional complete flag and returns the number of tweens
        /// killed; this stub has neither, so killed tweens never jump to their end.
        /// </summary>
        public static void DOKill(this Component target)
        {
            DOTween.Kill(target);
        }

        private static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Vector3 start = Vector3.zero;
            Vector3 end = endValue;
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                start = local ? target.localEulerAngles : target.eulerAngles;
                if (mode == RotateMode.Fast)
                {
                    end = start + new Vector3(ShortAngle(start.x, endValue.x), ShortAngle(start.y, endValue.y), ShortAngle(start.z, endValue.z));
                }
            }, f =>
            {
                Vector3 v = start + (end - start) * f;
                if (local)
                {
                    target.localEulerAngles = v;
                }
                else
                {
                    target.eulerAngles = v;
                }
            }));
        }

        // The turn from a to b in (-180, 180].
        private static float ShortAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d <= -180f)
            {
                d += 360f;
            }
            return d;
        }

        private static Tweener To(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float endValue)
        {
            float start = 0f;
            return DOTween.Add(new Tweener(target, duration, () => start = get(), f => set(start + (endValue - start) * f)));
        }

        private static Tweener To(UnityEngine.Object target, float duration, Func<Vector4> get, Action<Vector4> set, Vector4 endValue)
        {
            Vector4 start = Vector4.zero;
            return DOTween.Add(new Tweener(target, duration, () => start = get(), f => set(start + (endValue - start) * f)));
        }
    }

    public static partial class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            t.m_LoopType = loopType;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            t.m_Nested = true;
            return s.Add(t, null, t.FullDuration);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.m_Duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.Add(null, callback, 0f);
        }
    }

    public static partial class TweenExtensions
    {
        /// <summary>
        /// DOTween's Kill takes an optional complete flag that first sends the tween to its end and
        /// fires OnComplete; here a kill only stops the tween where it stands, without OnComplete.
        /// </summary>
        public static void Kill(this Tween t)
        {
            if (t == null || !t.m_Active)
            {
                return;
            }
            t.m_Active = false;
        }
    }
}
