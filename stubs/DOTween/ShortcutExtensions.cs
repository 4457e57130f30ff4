// Working replacement for DOTween (DG.Tweening): tween shortcuts on Transform and Light, and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Add(new ValueTweener<Vector3>(target, () => target.position,
                v => target.position = snapping ? Snap(v) : v, default(Vector3), endValue, duration, TweenLerp.Vector));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Add(new ValueTweener<Vector3>(target, () => target.localPosition,
                v => target.localPosition = snapping ? Snap(v) : v, default(Vector3), endValue, duration, TweenLerp.Vector));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenManager.Add(Rotate(target, false, endValue, duration, mode));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenManager.Add(Rotate(target, true, endValue, duration, mode));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<Vector3>(target, () => target.localScale,
                v => target.localScale = v, default(Vector3), endValue, duration, TweenLerp.Vector));
        }

        /// <summary>
        /// Shakes localScale around its start value by up to strength on each axis, with about
        /// vibrato shakes per second; fadeOut shrinks the shakes towards the end. Ends at the
        /// start scale.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            return TweenManager.Add(new ShakeScaleTweener(target, duration, strength, vibrato, randomness, fadeOut));
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<float>(target, () => target.intensity,
                v => target.intensity = v, 0f, endValue, duration, TweenLerp.Float));
        }

        /// <summary>Kills every tween whose target is this component; returns how many were killed.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }

        static Vector3 Snap(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }

        /// <summary>
        /// Fast turns the shorter way to the end rotation; FastBeyond360 runs the Euler angles
        /// from start to end as given; the AxisAdd modes turn by endValue on top of the start
        /// rotation, about world or local axes.
        /// </summary>
        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            switch (mode)
            {
                case RotateMode.FastBeyond360:
                    return new ValueTweener<Vector3>(target,
                        () => local ? target.localEulerAngles : target.eulerAngles,
                        v =>
                        {
                            if (local) target.localEulerAngles = v;
                            else target.eulerAngles = v;
                        },
                        default(Vector3), endValue, duration, TweenLerp.Vector);
                case RotateMode.WorldAxisAdd:
                case RotateMode.LocalAxisAdd:
                    Quaternion baseRotation = Quaternion.identity;
                    bool aboutLocalAxes = mode == RotateMode.LocalAxisAdd;
                    return new ValueTweener<float>(target,
                        () =>
                        {
                            baseRotation = local ? target.localRotation : target.rotation;
                            return 0f;
                        },
                        f =>
                        {
                            Quaternion turn = Quaternion.Euler(new Vector3(endValue.x * f, endValue.y * f, endValue.z * f));
                            Quaternion result = aboutLocalAxes ? baseRotation * turn : turn * baseRotation;
                            if (local) target.localRotation = result;
                            else target.rotation = result;
                        },
                        0f, 1f, duration, TweenLerp.Float);
                default:
                    return new ValueTweener<Quaternion>(target,
                        () => local ? target.localRotation : target.rotation,
                        q =>
                        {
                            if (local) target.localRotation = q;
                            else target.rotation = q;
                        },
                        Quaternion.identity, Quaternion.Euler(endValue), duration, TweenLerp.Rotation);
            }
        }
    }
}
