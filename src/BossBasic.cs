/*
 * Shows a boss's HP across stacked gauge bars. On Start it takes RemaindedBar bars from the tagged
 * BossHPGauge, and Enemy calls OnDamaged after each hit to refill the bar that holds the current
 * HP. At zero HP it empties every bar and sends DisActivate to this object's components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossBasic : MonoBehaviour
{
    [SerializeField] float position_Y = 5f;

    private List<Image> HP_Bar;
    public int[] HPs;           // HP for each Bar
    public int RemaindedBar;

    private Enemy enemy;

    void Awake()
    {
        transform.position = new Vector3(0, position_Y, 0); // always start with setted position.
        enemy = GetComponent<Enemy>();
    }

    void Start()
    {
        HP_Bar = GameObject.FindGameObjectWithTag("HPGauge").GetComponent<BossHPGauge>().OnBossBattleStart(RemaindedBar);
    }

    public void OnDamaged(int currentHP)
    {
        if (currentHP <= 0)
        {
            foreach(var bar in HP_Bar)
            {
                bar.fillAmount = 0;
            }
            SendMessage("DisActivate");
        }
        else if(currentHP <= HPs[RemaindedBar - 1]) // current HP is in more down HP range. ex) when currentHP is 900 and HP range is 700 ~ 1000
        {
            // Drops only one bar per call: with HPs {0, 500, 1000} and two bars, HP 400 empties
            // bar 1 and fills bar 0 to 400/500 = 0.8.
            HP_Bar[RemaindedBar - 1].fillAmount = 0;
            --RemaindedBar;
            HP_Bar[RemaindedBar - 1].fillAmount = (currentHP - HPs[RemaindedBar - 1] * 1f) / (HPs[RemaindedBar] - HPs[RemaindedBar - 1]);   
        }
        else
        {
            // HPs needs RemaindedBar + 1 ascending entries; HP 800 fills bar 1 to
            // (800-500)/(1000-500) = 0.6.
            HP_Bar[RemaindedBar - 1].fillAmount = (currentHP - HPs[RemaindedBar - 1] * 1f) / (HPs[RemaindedBar] - HPs[RemaindedBar - 1]);
        }
    }

    public void Activate()
    {
        enabled = true;
    }

    public void DisActivate()
    {
        enabled = false;
    }
}
