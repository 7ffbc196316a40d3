/*
 * When the Player touches it, adds amount to the player's cached EarnedCoinCountor and
 * deactivates.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public int amount;
    private EarnedCoinCountor ECC;

    private void OnTriggerEnter2D(Collider2D c)
    {
        if(c.tag == "Player")
        {
            if (ECC == null) ECC = c.GetComponent<EarnedCoinCountor>();
            ECC.IncreaseCoin(amount);
            gameObject.SetActive(false);
        }
    }
}
