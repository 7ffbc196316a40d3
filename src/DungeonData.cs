/*
 * Serializable per-floor settings for enemies, skills and coin rewards, found by index.
 */
using UnityEngine;
using System;

[Serializable]
public class DungeonData {
    public int index;
    public int EnemyMinHP;
    public float ATKMag;

    //その階のスキル数のゲーム内時間に対する割合
    public float SkillAmount;
    public float SkillATK;

    public int coinPerEnemy;
}
