/*
 * Shows one saved currency, picked by CurrencyType, in its Text every frame. AddCoin also takes
 * negative values to spend; it plays common effect 2, stores the sum and saves at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinManager : MonoBehaviour {
    public int amount;
    Text text;

    [SerializeField]
    int CurrencyType;

    [SerializeField]
    AudioClip CoinSE;

	// Use this for initialization
	void Start () {
        amount = SaveData.gameData.Currencies[CurrencyType];
        text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        text.text = amount.ToString();
	}

    public void AddCoin(int value)
    {
        AudioManager.Instance.PlayCommonSE(2);

        amount += value;
        SaveData.gameData.Currencies[CurrencyType] = amount;
        SaveData.Save();
    }
}
