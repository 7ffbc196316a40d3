/*
 * Serializable passive skill item: attack and defense bonuses plus two PSIData skill slots that
 * default to skill index 11, level 0.
 */
using UnityEngine;
using System;

[Serializable]
public class PassiveSkillItemData {
    public int ATK_Plus;
    public int DEF_Plus;
    public PSIData[] datas = new PSIData[2] {new PSIData(11,0),
        new PSIData(11,0)};

    public PassiveSkillItemData(int ATK_Plus,int DEF_Plus,PSIData data)
    {
        this.ATK_Plus = ATK_Plus;
        this.DEF_Plus = DEF_Plus;
        // Only the first slot takes the given data; the second keeps its default.
        datas[0] = data;
    }
}
[Serializable]
public class PSIData {
    public int skillIndex;
    public int level;

    public PSIData(int skillIndex,int level)
    {
        this.skillIndex = skillIndex;
        this.level = level;
    }
}
