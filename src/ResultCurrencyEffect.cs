/*
 * Pays out one currency at the end of a run and animates the numbers: AddEarnedThing applies a
 * random penalty or a boss bonus to the coins counted by ECC and writes the new total to the save
 * data at once. Update then counts the earned figure down to zero while the total rises by the
 * same amount, between one and two seconds after its first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultCurrencyEffect:MonoBehaviour
{
    [SerializeField] int CurrencyType;

    [SerializeField] EarnedCoinCountor ECC;

    int earnedAmount;
    int totalAmount;

    [SerializeField] Text earnedText,penaltyText,totalText;

    int initialEA, initialTA;
    float time;
    [SerializeField] AudioClip clip;
    bool PlayedAudio = false;

    public void AddEarnedThing(bool hasPenalty,bool hasBonus)
    {
        totalAmount = SaveData.gameData.Currencies[CurrencyType];

        float penalty = 1;
        earnedAmount = ECC.earnedCoin;
        if (hasPenalty)
        {
            // The penalty is the fraction taken away, e.g. 100 coins with 0.5 leaves 50, shown as
            // a percentage.
            penalty = Random.Range(0.4f, 0.7f);
            earnedAmount = (int)(earnedAmount * (1 - penalty));

            penaltyText.text = "(-" + penalty.ToString("P0")+")";
        }
        else if (hasBonus)
        {
            // A boss bonus multiplies by 1.2, e.g. 100 becomes 120.
            earnedAmount = (int)(earnedAmount * 1.2f);
            penaltyText.text = "<color=#E8AA37ff><size=24>BossBonus</size>\n×1.2</color>";
        }

        earnedText.text = earnedAmount.ToString();
        totalText.text = totalAmount.ToString();

        initialEA = earnedAmount;
        initialTA = totalAmount;

        SaveData.gameData.Currencies[CurrencyType] += earnedAmount;
    }

    private void Update()
    {
        time += Time.deltaTime;

        // The window is counted from the first Update, not from AddEarnedThing.
        if (time > 1 && time < 3)
        {
            if(!PlayedAudio)
            {
                AudioManager.Instance.PlaySE(clip);
                PlayedAudio = true;
            }

            // At 1.5 the earned figure shows half of initialEA and the total shows initialTA plus
            // half of initialEA.
            time = Mathf.Clamp(time, 0, 2);
            earnedAmount = (int)(initialEA * (2 - time));
            totalAmount = (int)(initialTA + ((time - 1) * initialEA));

            earnedText.text = earnedAmount.ToString();
            totalText.text = totalAmount.ToString();

            // Once time hits the clamp at 2 it jumps to 3, so the block stops running with the
            // final numbers shown.
            if (time == 2) time = 3;
        }
        
    }
}
