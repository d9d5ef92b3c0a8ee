/*
 * Shop payment screen. PopupPayment reads the payment item data, splits it into packages and coin
 * or gem items for the current tab, and sorts the items. A coroutine then loads a prefab for each
 * product from the inapppurchase asset bundle and binds it as a PaymentItem. PaymentItem shows
 * tags, description, the store price and a live countdown, and PaymentPackage also lists its
 * contents through PaymentContentUI views. Clicking an item opens a yes/no confirmation whose
 * Confirm starts the store purchase, while the info button opens PopupPaymentInfo. The list is
 * rebuilt when the payment data broadcast fires or the tab toggle changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolneNo.AssetBundles2;
using SolneNo.Localization;
using SolneNo.UI_Page;
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Small view for one content entry; both setters do nothing when their target component is
/// unassigned.
/// </summary>
public class PaymentContentUI : MonoBehaviour
{
    public Text amountText;
    public Image iconImage;

    public string amount
    {
        set
        {
            if (amountText != null) amountText.text = value;
        }
    }

    public Sprite iconSprite
    {
        set
        {
            if (iconImage != null)
                iconImage.sprite = value;

        }
    }

    void Start()
    {
    }

    void Update()
    {

    }
}

/// <summary>
/// One product tile. Assigning data redraws it, and clicks go to the owning popup through the two
/// callbacks.
/// </summary>
public class PaymentItem : MonoBehaviour, IPointerClickHandler
{
    public PopupPayment popupPayment;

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
    private PaymentItemData _data;

    public GameObject eventTagObject;
    public GameObject hotTagObject;
    public GameObject newTagObject;

    public Text descText;

    public GameObject remainTimeGameObject;
    public Text remainTimeText;

    public Text priceText;

    public Action<PaymentItem> onItemClick;
    public Action<PaymentItem> onItemInfoClick;

    /// <summary>
    /// Seconds left until data.endAt by the server clock; for example, endAt 1000 and server time
    /// 400 give 600. The value is -1 without data and negative once expired.
    /// </summary>
    public double remainTime
    {
        get
        {
            if (data == null)
                return -1;
            float timeCost = (float)(data.endAt - GameDataManager.Instance.serverTime);
            return timeCost;
        }

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame; zero or negative remaining time shows all zeros.
        if (remainTimeText != null)
        {
            if (remainTime > 0)
            {
                // Hours are shown as the total count, so durations of 24 hours or more do not wrap.
                // For example, 90000 seconds shows as 25:00:00.
                var t = TimeSpan.FromSeconds(remainTime);

                var answer = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);

                remainTimeText.text = answer;
            }
            else
            {
                remainTimeText.text = "00:00:00";
            }


        }
    }

    public virtual void UpdateContent()
    {
        if (_data == null)
            return;

        // Exactly one tag object is shown for Event, Hot or New, and none for any other tag type.
        if (data.tagType == PaymentItemData.TagType.Event)
        {
            eventTagObject.SetActive(true);
            hotTagObject.SetActive(false);
            newTagObject.SetActive(false);
        }
        else if (data.tagType == PaymentItemData.TagType.Hot)
        {
            eventTagObject.SetActive(false);
            hotTagObject.SetActive(true);
            newTagObject.SetActive(false);
        }
        else if (data.tagType == PaymentItemData.TagType.New)
        {
            eventTagObject.SetActive(false);
            hotTagObject.SetActive(false);
            newTagObject.SetActive(true);
        }
        else
        {
            eventTagObject.SetActive(false);
            hotTagObject.SetActive(false);
            newTagObject.SetActive(false);
        }

        if (descText != null)
            descText.text = data.desc;

        if (remainTimeGameObject != null)
            remainTimeGameObject.SetActive(data.endAt > 0);

        // The price comes from the store's localized metadata; dashes are shown while the product
        // or its metadata is missing.
        Product product = UnityPurchasingManager.Instance.GetProductByID(data.productID);
        if (product != null)
        {
            if (product.metadata != null)
                priceText.text = product.metadata.localizedPriceString;
            else
                priceText.text = "----";
        }
        else
        {
            priceText.text = "----";
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onItemClick != null)
            onItemClick(this);
    }

    /// <summary>
    /// Only the button named InfoButton is handled here; clicks on the tile body arrive through
    /// OnPointerClick.
    /// </summary>
    public void ButtonClick(Button button)
    {
        if (button.name == "InfoButton")
        {
            if (onItemInfoClick != null)
                onItemInfoClick(this);
        }
    }
}

/// <summary>
/// Package tile that also lists its contents. Unlike the info popup, only currencies and cloth get
/// a view here.
/// </summary>
public class PaymentPackage : PaymentItem
{
    public RectTransform contentGrid;

    public GameObject coinPrefab;
    public GameObject gemPrefab;
    public GameObject goldPrefab;
    public GameObject silverPrefab;
    public GameObject copperPrefab;
    public GameObject clothPrefab;

    public override void UpdateContent()
    {
        if (data == null)
            return;

        // The base class draws tags, text and price before the content views are added.
        base.UpdateContent();

        foreach (PaymentContent content in data.contentList)
        {

            GameObject clone = null;
            PaymentContentUI paymentContent = null;
            if (content.type == GiftData.GiftType.kCurrency)
            {
                // Currency entries store the currency type in content.id; unknown types get no
                // view.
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
            else if (content.type == GiftData.GiftType.kCloth)
            {
                clone = GameObject.Instantiate(clothPrefab) as GameObject;
            }


            if (clone != null)
            {
                clone.transform.SetParent(contentGrid);
                clone.transform.localScale = Vector3.one;

                paymentContent = clone.GetComponent<PaymentContentUI>();
                if (paymentContent != null)
                {
                    paymentContent.amount = content.amount.ToString();
                }
            }
        }
    }
}

public class PopupPayment : PopupPage
{
    /// <summary>
    /// The tab decides which non-package products are listed.
    /// </summary>
    public enum PopupTab
    {
        Coin = 0,
        Gem = 1
    }

    public Toggle coinsToggle;
    public Toggle gemsToggle;

    public RectTransform itemsContentRt;

    public PopupTab popuptab;

    /// <summary>
    /// Info popup prefab loaded from the bundle. It stays null until UpdateItemsResource loads it,
    /// so info clicks before then do nothing.
    /// </summary>
    private GameObject _popupInfoAsset;

    /// <summary>
    /// Product picked for the confirmation dialog; it is cleared when any dialog button other than
    /// Confirm is pressed.
    /// </summary>
    private string _selectedProductId = string.Empty;

    public List<PaymentItem> displayItemList = new List<PaymentItem>();

    /// <summary>
    /// Running rebuild. It is stopped whenever a new rebuild starts, so two loads never fill the
    /// list at once.
    /// </summary>
    private Coroutine _updateItemsCoroutine;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        // Rebuilds the list whenever payment item data changes; OnDestroy removes the handler.
        SimpleBroadcastEvent.eventOnPaymentItemDataUpdate += UpdateContent;
    }

    /// <summary>
    /// Replaces the base fade-in with a slide-up. It runs only from the Active state, sets the dim
    /// background to transparent and places the content 640 units below its rest position.
    /// </summary>
    public override void FadeIn(float duration)
    {
        if (popupPageState != PageState.Active)
            return;

        _popupPageState = PageState.FadeIn;
        _fadeDuration = duration;
        _currFadeTime = 0;

        if (dimBG != null)
        {
            Color c = dimBG.color;
            c.a = 0;
            dimBG.color = c;
        }

        rectContent.anchoredPosition = new Vector2(0, -640);

        onPopupUpdate += FadeInAniUpdate;
    }

    protected override void FadeInAniUpdate(PopupPage popup)
    {
        _currFadeTime += Time.deltaTime;
        // alpha grows from 0 past 1 over _fadeDuration. For example, at half the duration the dim
        // is at half its original alpha and the content sits at -320.
        float alpha = _currFadeTime / _fadeDuration;
        if (dimBG != null)
        {
            Color c = dimBG.color;
            c.a = Mathf.Clamp01(alpha) * _originDimBGAlphaValue;
            dimBG.color = c;
        }


        rectContent.anchoredPosition = new Vector2(0, -640 * Mathf.Clamp01(1 - alpha));

        // On completion the update handler is removed and the page returns to Active.
        if (alpha >= 1)
        {
            onPopupUpdate -= FadeInAniUpdate;
            _popupPageState = PageState.Active;
        }
    }

    protected override void FadeOutAniUpdate(PopupPage popup)
    {
        _currFadeTime += Time.deltaTime;
        float alpha = _currFadeTime / _fadeDuration;

        if (dimBG != null)
        {
            Color c = dimBG.color;
            c.a = Mathf.Clamp01(1 - alpha) * _originDimBGAlphaValue;
            dimBG.color = c;
        }

        // Mirror of the fade-in: the content slides down to -640 while the dim fades out.
        rectContent.anchoredPosition = new Vector2(0, -640 * Mathf.Clamp01(alpha));

        if (alpha >= 1)
        {
            // When done, the result callback gets the last pressed button, and then the popup
            // object is destroyed.
            if (popupFadeOutResultButton != null)
                popupFadeOutResultButton(this, _lastBtnClick);

            GameObject.Destroy(gameObject);
        }
    }

    protected override void Start()
    {
        // An init failure is only logged; Init is called again whenever initialisation has not
        // completed.
        if (UnityPurchasingManager.Instance.isInitFailed)
        {
            Debug.Log("UnityPurchasingManager Init Error: " + UnityPurchasingManager.Instance.initError);
        }

        UnityPurchasingManager.Instance.SetDebugLog(Debug.isDebugBuild);

        if (!UnityPurchasingManager.Instance.isInited)
            UnityPurchasingManager.Instance.Init();

        // The toggle states follow the tab chosen before Start; OnToggleUpdate rebuilds only when
        // the page is Active.
        if (popuptab == PopupTab.Coin)
        {
            coinsToggle.isOn = true;
            gemsToggle.isOn = false;
        }
        else
        {
            gemsToggle.isOn = true;
            coinsToggle.isOn = false;
        }

        base.Start();
    }

    protected override void OnDestroy()
    {
        // Unsubscribing stops the broadcast from calling into a destroyed popup.
        SimpleBroadcastEvent.eventOnPaymentItemDataUpdate -= UpdateContent;

        base.OnDestroy();

    }

    public override void UpdateContent()
    {
        Debug.Log("UpdateContent UpdateTab: " + popuptab);

        List<PaymentItemData> packageList = new List<PaymentItemData>();
        List<PaymentItemData> itemList = new List<PaymentItemData>();

        var paymentItemList = GameDataManager.Instance.listPaymentItem;
        foreach (var payment in paymentItemList)
        {

            var productID = payment.productID;
            // Products are classified by substrings of their ID. Packages appear on both tabs,
            // .coin. only on the Coin tab and .realcoin. only on the Gem tab, and other products
            // are dropped. Because the package test comes first, an ID containing both .package.
            // and .coin. counts as a package.
            if (productID.Contains(".package."))
            {
                packageList.Add(payment);
            }
            else if (productID.Contains(".coin.") && popuptab == PopupTab.Coin)
            {
                itemList.Add(payment);
            }
            else if (productID.Contains(".realcoin.") && popuptab == PopupTab.Gem)
            {
                itemList.Add(payment);
            }
        }

        // Items are sorted by the amount of their first content entry, smallest first. Null
        // entries come first, then entries with no contents, then amounts such as 100, 500, 1200.
        // Packages keep their data order.
        itemList.Sort((PaymentItemData x, PaymentItemData y) => 
        {
            if(x == null)
            {
                if(y == null)
                    return 0;
                else
                    return -1;
            }

            if(y == null)
                return 1;

            if(x.contentList.Count == 0)
            {
                if(y.contentList.Count == 0)
                    return 0;
                else
                    return -1;
            }

            if(y.contentList.Count == 0)
                return 1;
            
            if(x.contentList[0].amount < y.contentList[0].amount)
                return -1;
            else if(x.contentList[0].amount > y.contentList[0].amount) 
                return 1;

            return 0;
        });
   
        // Stopping the old coroutine keeps a half-finished rebuild from adding its remaining tiles
        // on top of the new list.
        if (_updateItemsCoroutine != null)
            StopCoroutine(_updateItemsCoroutine);
        _updateItemsCoroutine = StartCoroutine(UpdateItemsResource(packageList, itemList));
    }

    IEnumerator UpdateItemsResource(List<PaymentItemData> packageList, List<PaymentItemData> itemList)
    {
        // Existing tiles are destroyed first, so the list is rebuilt from scratch each time.
        for (int i = 0; i < displayItemList.Count; i++)
            GameObject.Destroy(displayItemList[i].gameObject);
        displayItemList.Clear();

        string error = null;
        // The bundle must already be loaded; if it is not, the error is logged and the list stays
        // empty.
        LoadedAssetBundle loadedAssetBundle = AssetBundleManager.Instance.GetLoadedAssetBundle("inapppurchase", out error);

        if (loadedAssetBundle == null)
        {
            Debug.LogError("Can not load inapppurchase assetbundle: " + error);
            yield break;
        }

        var popupRequest = loadedAssetBundle.LoadAssetAsync("PopupPaymentInfo", typeof(GameObject));
        yield return popupRequest;

        if (popupRequest.isDone)
        {
            _popupInfoAsset = popupRequest.asset as GameObject;
        }

        for (int i = 0; i < packageList.Count; i++)
        {
            // Prefab names are product IDs with dots replaced by underscores; for example,
            // a.package.b becomes a_package_b. Products without a matching asset are skipped.
            string assetName = packageList[i].productID;
            assetName = assetName.Replace(".", "_");

            if (loadedAssetBundle.assetBundle.Contains(assetName))
            {
                var loadRequest = loadedAssetBundle.LoadAssetAsync(assetName, typeof(GameObject));
                yield return loadRequest;

                if (loadRequest.isDone)
                {
                    GameObject item = GameObject.Instantiate(loadRequest.asset) as GameObject;
                    item.transform.SetParent(itemsContentRt);
                    item.transform.localScale = Vector3.one;

                    PaymentItem itemObject = item.GetComponent<PaymentItem>();
                    itemObject.popupPayment = this;
                    // Assigning data draws the tile, so popupPayment is set before it.
                    itemObject.data = packageList[i];
                    itemObject.onItemClick = OnItemClicked;
                    itemObject.onItemInfoClick = OnItemInfoClick;

                    displayItemList.Add(itemObject);
                }
            }
        }

        // Items load after packages, so they follow the packages in the container's child order.
        for (int i = 0; i < itemList.Count; i++)
        {
            string assetName = itemList[i].productID;
            assetName = assetName.Replace(".", "_");

            if (loadedAssetBundle.assetBundle.Contains(assetName))
            {
                var loadRequest = loadedAssetBundle.LoadAssetAsync(assetName, typeof(GameObject));
                yield return loadRequest;

                if (loadRequest.isDone)
                {
                    GameObject item = GameObject.Instantiate(loadRequest.asset) as GameObject;
                    item.transform.SetParent(itemsContentRt);
                    item.transform.localScale = Vector3.one;

                    PaymentItem itemObject = item.GetComponent<PaymentItem>();
                    itemObject.popupPayment = this;
                    itemObject.data = itemList[i] as PaymentItemData;
                    itemObject.onItemClick = OnItemClicked;
                    itemObject.onItemInfoClick = OnItemInfoClick;

                    displayItemList.Add(itemObject);
                }
            }
        }
    }

    /// <summary>
    /// Only products the store reports as available open the confirmation, and their ID is kept for
    /// the Confirm press.
    /// </summary>
    public void OnItemClicked(PaymentItem item)
    {
        Debug.Log("OnItemClicked: " + item.data.productID);
        Product product = UnityPurchasingManager.Instance.GetProductByID(item.data.productID);
        if (product != null && product.availableToPurchase == true)
        {
            _selectedProductId = item.data.productID;

            PopupYesNo popup = PageManager.OpenPopup(
                                                PageManager.popupResourcesPath + "PopupYesNo",
                                                0.3f,
                                                PopupPage.PopupTag.Normal) as PopupYesNo;
            popup.title = Localization.Get("lbShopConfirmBuyM");
            popup.message = item.data.desc;
            popup.popupResultButton = OnPopupButtonClick;
        }
    }

    public void OnItemInfoClick(PaymentItem item)
    {
        if (_popupInfoAsset != null)
        {
            var popupAsset = _popupInfoAsset.GetComponent<PopupPage>();
            // Opened as an overlay from the prefab loaded in UpdateItemsResource. Giving it the
            // clicked item's data builds its content list.
            var popupObj = PageManager.OpenPopup(popupAsset, 0.3f, PopupPage.PopupTag.Overlay) as PopupPaymentInfo;
            popupObj.data = item.data;
        }
    }

    /// <summary>
    /// Confirm buys the remembered product; any other button clears it.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (button.name == "ButtonConfirm")
        {
            if (!string.IsNullOrEmpty(_selectedProductId))
                UnityPurchasingManager.Instance.PurchaseProduct(_selectedProductId);
        }
        else
        {
            _selectedProductId = string.Empty;
        }
    }
    
    /// <summary>
    /// Toggles report both on and off changes, and only the one switched on acts. It acts only
    /// while the page is Active, so toggle changes during setup or fades do not trigger a rebuild.
    /// </summary>
    public void OnToggleUpdate(Toggle toggle)
    {
        if (!toggle.isOn)
            return;

        if (_popupPageState != PageState.Active)
            return;

        if (toggle == coinsToggle)
        {
            popuptab = PopupTab.Coin;
            UpdateContent();
        }
        else if (toggle == gemsToggle)
        {
            popuptab = PopupTab.Gem;
            UpdateContent();
        }
    }
}
