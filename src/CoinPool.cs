/*
 * Turns a coin value into pooled coin objects. The amount is scaled by Mags["Coin"] and 1.2, then
 * split greedily into the denominations 100, 50, 10, 5 and 1. Each coin is spawned from the
 * PoolParent slot whose index matches its denomination.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinPool : MonoBehaviour
{
    [SerializeField] private GameObject[] coinObj;
    private PoolParent PP;
    [SerializeField] private PlayerMove PM;

    private void Start()
    {
        PP = GetComponent<PoolParent>();
        for(int i=0; i < 5; i++)
        {
            // Pre-creates 10, 8, 6, 4 and 2 objects for slots 0 to 4.
            PP.InitialInstantiate(i, (10 - i * 2));
        }
    }

    public void DropCoin(int amount, Vector3 posi)
    {
        amount = (int)(amount * PlayerMove.Mags["Coin"] * 1.2f);
        List<int> MagDropValues = new List<int>();

        // Works from the largest coin down; e.g. 167 becomes indices 4, 3, 2, 1, 0, 0. A scaled
        // amount below 1 drops nothing.
        int i = 4;
        while(i >= 0)
        {
            while (amount >= coins[i])
            {
                MagDropValues.Add(i);
                amount -= coins[i];
            }
            i--;
        }        

        foreach(int a in MagDropValues)
        {
            PP.ReturnObj(posi, Quaternion.Euler(Vector3.zero), a);
        }
        
    }


    private readonly int[] coins = new int[5] { 1, 5, 10, 50, 100 };
}
