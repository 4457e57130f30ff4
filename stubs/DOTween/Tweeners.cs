// Working replacement for DOTween (DG.Tweening): the tweens that move a value or shake a scale.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens a value from its start (read by the getter when the tween starts, or fixed) to an
    /// end value, writing it through the setter.
    /// </summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T startValue, T endValue,
            float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.startValue = startValue;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (getter != null) startValue = getter();
        }

        internal override void Apply(float e, int cycle)
        {
            setter(lerp(startValue, endValue, cycle + e));
        }
    }

    /// <summary>
    /// Shakes a transform's localScale around its start value through random points, shrinking
    /// them towards the end when fadeOut is set; the last point is the start scale again.
    /// </summary>
    internal sealed class ShakeScaleTweener : Tweener
    {
        internal static System.Random random = new System.Random(1);

        readonly Transform transform;
        readonly float strength;
        readonly int vibrato;
        readonly float randomness;
        readonly bool fadeOut;
        Vector3[] points;

        internal ShakeScaleTweener(Transform transform, float duration, float strength, int vibrato,
            float randomness, bool fadeOut)
        {
            target = transform;
            this.transform = transform;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.fadeOut = fadeOut;
            ease = Ease.Linear;
        }

        internal override void Startup()
        {
            Vector3 start = transform.localScale;
            // vibrato is the number of shakes per second of the tween, at least two in all.
            int segments = Math.Max(2, (int)Math.Round(vibrato * duration));
            points = new Vector3[segments + 1];
            points[0] = start;
            points[segments] = start;
            float[] dir = RandomDirection();
            for (int i = 1; i < segments; i++)
            {
                float size = fadeOut ? strength * (segments - i) / segments : strength;
                points[i] = new Vector3(start.x + dir[0] * size, start.y + dir[1] * size, start.z + dir[2] * size);
                dir = NextDirection(dir);
            }
        }

        internal override void Apply(float e, int cycle)
        {
            int segments = points.Length - 1;
            float position = Clamp01(e) * segments;
            int i = Math.Min((int)position, segments - 1);
            float f = position - i;
            Vector3 a = points[i];
            Vector3 b = points[i + 1];
            transform.localScale = new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        }

        static float Clamp01(float v)
        {
            return v < 0f ? 0f : (v > 1f ? 1f : v);
        }

        static float[] RandomDirection()
        {
            while (true)
            {
                float x = (float)(random.NextDouble() * 2.0 - 1.0);
                float y = (float)(random.NextDouble() * 2.0 - 1.0);
                float z = (float)(random.NextDouble() * 2.0 - 1.0);
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                if (length > 0.01f && length <= 1f) return new[] { x / length, y / length, z / length };
            }
        }

        /// <summary>
        /// The next shake goes the opposite way, turned by a random angle of at most randomness
        /// degrees (0 swings straight back, 180 is any direction).
        /// </summary>
        float[] NextDirection(float[] previous)
        {
            float[] back = { -previous[0], -previous[1], -previous[2] };
            double angle = (random.NextDouble() * 2.0 - 1.0) * Math.Min(Math.Abs(randomness), 180f) * Math.PI / 180.0;
            // A random axis at right angles to the direction, then Rodrigues' rotation about it.
            float[] r = RandomDirection();
            float dot = r[0] * back[0] + r[1] * back[1] + r[2] * back[2];
            float[] axis = { r[0] - dot * back[0], r[1] - dot * back[1], r[2] - dot * back[2] };
            float axisLength = (float)Math.Sqrt(axis[0] * axis[0] + axis[1] * axis[1] + axis[2] * axis[2]);
            if (axisLength < 0.0001f) return back;
            for (int k = 0; k < 3; k++) axis[k] /= axisLength;
            float[] cross =
            {
                axis[1] * back[2] - axis[2] * back[1],
                axis[2] * back[0] - axis[0] * back[2],
                axis[0] * back[1] - axis[1] * back[0],
            };
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new[]
            {
                back[0] * cos + cross[0] * sin,
                back[1] * cos + cross[1] * sin,
                back[2] * cos + cross[2] * sin,
            };
        }
    }

    /// <summary>Unclamped interpolation for the value types that tweens move.</summary>
    internal static class TweenLerp
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Vector(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color Colour(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>Spherical interpolation along the shorter way round.</summary>
        internal static Quaternion Rotation(Quaternion a, Quaternion b, float t)
        {
            double ax = a.x, ay = a.y, az = a.z, aw = a.w;
            double bx = b.x, by = b.y, bz = b.z, bw = b.w;
            double aLength = Math.Sqrt(ax * ax + ay * ay + az * az + aw * aw);
            double bLength = Math.Sqrt(bx * bx + by * by + bz * bz + bw * bw);
            if (aLength < 1e-9 || bLength < 1e-9) return b;
            ax /= aLength; ay /= aLength; az /= aLength; aw /= aLength;
            bx /= bLength; by /= bLength; bz /= bLength; bw /= bLength;
            double dot = ax * bx + ay * by + az * bz + aw * bw;
            if (dot < 0.0)
            {
                dot = -dot;
                bx = -bx; by = -by; bz = -bz; bw = -bw;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = Math.Sin((1.0 - t) * theta) / sin;
                wb = Math.Sin(t * theta) / sin;
            }
            double x = wa * ax + wb * bx, y = wa * ay + wb * by, z = wa * az + wb * bz, w = wa * aw + wb * bw;
            double length = Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion((float)(x / length), (float)(y / length), (float)(z / length), (float)(w / length));
        }
    }
}
