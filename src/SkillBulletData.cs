/*
 * Asset listing skill bullets, plus BulletData, a bullet's look and motion settings: penetration,
 * color, speed, life, sprite and size, which defaults to 3.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "SkillBulletData", menuName = "ScriptableObject/SkillBulletData", order = 2)]
public class SkillBulletData : ScriptableObject
{
    /// <summary>
    /// 基本的には999番を通常弾の枠として使うことにする
    /// </summary>
    public List<SkillBullet> skillBullets = new List<SkillBullet>();
}

[Serializable]
public class BulletData {
    //グラフィック用
    public bool isPenetrating;
    public Color color;
    
    //物理的挙動
    public float speed;
    public float life;

    //ここまでenemybulletDataと共通

    public Sprite sprite;
    public float size = 3;
}
