/*
 * Asset listing active skills. Each entry holds a bullet prefab and optional parent object, a
 * minimum attack, an object count range, one of four angle modes with an angle, a cooldown, an
 * icon and a sound.
 */
using System;
using UnityEngine;

//[CreateAssetMenu]アトリビュートを設定すると、メニューから追加できるようになります
[CreateAssetMenu(fileName = "ActiveSkillData", menuName = "ScriptableObject/ActiveSkillData",order = 1)]
public class PlayerActiveSkill : ScriptableObject {
    //それぞれのスキルのパラメーターはこのリストから呼び出す
    public System.Collections.Generic.List<ActiveSkillData> skillList = new System.Collections.Generic.List<ActiveSkillData>();
}

[Serializable]
public class ActiveSkillData {
    public string skillName;
    public GameObject BulletObj;
    public int MinATK;
    public Vector2 objAmountRange;
    public bool isUsingParent;
    public GameObject ParentObj;
    public BulletAngleMode angleMode;
    public int angle;
    public float coolTime;
    public Sprite SkillIcon;
    public AudioClip clip;

    public enum BulletAngleMode
    {
        DirectionParent,
        FixedAngle,
        FixedRange,
        RandomShot
    }
}
