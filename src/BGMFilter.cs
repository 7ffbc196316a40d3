/*
 * Lowers the low-pass cutoff on this object's audio while the left mouse button is held, and
 * raises it again on release.
 */
using UnityEngine;

public class BGMFilter : MonoBehaviour
{
    AudioLowPassFilter ALPF;
    float time = 1;
    float frequency = 22000f;

    void Start()
    {
        ALPF = GetComponent<AudioLowPassFilter>();
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            time -= 2*Time.deltaTime;
        }
        else
        {
            time += 5*Time.deltaTime;
        }
        time = Mathf.Clamp(time, 0f, 1f);
        // time 1 gives 22000 Hz and time 0 gives 2000 Hz; holding drops time to 0 in 0.5 s, and
        // releasing restores it in 0.2 s.
        frequency = 2000 + 20000*time;
        ALPF.cutoffFrequency = frequency;
    }
}
