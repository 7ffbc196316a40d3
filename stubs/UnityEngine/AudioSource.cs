// Stand-in for UnityEngine.AudioSource (Unity engine): what the source plays, timed on AudioSettings.dspTime.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        readonly List<AudioClip> played = new List<AudioClip>();
        float m_Volume = 1;

        /// <summary>The clip of the current or scheduled play; null when stopped.</summary>
        AudioClip voice;
        double voiceStart;
        bool voiceStarted;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Host-facing, not in Unity: the clips this source played, in order: Play, PlayScheduled (once
        /// its time is reached) and PlayOneShot.
        /// </summary>
        public IReadOnlyList<AudioClip> Played
        {
            get
            {
                Advance();
                return played;
            }
        }

        /// <summary>Whether the clip of Play or PlayScheduled has started and not ended (a looping one does not end).</summary>
        public bool isPlaying
        {
            get
            {
                Advance();
                return voiceStarted && voice != null && (loop || AudioSettings.dspTime < voiceStart + voice.length);
            }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        /// <summary>Plays the clip when AudioSettings.dspTime reaches the given time, replacing any current play.</summary>
        public void PlayScheduled(double time)
        {
            Advance();
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            voice = clip;
            voiceStart = time;
            voiceStarted = false;
            Advance();
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            Advance();
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            played.Add(clip);
        }

        /// <summary>Ends the current play and cancels a scheduled one that has not started.</summary>
        public void Stop()
        {
            Advance();
            voice = null;
        }

        /// <summary>Starts the scheduled play once dspTime has reached it.</summary>
        void Advance()
        {
            if (voice != null && !voiceStarted && AudioSettings.dspTime >= voiceStart)
            {
                voiceStarted = true;
                played.Add(voice);
            }
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
