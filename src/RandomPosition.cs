/*
 * Returns a point in −8..8 on each axis, averaging two rolls to favor the centre.
 */
using UnityEngine;

public class RandomPosition
{
    public static Vector2 ReturnRandomPosition()
    {
        return new Vector2((Random.Range(-8f, 8f) + Random.Range(-8f, 8f)) / 2, (Random.Range(-8f, 8f) + Random.Range(-8f, 8f)) / 2);
    }
}
