/*
 * Picks an entry's x at random, weighted by its y.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProbabilityRandom
{
    //(int, float)のリストを受け取り、分母を合計したうえで確率に沿ったRandomを返す
    public static int PRandom(List<Vector2> pool)
    {
        float sum = 0;

        foreach (var itm in pool)
        {
            sum += itm.y;
        }

        float random = Random.value * sum;

        foreach (var itm in pool)
        {
            // With weights 1 and 3, a roll of 2.5 fails the first (2.5 > 1), drops to 1.5 and
            // returns the second x.
            if (random <= itm.y)
            {
                return (int)itm.x;
            }
            else
            {
                random -= itm.y;
            }
        }

        // Reached for an empty pool.
        return -1;
    }
}
