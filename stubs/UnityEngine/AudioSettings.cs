// Stand-in for UnityEngine.AudioSettings (Unity engine): the audio clock, advanced by the frame loop.
namespace UnityEngine
{
    public static class AudioSettings
    {
        /// <summary>Seconds of audio time; the frame loop adds the unscaled frame time.</summary>
        public static double dspTime { get; internal set; }
    }
}
