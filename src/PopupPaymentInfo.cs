/*
 * Info popup that lists what one payment product contains. Assigning data builds one view per
 * content entry under contentGrid. Currencies choose a prefab by currency type, while cloth, staff
 * and item gifts share the icon prefab. Each view gets its amount text, and staff and item views
 * also take their icon sprite from the game data.
 */
using SolneNo.AssetBundles2;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PopupPaymentInfo : ConfirmMessagePopupPage
{
    public RectTransform contentGrid;

    public GameObject coinPrefab;
    public GameObject gemPrefab;
    public GameObject goldPrefab;
    public GameObject silverPrefab;
    public GameObject copperPrefab;

    public GameObject iconPrefab;

    private PaymentItemData _data;
    /// <summary>
    /// Assigning data builds the content views immediately; PopupPayment sets it right after
    /// opening this popup.
    /// </summary>
    public PaymentItemData data
    {
        get
        { return _data; }
        set
        {
            _data = value;
            UpdateContent();
        }
    }

    protected override void Awake()
    {
        // Init runs in place of the base Awake. The title text is then found by its child path
        // when it was not assigned in the inspector.
        Init();
        if (textTitle == null)
        {
            textTitle = transform.Find("ImageBG/TextTitle").GetComponent<Text>();
        }
    }

    private void UpdateContent()
    {
        if (data == null)
            return;

        foreach (PaymentContent content in data.contentList)
        {

            GameObject clone = null;
            PaymentContentUI paymentContent = null;
            if (content.type == GiftData.GiftType.kCurrency)
            {
                // For currency entries, content.id holds the currency type; any other value leaves
                // clone null and the entry is skipped.
                switch ((CurrencyData.Type)content.id)
                {
                    case CurrencyData.Type.kCoin:
                        clone = GameObject.Instantiate(coinPrefab) as GameObject;
                        break;
                    case CurrencyData.Type.kRealCoin:
                        clone = GameObject.Instantiate(gemPrefab) as GameObject;
                        break;
                    case CurrencyData.Type.kCoupon1: // gold
                        clone = GameObject.Instantiate(goldPrefab) as GameObject;
                        break;
                    case CurrencyData.Type.kCoupon2: // silver
                        clone = GameObject.Instantiate(silverPrefab) as GameObject;
                        break;
                    case CurrencyData.Type.kCoupon3: // copper
                        clone = GameObject.Instantiate(copperPrefab) as GameObject;
                        break;
                    default:
                        clone = null;
                        break;
                }
            }
            else if (content.type == GiftData.GiftType.kCloth
                || content.type == GiftData.GiftType.kStaff
                ||content.type == GiftData.GiftType.kItem)
            {
                // Other gift types produce no view.
                clone = GameObject.Instantiate(iconPrefab) as GameObject;
            }


            if (clone != null)
            {
                // SetParent without the false flag keeps the world transform, so the scale is
                // reset to one afterwards.
                clone.transform.SetParent(contentGrid);
                clone.transform.localScale = Vector3.one;

                paymentContent = clone.GetComponent<PaymentContentUI>();
                if (paymentContent != null)
                {
                    paymentContent.amount = content.amount.ToString();
                    if(content.type == GiftData.GiftType.kStaff)
                    {
                        // Staff and item icons are looked up by content.id; cloth entries keep the
                        // prefab's own sprite.
                        StaffData staffData = GameDataManager.Instance.GetStaffDataById(content.id);
                        paymentContent.iconSprite = staffData.spriteIcon;
                    }
                    else if(content.type == GiftData.GiftType.kItem)
                    {
                        ItemData itemData = GameDataManager.Instance.GetItemDataById(content.id);
                        paymentContent.iconSprite = itemData.spriteIcon;
                    }
                }
            }
        }
    }
}
