/*
 * Drives the staff management screen. Awake looks up any UI references the inspector left empty
 * and maps the skill rows, then UpdateContent builds one list entry per staff instance in the user
 * data and selects the first. Selecting an entry through OnStaffItemClick stores it in _staffItem,
 * which every button handler, the detail refresh and the server callbacks read, so a selection
 * must exist before any of them run. Duty changes and sales go to the server through
 * RestaurantRequest with this page as the callback target. ProcessRequestCallback then refreshes
 * the entry and the details, and a successful sale removes the entry over two frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using Dorretra.Network;

public class StaffPage : SubPage, IRequestCallBack
{
    public Sprite previewButtonSprite;
    public Sprite cancelPreviewButtonSprite;

    public Transform staffListContent;
    public Transform staffSkillContent;
    public Transform clothUnlockContent;
    public Text textStaffActiveCount;

    public Text textStaffName;
    public Text textLevel;
    public Text textPercent;
    public Text textPreview;
    public Scrollbar scrollBarExp;
    public Button buttonOnDuty;
    public Button buttonOffDuty;
    public Button buttonFire;
    public Button buttonPreview;
    public UICharacter uiCharacter;

    public GameObject staffItemGo;
    public Image imageClothIcon1;
    public Image imageClothIcon2;

    /// <summary>
    /// Currently selected list entry. It is null only before the first selection and briefly while
    /// a sold entry is being removed.
    /// </summary>
    private StaffItem _staffItem;
    /// <summary>
    /// Skill rows keyed 1, 2, 3 and so on in child order, matched against the skill indices used as
    /// keys in each staff instance's unlock dictionary.
    /// </summary>
    private Dictionary<int, StaffSkillItem> _dicStaffSkillItem;
    /// <summary>
    /// True while the character shows the staff's default cloth instead of the equipped one. It is
    /// set back to false when another entry is selected and in OnSubPageDestory.
    /// </summary>
    private bool preview;

    protected override void Awake()
    {
        base.Awake();

        // Each reference below is looked up by hierarchy path only when the inspector left it
        // empty. If a child is renamed, Find returns null and the GetComponent call that follows
        // throws.
        if (staffListContent == null)
        {
            staffListContent = transform.Find("ImageStaffListBg/ScrollViewStaffList/Viewport/Content");
        }

        if (staffSkillContent == null)
        {
            staffSkillContent = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/");
        }

        if (clothUnlockContent == null)
        {
            clothUnlockContent = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/ClothItem/DescContent/LockContent");
        }

        if (textStaffActiveCount == null)
        {
            textStaffActiveCount = transform.Find("ImageStaffListBg/HLayoutText/TextStaffActiveCount").GetComponent<Text>();
        }

        if (textStaffName == null)
        {
            textStaffName = transform.Find("ImageStaffDetailBg/ImageTopBg/TextName").GetComponent<Text>();
        }

        if (textLevel == null)
        {
            textLevel = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/LevelContent/ScrollbarExp/ImageLevel/TextLevel").GetComponent<Text>();
        }

        if (textPercent == null)
        {
            textPercent = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/LevelContent/ScrollbarExp/TextPercent").GetComponent<Text>();
        }

        if (textPreview == null)
        {
            textPreview = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/ClothItem/DescContent/ButtonPreview/TextChinese").GetComponent<Text>();
        }

        if (scrollBarExp == null)
        {
            scrollBarExp = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/LevelContent/ScrollbarExp").GetComponent<Scrollbar>();
        }

        if (buttonOnDuty == null)
        {
            buttonOnDuty = transform.Find("ButtonOnDuty").GetComponent<Button>();
        }

        if (buttonOffDuty == null)
        {
            buttonOffDuty = transform.Find("ButtonOffDuty").GetComponent<Button>();
        }

        if (buttonPreview == null)
        {
            buttonPreview = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/ClothItem/DescContent/ButtonPreview").GetComponent<Button>();
        }

        if (buttonFire == null)
        {
            buttonFire = transform.Find("ButtonFire").GetComponent<Button>();
        }

        if (uiCharacter == null)
        {
            uiCharacter = transform.Find("UICharacter").GetComponent<UICharacter>();
        }

        uiCharacter.SetAnimation("happy_Left", false);

        if (staffItemGo == null)
        {
            // List entry prefab, loaded from Resources when it is not assigned. UpdateContent
            // instantiates it once per staff instance.
            staffItemGo = Resources.Load("Prefabs/Pages/StaffItem") as GameObject;
        }

        if (imageClothIcon1 == null)
        {
            imageClothIcon1 = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/ClothItem/ImageIcon").GetComponent<Image>();
        }

        if (imageClothIcon2 == null)
        {
            imageClothIcon2 = transform.Find("ImageStaffDetailBg/VLayoutStaffDetail/ClothItem/ImageIcon/Image").GetComponent<Image>();
        }

        if (_dicStaffSkillItem == null)
        {
            // Keys start at 1, so key i+1 is the i-th StaffSkillItem found under the skill
            // content, in hierarchy order. A skill index with no matching row makes the lookup in
            // UpdateStaffDetail throw.
            var components = staffSkillContent.GetComponentsInChildren<StaffSkillItem>();
            _dicStaffSkillItem = new Dictionary<int, StaffSkillItem>();

            for (int i = 0; i < components.Length; i++)
            {
                _dicStaffSkillItem.Add(i + 1, components[i]);
            }
        }

        // Runs last because it needs every reference above. It selects the first entry, which
        // fills the detail panel.
        UpdateContent();
    }

    protected override void Start()
    {
        base.Start();

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void UpdateContent()
    {
        // One entry per owned staff instance. An entry is marked active when its instance is a
        // value in the active-staff dictionary.
        foreach (var staffInstanceData in Singleton<GameDataManager>.Instance.userData.listStaffInstance)
        {
            var staffItem = GameObject.Instantiate(staffItemGo).GetComponent<StaffItem>();
            staffItem.staffInstnaceData = staffInstanceData;
            staffItem.callback = OnStaffItemClick;
            staffItem.active = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.ContainsValue(staffInstanceData);
            staffItem.transform.SetParent(staffListContent, false);
        }

        // Shown against a fixed cap of 2, the same limit the duty buttons enforce.
        textStaffActiveCount.text = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count + "/2";

        if (_staffItem == null)
        {
            // Assumes at least one staff instance exists. On a fresh page this selects the first
            // entry, which runs UpdateStaffDetail.
            OnStaffItemClick(staffListContent.GetChild(0).GetComponent<StaffItem>());
        }
    }

    private void UpdateStaffDetail()
    {
        var staffInstanceData = _staffItem.staffInstnaceData;
        var staffData = staffInstanceData.staff;

        // By the end of the loop, exp is the experience earned past the unlocked skills and
        // nextUnlockRequiredExp is the cost of the first locked skill met.
        var exp = staffInstanceData.exp;
        int nextUnlockRequiredExp = 0;

        // Walks skills in the dictionary's enumeration order. Example: exp 150, skill 1 unlocked
        // at 100 and skill 2 locked at 200 give exp 50 and a target of 200, so the bar shows 25%.
        foreach (KeyValuePair<int, bool> item in staffInstanceData.unlockSkillDic)
        {
            int skillIndex = item.Key;
            var isUnlock = item.Value;
            var staffSkillData = Singleton<GameDataManager>.Instance.GetStaffSkillDataById(staffData.skillDic[skillIndex]);

            if (isUnlock)
            {
                exp -= staffData.skillUnlockExpDic[skillIndex];
            }
            else
            {
                // Only the first locked skill sets the target; later locked skills are skipped.
                if (nextUnlockRequiredExp == 0)
                {
                    nextUnlockRequiredExp = staffData.skillUnlockExpDic[skillIndex];
                }
            }

            var staffSkillItem = _dicStaffSkillItem[skillIndex];
            staffSkillItem.staffSkill = staffSkillData;
            staffSkillItem.isUnlock = isUnlock;
        }

        // The cloth row stays greyed, with its lock overlay shown, until the staff's default cloth
        // is in the unlocked cloth list.
        if (Singleton<GameDataManager>.Instance.userData.listUnlockCloth.Contains(staffData.defaultClothId))
        {
            clothUnlockContent.gameObject.SetActive(false);

            imageClothIcon1.color = Color.white;
            imageClothIcon2.color = Color.white;
        }
        else
        {
            clothUnlockContent.gameObject.SetActive(true);

            imageClothIcon1.color = Color.grey;
            imageClothIcon2.color = Color.grey;
        }

        uiCharacter.UpdateCharacter(staffData.id, staffInstanceData.equippedClothId);

        textStaffName.text = staffData.name;
        textLevel.text = staffInstanceData.level.ToString();

        // Zero means no locked skill was found, or the first one costs zero, so the bar is shown
        // full.
        if (nextUnlockRequiredExp == 0)
        {
            textPercent.text = "100%";

            scrollBarExp.size = 1f;
        }
        else
        {
            // RoundToInt gives a whole percent, so for example 1/3 shows as 33%.
            textPercent.text = Mathf.RoundToInt((float)exp / nextUnlockRequiredExp * 100) + "%";

            scrollBarExp.size = (float)exp / nextUnlockRequiredExp;
        }

        // GetStaffSlotId returns -1 for staff not in a slot, so exactly one of the two duty
        // buttons is visible.
        buttonOnDuty.gameObject.SetActive(Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstanceData) == -1);
        buttonOffDuty.gameObject.SetActive(Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstanceData) != -1);

        // On duty needs a free slot (fewer than 2 active). Off duty is blocked while only one
        // staff is active, so at least one stays on duty. Only staff outside a slot can be fired.
        buttonOnDuty.interactable = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count < 2 && Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstanceData) == -1;
        buttonOffDuty.interactable = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count > 1;
        buttonFire.interactable = Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(staffInstanceData) == -1;

        // The detail refresh always puts the preview button back in its not-previewing look,
        // matching the equipped cloth set on the character above.
        buttonPreview.image.sprite = previewButtonSprite;
        textPreview.text = "按此預覽";
    }

    public void OnStaffItemClick(StaffItem staffItem)
    {
        RestaurantAudio.Instance.PlayDefualtButtonClickSound();
        // This tutorial check runs before the same-entry check, so clicking the already selected
        // entry still advances the tutorial when tutorialStep is 6 and CurrentStep() is 8.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<TutorialManager>.Instance.CurrentStep() == 8)
        {
            Singleton<TutorialManager>.Instance.TutorialNext();
        }

        // Clicking the selected entry again keeps the current details and preview state.
        if (_staffItem == staffItem)
        {
            return;
        }

        // Null on the first selection and after a sale, when the old entry has already been
        // destroyed.
        if (_staffItem != null)
        {
            _staffItem.selected = false;
        }

        _staffItem = staffItem;
        _staffItem.selected = true;
        preview = false;

        UpdateStaffDetail();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // The handler is chosen by the clicked button's GameObject name. Unknown names get only
        // the base handling.
        switch (button.name)
        {
            case "ButtonOnDuty":
                {
                    var paramDic = new Dictionary<string, string>();
                    paramDic.Add("staff_instance_id", _staffItem.staffInstnaceData.id.ToString());
                    // Going on duty sends the instance id and a free slot id. The UI allows this
                    // only while fewer than 2 staff are active.
                    paramDic.Add("slot_id", Singleton<GameDataManager>.Instance.userData.GetAvaiableStaffSlotId().ToString());

                    Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/staff/set-active", paramDic, this);
                }
                break;
            case "ButtonOffDuty":
                {
                    var paramDic = new Dictionary<string, string>();
                    // Going off duty sends only the slot the selected staff occupies, with no
                    // instance id, to the same endpoint as going on duty.
                    paramDic.Add("slot_id", Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(_staffItem.staffInstnaceData).ToString());

                    Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/staff/set-active", paramDic, this);
                }
                break;
            case "ButtonBack":
                {
                    ClosePage();
                }
                break;
            case "ButtonChangeCloth":
                {
                    // The cloth page is handed the selected staff instance to work on.
                    var clothPage = OpenPage(PageManager.pageResourcesPath + "ClothPage") as ClothPage;
                    clothPage.staffInstance = _staffItem.staffInstnaceData;
                }
                break;
            case "ButtonFire":
                {
                    // The confirmation shows the current coins and the coins after the sale. For
                    // example, 500 coins and a sell price of 120 show 500 and 620. Confirming
                    // leads to OnPopupButtonClick.
                    var popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
                    popupYesNo.title = "確定要炒魷魚嗎?";
                    popupYesNo.message = string.Empty;
                    popupYesNo.priceType = CurrencyData.Type.kCoin;
                    popupYesNo.SetCurrencyMessage(Singleton<GameDataManager>.Instance.userData.coin, (Singleton<GameDataManager>.Instance.userData.coin + _staffItem.staffInstnaceData.staff.sellPrice));
                    popupYesNo.popupResultButton = OnPopupButtonClick;
                }
                break;

            case "ButtonPreview":
                // Switches the character between the staff's default cloth and its equipped cloth,
                // with a matching button sprite and label.
                preview = !preview;
                buttonPreview.image.sprite = preview ? cancelPreviewButtonSprite : previewButtonSprite;
                textPreview.text = preview ? "取消預覽" : "按此預覽";
                uiCharacter.UpdateCharacter(_staffItem.staffInstnaceData.staffId, preview ? _staffItem.staffInstnaceData.staff.defaultClothId : _staffItem.staffInstnaceData.equippedClothId);
                break;
        }
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        switch (button.name)
        {
            case "ButtonConfirm":
                {
                    // Only the confirm button sends the sell request; any other popup button sends
                    // nothing.
                    var paramDic = new Dictionary<string, string>();
                    paramDic.Add("staff_instance_id", _staffItem.staffInstnaceData.id.ToString());

                    Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/staff/sell", paramDic, this);
                }
                break;
        }

    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        // Responses are matched by request URL. A non-zero error_code leaves the page unchanged.
        switch (request.url)
        {
            case "https://restaurant.example/api/staff/set-active":
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // The active flag and the count are read back from userData rather than
                    // changed here, so they show whatever slot state userData holds when the
                    // response arrives.
                    _staffItem.active = Singleton<GameDataManager>.Instance.userData.GetStaffSlotId(_staffItem.staffInstnaceData) != -1;
                    textStaffActiveCount.text = Singleton<GameDataManager>.Instance.userData.dictActiveStaff.Count + "/2";
                    UpdateStaffDetail();

                    // When tutorialStep is 6 and CurrentStep() is 9, a successful duty change
                    // completes that tutorial step and closes the page.
                    if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 6 && Singleton<TutorialManager>.Instance.CurrentStep() == 9)
                    {
                        Singleton<TutorialManager>.Instance.TutorialNext();
                        Singleton<TutorialManager>.Instance.FinishTutorialStep(6);
                        ClosePage();
                    }
                }
                break;
            case "https://restaurant.example/api/staff/sell":
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // Removal runs as a coroutine because it has to wait a frame; see
                    // DeleteStaffItem.
                    StartCoroutine(DeleteStaffItem());
                }
                break;
        }

        // Continue is returned for every response, including errors and URLs not matched above.
        return RequestCallbackResult.Continue;
    }

    public void OnSubPageDestory()
    {
        // Re-reads the selected instance from userData by id, so changes made to it elsewhere,
        // such as its equipped cloth, show in the details.
        _staffItem.staffInstnaceData = Singleton<GameDataManager>.Instance.userData.GetStaffInstanceById(_staffItem.staffInstnaceData.id);
        preview = false;
        UpdateStaffDetail();
    }

    IEnumerator DeleteStaffItem()
    {
        Singleton<GameDataManager>.Instance.userData.RemoveStaffInstance(_staffItem.staffInstnaceData);
        Destroy(_staffItem.gameObject);
        // Clearing the selection stops OnStaffItemClick from returning early or touching the
        // destroyed entry.
        _staffItem = null;

        // Destroy takes effect at the end of the frame, so without this wait GetChild(0) could
        // still return the sold entry.
        yield return 0;

        // Assumes at least one other staff instance is left to select.
        OnStaffItemClick(staffListContent.GetChild(0).GetComponent<StaffItem>());
    }

}
