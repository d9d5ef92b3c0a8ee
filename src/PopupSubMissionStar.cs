/*
 * Lists the player's items that meet a sub-mission's star level and amount, and lets the player
 * pick exactly one of them. Assigning subMissionData builds the item icons. Clicking an icon makes
 * it the selection and enables the confirm button. Callers then read the choice through iconBase.
 * When no item qualifies, textContent is shown in place of the food list.
 */
using System.Collections;
using System.Collections.Generic;
using SolneNo.UI_Page;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PopupSubMissionStar : PopupPage
{
    public GameObject iconBaseGO;
    public Transform content;
    public Transform foodContent;
    public Transform textContent;
    public Button btnConfirm;
    private IconBase _iconBase;
    private SubMissionData _subMissionData;

    public SubMissionData subMissionData
    {
        set
        {
            // A null value is ignored. StartCoroutine needs this GameObject to be active when the
            // value is assigned.
            if(value != null)
            {
                _subMissionData = value;
                StartCoroutine(UpdateContent());
            }
        }
    }

    public IconBase iconBase
    {
        get
        {
            if(_iconBase != null)
            {
                return _iconBase;
            }
            return null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }
    
    /// <summary>
    /// All icons are created before the first yield. Because StartCoroutine runs up to that point
    /// right away, the list is complete by the time the setter returns. The yield only defers the
    /// coroutine's end by one frame.
    /// </summary>
    private IEnumerator UpdateContent()
    {
        List<ItemInstanceData> listItemInstance = GameDataManager.Instance.userData.GetItemInstanceListBySubMissionRequirement(_subMissionData.starLv, _subMissionData.amount);
        // An empty result hides foodContent and shows textContent. Exactly one of the two is
        // active.
        foodContent.gameObject.SetActive(listItemInstance.Count > 0);
        textContent.gameObject.SetActive(listItemInstance.Count <= 0);
        foreach (ItemInstanceData itemInstanceData in listItemInstance)
        {
            IconBase iconBase = (Instantiate(iconBaseGO) as GameObject).GetComponent<IconBase>();
            ItemData itemData = itemInstanceData.item;
            iconBase.iconData = itemData;
            iconBase.SetAmount(itemInstanceData.amount, _subMissionData.amount);
            iconBase.SetRarity(itemData.star);
            iconBase.clickCallback = IconBaseOnClick;
            iconBase.transform.SetParent(content, false);
            ((MainScene)PageManager.Instance.currMainPage).RegistItemDataTooltip(iconBase);
        }

        yield return 0;
    }

    /// <summary>
    /// Keeps a single selection. Clicking the icon already selected does nothing. Clicking another
    /// icon clears the old highlight, highlights the new one and enables btnConfirm.
    /// </summary>
    private void IconBaseOnClick(IconBase _iconBase)
    {
        if(this._iconBase == _iconBase)
        {
            return;
        }
        if(this._iconBase != null)
        {
            this._iconBase.selected = false;
        }
        this._iconBase = _iconBase;
        this._iconBase.selected = true;
        btnConfirm.interactable = true;
    }

    public override void FadeOut(float duration)
    {
        ((MainScene)PageManager.Instance.currMainPage).itemDataTooltip.Hide();

        base.FadeOut(duration);
    }
}
