// Stand-in for UnityEngine.Gradient (Unity engine): plain working replacement.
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

    /// <summary>Color and alpha keys blended linearly over time 0..1; starts opaque white like Unity's.</summary>
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public arrays here, so changing an element changes the gradient; Unity's
        /// colorKeys and alphaKeys are properties that return copies, and Unity also has a fixed
        /// mode that this stub lacks, since it always blends.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && colorKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0 || i == n)
                {
                    c = colorKeys[i == 0 ? 0 : n - 1].color;
                }
                else
                {
                    GradientColorKey k0 = colorKeys[i - 1], k1 = colorKeys[i];
                    c = Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
                }
            }
            c.a = 1f;
            n = alphaKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && alphaKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0 || i == n)
                {
                    c.a = alphaKeys[i == 0 ? 0 : n - 1].alpha;
                }
                else
                {
                    GradientAlphaKey k0 = alphaKeys[i - 1], k1 = alphaKeys[i];
                    c.a = k0.alpha + (k1.alpha - k0.alpha) * Mathf.Clamp01((time - k0.time) / (k1.time - k0.time));
                }
            }
            return c;
        }
    }
}
