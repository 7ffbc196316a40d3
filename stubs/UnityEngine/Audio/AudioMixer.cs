// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): the mixer asset; the game only names its namespace.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        AudioMixer()
        {
        }
    }
}
