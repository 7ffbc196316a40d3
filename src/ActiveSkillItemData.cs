/*
 * Serializable record of one equipped active skill: its index plus ATK, Bullet and CT_Mag values,
 * all set together by the constructor.
 */
using UnityEngine;
using System;

[Serializable]
public class ActiveSkillItemData {
    public int asidIndex;
    public int ATK;
    public int Bullet;
    public float CT_Mag;

    public ActiveSkillItemData(int index, int ATK, int Bullet, float CT_Mag)
    {
        asidIndex = index;
        this.ATK = ATK;
        this.Bullet = Bullet;
        this.CT_Mag = CT_Mag;
    }
}
