using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossHPGauge : MonoBehaviour
{
    private List<Image> bars;
    private float time;

    void Awake()
    {
        bars = new List<Image>();
        // Any Image on this object itself is included as the first bar.
        foreach(var image in transform.GetComponentsInChildren<Image>())
        {
            bars.Add(image);
            image.fillAmount = 0;
        }
    }

    public List<Image> OnBossBattleStart(int BarAmount) // called by bossBasic when the boss builds in battle. 
    {
        // Throws if BarAmount exceeds the number of child images.
        bars = bars.GetRange(0, BarAmount); // takes BarAmount of bars.
        enabled = true;
        return bars;  // returns the gamed bars to the bossbasic.
    }

    void Update()
    {
        time += Time.deltaTime;
        for(int i = 0; i < bars.Count; i++)
        {
            // Bars fill one after another 0.2 s apart, and bar i is full at 1+0.2i s. Bars up to
            // index 4 finish before the 1.9 s stop.
            bars[i].fillAmount = Mathf.Clamp01((time - 0.2f * i)); // HP바를 순차적으로 올림
        }
        if (time > 1.9f) enabled = false;
    }
}
