/*
 * Shows a candidate staff member for hiring: name, description, price, character art and skill
 * slots. A caller fills it through UpdateContent and receives the player's choice through
 * popupResultButton. Hiring reports at once. Refusing first opens a PopupYesNo confirmation, and
 * reports only after that is confirmed. The clicked refuse button is kept in _button between the
 * two steps.
 */
using System;
using System.Collections.Generic;
using SolneNo.UI_Page;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PopupHireStaff : PopupPage
{
    public Sprite coinSprite;
    public Sprite realCoinSprite;
    public Text textName;
    public Text textDesc;
    public Text textPrice;
    public Image imagePrice;
    public Transform staffSkillContent;
    public UICharacter uiCharacter;
    /// <summary>
    /// Skill slot components keyed by slot number, starting at 1, in the child order found under
    /// staffSkillContent.
    /// </summary>
    private Dictionary<int, StaffSkillItem> _dicStaffSkillItem;
    public StaffData staffData;
    Button _button;

    protected override void Awake()
    {
        base.Awake();
        // The null check keeps the slot map from being rebuilt if Awake runs again. UpdateContent
        // depends on this map, so Awake must run before it.
        if (_dicStaffSkillItem == null)
        {
            StaffSkillItem[] skillItems = staffSkillContent.GetComponentsInChildren<StaffSkillItem>();
            _dicStaffSkillItem = new Dictionary<int, StaffSkillItem>();
            for (int i = 0; i < skillItems.Length; ++i)
            {
                // Keys are 1-based. With three child slots the keys are 1, 2 and 3, so a skill key
                // of 4 in staffData.skillDic would throw KeyNotFoundException in UpdateContent.
                _dicStaffSkillItem.Add(i + 1, skillItems[i]);
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void UpdateContent(StaffData _staffData, SkeletonDataAsset _head, SkeletonDataAsset _body)
    {
        staffData = _staffData;

        textName.text = staffData.name;
        textDesc.text = "說明:\n" + staffData.desc;
        textPrice.text = staffData.priceAmount.ToString();

        // The price turns red when the player holds less of the matching currency. For example, a
        // price of 300 coins against 250 owned is shown in red.
        if (staffData.priceType == CurrencyData.Type.kCoin)
        {
            if (staffData.priceAmount > GameDataManager.Instance.userData.coin)
            {
                textPrice.color = Color.red;
            }
            imagePrice.sprite = coinSprite;
        }
        else if (staffData.priceType == CurrencyData.Type.kRealCoin)
        {
            if (staffData.priceAmount > GameDataManager.Instance.userData.realCoin)
            {
                textPrice.color = Color.red;
            }
            imagePrice.sprite = realCoinSprite;
        }

        uiCharacter.UpdateCharacter(_head, _body);

        // Each entry in skillDic maps a slot number to a skill id. The slot receives that skill's
        // data and is marked locked.
        foreach (KeyValuePair<int, int> skillKeyValue in staffData.skillDic)
        {
            StaffSkillItem staffSkill = _dicStaffSkillItem[skillKeyValue.Key];
            staffSkill.staffSkill = GameDataManager.Instance.GetStaffSkillDataById(skillKeyValue.Value);
            staffSkill.isUnlock = false;
        }
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        if (button.name.Contains("Hire"))
        {
            // Hire buttons are matched by substring of the button name and passed straight to the
            // listener.
            if (popupResultButton != null)
            {
                popupResultButton(this, button);
            }
        }
        else if (button.name.Contains("Refuse"))
        {
            // Kept so the confirmation callback can report the original Refuse button rather than
            // the confirmation popup's button.
            _button = button;
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupTag.Normal) as PopupYesNo;
            popup.title = "確定要拒絕聘請嗎?";
            popup.message = String.Empty;
            popup.popupResultButton = OnPopupButtonClick;
        }
    }

    /// <summary>
    /// Receives the result of the refusal confirmation. Only a button whose name contains
    /// "ButtonConfirm" forwards the stored refuse button; any other choice just lets the
    /// confirmation close.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (button.name.Contains("ButtonConfirm"))
        {
            if (popupResultButton != null)
            {
                popupResultButton(this, _button);
            }
        }
    }
}
