/*
 * Equipment slot button that lightens itself when clicked and passes its equip flag and index to
 * EquipmentManager; OnOthersClick darkens it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillSlot : MonoBehaviour
{
    public bool isEquiping;
    public int SlotIndex;

    Image image;

    [SerializeField] EquipmentManager EM;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public void OnClick()
    {
        image.color=new Color(1,1,1,0.42f);
        EM.OnSlotSelected(isEquiping, SlotIndex);
    }

    public void OnOthersClick()
    {
        image.color=new Color(0,0,0,0.42f);
    }
}
