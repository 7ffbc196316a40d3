/*
 * Holds the attack, amount, equip slot and pool that SkillSelector hands to a spawned skill
 * object.
 */
using UnityEngine;

public class SkillParentCatcher : MonoBehaviour
{
    public int EquipIndex;
    public int ATK;
    public int Amount;
    public PoolParent PP;
}
