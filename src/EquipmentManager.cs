/*
 * Manages skill equipment. A row of held-item slots (DSSs) lists picked-up active items and then
 * passive items, and four equip slots (ESSs) hold active skills in 0-2 and the passive skill in 3,
 * backed by SaveData.gameData. OnSlotSelected routes clicks: a first click highlights a slot and
 * shows its details in PT, and a click on the other row while one slot is selected swaps
 * same-category items through ExchangeESkill. Changes end in CommonInExchange and SetSkillImages.
 * Outside the menu scene, equipped active skills fill the PoolParent pools.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentManager : MonoBehaviour
{
    //MenuSceneではないゲームシーンで装備情報を変更するときはOnStageStartしてください

    [SerializeField]
    int selectedDskill = -1;
    /// <summary>
    /// selectedDskill indexes DSSs and selectedEskill indexes ESSs, each -1 when nothing is
    /// selected; a held index below asid.Count is an active item, and any index above that maps to
    /// psid[index - asid.Count].
    /// </summary>
    [SerializeField]
    int selectedEskill = -1;

    Button button;
    PoolParent PP;

    /// <summary>
    /// Items held but not equipped; SetSkillImages lays them out in DSSs as all of asid followed by
    /// all of psid, and InitializeInMenu and OnStageStart replace both with empty lists.
    /// </summary>
    List<ActiveSkillItemData> asid;
    List<PassiveSkillItemData> psid;

    public List<SkillSlot> DSSs;
    List<Image> DSSImages;

    [SerializeField]
    private List<SkillSlot> ESSs;
    private List<Image> ESSImages;

    [SerializeField]
    bool isMenuScene;
    [SerializeField]
    ParameterText PT;
    [SerializeField]
    Sprite NullSkill;
    [SerializeField]
    Sprite[] Frames;

    [SerializeField]
    AudioClip EqSE;

    [SerializeField]
    Image EqPSkill;
    [SerializeField]
    SkillSelector skillSelector;

    [SerializeField]
    CoinManager CM;
    [SerializeField]
    E_MenuButtonPlacer EMBP;

    void Awake()
    {
        DSSImages = new List<Image>();
        if(DSSs == null){
            DSSs = new List<SkillSlot>();
        }
        button = GetComponent<Button>();
        PP = GetComponent<PoolParent>();
        ESSImages = new List<Image>();

        for(int n=0; n<4; n++){
            ESSImages.Add(ESSs[n].transform.GetChild(0).GetComponent<Image>());
        }
    }

    public void InitializeInMenu()
    {
        asid = new List<ActiveSkillItemData>();
        psid = new List<PassiveSkillItemData>();
    }

    void Start()
    {
        foreach(SkillSlot n in DSSs){
            DSSImages.Add(n.transform.GetChild(0).GetComponent<Image>());
        }
        
        // Outside the menu scene, builds the pool for each of the three equipped active skills
        // with the item's Bullet count as its size, and shows the equipped passive skill's icon.
        if (! isMenuScene){
            for(int n=0; n<3; n++){
                ChangePoolObj(n, SaveData.gameData.equipingASkills[n].Bullet);
            }

            EqPSkill.sprite = Resources.Load<PlayerPassiveSkill>("PSkills").skillList[SaveData.gameData.equipingPSkill.datas[0].skillIndex].SkillIcon;
        }
    }
    
    /// <summary>
    /// Clears held items, highlights and selections, locks the open button and hides its first two
    /// children before redrawing, so each stage starts with nothing held.
    /// </summary>
    public void OnStageStart()
    {//装備画面に戻ってきた時に初期化したいパラメータ
        asid = new List<ActiveSkillItemData>();
        psid = new List<PassiveSkillItemData>();


        PT.OnStageStart();

        foreach(SkillSlot n in DSSs){
            n.OnOthersClick();
        }

        foreach(SkillSlot n in ESSs){
            n.OnOthersClick();
        }

        selectedDskill = -1;
        SetSelectedEskill(-1);


        button.interactable = false;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);

        SetSkillImages();
    }

    public void OnFloorCleared(bool canOpenUI)
    {
        button.interactable = canOpenUI;
        if(asid.Count + psid.Count > 0){
            transform.GetChild(0).gameObject.SetActive(true);
        }

        SetSkillImages();

    }

    /// <summary>
    /// false freezes the player and sets WarpPoint.warpTimeScale to 0; true restores both, and
    /// first copies the equipped passive icon to EqPSkill, refreshes SkillSelector and calls
    /// PM.UpdateMags.
    /// </summary>
    public void OnButton(bool PlayerCanMove)//装備画面表示ボタンが押されたとき
    {
        PlayerMove PM = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerMove>();
        PM.canMove = PlayerCanMove;
        if(PlayerCanMove)
        {
            EqPSkill.sprite = ESSImages[3].sprite;
            skillSelector.InitializeASIDandASD();

            PM.UpdateMags();

            WarpPoint.warpTimeScale = 1;
        }
        else
        {
            WarpPoint.warpTimeScale = 0;
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCommonSE(0);
    }

    /// <summary>
    /// Keeps DSSImages[i] paired with DSSs[i]: if an image entry already exists at the new slot's
    /// index it is overwritten, otherwise the icon image is appended.
    /// </summary>
    public void AddDSSs(SkillSlot newSS)
    {
        DSSs.Add(newSS);
        if( DSSs.Count <= DSSImages.Count){
            DSSImages[DSSs.Count-1] = newSS.transform.GetChild(0).GetComponent<Image>();
        }else{
            DSSImages.Add(newSS.transform.GetChild(0).GetComponent<Image>());
        }
    }

    public void SetSkillImages()//スキルの配置を更新
    {
        PlayerActiveSkill actiSkills = Resources.Load<PlayerActiveSkill>("ASkills");
        PlayerPassiveSkill passiSkills = Resources.Load<PlayerPassiveSkill>("PSkills");

        // With 2 active and 1 passive held item and 5 slots, slots 0-1 show active icons on
        // Frames[1], slot 2 shows a passive icon on Frames[2], and slots 3-4 show NullSkill on
        // Frames[0]; the frame Image sits on the icon's grandparent.
        for(int n=0; n < DSSImages.Count; n++){
            if(n < asid.Count){
                DSSImages[n].transform.parent.parent.GetComponent<Image>().sprite = Frames[1];
                DSSImages[n].sprite = actiSkills.skillList[asid[n].asidIndex].SkillIcon;
            }else if(n < asid.Count + psid.Count){
                DSSImages[n].sprite = passiSkills.skillList[psid[n-asid.Count].datas[0].skillIndex].SkillIcon;
                DSSImages[n].transform.parent.parent.GetComponent<Image>().sprite = Frames[2];
            }else{
                DSSImages[n].sprite = NullSkill;
                DSSImages[n].transform.parent.parent.GetComponent<Image>().sprite = Frames[0];
            }
        }

        // Equip slots 0 to length-1 get active icons, then slot 3 is set from the passive skill
        // when one is stored.
        int EAamount = SaveData.gameData.equipingASkills.Length;
        for (int n=0;n<EAamount; n++)
        {
            ESSImages[n].sprite = actiSkills.skillList[SaveData.gameData.equipingASkills[n].asidIndex].SkillIcon;
        }
        if(SaveData.gameData.equipingPSkill != null){
            ESSImages[3].sprite = passiSkills.skillList[SaveData.gameData.equipingPSkill.datas[0].skillIndex].SkillIcon;
        }

        UpdateSlotEnabled();
    }

    /// <summary>
    /// Loads the prefab for the active skill equipped at poolIndex, sets its database and equip
    /// indices on the loaded prefab's BulletMove, and has PoolParent instantiate amount copies into
    /// that pool.
    /// </summary>
    void ChangePoolObj(int poolIndex, int amount)
    {
        int asidIndex = SaveData.gameData.equipingASkills[poolIndex].asidIndex;

        // asidIndex 15 is the empty-slot placeholder written by RemoveESkill and Sell, so no pool
        // is built for it.
        if (asidIndex == 15)
        {
            return;
        }

        GameObject bullet = Resources.Load<PlayerActiveSkill>("ASkills").skillList[asidIndex].BulletObj;
        if(bullet.GetComponent<BulletMove>() != null){
            BulletMove BM = bullet.GetComponent<BulletMove>();
            BM.DatabaseIndex = SaveData.gameData.equipingASkills[poolIndex].asidIndex;
            BM.EquipIndex = poolIndex;
        }

        PP.poolObj[poolIndex] = bullet;
        PP.InitialInstantiate(poolIndex, amount);
    }

    public void UpdateSlotEnabled()
    {//黒塗り表示を選択可能にしたり不可にしたり
        for(int n = 0; n < DSSImages.Count; n++){
            DSSImages[n].raycastTarget = (n < asid.Count + psid.Count);
        }
    }

    /// <summary>
    /// The pool is cleared first so the old skill's objects do not stay in it; if the new skill is
    /// the empty placeholder, ChangePoolObj leaves the pool empty.
    /// </summary>
    public void OnChangeEquipment(int poolIndex)
    {
        PP.ClearOnePoll(poolIndex);
        ChangePoolObj(poolIndex, SaveData.gameData.equipingASkills[poolIndex].Bullet);
    }

    //スキルアイテムの追加　事後にゲーム内ステータスの反映です
    public void OnGetASkillItem(ActiveSkillItemData newAsid)
    {
        asid.Add(newAsid);
    }
    public void OnGetPSkillItem(PassiveSkillItemData newPsid)
    {
        psid.Add(newPsid);
    }
    //以上

    public void OnSlotSelected(bool isEquiping, int index)
    {
        if( !isEquiping && index > asid.Count+psid.Count-1 ){//所持アイテム欄の範囲外の黒塗りアイテムを選択したとき
            DSSs[index].OnOthersClick();
            return;
        }

        // An exchange happens when the click lands on the row opposite an existing selection: an
        // equip slot while a held slot is selected, or a held slot while an equip slot is
        // selected.
        bool exchage_pattern1_SelectedDSkill = isEquiping && selectedDskill >= 0;//アイテム欄-装備欄なのでis逆
        bool exchage_pattern2_SelectedESkill = !isEquiping && selectedEskill >= 0;
        if ( exchage_pattern1_SelectedDSkill || exchage_pattern2_SelectedESkill)//交換モードだった時
        {
            if (isEquiping)
            {
                SetSelectedEskill(index);
            }
            else
            {
                selectedDskill = index;//収納されている所持アイテムが選択されたとき
            }

            // With asid.Count 2, held slot 1 and equip slot 0 are both active (true == true) and
            // are exchanged, while held slot 2 is passive (false == true) and is not.
            if (selectedDskill < asid.Count == selectedEskill < 3)//同じカテゴリ同士のとき
            {
                ExchangeESkill();
            }
            else//カテゴリ（ASkill, PSkill)が違うアイテムのとき
            {
                if (exchage_pattern1_SelectedDSkill)
                {
                    selectedDskill = -1;
                    SetSelectedEskill(-1);

                    foreach(SkillSlot n in DSSs){
                        n.OnOthersClick();
                    }

                    ESSs[index].OnClick();
                }
                else
                {
                    SetSelectedEskill(-1);
                    selectedDskill = -1;

                    foreach(SkillSlot n in ESSs){
                        n.OnOthersClick();
                    }

                    DSSs[index].OnClick();
                }
            }
        }
        else//すきるの詳細表示
        {
            if (isEquiping)
            {
                // SelectProcess returns true when the click deselected a slot, so the details and
                // the click sound come only for a new selection.
                if(!SelectProcess(ESSs, ref selectedEskill, index))
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayCommonSE(0);

                    if(index <3){
                        PT.TextChange(true, SaveData.gameData.equipingASkills[index], null);
                    }else{
                        PT.TextChange(false, null, SaveData.gameData.equipingPSkill);
                    }
                }
            }
            else
            {
                if(!SelectProcess(DSSs, ref selectedDskill, index))
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayCommonSE(0);

                    if(index < asid.Count){
                        PT.TextChange(true, asid[index], null);
                    }else{
                        PT.TextChange(false, null, psid[index-asid.Count]);
                    }
                }  
            }   
        }
    }

    /// <summary>
    /// Toggles the selection within one row: clicking the selected slot again clears it and the
    /// details, otherwise every other slot in the row is un-highlighted and index becomes the
    /// selection. Returns true only in the clearing case.
    /// </summary>
    bool SelectProcess(List<SkillSlot> slots ,ref int selectedSkill, int index)
    {
        bool Clicked = false;

        if (selectedSkill == index)
        {//2回クリックで解除
            slots[index].OnOthersClick();

            if (selectedEskill != -1){
                SetSelectedEskill(-1);
            }

            selectedSkill = -1;
            PT.Clear();
            Clicked = true;
            return Clicked;
        }

        for (int n = 0; n < slots.Count; n++)
        {//ほかの枠は黒塗り
            if (n != index)
            {
                slots[n].OnOthersClick();
            }
        }
        selectedSkill = index;

        // For the ESSs call, selectedSkill aliases selectedEskill, which now equals index, so this
        // refreshes the unequip button for the new slot.
        if (selectedEskill != -1){
                SetSelectedEskill(index);
            }

        return Clicked;
    }

    /// <summary>
    /// Moves or swaps the item between the selected held slot and the selected equip slot; its only
    /// caller reaches it with both set and of the same category.
    /// </summary>
    void ExchangeESkill()
    {
        if (selectedDskill < asid.Count)
        {//両方アクティブスキルの時

            // An empty active slot takes the held item, which leaves the held list, so the held
            // row shrinks by one instead of receiving a placeholder.
            if(SaveData.gameData.equipingASkills[selectedEskill].asidIndex == 15)//装備欄が空の時
            {
                SaveData.gameData.equipingASkills[selectedEskill] = asid[selectedDskill];
                asid.RemoveAt(selectedDskill);
                DownOrder(selectedDskill);

                if (PP != null)
                {
                    OnChangeEquipment(selectedEskill);
                }

                CommonInExchange(true);

                return;
            }   

            ActiveSkillItemData newAsid = asid[selectedDskill];
            asid[selectedDskill] = SaveData.gameData.equipingASkills[selectedEskill];
            
            SaveData.gameData.equipingASkills[selectedEskill] = newAsid;

            if (PP != null)
            {
                OnChangeEquipment(selectedEskill);
            }
        }
        else//受動スキルの時（0~2 or 3)
        {
            // skillIndex 11 marks an empty passive slot; as with actives, the held item moves over
            // instead of swapping with the placeholder.
            if(SaveData.gameData.equipingPSkill.datas[0].skillIndex == 11)
            {
                SaveData.gameData.equipingPSkill = psid[selectedDskill - asid.Count];
                psid.RemoveAt(selectedDskill - asid.Count);
                DownOrder(selectedDskill);
                CommonInExchange(true);

                return;
            }

            int selectedPSkill = selectedDskill - asid.Count;

            PassiveSkillItemData newPsid = psid[selectedPSkill];
            psid[selectedPSkill] = SaveData.gameData.equipingPSkill;
            
            SaveData.gameData.equipingPSkill = newPsid;
        }

        CommonInExchange(true);
    }

    /// <summary>
    /// Ends each exchange or sale: un-highlights both selected slots, resets both selections and
    /// the details text, saves the held lists in the menu scene and redraws all icons.
    /// </summary>
    void CommonInExchange(bool SE = true)
    {
        if(selectedDskill > -1){
            DSSs[selectedDskill].OnOthersClick();
        }
        if(selectedEskill > -1){
            ESSs[selectedEskill].OnOthersClick();
        }
        SetSelectedEskill(-1);
        selectedDskill = -1;

        PT.Clear();

        if (isMenuScene)
        {
            SaveData.gameData.StorageASkills = new List<ActiveSkillItemData>(asid);
            SaveData.gameData.StoragePSkills = new List<PassiveSkillItemData>(psid);
            SaveData.Save();
        }

        SetSkillImages();

        if(SE){
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(EqSE);
        }
    }

    /// <summary>
    /// Called after a held item leaves the list: in the menu scene it shifts EMBP's order by -1
    /// (RemoveESkill uses +1 when an item is added), then refreshes raycast targets and icons.
    /// </summary>
    void DownOrder(int deletedSkillIndex)
    {
        if(isMenuScene){
            EMBP.ChangeOrder(-1);
        }
        UpdateSlotEnabled();
        SetSkillImages();
    }

    void SetSelectedEskill(int n)//n=-1を取る可能性あり
    {
        if(isMenuScene)//メインメニューの時はボタン系
        {
            bool NoUse;

            if(0 <= n && n < 3)//0~3が指定先
            {
                NoUse = false;

                ActiveSkillItemData target = SaveData.gameData.equipingASkills[n];
                if(target.asidIndex == 15)
                {
                    NoUse = true;
                }

            }else{
                // Both n = 3 and n = -1 reach this branch and check the passive slot; for -1 the
                // button ends up hidden whichever way the check goes.
                NoUse = false;

                PassiveSkillItemData target = SaveData.gameData.equipingPSkill;
                if(target.datas[0].skillIndex == 11)
                {
                    NoUse = true;
                }
            }

            // In the menu scene the EMBP button is shown only for an equip slot that holds a real
            // item.
            if(NoUse)
            {//装備解除ボタン
                EMBP.SetActive(false);
            }else{
                if(n == -1)
                {
                    EMBP.SetActive(false);
                }else{
                    EMBP.SetActive(true);
                }
            }
        }

        selectedEskill = n;
    }

    /// <summary>
    /// Expects selectedEskill between 0 and 3: moves the equipped item to the end of the held list,
    /// fills the slot with the empty placeholder (15 or 11) and saves.
    /// </summary>
    public void RemoveESkill()//メニューシーンで用いられる装備解除
    {
        if (selectedEskill < 3)
        {//両方ASkillの時
            asid.Add(SaveData.gameData.equipingASkills[selectedEskill]);
            SaveData.gameData.equipingASkills[selectedEskill] = new ActiveSkillItemData(15, 0, 0, 1);
            SaveData.gameData.StorageASkills = new List<ActiveSkillItemData>(asid);
        }else{
            psid.Add(SaveData.gameData.equipingPSkill);
            SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(11, 1));
            SaveData.gameData.StoragePSkills = new List<PassiveSkillItemData>(psid);
        }

        EMBP.ChangeOrder(1);
        ESSs[selectedEskill].OnOthersClick();
        SetSelectedEskill(-1);
        UpdateSlotEnabled();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(EqSE);

        SaveData.Save();

        SetSkillImages();
    }

    /// <summary>
    /// An equipped item is replaced by the placeholder; a held item is removed from asid or psid
    /// and from the saved storage list at the same index, which relies on storage keeping the held
    /// lists' order. Placeholders are not sold, and with no selection nothing happens.
    /// </summary>
    public void Sell()//メインメニューシーンで用いられる。ガラクタ売却
    {
        if(selectedEskill >= 0){
            if(selectedEskill == 3)
            {
                if(SaveData.gameData.equipingPSkill.datas[0].skillIndex == 11)
                {
                    return;
                }

                sellPSkill(SaveData.gameData.equipingPSkill);
                SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(11, 1));
            }else{
                if(SaveData.gameData.equipingASkills[selectedEskill].asidIndex == 15)
                {
                    return;
                }

                sellASkill(SaveData.gameData.equipingASkills[selectedEskill]);
                SaveData.gameData.equipingASkills[selectedEskill] = new ActiveSkillItemData(15, 0, 0, 1);
            }
            SaveData.Save();
            ESSImages[selectedEskill].sprite = NullSkill;

        }else if(selectedDskill >= 0){
            if(selectedDskill < asid.Count)
            {
                if(asid[selectedDskill].asidIndex == 15)
                {
                    return;
                }

                sellASkill(asid[selectedDskill]);
                asid.RemoveAt(selectedDskill);
                SaveData.gameData.StorageASkills.RemoveAt(selectedDskill);

            }else{
                int selectedPSkill = selectedDskill-asid.Count;
                if(psid[selectedPSkill].datas[0].skillIndex == 11)
                {
                    return;
                }

                sellPSkill(psid[selectedPSkill]);
                psid.RemoveAt(selectedPSkill);
                SaveData.gameData.StoragePSkills.RemoveAt(selectedPSkill);
            }
            SaveData.Save();
            DownOrder(selectedDskill);

        }else{
            return;
        }

        CommonInExchange(false);
    }

    void sellASkill(ActiveSkillItemData _asid)
    {
        ActiveSkillData asd = Resources.Load<PlayerActiveSkill>("ASkills").skillList[_asid.asidIndex];

        // Example: Bullet 6, objAmountRange.x 3, ATK 20, MinATK 10 and CT_Mag 1 give 10 * 2 * 2 *
        // 1 = 40 coins; the cast truncates any fraction.
        int price = (int)(10*(_asid.Bullet/ asd.objAmountRange.x) * (_asid.ATK / asd.MinATK)* (1/_asid.CT_Mag));

        CM.AddCoin(price);
    }

    void sellPSkill(PassiveSkillItemData _psid)
    {
        PSIData psi = _psid.datas[0];

        if (psi.skillIndex == 11)//装備なしスキルを保存しないための分岐
        {
            return;
        }

        PassiveSkillData psd = Resources.Load<PlayerPassiveSkill>("PSkills").skillList[psi.skillIndex];

        // Example: ATK_Plus 2 and DEF_Plus 3 give a base of 15, paid as 15 coins at level 1 and as
        // 15 * 2 = 30 at level 3.
        int price = (int)((10 + _psid.ATK_Plus + _psid.DEF_Plus)*(0.5f + psi.level*0.5f));

        CM.AddCoin(price);
    }
}
