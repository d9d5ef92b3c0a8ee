/*
 * Lists the user's inventory-stored items for one category and shows inventory capacity and what
 * an expansion costs. Setting type to a new value starts the UpdateContent coroutine. It rebuilds
 * the item cells, the capacity bar, the coin price and the required-material rows from
 * GameDataManager's user data, and it recomputes expand. The expansion button does one of two
 * things. It posts an unlock request when expand is true. Otherwise it opens a yes/no popup that
 * prices the shortfall in real coin. Confirming posts the unlock paid in real coin, or opens a
 * redirect popup toward the payment popup. A successful unlock response runs UpdateContent again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SolneNo.UI_Page;
using Localization = SolneNo.Localization;
using SimpleJSON;
using UnityEngine.Events;
using DG.Tweening;

public class InventoryPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// _type starts at kNone, which matches no item type, so no cells are listed until a category
    /// button sets another value.
    /// </summary>
    public enum ToggleType
    {
        kNone = 0,
        kMeat = 1,
        kNonMeat = 2,
        kOther = 3,
    }

    private ToggleType _type;
    /// <summary>
    /// The refresh starts only on a change, so clicking the category that is already selected does
    /// not rebuild the list.
    /// </summary>
    public ToggleType type { get { return _type; } set { if (_type != value) { _type = value; StartCoroutine(UpdateContent()); } } }
    public Transform content;
    public Transform expandRequiredContent;
    public GameObject inventoryItemGO;
    public GameObject requiredItemGO;
    public Text expandCost;
    public Text inventorySize;
    public Text textEmpty;
    public Scrollbar scrollBar;
    /// <summary>
    /// True only when the user has enough coin and enough of every required material. UpdateContent
    /// sets it, and the ButtonExpansion handler reads it.
    /// </summary>
    public bool expand = true;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        if (content == null)
        {
            content = transform.Find("ImageBg/Content/ScrollView/Viewport/Content");
        }

        if (inventoryItemGO == null)
        {
            inventoryItemGO = Resources.Load("Prefabs/Pages/InventoryItem") as GameObject;
        }

        if (requiredItemGO == null)
        {
            requiredItemGO = Resources.Load("Prefabs/Pages/ExpandRequiredItem") as GameObject;
        }

        if (expandCost == null)
        {
            expandCost = transform.Find("ImageBg/Content/RightContent/ButtonExpansion/TextPrice").GetComponent<Text>();
        }

        if (expandCost == null)
        {
            expandCost = transform.Find("ImageBg/Content/RightContent/ButtonExpansion/TextPrice").GetComponent<Text>();
        }

        if (inventorySize == null)
        {
            inventorySize = transform.Find("ImageBg/Content/RightContent/ScrollbarSize/TextSize").GetComponent<Text>();
        }

        if (expandRequiredContent == null)
        {
            expandRequiredContent = transform.Find("ImageBg/Content/RightContent/RequiredItemContent").GetComponent<Transform>();
        }

        if (scrollBar == null)
        {
            scrollBar = transform.Find("ImageBg/Content/RightContent/ScrollbarSize").GetComponent<Scrollbar>();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    IEnumerator UpdateContent()
    {
        // Destroyed children are removed only at the end of the frame. The yield below waits one
        // frame, so the childCount check at the end counts only the new cells.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }

        yield return 0;

        int totalInventoryItem = 0;

        foreach (ItemInstanceData itemInstance in Singleton<GameDataManager>.Instance.userData.listItemInstance)
        {
            if (itemInstance.item.storageType == ItemData.StorageType.kInventory && itemInstance.amount > 0)
            {
                // The total adds up amounts of all inventory-stored items, whatever the filter. An
                // entry with amount 3 adds 3 to the capacity but produces only one cell.
                totalInventoryItem += itemInstance.amount;
                // kMeat shows meat, kNonMeat shows non-meat, and kOther shows resources and
                // drinks. No other item type gets a cell under any toggle.
                if (_type == ToggleType.kMeat && itemInstance.item.type == ItemData.ItemType.kMeat
                    || (_type == ToggleType.kNonMeat && itemInstance.item.type == ItemData.ItemType.kNonMeat)
                    || (_type == ToggleType.kOther && (itemInstance.item.type == ItemData.ItemType.kResource || itemInstance.item.type == ItemData.ItemType.kDrink)))
                {
                    InventoryItem item = Instantiate(inventoryItemGO).GetComponent<InventoryItem>();
                    item.setTooltips = true;
                    item.itemInstance = itemInstance;
                    item.transform.SetParent(content, false);
                }
            }
        }

        expand = true;

        UserData userData = Singleton<GameDataManager>.Instance.userData;
        InventoryInfoData inventoryInfo = userData.inventoryInfo;

        // The bar size is the filled fraction: for example, 30 items with capacity 120 gives 0.25.
        scrollBar.size = (float)totalInventoryItem / (float)inventoryInfo.size;
        inventorySize.text = string.Format("{0}/{1}", totalInventoryItem, inventoryInfo.size);

        expandCost.text = inventoryInfo.coin.ToString();

        // Having exactly the price is enough; only a strictly higher price blocks expansion.
        if (inventoryInfo.coin > Singleton<GameDataManager>.Instance.userData.coin)
        {
            expandCost.color = Color.red;
            expand = false;
        }

        foreach (Transform child in expandRequiredContent)
        {
            Destroy(child.gameObject);
        }

        if (inventoryInfo.requireItems.Count > 0)
        {
            foreach (KeyValuePair<int, int> pair in inventoryInfo.requireItems)
            {
                // A required item the user has never owned has no instance. Its data then comes
                // from the global item table, and the owned amount counts as 0.
                ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(pair.Key);
                ItemData itemData = itemInstanceData != null ? itemInstanceData.item : Singleton<GameDataManager>.Instance.GetItemDataById(pair.Key);
                int amount = itemInstanceData != null ? itemInstanceData.amount : 0;

                ExpandRequiredItem expandRequiredItem = Instantiate(requiredItemGO).GetComponent<ExpandRequiredItem>();
                expandRequiredItem.iconData = itemData;
                expandRequiredItem.SetAmount(amount, pair.Value);
                expandRequiredItem.transform.SetParent(expandRequiredContent, false);

                // Once any requirement is short, expand stays false for the rest of the loop.
                if (expand)
                {
                    if (amount < pair.Value)
                    {
                        expand = false;
                    }
                }
            }
        }
        else
        {
            // With no required items, the parent of the price text, the expansion button, is
            // hidden.
            expandCost.transform.parent.gameObject.SetActive(false);
        }

        // Shows the empty label when the current filter produced no cells.
        textEmpty.gameObject.SetActive(content.childCount == 0);

        yield return 0;
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonMeat":
                {
                    // Every category switch also hides the item tooltip.
                    type = ToggleType.kMeat;
                    ((MainScene)mainPage).itemDataTooltip.Hide();
                    break;
                }

            case "ButtonNonMeat":
                {
                    type = ToggleType.kNonMeat;
                    ((MainScene)mainPage).itemDataTooltip.Hide();
                    break;
                }

            case "ButtonOther":
                {
                    type = ToggleType.kOther;
                    ((MainScene)mainPage).itemDataTooltip.Hide();
                    break;
                }

            case "ButtonBack":
                {
                    ((MainScene)mainPage).itemDataTooltip.Hide();
                    ClosePage(PageTransitionAniType.PlayTogether);
                    break;
                }

            case "ButtonExpansion":
                {
                    if (expand)
                    {
                        Dictionary<string, string> postData = new Dictionary<string, string>();

                        postData.Add("type", "0"); // 0: inventory
                        // A value of 0 pays with coins and materials, the path taken when expand
                        // is true.
                        postData.Add("use_real_coin", "0");

                        Singleton<RestaurantRequest>.Instance.CallAPI("https://game-server.example/api/user/unlock", postData, this);
                    }
                    else
                    {
                        // This branch runs when materials or coin are short. Each missing material
                        // unit adds 10 to the real-coin price. For example, needing 5 and owning 2
                        // adds 30, and an unowned requirement of 4 adds 40.
                        int priceHistamin = 0;

                        foreach (KeyValuePair<int, int> pair in Singleton<GameDataManager>.Instance.userData.inventoryInfo.requireItems)
                        {
                            ItemInstanceData itemInstance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(pair.Key);

                            if (itemInstance != null)
                            {
                                if (itemInstance.amount < pair.Value)
                                {
                                    priceHistamin += (pair.Value - itemInstance.amount) * 10;
                                }
                            }
                            else
                            {
                                priceHistamin += pair.Value * 10;
                            }
                        }

                        if (Singleton<GameDataManager>.Instance.userData.inventoryInfo.coin > Singleton<GameDataManager>.Instance.userData.coin)
                        {
                            int coinRequired = Singleton<GameDataManager>.Instance.userData.inventoryInfo.coin - Singleton<GameDataManager>.Instance.userData.coin;
                            // For example, a shortfall of 45 coins gives 2.25, rounded up to 3.
                            // Added to 30 from materials, the popup shows 33.
                            priceHistamin += Mathf.CeilToInt((float)(coinRequired / 20f)); // 20 coin can be exchanged in 1 real coin
                        }

                        PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                        popupYesNo.title = string.Format(Localization.Localization.Get("lblCurrencyNotEnough"), Localization.Localization.Get("lblMaterial"));
                        popupYesNo.message = Localization.Localization.Get("lblRealCoinPayMsg");
                        popupYesNo.price = priceHistamin;
                        popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                        // The popup result goes to OnPopupButtonClick, which handles both this
                        // popup and the redirect popup opened from it.
                        popupYesNo.popupResultButton = OnPopupButtonClick;
                    }

                    break;
                }
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        // Responses are matched by request url, and only the unlock request is handled. Every
        // response returns Continue.
        switch (request.url)
        {
            case "https://game-server.example/api/user/unlock":
                {
                    // error_code 0 marks success and triggers a refresh. Any other code leaves the
                    // page unchanged.
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        StartCoroutine(UpdateContent());
                    }

                    break;
                }
        }

        return RequestCallbackResult.Continue;
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        // Exact type comparison: a subclass of PopupYesNo would fall through both branches.
        if (popup.GetType() == typeof(PopupYesNo))
        {
            PopupYesNo popupYesNo = popup as PopupYesNo;
            switch (button.name)
            {
                case "ButtonConfirm":
                    {
                        // The price stored on the popup is compared with the real-coin balance.
                        // When the balance is enough, the unlock is posted with use_real_coin set
                        // to 1.
                        if (Singleton<GameDataManager>.Instance.userData.realCoin >= popupYesNo.price)
                        {
                            Dictionary<string, string> postData = new Dictionary<string, string>();

                            postData.Add("type", "0"); // 0: inventory
                            postData.Add("use_real_coin", "1");

                            Singleton<RestaurantRequest>.Instance.CallAPI("https://game-server.example/api/user/unlock", postData, this);
                        }
                        else
                        {
                            // When the balance is too low, a redirect popup opens instead. Its
                            // result also returns to this method, which then takes the
                            // PopupRedirect branch.
                            PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                            popupRedirect.title = string.Format(Localization.Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                            popupRedirect.message = string.Empty;
                            popupRedirect.redirectTextChinese = "前往儲值";
                            popupRedirect.redirectTextEnglish = "Get more";
                            popupRedirect.redirectPage = "payment_gem";
                            popupRedirect.popupResultButton = OnPopupButtonClick;
                        }
                        break;
                    }
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect popupRedirect = popup as PopupRedirect;
            switch (button.name)
            {
                case "ButtonRedirect":
                    {
                        // A redirectPage containing "payment" opens the payment popup. "gem" in
                        // the name selects the Gem tab, otherwise the Coin tab, so "payment_gem"
                        // opens Gem.
                        if (popupRedirect.redirectPage.Contains("payment"))
                        {
                            PopupPayment popupPayment = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                            popupPayment.popuptab = popupRedirect.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
                        }

                        break;
                    }
            }
        }
    }
}
