/*
 * Adds positive amounts to the earned coin total, updates the text and plays a sound; zero or
 * negative values change nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EarnedCoinCountor : MonoBehaviour
{
    [SerializeField]
    Text text;

    public int earnedCoin = 0;

    public void IncreaseCoin(int value){

        if (value <= 0){
            return;
        }

        earnedCoin += value;
        text.text = earnedCoin.ToString();
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCommonSE(2);
    }
}
