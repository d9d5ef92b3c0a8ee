/*
 * Shows one market slot in a grid: a lock with the unlock cost in real coin when no MarketSlotData
 * is set, or the item icon, amount and coin price, plus a sold-out mark when needed. Assigning
 * marketSlotData redraws the slot at once. The item icon is created the first time it is needed
 * and reused after that. Clicks go through OnButtonClick to whatever callback the owner assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TransactionItem : MonoBehaviour
{
    public GameObject iconBaseGo;
    public Sprite slotLockSprite;
    public Sprite slotOpenSprite;

    public Button buttonSlot;

    public Image imageLock;
    public Image imageSoldOut;
    public Image imageCoin;
    public Image imageRealCoin;

    public Transform priceContent;
    public Text textPrice;
    public Text textAmount;

    public Action<TransactionItem, Button> callback;

    /// <summary>
    /// Null means a locked slot; assigning the property, null included, redraws the view straight
    /// away.
    /// </summary>
    private MarketSlotData _marketSlotData;
    public MarketSlotData marketSlotData
    {
        get { return _marketSlotData; }
        set { _marketSlotData = value; UpdateContent(); }
    }

    /// <summary>
    /// Created at most once, parented to buttonSlot, then only shown, hidden or refilled with new
    /// item data.
    /// </summary>
    private IconBase _iconBase;

    void Start()
    {
        // Resets rotation and scale so the item lays out flat and at full size under its grid
        // parent.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    void Update()
    {

    }

    private void UpdateContent()
    {
        if (_marketSlotData != null)
        {
            // A still-visible lock shows the slot was drawn as locked before, so the button sprite
            // goes back to the open one; the lock itself is hidden at the end of this branch.
            if (imageLock.gameObject.activeSelf)
            {
                buttonSlot.image.sprite = slotOpenSprite;
            }

            // An empty slot hides the price, the sold-out mark, the amount and any icon, but does
            // not change the coin images.
            if (_marketSlotData.status == MarketSlotData.SlotStatus.kEmpty)
            {
                priceContent.gameObject.SetActive(false);
                imageSoldOut.gameObject.SetActive(false);
                textAmount.text = string.Empty;

                if (_iconBase != null)
                {
                    _iconBase.gameObject.SetActive(false);
                }
            }
            else if (_marketSlotData.status == MarketSlotData.SlotStatus.kOnSale)
            {
                // The first sale or sold-out state creates the icon; later states only swap its
                // item data and rarity and show it again.
                if (_iconBase == null)
                {
                    ItemData _itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_marketSlotData.itemId);

                    _iconBase = Instantiate(iconBaseGo).GetComponent<IconBase>();
                    _iconBase.iconData = _itemData;
                    _iconBase.SetRarity(_itemData.star);
                    _iconBase.transform.SetParent(buttonSlot.transform, false);
                    _iconBase.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    _iconBase.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    // Centred anchors with a 10-unit upward offset place the icon just above the
                    // middle of the button.
                    _iconBase.transform.localPosition = new Vector3(0, 10, 0);
                    _iconBase.blockRaycast = false;
                }
                else
                {
                    ItemData _itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_marketSlotData.itemId);
                    _iconBase.iconData = _itemData;
                    _iconBase.SetRarity(_itemData.star);
                    _iconBase.gameObject.SetActive(true);
                }

                imageSoldOut.gameObject.SetActive(false);
                priceContent.gameObject.SetActive(true);

                // The amount is shown as an X followed by the count, for example X5, and the price
                // is always shown with the regular coin icon.
                textAmount.text = "X" + _marketSlotData.amount.ToString();
                textPrice.text = _marketSlotData.price.ToString();

                imageCoin.gameObject.SetActive(true);
                imageRealCoin.gameObject.SetActive(false);
            }
            else if (_marketSlotData.status == MarketSlotData.SlotStatus.kSoldOut)
            {
                if (_iconBase == null)
                {
                    ItemData _itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_marketSlotData.itemId);

                    _iconBase = Instantiate(iconBaseGo).GetComponent<IconBase>();
                    _iconBase.iconData = _itemData;
                    _iconBase.SetRarity(_itemData.star);
                    _iconBase.transform.SetParent(buttonSlot.transform, false);
                    _iconBase.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    _iconBase.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    _iconBase.transform.localPosition = new Vector3(0, 10, 0);
                    _iconBase.blockRaycast = false;
                }
                else
                {
                    ItemData _itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_marketSlotData.itemId);
                    _iconBase.iconData = _itemData;
                    _iconBase.SetRarity(_itemData.star);
                    _iconBase.gameObject.SetActive(true);
                }

                imageSoldOut.gameObject.SetActive(true);
                // Moving the sold-out image to the last sibling draws it on top of the icon added
                // under the same parent.
                imageSoldOut.transform.SetAsLastSibling();
                priceContent.gameObject.SetActive(true);

                textAmount.text = "X" + _marketSlotData.amount.ToString();
                textPrice.text = _marketSlotData.price.ToString();

                imageCoin.gameObject.SetActive(true);
                imageRealCoin.gameObject.SetActive(false);
            }

            imageLock.gameObject.SetActive(false);
        }
        else
        {
            // The locked view hides any icon and the amount and shows the market slot unlock cost
            // with the real-coin icon.
            if (_iconBase != null)
            {
                _iconBase.gameObject.SetActive(false);
            }

            textAmount.text = string.Empty;
            imageLock.gameObject.SetActive(true);
            imageSoldOut.gameObject.SetActive(false);
            imageCoin.gameObject.SetActive(false);
            imageRealCoin.gameObject.SetActive(true);
            textPrice.text = Singleton<GameDataManager>.Instance.marketSlotUnlockCost.ToString();

            buttonSlot.image.sprite = slotLockSprite;
        }
    }

    /// <summary>
    /// Passes this item together with the pressed button, so one owner handler can serve every
    /// slot; nothing happens when no callback is set.
    /// </summary>
    public void OnButtonClick(Button button)
    {
        if (callback != null)
            callback(this, button);
    }
}
