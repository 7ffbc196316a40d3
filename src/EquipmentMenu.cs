/*
 * Drives the skill storage screen. On opening, it hands the equipment manager the unlocked storage
 * slots, hides the rest, and fills them from the saved storage skills. It notices closing by
 * polling the canvas's enabled flag, and it lets the player unlock one more slot. There are 5 plus
 * ESlotOpened unlocked slots out of the ten in StorageSkillSlots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class EquipmentMenu : MonoBehaviour
{
    public List<SkillSlot> StorageSkillSlots;
    [SerializeField] E_MenuButtonPlacer SkillRemover;
    [SerializeField] E_MenuButtonPlacer SlotAdder;
    EquipmentManager EM;
    [SerializeField] Canvas canvas;
    bool didOnClosedMenu;

    private void Start()
    {
        EM = GetComponent<EquipmentManager>();
        // Both button placers are positioned by a count: the remover by the number of stored
        // skills of both kinds, the adder by the number of open slots.
        SkillRemover.SetCurrentIndex(SaveData.gameData.StorageASkills.Count + SaveData.gameData.StoragePSkills.Count);
        SlotAdder.SetCurrentIndex(SaveData.gameData.ESlotOpened + 5);
    }
    private void Update()
    {
        // didOnClosedMenu makes OnCloseMenu run once per close; OnOpenMenu clears it again.
        if(!didOnClosedMenu && !canvas.enabled)
        {
            OnCloseMenu();
        }
    }

    public void OnOpenMenu()
    {
        didOnClosedMenu = false;
        EM.DSSs = new List<SkillSlot>();
        // Example: ESlotOpened = 2 adds slots 0 to 6 and hides 7 to 9. The slots are added before
        // InitializeInMenu, and the skills are handed over after it.
        for(int i = 0; i < 10; i++)
        {
            if(i < 5 + SaveData.gameData.ESlotOpened)
            {
                EM.AddDSSs(StorageSkillSlots[i]);
            }
            else
            {
                StorageSkillSlots[i].gameObject.SetActive(false);
            }
        }
        EM.InitializeInMenu();

        foreach(ActiveSkillItemData item in SaveData.gameData.StorageASkills)
        {
            EM.OnGetASkillItem(item);
        }
        foreach(PassiveSkillItemData item in SaveData.gameData.StoragePSkills)
        {
            EM.OnGetPSkillItem(item);
        }

        Debug.Log("ASkillを" + SaveData.gameData.StorageASkills.Count + "個、PSkillを" + SaveData.gameData.StoragePSkills.Count + "個追加/" + Time.time);

        EM.SetSkillImages();
    }

    public void OnCloseMenu()
    {
        didOnClosedMenu = true;
    }

    public void OnSlotAdderButton()
    {
        SaveData.gameData.ESlotOpened++;
        // After the increment, index ESlotOpened + 4 is the first slot that was hidden. For
        // example, going from 2 to 3 opens slot 7.
        SkillSlot ss = StorageSkillSlots[SaveData.gameData.ESlotOpened + 4];
        EM.AddDSSs(ss);
        ss.gameObject.SetActive(true);

        SkillRemover.Place();
    }
}
