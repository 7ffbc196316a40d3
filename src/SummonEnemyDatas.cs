/*
 * Asset of summon groups; each SummonEnemyData holds an EnemyAmount count and an array of Vector2
 * data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "SummonEnemyData", menuName = "ScriptableObject/SummonEnemyData", order = 2)]
public class SummonEnemyDatas : ScriptableObject
{
    /// <summary>
    /// List<EnemyData>の個数は召喚するEnemyの種類数
    /// EnemyData.data.Lengthは召喚する個数
    /// </summary>
    public List<SummonEnemyData> enemyList;
}


[Serializable]
public class SummonEnemyData {
    public int EnemyAmount;
    public Vector2[] data;
}
