// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset, known by its name and length.
using Newtonsoft.Json;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [JsonConstructor]
        AudioClip()
        {
        }

        /// <summary>Length in seconds; read from JSON as "length".</summary>
        [JsonProperty]
        public float length { get; internal set; }

        /// <summary>A blank clip of lengthSamples samples at frequency samples per second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }
}
