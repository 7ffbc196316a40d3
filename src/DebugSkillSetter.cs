/*
 * Writes an active skill into equipped slot index, built from four Text fields found on the second
 * child of each of the first four children.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSkillSetter : MonoBehaviour {

    public int index;
    Text[] text = new Text[4];

	// Use this for initialization
	void Start () {
	    for(int i = 0; i < 4; i++)
        {
            text[i] = transform.GetChild(i).GetChild(1).GetComponent<Text>();
        }
	}

    //ボタンでデータセーブ
    public void OnButton()
    {
        // The fields map in order to skill index, ATK, Bullet and CT_Mag; any text that isn't a
        // number makes Parse throw.
        ActiveSkillItemData data = new ActiveSkillItemData(int.Parse(text[0].text),int.Parse(text[1].text),
           int.Parse(text[2].text), float.Parse(text[3].text));
        SaveData.gameData.equipingASkills[index] = data;
    }
}
