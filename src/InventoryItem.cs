/*
 * Shows one inventory entry as a UI cell with an amount label, an icon and a row of rarity
 * markers. Assigning itemInstance refreshes these visuals from the instance and, when setTooltips
 * is true, registers a tooltip on the background EventTrigger through the current main page.
 * OnButtonClick passes the instance to callback. Awake fills any unassigned references from named
 * children, so it must have run before itemInstance is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using SolneNo.UI_Page;

public class InventoryItem : MonoBehaviour
{
    public EventTrigger eventTrigger;
    public Text textAmount;
    public Image imageIcon;
    public Transform _tRarity;

    private ItemInstanceData _itemInstance;
    /// <summary>
    /// Every assignment runs UpdateContent, which reads amount and item straight away, so the value
    /// must be non-null.
    /// </summary>
    public ItemInstanceData itemInstance { get { return _itemInstance; } set { _itemInstance = value; UpdateContent(); } }
    public Action<ItemInstanceData> callback;
    public bool setTooltips = true;

    void Awake()
    {
        if (eventTrigger == null)
        {
            GameObject temp = transform.Find("ImageBg").gameObject;
            eventTrigger = temp.GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = temp.AddComponent<EventTrigger>();
            }
        }

        if (textAmount == null)
        {
            textAmount = transform.Find("TextAmount").GetComponent<Text>();
        }

        if (imageIcon == null)
        {
            imageIcon = transform.Find("Image").GetComponent<Image>();
        }

        if (_tRarity == null)
        {
            _tRarity = transform.Find("HLayoutRarity");
        }

        // Sets local rotation and scale to identity, so the cell keeps its prefab size when it is
        // later reparented with worldPositionStays false.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void UpdateContent()
    {
        textAmount.text = _itemInstance.amount.ToString();
        imageIcon.sprite = _itemInstance.item.spriteIcon;

        SetRarity(_itemInstance.item.star);

        // Clears the handlers first, so a cell that gets a new item does not keep the tooltip of
        // the previous one.
        eventTrigger.triggers.Clear();

        if (setTooltips)
        {
            ((MainScene)Singleton<PageManager>.Instance.currMainPage).RegistItemDataTooltip(eventTrigger, _itemInstance.item.id);
        }
    }

    public void SetRarity(int rarity)
    {
        // The count of markers to remove is 5 minus the star count. For example, star 3 destroys
        // the first 2 children. Destroy only takes effect at the end of the frame, so removing
        // children during the foreach is allowed.
        int rarityLeft = 5 - rarity;

        foreach (Transform child in _tRarity)
        {
            if (rarityLeft > 0)
            {
                Destroy(child.gameObject);
                rarityLeft--;
            }
        }

        _tRarity.gameObject.SetActive(true);
    }

    public void OnButtonClick()
    {
        if (callback != null)
        {
            callback.Invoke(_itemInstance);
        }
    }
}
