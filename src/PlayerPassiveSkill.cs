/*
 * Asset listing passive skills. Each has a name, an index, an icon and mag, three values that
 * default to 10, 25 and 50.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//[CreateAssetMenu]アトリビュートを設定すると、メニューから追加できるようになります
[CreateAssetMenu(fileName = "PassiveSkillData", menuName = "ScriptableObject/PassiveSkillData",order = 1)]
public class PlayerPassiveSkill : ScriptableObject {
    //それぞれのスキルのパラメーターはこのリストから呼び出す
    public List<PassiveSkillData> skillList;
}


[Serializable]
public class PassiveSkillData {
    public string name;
    public int index;//何番目に配置されている配列の要素かを格納
    public Sprite SkillIcon;
    public int[] mag = new int[3] {10,25,50};
}
