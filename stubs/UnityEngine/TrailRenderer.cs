// Stand-in for UnityEngine.TrailRenderer (Unity engine): the trail's color gradient as plain state.
namespace UnityEngine
{
    public sealed class TrailRenderer : Renderer
    {
        Gradient m_Gradient = new Gradient();

        /// <summary>A copy of the trail's gradient; setting it copies the given one, as in Unity.</summary>
        public Gradient colorGradient
        {
            get
            {
                var copy = new Gradient();
                copy.SetKeys(m_Gradient.colorKeys, m_Gradient.alphaKeys);
                return copy;
            }
            set
            {
                m_Gradient = new Gradient();
                m_Gradient.SetKeys(value.colorKeys, value.alphaKeys);
            }
        }

        /// <summary>The color at the start of the trail: the gradient's first color and alpha keys.</summary>
        public Color startColor
        {
            get => m_Gradient.Evaluate(0);
            set
            {
                m_Gradient.colorKeys[0].color = value;
                m_Gradient.alphaKeys[0].alpha = value.a;
            }
        }

        /// <summary>The color at the end of the trail: the gradient's last color and alpha keys.</summary>
        public Color endColor
        {
            get => m_Gradient.Evaluate(1);
            set
            {
                m_Gradient.colorKeys[m_Gradient.colorKeys.Length - 1].color = value;
                m_Gradient.alphaKeys[m_Gradient.alphaKeys.Length - 1].alpha = value.a;
            }
        }
    }
}
