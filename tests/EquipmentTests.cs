/*
 * Drives the equipment screens through their UI: opening and reopening the menu, showing item
 * details, equipping, removing and selling skills, opening more slots, the in-stage equipment flow
 * and the equipment tutorial. Build creates an inactive EquipmentManager object with ten storage
 * slots, four equipped slots, detail text, a coin manager and a remover button, and adds an
 * EquipmentMenu when inMenu is true. OpenMenu activates that object, edits the save and calls
 * OnOpenMenu. Tests click slots in sequence and read results from SaveData.gameData, from Saved,
 * and from UI components.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Xunit;

public class EquipmentTests : Host
{
    EquipmentManager em;
    EquipmentMenu menu;
    List<SkillSlot> storage;
    SkillSlot[] equip;
    Text details;
    CoinManager cm;
    E_MenuButtonPlacer remover, adder;
    /// <summary>
    /// Three distinct frame sprites; the assertions identify a slot's kind by which entry its frame
    /// shows.
    /// </summary>
    readonly Sprite[] frames = { new Sprite(), new Sprite(), new Sprite() };
    /// <summary>
    /// The icon the manager shows for an empty slot (NullSkill).
    /// </summary>
    readonly Sprite none = new Sprite();

    /// <summary>
    /// Each slot is parented to its own frame image, which the frame assertions read, and gets an
    /// icon child at index 0, which Icon returns.
    /// </summary>
    SkillSlot Slot(bool equiping, int index)
    {
        var slot = Make("slot", typeof(Image), typeof(SkillSlot)).GetComponent<SkillSlot>();
        slot.transform.SetParent(Make("frame", typeof(Image)).transform);
        Make("icon", typeof(Image)).transform.SetParent(slot.transform);
        slot.isEquiping = equiping;
        slot.SlotIndex = index;
        // EM is set to the current em, so Build must create em before building slots.
        return Set(slot, "EM", em);
    }

    static Image Icon(SkillSlot slot)
    {
        return slot.transform.GetChild(0).GetComponent<Image>();
    }

    static E_MenuButtonPlacer Placer(bool isRemover)
    {
        return Set(Make("placer", typeof(RectTransform), typeof(Button), typeof(E_MenuButtonPlacer)).GetComponent<E_MenuButtonPlacer>(), "isRemover", isRemover);
    }

    GameObject Build(bool inMenu, GameData data = null)
    {
        Save();
        MenuTests.Audio();
        // The root starts inactive so the manager and menu stay asleep until every field below is
        // set. Its first two children, new and open, are later read by index.
        var go = new GameObject("Equipment", typeof(Button));
        go.SetActive(false);
        Make("new").transform.SetParent(go.transform);
        Make("open").transform.SetParent(go.transform);
        em = go.AddComponent<EquipmentManager>();
        // Storage slots get indices 0 to 9 and equipped slots 0 to 3; in the tests, equip[3] holds
        // the passive skill.
        storage = Enumerable.Range(0, 10).Select(i => Slot(false, i)).ToList();
        equip = Enumerable.Range(0, 4).Select(i => Slot(true, i)).ToArray();
        details = Add<Text>();
        // ParameterText is created asleep and activated only after its text field points at
        // details.
        var pt = MenuTests.Asleep<ParameterText>();
        Set(pt, "text", details).gameObject.SetActive(true);
        cm = Add<Text>().gameObject.AddComponent<CoinManager>();
        remover = Placer(true);
        // Only the equipped slots go to the manager here. Storage slots go to the menu below, or
        // to DSSs in the stage test.
        Set(em, "ESSs", equip.ToList());
        Set(em, "isMenuScene", inMenu);
        Set(em, "PT", pt);
        Set(em, "NullSkill", none);
        Set(em, "Frames", frames);
        Set(em, "EqSE", MenuTests.Clip("equip"));
        Set(em, "CM", cm);
        Set(em, "EMBP", remover);
        if (inMenu)
        {
            menu = go.AddComponent<EquipmentMenu>();
            Set(menu, "StorageSkillSlots", storage);
            Set(menu, "SkillRemover", remover);
            // adder is assigned inside the call, so it is set only when inMenu is true.
            Set(menu, "SlotAdder", adder = Placer(false));
            Set(menu, "canvas", Add<Canvas>());
        }
        return go;
    }

    void OpenMenu(int slotsOpened = 5)
    {
        Build(true).SetActive(true);
        // The first stored active gets CT_Mag 0.8, which the details test shows as a 20% CT
        // reduction.
        SaveData.gameData.StorageASkills[0].CT_Mag = 0.8f;
        SaveData.gameData.ESlotOpened = slotsOpened;
        // One frame lets the manager start up before OnOpenMenu fills the slots.
        Run(0.02f);
        menu.OnOpenMenu();
    }

    GameData Saved()
    {
        return MenuTests.Saved(SaveFolder);
    }

    [Fact]
    public void OpeningTheMenuShowsTheOpenSlotsFilledFromTheSave()
    {
        var active = Resources.Load<PlayerActiveSkill>("ASkills").skillList[0].SkillIcon = new Sprite();
        var passive = Resources.Load<PlayerPassiveSkill>("PSkills").skillList[0].SkillIcon = new Sprite();
        OpenMenu(2);
        Assert.False(storage[7].gameObject.activeSelf);
        // frames[1] marks the active item, frames[2] the passive one and frames[0] an empty slot.
        // With two slots opened, storage[7] is hidden.
        Assert.Equal(new[] { frames[1], frames[2], frames[0] }, storage.Take(3).Select(s => s.transform.parent.GetComponent<Image>().sprite));
        Assert.Equal(new[] { active, passive, none }, storage.Take(3).Select(s => Icon(s).sprite));
        // Only filled slots have icons that take raycasts.
        Assert.Equal(new[] { true, true, false }, storage.Take(3).Select(s => Icon(s).raycastTarget));
        Assert.Equal(new Vector3(0, -71, 0), remover.GetComponent<RectTransform>().localPosition);
        Assert.Equal(new Vector3(0, -213, 0), adder.GetComponent<RectTransform>().localPosition);
    }

    [Fact]
    public void ReopeningTheMenuKeepsEveryFilledSlotShownAndTappable()
    {
        var active = Resources.Load<PlayerActiveSkill>("ASkills").skillList[0].SkillIcon = new Sprite();
        var passive = Resources.Load<PlayerPassiveSkill>("PSkills").skillList[0].SkillIcon = new Sprite();
        OpenMenu(1);
        for (int i = 0; i < 4; i++)
        {
            SaveData.gameData.StorageASkills.Add(new ActiveSkillItemData(0, 5, 5, 1));
        }
        menu.OnCloseMenu();
        menu.OnOpenMenu();
        // After four more actives are added and the menu is reopened, the five actives come first
        // and the passive follows, all six tappable.
        Assert.Equal(new[] { active, active, active, active, active, passive }, storage.Take(6).Select(s => Icon(s).sprite));
        Assert.All(storage.Take(6), s => Assert.True(Icon(s).raycastTarget));
    }

    [Fact]
    public void ClickingASlotShowsItsDetails()
    {
        OpenMenu();
        // The stored passive's second entry is replaced, so the details list two passives with
        // their levels.
        SaveData.gameData.StoragePSkills[0].datas[1] = new PSIData(4, 2);
        storage[0].OnClick();
        Assert.Equal("Fire Shot\n<color=#ff3434ff>火属性</color>\n攻撃力  5\n弾数  5\nCT短縮 20%", details.text);
        storage[1].OnClick();
        Assert.Equal("Knockback Up　Lv.1\nDodge　Lv.2\n攻撃力増加　+1\n防御力増加　+0", details.text);
        // Clicking the selected slot again clears the details, and so does clicking equip[0]
        // afterwards.
        storage[1].OnClick();
        Assert.Equal("", details.text);
        equip[3].OnClick();
        Assert.Equal("<color=#c033e3ff>不殺の呪い\n攻撃力10%ダウン</color>", details.text);
        equip[0].OnClick();
        Assert.Equal("", details.text);
        storage[4].OnClick();
        // After the click, storage[4]'s image is black at alpha 0.42.
        Assert.Equal(new Color(0, 0, 0, 0.42f), storage[4].GetComponent<Image>().color);
    }

    [Fact]
    public void EquippingSwapsWithAFullSlotOrMovesIntoAnEmptyOneThenSaves()
    {
        OpenMenu();
        // Equipped slot 0 gets asid index 3, so the first move is a swap with the stored index 0
        // item.
        SaveData.gameData.equipingASkills[0] = new ActiveSkillItemData(3, 6, 2, 1);
        storage[0].OnClick();
        equip[0].OnClick();
        // Swap: equipped slot 0 now holds index 0 and storage holds 3, both read back from the
        // save written by the clicks.
        Assert.Equal((0, 3), (Saved().equipingASkills[0].asidIndex, Saved().StorageASkills[0].asidIndex));
        storage[0].OnClick();
        // Moving into equip[1] takes the item out of storage and leaves StorageASkills empty.
        equip[1].OnClick();
        Assert.Equal(3, Saved().equipingASkills[1].asidIndex);
        Assert.Empty(Saved().StorageASkills);

        // For the passive slot, clicking equip[3] first and storage[0] second also swaps: 0 is
        // equipped and 10 goes to storage.
        equip[3].OnClick();
        storage[0].OnClick();
        var saved = Saved();
        Assert.Equal(0, saved.equipingPSkill.datas[0].skillIndex);
        Assert.Equal(10, saved.StoragePSkills[0].datas[0].skillIndex);

        // An equipped passive of index 11 is replaced by the stored 10, and nothing goes back to
        // storage.
        SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(11, 1));
        storage[0].OnClick();
        equip[3].OnClick();
        Assert.Equal(10, Saved().equipingPSkill.datas[0].skillIndex);
        Assert.Empty(Saved().StoragePSkills);
    }

    [Fact]
    public void ItemsOfDifferentKindsOnlyMoveTheSelection()
    {
        OpenMenu();
        // The equipped passive is selected, then a stored active is clicked: nothing moves (the
        // passive is still 10), and the details switch to the active item.
        equip[3].OnClick();
        storage[0].OnClick();
        Assert.Equal(10, SaveData.gameData.equipingPSkill.datas[0].skillIndex);
        Assert.StartsWith("Fire Shot", details.text);
        Assert.Equal(new Color(0, 0, 0, 0.42f), equip[3].GetComponent<Image>().color);
        equip[0].OnClick();
        Assert.Equal(0, SaveData.gameData.equipingASkills[0].asidIndex);

        storage[0].OnClick();
        equip[0].OnClick();
        Assert.StartsWith("Fire Shot", details.text);
        Assert.Equal((10, 0), (SaveData.gameData.equipingPSkill.datas[0].skillIndex, SaveData.gameData.StoragePSkills[0].datas[0].skillIndex));
    }

    [Fact]
    public void RemovingPutsTheEquippedItemInStorage()
    {
        OpenMenu();
        equip[3].OnClick();
        em.RemoveESkill();
        SaveData.gameData.equipingASkills[2] = new ActiveSkillItemData(3, 6, 2, 1);
        equip[2].OnClick();
        // Removing the passive leaves 11 in its slot and stores 10 after the existing item.
        // Removing the index 3 active from slot 2 leaves 15 there and stores 3 at position 1.
        em.RemoveESkill();
        var saved = Saved();
        Assert.Equal(11, saved.equipingPSkill.datas[0].skillIndex);
        Assert.Equal(10, saved.StoragePSkills[1].datas[0].skillIndex);
        Assert.Equal((15, 3), (saved.equipingASkills[2].asidIndex, saved.StorageASkills[1].asidIndex));
        Assert.Equal(new Vector3(284, -71, 0), remover.GetComponent<RectTransform>().localPosition);
    }

    [Fact]
    public void SellingAddsThePriceAndRemovesTheItem()
    {
        OpenMenu();
        storage[0].OnClick();
        // Selling the stored active adds 70 coins.
        em.Sell();
        Assert.Equal(70, cm.amount);
        storage[0].OnClick();
        em.Sell();
        equip[3].OnClick();
        // Next the stored passive and the equipped one are sold: the saved currency reaches 91,
        // both storages are empty, and the passive slot holds 11.
        em.Sell();
        Assert.Equal(91, Saved().Currencies[0]);
        Assert.Empty(Saved().StorageASkills);
        Assert.Empty(Saved().StoragePSkills);
        Assert.Equal(11, Saved().equipingPSkill.datas[0].skillIndex);

        SaveData.gameData.equipingASkills[0] = new ActiveSkillItemData(3, 12, 4, 0.5f);
        equip[0].OnClick();
        // Selling an equipped index 3 active leaves 15 in its slot; one more sale from equip[3],
        // now holding 11, brings the coins to 171.
        em.Sell();
        Assert.Equal(15, Saved().equipingASkills[0].asidIndex);
        equip[3].OnClick();
        em.Sell();
        Assert.Equal(171, cm.amount);
    }

    [Fact]
    public void OpeningASlotShowsItAndMovesTheRemover()
    {
        Build(true).SetActive(true);
        for (int i = 0; i < 5; i++)
        {
            SaveData.gameData.StorageASkills.Add(new ActiveSkillItemData(0, 5, 5, 1));
        }
        SaveData.gameData.ESlotOpened = 2;
        Run(0.02f);
        menu.OnOpenMenu();
        // With two slots opened, the remover starts at x = 1000.
        Assert.Equal(1000, remover.GetComponent<RectTransform>().localPosition.x);

        // The adder opens a third slot: storage[7] appears, DSSs grows to eight, and the remover
        // moves to (0, -213).
        menu.OnSlotAdderButton();
        Assert.Equal(3, SaveData.gameData.ESlotOpened);
        Assert.True(storage[7].gameObject.activeSelf);
        Assert.Equal(8, em.DSSs.Count);
        Assert.Equal(new Vector3(0, -213, 0), remover.GetComponent<RectTransform>().localPosition);
    }

    [Fact]
    public void InAStageEquipmentFillsThePoolsAndAppliesOnClose()
    {
        // Built without the menu: the stage path fills a PoolParent with skill bullets and shows
        // SkillSelector icons, with storage[0..4] as the display slots.
        var go = Build(false);
        var pp = go.AddComponent<PoolParent>();
        pp.poolAmount = 3;
        var eqP = Add<Image>();
        var selector = MenuTests.Asleep<SkillSelector>();
        var icons = Enumerable.Range(0, 4).Select(i => Add<Image>()).ToArray();
        Set(selector, "icons", icons);
        Set(em, "DSSs", storage.Take(5).ToList());
        Set(em, "EqPSkill", eqP);
        Set(em, "skillSelector", selector);
        var askills = Resources.Load<PlayerActiveSkill>("ASkills").skillList;
        // Active skills 0 and 3 get prefabs whose clone names show which skill fills a pool slot.
        askills[0].BulletObj = Prefab("FireShot");
        askills[3].BulletObj = Prefab("Missile");
        askills[3].SkillIcon = new Sprite();
        var pskills = Resources.Load<PlayerPassiveSkill>("PSkills").skillList;
        pskills[10].SkillIcon = new Sprite();
        pskills[0].SkillIcon = new Sprite();
        // Equipped slot 1 is given index 0; after start, pool slot 0 is null and slot 1 returns a
        // FireShot clone.
        SaveData.gameData.equipingASkills[1] = new ActiveSkillItemData(0, 5, 5, 1);
        var player = Make("Player");
        player.tag = "Player";
        var pm = MenuTests.Asleep<PlayerMove>();
        pm.transform.SetParent(player.transform);
        Set(pm, "PC", Add<ParryCircle>());
        Set(pm, "SwordObj", Make("Sword"));
        // The PlayerMove is created asleep, given PC and SwordObj, then woken under a
        // Player-tagged parent.
        pm.gameObject.SetActive(true);
        go.SetActive(true);
        Run(0.02f);
        Assert.Null(pp.poolObj[0]);
        Assert.Equal("FireShot(Clone)", pp.ReturnObj(Vector3.zero, Quaternion.identity, 1).name);
        // The equipped passive's icon (entry 10) appears in EqPSkill.
        Assert.Same(pskills[10].SkillIcon, eqP.sprite);

        em.OnStageStart();
        // Items arrive during the stage. Clearing the floor makes the button interactable, shows
        // the first child (new), and frames storage[0] as an active item.
        em.OnGetASkillItem(new ActiveSkillItemData(3, 6, 2, 1));
        em.OnGetPSkillItem(new PassiveSkillItemData(0, 0, new PSIData(0, 1)));
        em.OnFloorCleared(true);
        Assert.True(go.GetComponent<Button>().interactable);
        Assert.True(go.transform.GetChild(0).gameObject.activeSelf);
        Assert.Same(frames[1], storage[0].transform.parent.GetComponent<Image>().sprite);

        // OnButton(false) opens the screen: the player cannot move and the warp time scale is 0.
        // OnButton(true) later restores both.
        em.OnButton(false);
        Assert.False(pm.canMove);
        Assert.Equal(0, WarpPoint.warpTimeScale);
        storage[0].OnClick();
        equip[0].OnClick();
        // Equipping the missile into slot 0 changes the pool at once, before the screen closes.
        Assert.Equal("Missile(Clone)", pp.ReturnObj(Vector3.zero, Quaternion.identity, 0).name);
        storage[0].OnClick();
        equip[3].OnClick();
        em.OnButton(true);
        Assert.True(pm.canMove);
        Assert.Equal(1, WarpPoint.warpTimeScale);
        Assert.Same(pskills[0].SkillIcon, eqP.sprite);
        Assert.Same(askills[3].SkillIcon, icons[0].sprite);
        // Closing applies the new passive and raises the static Knock multiplier to 1.1; the test
        // resets it so later tests start at 1.
        Assert.Equal(1.1f, PlayerMove.Mags["Knock"], 3);
        PlayerMove.Mags["Knock"] = 1;
    }

    (EqTutorial tutorial, Flowchart fc, Button[] buttons, RectTransform mask, Text tap, PositionConstraint pc, Canvas frame) Tutorial(int story)
    {
        Save();
        // StoryProgress is set before the EqTutorial is added. The frame run at the end is when a
        // tutorial outside story 2 removes itself (see the last test).
        SaveData.gameData.StoryProgress = story;
        var tutorial = Add<EqTutorial>();
        var fc = Add<Flowchart>();
        var buttons = new[] { Add<Button>(), Add<Button>() };
        var mask = Add<RectTransform>();
        var tap = Add<Text>();
        var target = Add<RectTransform>();
        target.position = new Vector3(3, 4, 0);
        var pc = Make("pc", typeof(PositionConstraint), typeof(Text), typeof(RectTransform)).GetComponent<PositionConstraint>();
        Set(tutorial, "FC", fc);
        Set(tutorial, "PC", pc);
        var frame = Add<Canvas>();
        // The frame canvas starts disabled so the test can see SetDialogBox enable it after a
        // delay.
        frame.enabled = false;
        Set(tutorial, "TF", frame);
        Set(tutorial, "RT", Add<RectTransform>());
        Set(tutorial, "panel", Add<Image>());
        Set(tutorial, "NameText", Add<Text>());
        Set(tutorial, "buttons", buttons);
        Set(tutorial, "Mask", mask);
        Set(tutorial, "tapText", tap);
        Set(tutorial, "tapImage", Add<Image>());
        Set(tutorial, "masktarget", new[] { target, target });
        // Both mask steps point at the same target at (3, 4); the first uses scale (2, 2, 1), the
        // second scale one.
        Set(tutorial, "maskSize", new[] { new Vector3(2, 2, 1), Vector3.one });
        Run(0.02f);
        return (tutorial, fc, buttons, mask, tap, pc, frame);
    }

    [Fact]
    public void EquipmentTutorialStylesTheBoxAndStepsThroughMaskedButtonsOnTap()
    {
        var (tutorial, fc, buttons, mask, tap, pc, frame) = Tutorial(2);
        // SetDialogBox sets the font size to 26 at once, but enables the frame canvas and the
        // position constraint only after about a second.
        tutorial.SetDialogBox();
        Assert.Equal(26, pc.GetComponent<Text>().fontSize);
        Assert.False(frame.enabled);
        Run(1.1f);
        Assert.True(frame.enabled);
        Assert.True(pc.constraintActive);

        int pressed = 0;
        // The listeners show which button fired: 1 for the first, 10 for the second.
        buttons[0].onClick.AddListener(() => pressed++);
        buttons[1].onClick.AddListener(() => pressed += 10);
        tutorial.Proceed();
        // NextMask(true) moves the mask onto the first target with its scale and shows the tap
        // text.
        tutorial.NextMask(true);
        Assert.Equal(new Vector3(3, 4, 0), mask.position);
        Assert.Equal(new Vector3(2, 2, 1), mask.localScale);
        Assert.True(tap.enabled);
        tutorial.Proceed();
        tutorial.Proceed();
        // The two Proceed calls press only the first button, once; they raise TutorialProgress to
        // 1, shrink the mask to zero and hide the tap text.
        Assert.Equal(1, pressed);
        Assert.Equal(1, fc.GetIntegerVariable("TutorialProgress"));
        Assert.Equal(Vector3.zero, mask.localScale);
        Assert.False(tap.enabled);
    }

    [Fact]
    public void EquipmentTutorialIsRemovedOutsideStoryProgressTwo()
    {
        // Unity's == treats the removed component as null.
        Assert.True(Tutorial(3).tutorial == null);
    }
}
