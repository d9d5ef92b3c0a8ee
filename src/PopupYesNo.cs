/*
 * A general yes/no confirmation popup. Callers set title, message, price and priceType, and may
 * call SetCurrencyMessage to show a balance before and after a cost. Awake looks up any Text,
 * Image or Transform references the inspector left empty, using fixed child paths. The property
 * setters skip their work when the references they need are missing. The popup's result is
 * delivered through the base class's popupResultButton.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupYesNo : PopupPage
{
    public Text textTitle;
    public Text textMessage;
    public Text textPrice;
    public Transform priceContent;
    public Image imagePriceType;

    public Text textCurrencyBeforeCost;
    public Text textCurrencyAfterCost;
    public Transform currencyMessage;
    public Image imageCurrencyMessage;

    /// <summary>
    /// Changed only by the price setter, and only when the price label and its container both
    /// exist.
    /// </summary>
    private int _price;

    public string title {
        set
        {
            if(textTitle != null)
            {
                textTitle.text = value;
            }
        }
    }

    public string message
    {
        set
        {
            if(textMessage != null)
            {
                textMessage.text = value;
            }
        }
    }

    /// <summary>
    /// Setting a price reveals priceContent on the confirm button. Without both UI references, the
    /// value is not stored, and the getter keeps returning the previous price (0 at first).
    /// </summary>
    public int price
    {
        get
        {
            return _price;
        }
        set
        {
            if (textPrice != null && priceContent != null)
            {
                _price = value;
                priceContent.gameObject.SetActive(true);
                textPrice.text = _price.ToString();
            }
        }
    }

    /// <summary>
    /// A currency with no sprite leaves both icons unchanged. Otherwise the same sprite goes to the
    /// price icon and the balance-message icon.
    /// </summary>
    public CurrencyData.Type priceType
    {
        set
        {
            Sprite spriteType = CurrencyData.GetSpriteByType(value);
            if (spriteType != null)
            {
                imagePriceType.sprite = spriteType;
                imageCurrencyMessage.sprite = spriteType;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Each lookup below runs only when the field is unassigned. A missing child at the given
        // path makes GetComponent throw on null.
        if(textTitle == null)
        {
            textTitle = this.transform.Find("ImageBG/TextTitle").GetComponent<Text>();
        }
        if(textMessage == null)
        {
            textMessage = this.transform.Find("ImageBG/TextMessage").GetComponent<Text>();
        }
        if (textPrice == null)
        {
            textPrice = this.transform.Find("ImageBg/HLayoutButton/ButtonConfirm/PriceContent/Text").GetComponent<Text>();
        }
        if (priceContent == null)
        {
            priceContent = this.transform.Find("ImageBg/HLayoutButton/ButtonConfirm/PriceContent");
        }
        if (imagePriceType == null)
        {
            imagePriceType = this.transform.Find("ImageBg/HLayoutButton/ButtonConfirm/PriceContent/Image").GetComponent<Image>();
        }
        if (textCurrencyBeforeCost == null)
        {
            textCurrencyBeforeCost = this.transform.Find("ImageBg/ImageContentBg/CurrencyMessage/TextCurrencyBeforeCost").GetComponent<Text>();
        }
        if (textCurrencyAfterCost == null)
        {
            textCurrencyAfterCost = this.transform.Find("ImageBg/ImageContentBg/CurrencyMessage/TextCurrencyAfterCost").GetComponent<Text>();
        }
        if (currencyMessage == null)
        {
            currencyMessage = this.transform.Find("ImageBg/ImageContentBg/CurrencyMessage");
        }
        if (imageCurrencyMessage == null)
        {
            imageCurrencyMessage = this.transform.Find("ImageBg/ImageContentBg/CurrencyMessage/Image").GetComponent<Image>();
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

    /// <summary>
    /// Replaces the plain message with a before-and-after balance. The "after" value is red when
    /// the balance drops and green otherwise. For example, 500 then 350 shows 350 in red, and 500
    /// then 500 shows green. The "before" value is always brown. Nothing changes if either label or
    /// the container is missing.
    /// </summary>
    public void SetCurrencyMessage(int before, int after)
    {
        if (textCurrencyBeforeCost != null && textCurrencyAfterCost != null && currencyMessage != null)
        {
            textCurrencyBeforeCost.text = before.ToString();
            textCurrencyAfterCost.text = after.ToString();
            textMessage.gameObject.SetActive(false);
            currencyMessage.gameObject.SetActive(true);

            if (before > after)
            {
                textCurrencyBeforeCost.color = RestaurantConfig.brownColor;
                textCurrencyAfterCost.color = RestaurantConfig.redColor;
            }
            else
            {
                textCurrencyBeforeCost.color = RestaurantConfig.brownColor;
                textCurrencyAfterCost.color = RestaurantConfig.greenColor;
            }
        }
    }
}
