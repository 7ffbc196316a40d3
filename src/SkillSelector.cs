/*
 * Radial menu that fires equipped active skills. Start loads the three equipped slots from save
 * data, plus their definitions from the "ASkills" resource, and sets each slot's cooldown and
 * icon. Each LateUpdate picks a quadrant from the pointer's offset to this menu and highlights its
 * icon. Once SkillCanvas has set _enable and the mouse is released, it either cancels, opens a
 * pause or retreat dialog for quadrant 3, or fires the chosen skill if its cooldown has run out.
 * The menu then closes through Disactivate. Cooldowns tick down and drive each icon's fill. Firing
 * dispatches by angle mode to a spawner that reads the slot through ActiveIndex.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkillSelector : MonoBehaviour
{
    /// <summary>
    /// Icons 0 to 2 are the skill slots and icon 3 is the retreat entry; the three-element arrays
    /// use the same slot indexes.
    /// </summary>
    [SerializeField] Image[] icons = new Image[4];
    float[] coolTime = new float[3];
    float[] currentCoolTime = new float[3];
    ActiveSkillData[] ASD = new ActiveSkillData[3];
    ActiveSkillItemData[] ASID = new ActiveSkillItemData[3];
    int ActiveIndex = -1;
    public bool _enable;

    [SerializeField] Camera _camera;
    [SerializeField] GameObject player;
    [SerializeField] GameObject director;
    [SerializeField] PoolParent PP;
    RectTransform rootRT;
    public GameObject blankBullet;


    private void Start()
    {
        rootRT = transform.root.GetComponent<RectTransform>();

        InitializeASIDandASD();
    }

    public void InitializeASIDandASD()
    {
        for (int i = 0; i < 3; i++)
        {
            // Empty slots keep null data and a zero cooldown.
            ASID[i] = SaveData.gameData.equipingASkills[i];
            if(ASID[i] != null)
            {
                ASD[i] = Resources.Load<PlayerActiveSkill>("ASkills").skillList[ASID[i].asidIndex];

                // The cooldown is the base skill cooldown scaled by the item's multiplier: 10 s ×
                // 0.8 gives 8 s.
                coolTime[i] = ASD[i].coolTime * ASID[i].CT_Mag;

                //アイコン反映
                Sprite ASIDIcon = Resources.Load<PlayerActiveSkill>("Askills").skillList[ASID[i].asidIndex].SkillIcon;
                icons[i].sprite = ASIDIcon;
            }
        }
    }

    private void LateUpdate()
    {
        Vector3 mousePosition = _camera.ScreenToWorldPoint(Input.mousePosition);

        //ベクトル計算
        Vector2 get = mousePosition;
        Vector2 beg = transform.position;
        Vector2 calcVector = get - beg;

        //角度計算
        float Angle = 180 - Mathf.Atan2(calcVector.y, calcVector.x) * Mathf.Rad2Deg;
        // Angle runs 0 to 360 clockwise from the left, so upper-left gives 0, upper-right 1,
        // lower-right 2 and lower-left 3. For example, an offset of (1,1) gives atan2 45, Angle
        // 135 and slot 1.
        int result = (int)(Angle / 90);
        // Within about 0.77 units of the centre (squared distance under 0.6), nothing is selected.
        if (calcVector.SqrMagnitude() < 0.6f) result = -1;

        //アイコンのHighlight
        for (int i = 0; i < 4; i++)
        {
            icons[i].color = new Color(1f, 1f, 1f, i == result ? 1f : 0.71f);
        }

        if(!Input.GetMouseButton(0) && _enable)
        {
            if(result == -1)
            {
                Disactivate();
            }
            else if(result == 3)
            {
                // When remainedFloor mod 5 is 1, time pauses under an OK dialog with only the
                // third button. Otherwise a time-pausing Yes/No dialog passes player and "EndGame"
                // as its target.
                if (StageManager.remainedFloor % 5 == 1)
                {
                    DialogSetter.ShowDialog(new DialogInfo(DialogType.OK, "ポーズ\n\nボス戦中は撤退できません", new string[] { "", "", "再開" }, true, null, null));
                }
                else
                {
                    DialogSetter.ShowDialog(new DialogInfo(DialogType.YesNo, "撤退しますか？", new string[] { "キャンセル", "撤退する", "" }, true, player.gameObject, "EndGame"));
                }
            }
            //そうでなけれスキルを決定して最初に戻る
            else if(currentCoolTime[result] <= 0)
            {
                ActivateSkill(result);
            }
            // Every release path reaches this, including a pick blocked by cooldown, so the menu
            // closes on any release.
            Disactivate();
        }

        for (int i = 0; i < 3; i++)
        {
            if(currentCoolTime[i] > 0) 
            {
                currentCoolTime[i] -= Time.deltaTime;
                if (currentCoolTime[i] < 0)
                {
                    currentCoolTime[i] = 0;
                }
                // The fill rises from 0 at firing to 1 when ready; with a cooldown of 8 and 2
                // remaining, it is 0.75.
                icons[i].fillAmount = (coolTime[i] - currentCoolTime[i]) / coolTime[i];
            }
        }
    }

    void ActivateSkill(int index)
    {
        //攻撃上昇が0ならreturn;
        if (ASID[index].ATK == 0)
            return;

        // The spawners read the slot's item data through ActiveIndex, so it must be set first.
        // Disactivate sets it back to −1.
        ActiveIndex = index;

        // The cooldown starts here, so an item whose ATK is 0 returns above without starting one.
        currentCoolTime[index] = coolTime[index];

        switch (ASD[index].angleMode)
        {
            //生成
            case ActiveSkillData.BulletAngleMode.DirectionParent:
                SummonParentObj(ASD[index]);
                break;
            //間隔一定
            case ActiveSkillData.BulletAngleMode.FixedAngle:
                FixedAngle(ASD[index]);
                break;
            //角度一定
            case ActiveSkillData.BulletAngleMode.FixedRange:
                FixedRange(ASD[index]);
                break;
            //ランダム
            case ActiveSkillData.BulletAngleMode.RandomShot:
                RandomShot(ASD[index]);
                break;

            default:
                Debug.LogWarning("なんかおかしい");
                break;
        }

        if (ASD[index].clip != null)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(ASD[index].clip);
        }
    }

    void SummonParentObj(ActiveSkillData _asd)
    {
        GameObject obj = _asd.ParentObj;
        SkillParentCatcher SPC = obj.GetComponent<SkillParentCatcher>();

        SPC.ATK = ASID[ActiveIndex].ATK;
        SPC.Amount = ASID[ActiveIndex].Bullet;
        SPC.EquipIndex = ActiveIndex;
        SPC.PP = PP;

        // Settings are written onto the source prefab's SkillParentCatcher before Instantiate, so
        // the clone carries those values.
        Instantiate(obj, player.transform.position, transform.rotation);

        Disactivate();
    }

    void FixedAngle(ActiveSkillData _asd)
    {
        // Spaces shots by a fixed step, centred on the director's facing. With angle 10 and 5
        // bullets, the base is z−20 and shots land at z−20, −10, 0, +10 and +20.
        float baseRotation = director.transform.rotation.eulerAngles.z - _asd.angle * 1f * (ASID[ActiveIndex].Bullet - 1) / 2;

        for (int i = 0; i < ASID[ActiveIndex].Bullet; i++)
        {
            blankBullet.GetComponent<BulletMove>().DatabaseIndex = ASID[ActiveIndex].asidIndex;

            //rotationの計算
            Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, baseRotation + _asd.angle * i));

            PP.ReturnObj(player.transform.position, rotation, ActiveIndex, -1);
        }

        Disactivate();
    }

    void FixedRange(ActiveSkillData _asd)
    {
        float baseRotation = director.transform.rotation.eulerAngles.z - _asd.angle / 2;
        float interval = 0;
        // A full 360 divides by Bullet, so the last shot doesn't land on the first. Other angles
        // divide by Bullet−1 to reach both edges: 90 with 4 bullets gives 30° steps from z−45 to
        // z+45.
        if(_asd.angle == 360)
        {
            interval = _asd.angle / (ASID[ActiveIndex].Bullet);
        }
        else
        {
            interval = _asd.angle / (ASID[ActiveIndex].Bullet - 1);
        }
        

        for (int i = 0; i < ASID[ActiveIndex].Bullet; i++)
        {
            blankBullet.GetComponent<BulletMove>().DatabaseIndex = ASID[ActiveIndex].asidIndex;

            //rotationの計算
            Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, baseRotation + interval * i));

            PP.ReturnObj(player.transform.position, rotation, ActiveIndex, -1);
        }

        Disactivate();
    }

    void RandomShot(ActiveSkillData _asd)
    {
        // Random.Range with int arguments gives whole degrees from 0 to 359.
        for (int i = 0; i < ASID[ActiveIndex].Bullet; i++)
        {
            blankBullet.GetComponent<BulletMove>().DatabaseIndex = ASID[ActiveIndex].asidIndex;

            //ランダムな回転
            Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360)));

            PP.ReturnObj(player.transform.position, rotation, ActiveIndex, -1);
        }

        Disactivate();

    }

    public void Disactivate()
    {
        ActiveIndex = -1;
        _enable = false;
        // Moves the root canvas to (20,20) instead of deactivating it, so LateUpdate keeps running
        // and cooldowns keep ticking.
        rootRT.transform.position = new Vector3(20, 20, 0);
    }
}
