/*
 * Drives the supplier screen: a tab per material type lists the orders that type of supplier
 * offers, and a row of production slots shows what is being produced, how long is left and whether
 * a slot is locked. Picking a tab sets currentType, which relights the tab images and rebuilds the
 * order list and slot views from the matching SupplierInstanceData in userData. Ordering,
 * collecting, unlocking and speeding up change local state at once and call the server; the
 * request callback merges the server's supplier and item arrays and redraws the slots. Unlock and
 * speed-up confirmations share one popup handler, told apart by _tempProductionIndex.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using SimpleJSON;

public class SupplierPage : SubPage, IRequestCallBack
{
    /// <summary>
    /// The request callback switches on request.url against these same constants, so the string
    /// passed to CallAPI must match one exactly for its response to be handled.
    /// </summary>
    private const string API_SUPPLIER_PRODUCE = "https://restaurant-server.example/api/supplier/produce";
    private const string API_SUPPLIER_COLLECT = "https://restaurant-server.example/api/supplier/collect";
    private const string API_SUPPLIER_UNLOCK_SLOT = "https://restaurant-server.example/api/supplier/unlock-slot";
    private const string API_SUPPLIER_INSTANT_COMPLETE = "https://restaurant-server.example/api/supplier/instant-complete";

    public Transform content;
    public GameObject supplierItemGO;
    /// <summary>
    /// Filled in Awake from the ProductionGroup children when not set in the inspector;
    /// UpdateProductionContent reads its first three entries by position, so it needs at least
    /// three slots.
    /// </summary>
    public List<ProductionSlot> _listProductionSlot;
    public Sprite spriteLightOn;
    public Sprite spriteLightOff;
    public List<Image> listTypeMeatImages;
    public List<Image> listTypeNonMeatImages;
    public List<Image> listTypeOtherImages;

    private UserData userData;
    private SupplierInstanceData _supplierInstanceData;
    private ItemData.ItemType _currentType;
    /// <summary>
    /// Holds the productionIndex of the slot awaiting speed-up confirmation, or -1 when the open
    /// confirmation is for unlocking a slot; OnPopupButtonClick picks the API from this value.
    /// </summary>
    private int _tempProductionIndex = -1;

    /// <summary>
    /// Maps the selected tab to the supplier number sent to the server and used to look up
    /// SupplierInstanceData: meat 1, non-meat 2, other 3, and 1 for any other type.
    /// </summary>
    private int supplierIndex
    {
        get
        {
            if (_currentType == ItemData.ItemType.kMaterialMeat)
                return 1;
            else if (_currentType == ItemData.ItemType.kMaterialNonMeat)
                return 2;
            else if (_currentType == ItemData.ItemType.kMaterialOther)
                return 3;

            return 1;
        }
    }

    /// <summary>
    /// Setting a new type relights the tab images and starts the coroutine that rebuilds the order
    /// list and slots; setting the same type again does nothing.
    /// </summary>
    private ItemData.ItemType currentType
    {
        get
        {
            return _currentType;
        }
        set
        {
            if (_currentType != value)
            {
                _currentType = value;
                UpdateTypeImages();
                StartCoroutine(UpdateContent());
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (content == null)
            content = transform.Find("ImageBg/ScrollView/Viewport/Content");

        if (supplierItemGO == null)
            supplierItemGO = Resources.Load("Prefabs/Pages/SupplierItem") as GameObject;

        if (_listProductionSlot == null)
        {
            _listProductionSlot = new List<ProductionSlot>();
            // Slots are taken in child order, and that order becomes their 1-based productionIndex
            // in Start.
            ProductionSlot[] productionSlots = transform.Find("ProductionGroup").GetComponentsInChildren<ProductionSlot>();
            for (int i = 0; i < productionSlots.Length; i++)
                _listProductionSlot.Add(productionSlots[i]);
        }

        if (spriteLightOn == null)
            spriteLightOn = Resources.Load(@"Texture/Supplier/light_on") as Sprite;

        if (spriteLightOff == null)
            spriteLightOff = Resources.Load(@"Texture/Supplier/light_off") as Sprite;

        if (listTypeMeatImages == null)
        {
            listTypeMeatImages = new List<Image>();
            listTypeMeatImages.Add(transform.Find("ToggleMeat/ImageLeftLight").GetComponent<Image>());
            listTypeMeatImages.Add(transform.Find("ToggleMeat/ImageLeftRight").GetComponent<Image>());
        }

        if (listTypeNonMeatImages == null)
        {
            listTypeNonMeatImages = new List<Image>();
            listTypeNonMeatImages.Add(transform.Find("ToggleNonMeat/ImageLeftLight").GetComponent<Image>());
            listTypeNonMeatImages.Add(transform.Find("ToggleNonMeat/ImageLeftRight").GetComponent<Image>());
        }

        if (listTypeOtherImages == null)
        {
            listTypeOtherImages = new List<Image>();
            listTypeOtherImages.Add(transform.Find("ToggleOther/ImageLeftLight").GetComponent<Image>());
            listTypeOtherImages.Add(transform.Find("ToggleOther/ImageLeftRight").GetComponent<Image>());
        }
    }

    protected override void Start()
    {
        base.Start();

        // productionIndex counts from 1 in list order, and these numbers are the keys looked up in
        // dictProductionData and sent as production_index.
        int productionIndex = 1;
        foreach (var p in _listProductionSlot)
        {
            p.productionIndex = productionIndex;
            p.collectCallback = OnCollectButtonClick;
            p.unlockCallback = OnUnlockButtonClick;
            p.instantCompleteCallback = OnInstantCompleteClick;
            productionIndex++;
        }

        if (userData == null)
            userData = Singleton<GameDataManager>.Instance.userData;

        // Selects the meat tab through the property setter, so the first content build goes
        // through the same path as a tab click.
        currentType = ItemData.ItemType.kMaterialMeat;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

    }

    protected override void Update()
    {
        base.Update();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonMeat":
                currentType = ItemData.ItemType.kMaterialMeat;
                break;
            case "ButtonNonMeat":
                currentType = ItemData.ItemType.kMaterialNonMeat;
                // Advances the tutorial only when it sits at tutorial step 2, sub-step 3, so
                // switching to non-meat outside that point just changes the tab.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2 && Singleton<TutorialManager>.Instance.CurrentStep() == 3)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
                break;
            case "ButtonOther":
                currentType = ItemData.ItemType.kMaterialOther;
                break;

            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    private void UpdateProductionContent()
    {
        // Looked up again on every call, so after the request callback replaces supplier data from
        // the server, the page works on the new instance.
        _supplierInstanceData = userData.GetSupplierInstanceDataByIndex(supplierIndex);

        // Only the first three slots are refreshed. A slot that has production data keeps whatever
        // lock state it had, while an empty slot is locked by its position against the supplier's
        // unlocked slot count.
        for (int i = 0; i < 3; i++)
        {
            ProductionSlot slot = _listProductionSlot[i];

            if (_supplierInstanceData.dictProductionData.ContainsKey(slot.productionIndex))
            {
                ProductionData data = _supplierInstanceData.dictProductionData[slot.productionIndex];
                slot.productionData = data;
            }
            else
            {
                slot.productionData = null;

                // With _supplierInstanceData.slot equal to 2, empty slots at positions 0 and 1 are
                // shown unlocked and position 2 is shown locked.
                if (i < _supplierInstanceData.slot)
                    slot.isLocked = false;
                else
                    slot.isLocked = true;
            }
        }

        // Restarts the countdown on every slot that still has time left, so refreshed data keeps
        // ticking.
        StartProductionSlotCountDown();
    }

    IEnumerator UpdateContent()
    {
        // Orders are listed from the lowest unlock level upward.
        IOrderedEnumerable<SupplierData> _listSupplierData = Singleton<GameDataManager>.Instance.GetSupplierListByType(_currentType).OrderBy(data => { return data.unlockLv; });

        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so waiting one frame lets the old
        // items leave the content before the new ones are added.
        yield return 0;

        foreach (var item in _listSupplierData)
        {
            SupplierItem supplierItem = Instantiate(supplierItemGO).GetComponent<SupplierItem>();
            supplierItem.supplierData = item;
            supplierItem.transform.SetParent(content, false);
            supplierItem.transform.localScale = Vector3.one;
            supplierItem.callback = OnOrderButtonClick;
        }
        // Waits another frame after spawning the items before the slots are filled from the
        // supplier data.
        yield return 0;

        UpdateProductionContent();
    }

    /// <summary>
    /// Lights the two images of the selected tab and darkens the two images of each other tab; a
    /// type outside the three material types leaves every image as it was.
    /// </summary>
    private void UpdateTypeImages()
    {
        switch (_currentType)
        {
            case ItemData.ItemType.kMaterialMeat:
                foreach (var i in listTypeMeatImages)
                {
                    i.sprite = spriteLightOn;
                }
                foreach (var i in listTypeNonMeatImages)
                {
                    i.sprite = spriteLightOff;
                }
                foreach (var i in listTypeOtherImages)
                {
                    i.sprite = spriteLightOff;
                }
                break;
            case ItemData.ItemType.kMaterialNonMeat:
                foreach (var i in listTypeMeatImages)
                {
                    i.sprite = spriteLightOff;
                }
                foreach (var i in listTypeNonMeatImages)
                {
                    i.sprite = spriteLightOn;
                }
                foreach (var i in listTypeOtherImages)
                {
                    i.sprite = spriteLightOff;
                }
                break;
            case ItemData.ItemType.kMaterialOther:
                foreach (var i in listTypeMeatImages)
                {
                    i.sprite = spriteLightOff;
                }
                foreach (var i in listTypeNonMeatImages)
                {
                    i.sprite = spriteLightOff;
                }
                foreach (var i in listTypeOtherImages)
                {
                    i.sprite = spriteLightOn;
                }
                break;
        }
    }

    public void OnOrderButtonClick(SupplierItem supplierItem)
    {
        RestaurantAudio.Instance.PlayDefualtButtonClickSound();

        // At tutorial step 2, sub-step 4, the order is placed and paid for locally with no server
        // call and no balance or free-slot check, then the tutorial moves on.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2 && Singleton<TutorialManager>.Instance.CurrentStep() == 4)
        {
            AddProductToSlot(supplierItem.supplierData, supplierItem.duration);
            userData.coin -= supplierItem.supplierData.price;
            SimpleBroadcastEvent.UserDataUpdated(userData);
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
        else if (userData.coin >= supplierItem.supplierData.price)
        {
            // An order is placed only while fewer productions exist than unlocked slots; for
            // example, with 2 slots both busy, the click does nothing and shows no message.
            if (_supplierInstanceData.dictProductionData.Count < _supplierInstanceData.slot)
            {
                Dictionary<string, string> _formData = new Dictionary<string, string>();
                _formData.Add("supplier_id", supplierItem.supplierData.id.ToString());
                // The request goes out first and local state changes right away: the product fills
                // the first empty slot and the coins are taken before the server answers. The
                // callback then overwrites this with the server's slot array.
                Singleton<RestaurantRequest>.Instance.CallAPI(API_SUPPLIER_PRODUCE, _formData, this, false, true, false);

                AddProductToSlot(supplierItem.supplierData, supplierItem.duration);
                userData.coin -= supplierItem.supplierData.price;
                SimpleBroadcastEvent.UserDataUpdated(userData);
            }
        }
        else
        {
            PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;

            popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
            popup.message = string.Empty;
            popup.redirectTextChinese = "前往儲值";
            popup.redirectTextEnglish = "Get more";
            popup.redirectPage = "payment_coin";
            popup.popupResultButton = OnPopupButtonClick;
        }
    }

    public void OnCollectButtonClick(ProductionSlot slot)
    {
        RestaurantAudio.Instance.PlayDefualtButtonClickSound();

        if (_supplierInstanceData.dictProductionData.Count > 0)
        {
            // Fridge capacity check: with 45 items stored, a production of 10 and a fridge size of
            // 50, 55 exceeds 50, so the full-fridge popup opens instead of collecting.
            if (Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge) + slot.productionData.amount <= Singleton<GameDataManager>.Instance.userData.fridgeInfo.size)
            {
                Dictionary<string, string> _formData = new Dictionary<string, string>();
                _formData["supplier_index"] = supplierIndex.ToString();
                _formData["production_index"] = slot.productionIndex.ToString();
                Singleton<RestaurantRequest>.Instance.CallAPI(API_SUPPLIER_COLLECT, _formData, this, false, true, false);

                // Local collection happens right after the request is sent; when the server
                // confirms, the callback dequeues one entry from this supplier's
                // waitingRemoveQueue and redraws.
                _supplierInstanceData.CollectProduct(slot.productionIndex);
                UpdateProductionContent();
                SimpleBroadcastEvent.SupplierInstanceUpdate();
                SimpleBroadcastEvent.UserDataUpdated(userData);
            }
            else
            {
                PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;

                popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
                popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
                popup.redirectTextChinese = "前往擴充";
                popup.redirectTextEnglish = "Increase storage";
                popup.redirectPage = "fridge";
                popup.popupResultButton = OnPopupButtonClick;
            }
        }
    }

    public void OnInstantCompleteClick(ProductionSlot productionSlot)
    {
        RestaurantAudio.Instance.PlayDefualtButtonClickSound();

        // The price is one real coin for every started 300 units of remaining time: 601 gives
        // ceil(2.003) = 3, and 0 or less is raised to the minimum of 1.
        int price = Mathf.CeilToInt((float)productionSlot.remainTime / 300f);
        if (price <= 0)
            price = 1;

        PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;

        popup.title = Localization.Get("lblSpeedup");
        popup.message = string.Empty;
        popup.price = price;
        popup.priceType = CurrencyData.Type.kRealCoin;
        popup.popupResultButton = OnPopupButtonClick;

        // Remembers which slot to speed up, because the confirmation arrives later through
        // OnPopupButtonClick, which only receives the popup and the button.
        _tempProductionIndex = productionSlot.productionIndex;

        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2 && Singleton<TutorialManager>.Instance.CurrentStep() == 5)
        {
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
    }

    public void OnUnlockButtonClick()
    {
        RestaurantAudio.Instance.PlayDefualtButtonClickSound();

        // -1 tells the shared confirmation handler that this popup is for unlocking a slot, not
        // speeding one up.
        _tempProductionIndex = -1;

        PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
        popup.title = Localization.Get("lblUnlockSlot");
        popup.message = string.Empty;
        popup.price = Singleton<GameDataManager>.Instance.supplierSlotUnlockCost;
        popup.priceType = CurrencyData.Type.kRealCoin;
        popup.popupResultButton = OnPopupButtonClick;
    }

    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        // One handler serves every popup this page opens, telling them apart by exact runtime
        // type: yes/no confirmations for unlocking or speeding up, and redirect popups for missing
        // currency or a full fridge.
        if (popup.GetType() == typeof(PopupYesNo))
        {
            PopupYesNo _popup = popup as PopupYesNo;
            if (button.name == "ButtonConfirm")
            {
                // At tutorial step 2, sub-step 6, the price is taken locally, the tutorial
                // advances and the page closes, without a server call.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 2 && Singleton<TutorialManager>.Instance.CurrentStep() == 6)
                {
                    userData.realCoin -= _popup.price;
                    SimpleBroadcastEvent.UserDataUpdated(userData);
                    Singleton<TutorialManager>.Instance.TutorialNext();
                    ClosePage(PageTransitionAniType.PlayTogether);
                }
                else if (userData.realCoin >= _popup.price)
                {
                    // -1 means an unlock confirmation, which sends only the supplier number; any
                    // other value is a production slot to speed up.
                    if (_tempProductionIndex == -1)
                    {
                        Dictionary<string, string> _formData = new Dictionary<string, string>();
                        _formData.Add("index", supplierIndex.ToString());
                        Singleton<RestaurantRequest>.Instance.CallAPI(API_SUPPLIER_UNLOCK_SLOT, _formData, this, true, true, true);
                    }
                    else
                    {
                        Dictionary<string, string> _formData = new Dictionary<string, string>();
                        _formData.Add("supplier_index", supplierIndex.ToString());
                        _formData.Add("production_index", _tempProductionIndex.ToString());
                        _formData.Add("real_coin", _popup.price.ToString());
                        Singleton<RestaurantRequest>.Instance.CallAPI(API_SUPPLIER_INSTANT_COMPLETE, _formData, this, true, true, true);
                        // Cleared once the speed-up request is sent, so a later confirmation
                        // cannot reuse this slot's index.
                        _tempProductionIndex = -1;
                    }
                }
                else
                {
                    PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;

                    popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                    popupRedirect.message = string.Empty;
                    popupRedirect.redirectTextChinese = "前往儲值";
                    popupRedirect.redirectTextEnglish = "Get more";
                    popupRedirect.redirectPage = "payment_gem";
                    popupRedirect.popupResultButton = OnPopupButtonClick;
                }
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect _popup = popup as PopupRedirect;
            if (button.name == "ButtonRedirect")
            {
                // payment_gem and payment_coin both contain payment, so they open the payment
                // popup and the tab is chosen by gem; fridge is only reached when payment is
                // absent.
                if (_popup.redirectPage.Contains("payment"))
                {
                    PopupPayment popupPayment = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                    popupPayment.popuptab = _popup.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
                }
                else if (_popup.redirectPage.Contains("fridge"))
                {
                    FridgePage fridgePage = OpenPage(PageManager.pageResourcesPath + "FridgePage", PageTransitionAniType.PlayTogether, false) as FridgePage;
                    fridgePage.type = FridgePage.ToggleType.kMeat;
                }
            }
        }
    }

    /// <summary>
    /// Fills only the first slot whose status is Empty. If no slot is empty, nothing is added, but
    /// the countdowns are still restarted.
    /// </summary>
    private void AddProductToSlot(SupplierData supplierData, int duration)
    {
        foreach (var productionSlot in _listProductionSlot)
        {
            if (productionSlot.status == ProductionSlot.Status.Empty)
            {
                // The end time is the server time plus duration, so the countdown follows server
                // time, not the device clock.
                ProductionData productionData = new ProductionData(supplierData.produceItemId, duration, Singleton<GameDataManager>.Instance.serverTime + duration, supplierData.produceAmount, productionSlot.productionIndex);
                productionData.supplierIndex = _supplierInstanceData.index;
                productionSlot.productionData = productionData;

                // The dictionary entry is added only when the key is free, which keeps Add from
                // throwing on a duplicate productionIndex.
                if (!_supplierInstanceData.dictProductionData.ContainsKey(productionSlot.productionIndex))
                {
                    _supplierInstanceData.dictProductionData.Add(productionSlot.productionIndex, productionData);
                }
                break;
            }
        }

        StartProductionSlotCountDown();
    }

    /// <summary>
    /// Only slots with remaining time above zero are started, so slots that are finished or empty
    /// are left alone.
    /// </summary>
    private void StartProductionSlotCountDown()
    {
        foreach (var slot in _listProductionSlot)
        {
            if (slot.remainTime > 0)
            {
                slot.StartCount();
            }
        }
    }

    #region IRequestCallBack
    /// <summary>
    /// Dispatches on the request's url. An error_code of 0 means success: the supplier and item
    /// arrays the server returns are merged into userData, and the slots are redrawn. Failures are
    /// logged, apart from unlock, which ignores them.
    /// </summary>
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {
            case API_SUPPLIER_PRODUCE:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        // The slots are redrawn even when the response has no supplier array, in
                        // which case the local optimistic state stays.
                        if (jsonNode["data"]["supplier_slot_arr"] != null)
                        {
                            userData.UpdateSupplierInstance(jsonNode["data"]["supplier_slot_arr"]);
                        }

                        UpdateProductionContent();
                    }
                    else
                    {
                        Debug.Log(string.Format("{0} : {1}", API_SUPPLIER_PRODUCE, request.apiErrorCode));
                    }
                    break;
                }
            case API_SUPPLIER_COLLECT:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        if (jsonNode["data"]["supplier_slot_arr"] != null)
                        {
                            userData.UpdateSupplierInstance(jsonNode["data"]["supplier_slot_arr"]);

                            // The supplier number is read back from the original request
                            // parameters, because the response may be for a tab the user has since
                            // left.
                            if (request.parameters.ContainsKey("supplier_index"))
                            {
                                SupplierInstanceData data = userData.GetSupplierInstanceDataByIndex(int.Parse(request.parameters["supplier_index"]));
                                if (data != null)
                                {
                                    if (data.waitingRemoveQueue.Count > 0)
                                    {
                                        data.waitingRemoveQueue.Dequeue();
                                    }
                                }
                            }

                            UpdateProductionContent();
                        }

                        // Fridge items are merged separately, whether or not a supplier array came
                        // back.
                        if (jsonNode["data"]["item_instance_arr"] != null)
                        {
                            Singleton<GameDataManager>.Instance.userData.UpdateItemInstance(jsonNode["data"]["item_instance_arr"]);
                        }
                    }
                    else
                    {
                        Debug.Log(string.Format("{0} : {1}", API_SUPPLIER_COLLECT, request.apiErrorCode));
                    }
                    break;
                }
            case API_SUPPLIER_UNLOCK_SLOT:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        UpdateProductionContent();
                    }
                    break;
                }
            case API_SUPPLIER_INSTANT_COMPLETE:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        UpdateProductionContent();
                    }
                    else
                    {
                        Debug.Log(string.Format("{0} : {1}", API_SUPPLIER_INSTANT_COMPLETE, request.apiErrorCode));
                    }
                    break;
                }
            default:
                break;
        }

        // Continue is returned for every url and every result, handled or not.
        return RequestCallbackResult.Continue;
    }
    #endregion
}
