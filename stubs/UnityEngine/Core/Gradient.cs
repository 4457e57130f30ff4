// Stand-in for Unity's engine (UnityEngine): Gradient with colour and alpha keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField]
        private GradientColorKey[] m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField]
        private GradientAlphaKey[] m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = value != null ? (GradientColorKey[])value.Clone() : new GradientColorKey[0]; }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = value != null ? (GradientAlphaKey[])value.Clone() : new GradientAlphaKey[0]; }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>The colour at time t (0..1), blending linearly between the keys.</summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                GradientColorKey[] keys = Sorted(m_ColorKeys, k => k.time);
                c = keys[0].color;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (time <= keys[i].time)
                    {
                        if (i == 0)
                        {
                            c = keys[0].color;
                        }
                        else
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                            c = Color.Lerp(keys[i - 1].color, keys[i].color, t);
                        }
                        break;
                    }
                    c = keys[i].color;
                }
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                GradientAlphaKey[] keys = Sorted(m_AlphaKeys, k => k.time);
                alpha = keys[0].alpha;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (time <= keys[i].time)
                    {
                        if (i == 0)
                        {
                            alpha = keys[0].alpha;
                        }
                        else
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            float t = span > 0f ? (time - keys[i - 1].time) / span : 1f;
                            alpha = Mathf.Lerp(keys[i - 1].alpha, keys[i].alpha, t);
                        }
                        break;
                    }
                    alpha = keys[i].alpha;
                }
            }
            c.a = alpha;
            return c;
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            T[] copy = (T[])keys.Clone();
            Array.Sort(copy, (p, q) => time(p).CompareTo(time(q)));
            return copy;
        }
    }
}
