/*
 * Asset listing enemy bullet types. Each ties a prefab, collider size, base attack and shared
 * BulletData, and isBasicBullet marks the ones pooled at the shared index 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//[CreateAssetMenu]アトリビュートを設定すると、メニューから追加できるようになります
[CreateAssetMenu(fileName = "EnemyBulletData", menuName = "ScriptableObject/EnemyBulletData",order = 2)]
public class EnemyBulletData : ScriptableObject
{
    public List<EnemyBullet> Bullets = new List<EnemyBullet>();
}


[Serializable]
public class EnemyBullet {
    public string name;
    public Vector2 ColliderSize;
    public int BasisATK;
    public BulletData BulletData;
    public GameObject bulletObj;
    public bool isBasicBullet;
}
