/*
 * Asset listing enemy definitions. EnemyBulletPool reads bulletIndexes as positions in the
 * EnemyBulletData asset's Bullets list, and elementMags defaults to four multipliers of 1.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//[CreateAssetMenu]アトリビュートを設定すると、メニューから追加できるようになります
[CreateAssetMenu(fileName = "EnemyData", menuName = "ScriptableObject/EnemyData", order = 0)]
public class EnemyData : ScriptableObject
{
    public List<EnemyDatas> EnemyList = new List<EnemyDatas>();
}


[Serializable]
public class EnemyDatas {
    public string Name;
    public GameObject obj;
    public float HP_Mag;
    public Vector2 AttackTimeRange;
    public bool canKnockback;
    public int coin;
    public int exp;

    /// <summary>
    /// 撃ってくる弾の種類(PoolParentに格納した配列のindex)
    /// </summary>
    public int[] bulletIndexes;
    public AudioClip[] clips;
    public float[] elementMags = new float[4] {1,1,1,1};
}
