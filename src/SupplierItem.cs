/*
 * Shows one supplier entry in a list and reports clicks through callback. Assigning supplierData
 * redraws the entry at once, and every user data broadcast redraws it again, so stock, cost
 * colour, lock state and skill-adjusted delivery time stay current. Start fills in any references
 * the inspector left empty, so supplierData must be set after Start unless every field is already
 * assigned, and it must be set before the first broadcast arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SupplierItem : MonoBehaviour
{
    public Transform lockContent;

    public System.Action<SupplierItem> callback;

    private SupplierData _supplierData;

    public SupplierData supplierData
    {
        get { return _supplierData; }
        set
        {
            _supplierData = value;
            UpdateContent();
        }
    }

    public Text textQuantity;
    public Text textStockQuantity;
    public Text textDeliveryTime;
    public Text textCost;
    public Image imageIcon;
    public Text textName;
    public Text textUnlockLv;
    /// <summary>
    /// Delivery time in seconds after staff skills are applied, recomputed on every redraw.
    /// </summary>
    public int duration;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed entry is no longer called
        // by the broadcast.
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
    }

    void Start()
    {
        if (lockContent == null)
        {
            lockContent = transform.Find("LockContent");
        }

        if (textQuantity == null)
        {
            textQuantity = transform.Find("TextQuantity").GetComponent<Text>();
        }

        if (textStockQuantity == null)
        {
            textStockQuantity = transform.Find("TextStockQuantity").GetComponent<Text>();
        }

        if (textDeliveryTime == null)
        {
            textDeliveryTime = transform.Find("TextDeliveryTime").GetComponent<Text>();
        }

        if (textCost == null)
        {
            textCost = transform.Find("TextCost").GetComponent<Text>();
        }

        if (imageIcon == null)
        {
            imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
        }

        if (textName == null)
        {
            textName = transform.Find("TextName").GetComponent<Text>();
        }

        if (textUnlockLv == null)
        {
            textUnlockLv = lockContent.Find("Text").GetComponent<Text>();
        }

        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    void Update()
    {

    }

    void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
    }

    void OnUserDataUpdate(UserData userData)
    {
        UpdateContent();
    }

    void UpdateContent()
    {
        textQuantity.text = "X" + _supplierData.produceAmount.ToString();

        var itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(_supplierData.produceItemId);
        textStockQuantity.text = itemInstanceData != null ? itemInstanceData.amount.ToString() : "0";

        duration = Singleton<GameDataManager>.Instance.userData.GetAfterSkillSupplierDuration(_supplierData);

        // The seconds are formatted as a time of day. For example, 3725 seconds shows 01:02:05,
        // and 24 hours or more wrap around, so 90000 seconds shows 01:00:00.
        textDeliveryTime.text = new DateTime(System.TimeSpan.FromSeconds(duration).Ticks).ToString("HH:mm:ss");
        // Shown in green when skills cut the delivery time below the supplier's base duration.
        textDeliveryTime.color = (duration < _supplierData.duration) ? RestaurantConfig.greenColor : RestaurantConfig.brownColor;

        textCost.text = _supplierData.price.ToString();
        // The cost turns red when the player has fewer coins than the price, and uses a fixed RGB
        // colour otherwise.
        if (Singleton<GameDataManager>.Instance.userData.coin < _supplierData.price)
        {
            textCost.color = Color.red;
        }
        else
        {
            textCost.color = new Color(0.52156866f, 0.24313726f, 0.09411765f);
        }
        imageIcon.sprite = _supplierData.produceItem.spriteIcon;
        textName.text = _supplierData.produceItem.name;

        // The lock overlay and the required level stay visible until the player's level reaches
        // unlockLv.
        if (Singleton<GameDataManager>.Instance.userData.level >= _supplierData.unlockLv)
        {
            lockContent.gameObject.SetActive(false);
        }
        else
        {
            lockContent.gameObject.SetActive(true);
            textUnlockLv.text = _supplierData.unlockLv + "級後解鎖";
        }
    }

    public void OnButtonClick()
    {
        // Clicks are ignored when no callback is set.
        if (callback != null)
        {
            callback.Invoke(this);
        }
    }
}
