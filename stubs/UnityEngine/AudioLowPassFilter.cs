// Stand-in for UnityEngine.AudioLowPassFilter (Unity engine): the filter's switch and cutoff.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour
    {
        float m_CutoffFrequency = 5000;

        /// <summary>Cutoff in Hz, kept within 10 to 22000 as in Unity.</summary>
        public float cutoffFrequency
        {
            get => m_CutoffFrequency;
            set => m_CutoffFrequency = Mathf.Clamp(value, 10, 22000);
        }
    }
}
