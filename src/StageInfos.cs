/*
 * Asset of per-stage settings: map prefab, texts, music and HP tuning. Each music array fits the
 * shape AudioManager.SetSucheduledBGM takes: two clips play as intro then loop, and one clip plays
 * alone.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



//[CreateAssetMenu]アトリビュートを設定すると、メニューから追加できるようになります
[CreateAssetMenu(fileName = "StageInfo", menuName = "ScriptableObject/StageInfo", order = 2)]
public class StageInfos : ScriptableObject {
    public List<StageInfo> infos;
}


[Serializable]
public class StageInfo {
    public string name;
    public string flavorText;
    public GameObject map;
    public AudioClip[] NormalBGM;
    public AudioClip[] BossBGM;
    public float HPDecreaseRate;//ステージの時間に対する割合
    public int RecommendedHP;//推奨HP
    public int StartFloorStrengthIndex;//stageごとのstartfloorstrengthindex
}
