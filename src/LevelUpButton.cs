/*
 * Level-up buttons for two saved parameters, paid for with CoinManager coins. Start shows each
 * parameter and its next cost. OnButton raises the level and the parameter (by 2 or 10), spends
 * the coins, bursts particles in that index's color and starts a short timer, after which Update
 * saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpButton : MonoBehaviour {

    [SerializeField]
    CoinManager CM;
    [SerializeField]
    Text[] showingValueTexts;
    [SerializeField]
    Text[] neededCoinTexts;

    [SerializeField]
    ParticleSystem PS;
    ParticleSystem.MainModule module;
    [SerializeField]
    Color[] particleColors;

    void Start()
    {
        for(int i = 0; i < 2; i++)
        {
            level[i] = SaveData.gameData.levels[i];
            int NeedCoin = ReturnNeededCoin(level[i]);
            neededCoinTexts[i].text = NeedCoin.ToString();
            int showingValue = SaveData.Parameter[i];
            showingValueTexts[i].text = showingValue.ToString();
        }
        module = PS.main;
    } 
    int[] IncreaseAmounts = new int[2] { 2, 10 };

    /// <summary>
    /// よくわからんすぎて普通にセーブ時間とか考えて
    /// 毎回レベルアップ時にセーブするちう操作にした
    /// </summary>
    float time = 10f;

    int[] level = new int[2] { 1, 1 };
    public void OnButton(int index)
    {
        int needCoin = ReturnNeededCoin(level[index]);
        // The coin amount must exceed the cost, not just equal it.
        if (CM.amount > needCoin)
        {
            SaveData.gameData.levels[index]++;
            SaveData.Parameter[index] += IncreaseAmounts[index];
            showingValueTexts[index].text = SaveData.Parameter[index].ToString();
            neededCoinTexts[index].text = ReturnNeededCoin(level[index] + 1).ToString();

            level[index]++;

            CM.AddCoin(-needCoin);

            time = 0f;

            module.startColor = particleColors[index];
            PS.Emit(10);
        }
    }

    void Update() {
        // About 0.5 s after the last purchase one save runs, then time is parked at 10; each new
        // purchase restarts the wait.
        if (time > 0.5f && time < 5f) {
            SaveData.Save();
            time = 10f;
        }else
            time += Time.deltaTime;
    }

    int ReturnNeededCoin(int level)
    {
        // Level 1 gives (int)(0.5 + 4) * 10 = 40, and level 4 gives (int)(8 + 8) * 10 = 160.
        return (int)(level * level * 0.5f + 4f * Mathf.Sqrt(level)) * 10;
    }
}
