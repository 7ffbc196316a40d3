/*
 * Plays music on two sources, an intro and a loop, plus one effect source, all reached through the
 * singleton Instance. Start caches each music source's low-pass filter, turns both filters off and
 * applies the saved volumes, so Filter_SetActive must not run before Start. SetSucheduledBGM
 * chains the intro into the loop on the DSP clock. A nonzero Fadespeed makes Update nudge both
 * music volumes each frame through TurnUpBGMVolume.
 */
using UnityEngine;

public class AudioManager : SingletonMonoBehaviour<AudioManager>
{

    [SerializeField]
    AudioSource BGM_intro;
    [SerializeField]
    AudioSource BGM_loop;
    [SerializeField]
    AudioSource SE;
    public AudioSource SayEffect;

    [SerializeField]
    AudioClip[] CommonSE;

    public float Fadespeed;

	// Use this for initialization
	void Start () {
        filters[0] = BGM_intro.GetComponent<AudioLowPassFilter>();
        filters[1] = BGM_loop.GetComponent<AudioLowPassFilter>();
        Filter_SetActive(false);

        SetBGMVolume(SaveData.settings.BGMVolume);
        SetSEVolume(SaveData.settings.SEVolume);
	}
    public void SetBGMVolume(float volume)
    {
        BGM_intro.volume = volume;
        BGM_loop.volume = volume;
    }

    public void TurnUpBGMVolume(float amount)
    {
        // The intro source's volume stands for both sources: lowering stops at zero and raising
        // stops at the saved BGM volume.
        if ((BGM_intro.volume <= 0 && amount < 0) ||
            (BGM_intro.volume >= SaveData.settings.BGMVolume && amount > 0))
            return;

        BGM_intro.volume += amount;
        BGM_loop.volume += amount;
    }

    public void SetSEVolume(float volume)
    {
        SE.volume = volume;
    }
    public void SetSE(AudioClip clip)
    {
        SE.clip = clip;
        SE.Play();
    }
    public void StopSE()
    {
        SE.Stop();
        SE.clip = null;
    }
    public void PlayCommonSE(int index)
    {
        SE.PlayOneShot(CommonSE[index]);
    }
    public void PlaySE(AudioClip clip)
    {
        SE.PlayOneShot(clip);
    }

    public void PlayBGM(AudioClip clip)
    {
        BGM_intro.Stop();
        BGM_loop.Stop();

        BGM_loop.clip = clip;
        BGM_loop.Play();
    }
    /// <summary>
    /// BGMをいい感じにスケジュールする
    /// </summary>
    /// <param name="BGM">AudioClipの配列を渡す[0]がintro、[1]がloop</param>
    public void SetSucheduledBGM(AudioClip[] BGM)
    {
        BGM_intro.Stop();
        BGM_loop.Stop();

        SetBGMVolume(SaveData.settings.BGMVolume);
        // With two clips the loop is scheduled at the same DSP time plus the intro length, so it
        // begins as the intro ends; a 4.5 s intro starts the loop 4.5 s later. With one clip, only
        // BGM[0] plays, on the loop source.
        if (BGM.Length == 2)
        {
            BGM_intro.clip = BGM[0];
            BGM_loop.clip = BGM[1];
            BGM_intro.PlayScheduled(AudioSettings.dspTime);

            BGM_loop.PlayScheduled(AudioSettings.dspTime + BGM_intro.clip.length);
            return;
        }
        BGM_loop.clip = BGM[0];
        BGM_loop.Play();
    }
	
	// Update is called once per frame
	public void Update () {

        // The sign picks the direction: negative fades out and positive fades in. Fading ends once
        // the intro volume reaches zero or passes the saved volume.
        if (Fadespeed != 0f)
        {
            TurnUpBGMVolume(Fadespeed * Time.deltaTime);
            if (BGM_intro.volume <= 0f || BGM_intro.volume > SaveData.settings.BGMVolume)
                Fadespeed = 0f;
        }
	}

    AudioLowPassFilter[] filters = new AudioLowPassFilter[2];
    public void Filter_SetActive(bool TF)
    {
        filters[0].enabled = TF;
        filters[1].enabled = TF;
    }
}
