/*
 * Shows one collectable icon whose sprite comes from a staff skill, a plain item id or a
 * production record, and passes clicks on to a stored callback. Each UpdateContent overload looks
 * up the sprite through GameDataManager item data or CurrencyData. The skill and production
 * overloads also keep their source object, which the read-only properties expose. Awake must run
 * before UpdateContent or blockRaycast, since it resolves the CanvasGroup and the icon Image they
 * use. OnClick calls the callback from the last UpdateContent that passed a non-null one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectItem : MonoBehaviour
{
    public Image imageIcon;
    
    public Vector3 deltaPosition = Vector3.zero;

    /// <summary>
    /// Write-only; it goes straight to the CanvasGroup found in Awake, so this object needs a
    /// CanvasGroup component.
    /// </summary>
    public bool blockRaycast
    {
        set {
            _canvasGroup.blocksRaycasts = value;
        }
    }
    
    private CanvasGroup _canvasGroup;

    private Action<CollectItem> _callback;
    
    public int index;
    public int amount;
    public int skillIndex;

    private ProductionData _productionData;
    public ProductionData productionData
    {
        get {
            return _productionData;
        }
    }

    private Transform _parentTransform;
    
    public Transform parentTransform
    {
        get {
            return _parentTransform;
        }
        set {
            _parentTransform = value;
        }
    }

    private StaffSkillData _staffSkillData;
    
    public StaffSkillData staffSkillData
    {
        get {
            return _staffSkillData;
        }
    }
    
    // Use this for initialization
    void Awake()
    {
        if (_canvasGroup == null)
        {
            _canvasGroup = GetComponent<CanvasGroup>();    
        }

        if (imageIcon == null)
        {
            // The fallback needs a direct child named exactly "ItemSprite"; if there is none, Find
            // returns null and the GetComponent call throws.
            imageIcon = transform.Find("ItemSprite").GetComponent<Image>();
        }
    }
    
    void Start ()
    {
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale    = Vector3.one;
    }

    // Update is called once per frame
    void Update ()
    {
    
    }

    public void UpdateContent(StaffSkillData staffSkill, Action<CollectItem> callback = null)
    {
        Sprite sprite = null;

        _staffSkillData = staffSkill;

        // Skill types other than these four leave sprite null, so the icon is cleared.
        switch (_staffSkillData.type) {
            case StaffSkillData.StaffSkillType.kDropItem:
            case StaffSkillData.StaffSkillType.kDropItemLong:
                // For both drop types, value1 is read as an item id.
                ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_staffSkillData.value1);
                sprite = itemData.spriteIcon;
                break;

            case StaffSkillData.StaffSkillType.kRandomCoin:
                sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                break;

            case StaffSkillData.StaffSkillType.kRandomExp:
                sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                break;
        }

        imageIcon.sprite = sprite;

        // A null callback keeps the earlier one rather than clearing it, so a reused item still
        // answers to its previous handler.
        if (callback != null)
        {
            _callback = callback;
        }
    }
    
    /// <summary>
    /// Only the sprite changes here; amount, productionData and staffSkillData keep whatever
    /// earlier calls set.
    /// </summary>
    public void UpdateContent(int itemId, Action<CollectItem> callback = null)
    {
        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);
        imageIcon.sprite = itemData.spriteIcon;
        
        if (callback != null)
        {
            _callback = callback;
        }
    }

    public void UpdateContent(ProductionData pData, Action<CollectItem> callback = null)
    {
        _productionData = pData;

        // Only this overload sets amount.
        amount          = _productionData.amount;

        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_productionData.itemID);
        imageIcon.sprite = itemData.spriteIcon;
        
        if (callback != null)
        {
            _callback = callback;
        }
    }


    public void OnClick()
    {
        if (_callback != null)
        {
            _callback(this);
        }
    }
}
