/*
 * Shows the stats of one skill item in a UI Text: for an active skill it shows its name, element
 * label, attack, bullet count and cooldown cut, and for a passive skill it shows one or two skill
 * names with levels plus the attack and defence bonuses. The text is emptied on Awake, on each
 * stage start, and whenever the item holds the empty marker index.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class ParameterText : MonoBehaviour
{
    [SerializeField] Text text;

    private void Awake()
    {
        Clear();
    }

    public void OnStageStart()
    {
        Clear();
    }
    public void TextChange(bool isAskill, ActiveSkillItemData asid,PassiveSkillItemData psid=null)
    {
        string txt = null;

        if(isAskill)
        {

            // Active index 15 is treated as no item, so the panel is emptied instead of reading
            // the skill list.
            if (asid.asidIndex == 15) { Clear(); return; }


            string attribute="";

            // Active skills come in groups of three per element, e.g. index 7 gives 7 / 3 = 2, the
            // light label; indexes 9 and above get no label.
            switch (asid.asidIndex / 3)
            {
                case 0:
                    attribute= "<color=#ff3434ff>火属性</color>";
                    break;
                case 1:
                    attribute= "<color=#a9a9a9ff>機属性</color>";
                    break;
                case 2:
                    attribute= "<color=#ffeb56ff>光属性</color>";
                    break;
                default:
                    break;
            }
            

            var skill = Resources.Load<PlayerActiveSkill>("ASkills").skillList[asid.asidIndex].skillName;

            // CT_Mag is a cooldown multiplier, so 0.8 shows as 100 - 80 = "20%".
            txt = skill + "\n"+attribute + "\n攻撃力  " + asid.ATK + "\n弾数  " + asid.Bullet + "\nCT短縮 " + (100 - asid.CT_Mag * 100).ToString("F0") + "%";
        }

        else
        {
            // Passive slot index 11 is the empty marker; an empty first slot means the item has
            // nothing to show.
            if(psid.datas[0].skillIndex==11) { Clear(); return; }

            // Index 10 is a curse item with fixed text instead of a skill-list entry.
            if(psid.datas[0].skillIndex == 10)
            {
                txt = "<color=#c033e3ff>不殺の呪い\n攻撃力10%ダウン</color>";
            }
            else
            {
                txt = Resources.Load<PlayerPassiveSkill>("PSkills").skillList[psid.datas[0].skillIndex].name + "　Lv."
                + psid.datas[0].level;

                // The second slot is optional and is listed only when it is not the empty marker
                // 11.
                if (psid.datas[1].skillIndex != 11)
                {
                    txt +=  "\n"+Resources.Load<PlayerPassiveSkill>("PSkills").skillList[psid.datas[1].skillIndex].name + "　Lv."
                    + psid.datas[1].level;
                }

                txt += "\n攻撃力増加　+" + psid.ATK_Plus + "\n防御力増加　+" + psid.DEF_Plus;
            }

            
        }

        text.text = txt;
    }

    public void Clear()
    {
        text.text = null;
    }
}
