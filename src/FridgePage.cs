/*
 * Shows the fridge items of one category, three to a row, along with the fridge's used and total
 * capacity and what it costs to expand it. A category button sets the type property, which starts
 * the UpdateContent coroutine; that coroutine rebuilds both lists and recomputes the expand flag
 * from the coin and required-item checks. PageBtnClick reads expand to choose its path: it either
 * sends the inventory-unlock request paid in coins, or opens a popup priced in real coin for the
 * shortfall. OnPopupButtonClick then sends the real-coin request or redirects to payment. A
 * successful unlock response rebuilds the page through ProcessRequestCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using Dorretra.Network;

public class FridgePage : SubPage, IRequestCallBack
{
	/// <summary>
	/// Category filter for the item list; kNone matches no item type, so no item rows are built
	/// while it is selected.
	/// </summary>
	public enum ToggleType
	{
		kNone,
		kMeat,
		kNonMeat,
		kOther
	};

    /// <summary>
    /// Starts at kNone and Start does not call UpdateContent, so the lists, the size text and the
    /// cost stay unfilled until the first category button is pressed.
    /// </summary>
    ToggleType _type = ToggleType.kNone;
    public Transform content;
    public Transform expandRequiredContent;
    public GameObject fridgeItemGO;
    public GameObject requiredItemGO;
    public Text expandCost;
    public Text fridgeSize;
    public Text textEmpty;
    public Scrollbar scrollBar;
    /// <summary>
    /// Recomputed by every UpdateContent run; it ends true only when the coins cover the expansion
    /// cost and every required item is owned in the required amount.
    /// </summary>
    public bool expand = true;

    public ToggleType type
    {
        set
        {
            // Choosing the category already shown does nothing, so pressing the same button twice
            // does not rebuild; the unlock callback calls UpdateContent directly for that reason.
            if (_type != value)
            {
                _type = value;
                StartCoroutine(UpdateContent());
            }
        }
    }
    #region AWAKE, START, UPDATE AND DESTROY
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Fills any reference left empty in the inspector from fixed child paths and Resources paths;
    /// the hierarchy must contain these paths, because a failed Find returns null and the chained
    /// GetComponent call then throws.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (content == null)
        {
            this.content = this.transform.Find("ImageBg/Content/ScrollView/Viewport/Content");
        }

        if (fridgeItemGO == null)
        {
            fridgeItemGO = Resources.Load("Prefabs/Pages/FridgeItem") as GameObject;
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

        if (fridgeSize == null)
        {
            fridgeSize = transform.Find("ImageBg/Content/RightContent/ScrollbarSize/TextSize").GetComponent<Text>();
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
    #endregion

    private IEnumerator UpdateContent()
    {
        // Unity's Destroy only takes effect later in the frame, so the yield below lets the old
        // rows disappear before new ones are added; without it, the childCount test at the end
        // would still count them.
        foreach(Transform child in content)
        {
            Destroy(child.gameObject);
        }

        yield return 0;

        // Rows hold three items, and count records which slot the next match fills: with five
        // matches A to E, row one gets A, B, C and row two gets D and E, leaving its third slot
        // unset.
        int count = 1;
        FridgeItem tempFridgeItem = null;
        int totalFridgeItem = 0;

        foreach (ItemInstanceData itemInstance in Singleton<GameDataManager>.Instance.userData.listItemInstance)
        {
            if (itemInstance.item.storageType == ItemData.StorageType.kFridge && itemInstance.amount > 0)
            {
				// The total counts the amounts of every fridge item, whatever the filter, so the
				// capacity display covers all categories; for example, 12 meat plus 8 other in a
				// size-40 fridge gives a scrollbar size of 0.5 and the text "20/40".
				totalFridgeItem += itemInstance.amount;
				if (_type == ToggleType.kMeat && itemInstance.item.type == ItemData.ItemType.kMaterialMeat ||
                    _type == ToggleType.kNonMeat && itemInstance.item.type == ItemData.ItemType.kMaterialNonMeat ||
                    _type == ToggleType.kOther && itemInstance.item.type == ItemData.ItemType.kMaterialOther)
                {
                    if (count == 1)
                    {
                        tempFridgeItem = Instantiate(fridgeItemGO).GetComponent<FridgeItem>();
                        tempFridgeItem.setTooltips = true;
                        tempFridgeItem.itemInstance1 = itemInstance;
						tempFridgeItem.transform.SetParent(content, false);
                        tempFridgeItem.transform.localScale = Vector3.one;
                        count = 2;
                    }
                    else if (count == 2)
                    {
                        tempFridgeItem.itemInstance2 = itemInstance;
                        count = 3;
                    }
                    else
                    {
                        tempFridgeItem.itemInstance3 =  itemInstance;
                        count = 1;
                    }
                }
            }
        }

        expand = true;
        InventoryInfoData fridgeInfo = Singleton<GameDataManager>.Instance.userData.fridgeInfo;
		scrollBar.size = (float)totalFridgeItem / (float)fridgeInfo.size;
		fridgeSize.text = totalFridgeItem + "/" + fridgeInfo.size;
        expandCost.text = fridgeInfo.coin.ToString();

        // The expansion is blocked only when the cost is strictly greater than the coins the
        // player has, so holding exactly the cost is enough.
        if(fridgeInfo.coin > Singleton<GameDataManager>.Instance.userData.coin)
        {
            expandCost.color = Color.red;
            expand = false;
        }

        // The required-item rows are rebuilt on every run, so counts that changed since the last
        // run show up.
        foreach (Transform child in expandRequiredContent)
        {
            Destroy(child.gameObject);
        }

        if (fridgeInfo.requireItems.Count > 0)
        {
            foreach(KeyValuePair<int, int> items in fridgeInfo.requireItems)
            {
                // A required item the player has never owned has no instance; its ItemData is then
                // looked up by id in the game data and the owned amount counts as 0.
                ItemInstanceData itemInstance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(items.Key);
                ItemData itemData = itemInstance != null ? itemInstance.item : Singleton<GameDataManager>.Instance.GetItemDataById(items.Key);
                int userAmount = itemInstance != null ? itemInstance.amount : 0;

                ExpandRequiredItem required = Instantiate(requiredItemGO).GetComponent<ExpandRequiredItem>();
                required.iconData = itemData;
                required.SetAmount(userAmount, items.Value);
                required.transform.SetParent(expandRequiredContent, false);

                // Once a requirement fails, expand stays false; one short item blocks the
                // expansion even if the others are met.
                if(expand)
                {
                    expand = userAmount >= items.Value;
                }
            }
        }
        else
        {
            // With no required items, the parent object of the price text is hidden.
            expandCost.transform.parent.gameObject.SetActive(false);
        }

		// The empty label shows when the current category produced no row, which depends on the
		// children having been cleared by the earlier yield.
		textEmpty.gameObject.SetActive(content.childCount == 0);

        yield return 0;
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        // Routes on the button's GameObject name, so the scene's button names must match these
        // strings.
        switch (button.name)
        {
            case "ButtonMeat":
                {
                    type = ToggleType.kMeat;
                    break;
                }
            case "ButtonNonMeat":
                {
                    type = ToggleType.kNonMeat;
                    break;
                }
            case "ButtonOther":
                {
                    type = ToggleType.kOther;
                    break;
                }
            case "ButtonBack":
                {
                    ClosePage(PageTransitionAniType.PlayTogether);
                    break;
                }
            case "ButtonExpansion":
                {
                    // All checks passed, so the unlock request is sent with use_real_coin "0" and
                    // the result returns through ProcessRequestCallback.
                    if (expand)
                    {
                        Dictionary<string, string> dicPost = new Dictionary<string, string>();
                        dicPost.Add("type", "1");
                        dicPost.Add("use_real_coin", "0");
                        Singleton<RestaurantRequest>.Instance.CallAPI(RestaurantRequest.AppUrl.kInventoryUnlock, dicPost, this, false, true, true);
                    }
                    else
                    {
                        // The shortfall is priced in real coin: 10 for each missing unit of a
                        // required item, plus one for every 20 coins short, rounded up. For
                        // example, needing 5 of X while owning 2 adds 30, needing 3 of an unowned
                        // Y adds 30, and needing 100 coins with 55 owned adds ceil(45/20)=3, for
                        // 63 in total.
                        int doubleMaterialCost = 0;

                        foreach (KeyValuePair<int, int> items in Singleton<GameDataManager>.Instance.userData.fridgeInfo.requireItems)
                        {
                            ItemInstanceData itemInstance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(items.Key);
                            if (itemInstance != null)
                            {
                                if (itemInstance.amount < items.Value)
                                {
                                    doubleMaterialCost += (items.Value - itemInstance.amount) * 10;
                                }
                            }
                            else
                            {
                                doubleMaterialCost += items.Value * 10;
                            }
                        }

                        if (Singleton<GameDataManager>.Instance.userData.fridgeInfo.coin > Singleton<GameDataManager>.Instance.userData.coin)
                        {
							int notEnoughCoin = Singleton<GameDataManager>.Instance.userData.fridgeInfo.coin - Singleton<GameDataManager>.Instance.userData.coin;

                            doubleMaterialCost += Mathf.CeilToInt((float)notEnoughCoin / 20);
                        }

                        // The popup shows the computed price, and its buttons call
                        // OnPopupButtonClick.
                        PopupYesNo popupYesNo = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
                        popupYesNo.title = string.Format(SolneNo.Localization.Localization.Get("lblCurrencyNotEnough"), SolneNo.Localization.Localization.Get("lblMaterial"));
                        popupYesNo.message = SolneNo.Localization.Localization.Get("lblRealCoinPayMsg");
                        popupYesNo.price = doubleMaterialCost;
                        popupYesNo.priceType = CurrencyData.Type.kRealCoin;
                        popupYesNo.popupResultButton = OnPopupButtonClick;
                    }
                    break;
                }
        }
        ((MainScene)Singleton<PageManager>.Instance.currMainPage).itemDataTooltip.Hide();
    }
    
	/// <summary>
	/// Hides the shown item tooltip whenever this is called; the scroll position itself is ignored.
	/// </summary>
	public void OnScrollRectChanged(Vector2 pos)
	{
		if(((MainScene)mainPage).itemDataTooltip.isShown)
		{
			((MainScene)mainPage).itemDataTooltip.Hide();
		}
	}

    #region IRequestCallBack Implementation
    /// <summary>
    /// Only the unlock response is handled: with error_code 0 the page rebuilds from the game data,
    /// and every response returns Continue.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        switch(request.url)
        {
            case RestaurantRequest.AppUrl.kInventoryUnlock :
                {
                    if(jsonNode["error_code"].AsInt == 0)
                    {
                        StartCoroutine(UpdateContent());
                    }
                    break;
                }
        }

        return RequestCallbackResult.Continue;
    }
    #endregion

    #region Popup Callback
    /// <summary>
    /// Handles both the Yes/No popup opened by the expansion button and the redirect popup opened
    /// below, telling them apart by their runtime type.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if(popup.GetType() == typeof(PopupYesNo))
        {
            PopupYesNo py = popup as PopupYesNo;
            if(button.name == "ButtonConfirm")
            {
                // The real coin is checked again at confirm time against the popup's price; with
                // enough of it, the unlock is sent with use_real_coin "1".
                if(Singleton<GameDataManager>.Instance.userData.realCoin >= py.price)
                {
                    Dictionary<string, string> dicPost = new Dictionary<string, string>();
                    dicPost.Add("type", "1");
                    dicPost.Add("use_real_coin", "1");
                    Singleton<RestaurantRequest>.Instance.CallAPI(RestaurantRequest.AppUrl.kInventoryUnlock, dicPost, this, true, true, true);
                }
                else
                {
                    // The redirect popup routes its result back into this same method, which is
                    // handled by the PopupRedirect branch.
                    PopupRedirect pr = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                    pr.title = string.Format(SolneNo.Localization.Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                    pr.message = string.Empty;
                    pr.redirectTextChinese = "前往儲值";
                    pr.redirectTextEnglish = "Get more";
                    pr.redirectPage = "payment_gem";
                    pr.popupResultButton = OnPopupButtonClick;
                }
            }
        }
        else if(popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect pr = popup as PopupRedirect;
            if(button.name == "ButtonRedirect")
            {
                // For the redirect page set above, "payment_gem" contains both "payment" and
                // "gem", so the payment popup opens on its Gem tab.
                if(pr.redirectPage.Contains("payment"))
                {
                    PopupPayment pp = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                    pp.popuptab = pr.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
                }
            }
        }
    }
    #endregion
}
