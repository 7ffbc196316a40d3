/*
 * Rolls random skill items for a floor, taking the strength values from that floor's row in the
 * D_DungeonData sheet. CenterHighRandom averages several uniform draws, so results gather near the
 * middle of a range; active skills scale attack, bullet count and cooldown this way, and passive
 * items get attack and defence bonuses plus one or two skill slots.
 */
using Fungus;
using System.Collections.Generic;
using UnityEngine;

public class SkillCreator:MonoBehaviour
{
    public int floorIndex;

    public static ActiveSkillItemData RandomASID(int floorIndex, int element = 3)
    { 
        int index;
        //element=3は全ランダム
        if (element < 3)
        {
            // Element 0 to 2 picks one of that element's three skills, e.g. element 1 gives 3, 4
            // or 5.
            index = Random.Range(element * 3, (element * 3) + 3);

        }
        else
        {
            index = Random.Range(0, 9);
        }

        var skilldata = Resources.Load<PlayerActiveSkill>("ASkills").skillList[index];

        var DungeonData = Resources.Load<D_DungeonData>("D_DungeonData").Sheet1[floorIndex];

        float OA_Mag = Mathf.Clamp(CenterHighRandom(DungeonData.SkillAmount-0.2f, DungeonData.SkillAmount + 0.2f,2), 1, 2);
        float ATK_Mag = Mathf.Clamp(CenterHighRandom(DungeonData.SkillATK-1,DungeonData.SkillATK+1,2),1,40);

        int ATK = (int)(skilldata.MinATK * ATK_Mag);
        // OA_Mag of 1 to 2 moves along objAmountRange, e.g. range (3, 7) with 1.5 gives 3 + 4 *
        // 0.5 = 5.
        int ObjAmount = (int)(skilldata.objAmountRange.x + (skilldata.objAmountRange.y - skilldata.objAmountRange.x) * (OA_Mag - 1));

        // Draws above 1 are clamped to 1, so many items get no cooldown cut.
        float CT_Mag = Mathf.Clamp(CenterHighRandom(0.5f, 1.3f,2), 0.5f, 1);

        Debug.Log(index + "__ATK=" + ATK+"__amount="+ ObjAmount+"__CTMag="+CT_Mag);

        return new ActiveSkillItemData(index, ATK, ObjAmount,CT_Mag);
    }

    public static PassiveSkillItemData RandomPSID(int floorIndex)
    {
        float ATK_Mag = Resources.Load<D_DungeonData>("D_DungeonData").Sheet1[floorIndex].ATKMag;
        int ATK = (int)Mathf.Clamp(CenterHighRandom(ATK_Mag - 5, ATK_Mag + 5, 4), 1, 100);
        // Defence uses its own draw, halved before the clamp.
        int DEF= (int)Mathf.Clamp(CenterHighRandom(ATK_Mag - 5, ATK_Mag + 5, 4)/2, 1, 100);

        PassiveSkillItemData psid = new PassiveSkillItemData(ATK, DEF, null);
        psid.datas = new PSIData[2];

        // About 60% of items start with a skill from 0 to 4 and only 15% of those get a second one
        // from 5 to 8; the rest have a single skill from 5 to 8.
        if (Random.value >= 0.4f)
        {
            psid.datas[0] = PSIDataCreator(Random.Range(0, 5), floorIndex);

            if (Random.value >= 0.85f)
            {
                psid.datas[1] = PSIDataCreator(Random.Range(5, 9), floorIndex);
            }
            else 
                psid.datas[1] = new PSIData(11, 0);
        }
        else
        {
            psid.datas[0] = PSIDataCreator(Random.Range(5, 9), floorIndex);
            psid.datas[1] = new PSIData(11, 0);
        }


        return psid;
    }

    /// <summary>
    /// Pairs passed to ProbabilityRandom.PRandom, whose result is added to the level as an offset.
    /// </summary>
    static List<Vector2> levelUpDown = new List<Vector2>() { new Vector2(-2, 7), new Vector2(-1, 13), new Vector2(0, 40), new Vector2(1, 13), new Vector2(2, 7) };

    public static PSIData PSIDataCreator(int index, int floor)
    {
        // Base level is 1 on floors 0 to 9, 2 on 10 to 19 and 3 above, e.g. floor 15 with offset
        // -2 gives 0, clamped to 1.
        int level = Mathf.Clamp( Mathf.Clamp(floor / 10+1, 1, 3) + ProbabilityRandom.PRandom(levelUpDown), 1, 3);

        return new PSIData(index, level);
    }

    /// <summary>
    /// Needs repeatTime of at least 1; more repeats narrow the spread around (min + max) / 2.
    /// </summary>
    public static float CenterHighRandom(float min , float max ,int repeatTime)
    {
        float value = 0;

        for (int i = 0; i < repeatTime; i++)
        {
            value += Random.Range(min, max);
        }

        return value / repeatTime;
    }
}
