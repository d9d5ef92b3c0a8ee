/*
 * Runs a marketplace page where the player manages their own market slots and browses the slots of
 * friends or global players. Through server requests the player can buy, list, unlock and collect
 * from these slots. Awake creates one TransactionItem per slot and subscribes to broadcast and
 * Facebook events. SetContent or a market-list response stores a slot list and owner id, and
 * UpdateTransactionContent maps those slots onto the items by name. Item and popup clicks keep
 * pending state in tempIndex, tempItem and _tempRt, then send a request; ProcessRequestCallback
 * dispatches on the request URL to redraw or open follow-up popups. Facebook binding and friend
 * invites run as a chain: login event, token-check request, then app-request callback, steered by
 * _inviteFbFriend.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using Facebook.Unity;

/// <summary>
/// Implements IRequestCallBack so that `this` can be passed to CallAPI; every request sent here is
/// answered through ProcessRequestCallback.
/// </summary>
public class TransactionPage : SubPage, IRequestCallBack
{
    public GameObject transactionItemGo;
    public GameObject friendItemGo;
    public Transform transactionContent;
    public Transform userContent;
    public Text textName;
    public GameObject facebookObject;
    public GameObject inviteFdObject;
    /// <summary>
    /// Set when the invite button asks for login or opens the invite dialog, so a token check that
    /// matches this player goes on to open the dialog; FbAppRequestCallback clears it.
    /// </summary>
    private bool _inviteFbFriend = false;
    public Toggle toggleFriend;
    public Toggle toggleGlobal;

    /// <summary>
    /// One item per market slot, created once in Awake. Each item's GameObject name holds its
    /// 1-based slot index as text, which is parsed back to match MarketSlotData.index.
    /// </summary>
    private List<TransactionItem> _listTItem = new List<TransactionItem>();

    /// <summary>
    /// Slots currently drawn: either a list passed to SetContent or a fresh list built from a
    /// market-list or buy response.
    /// </summary>
    private List<MarketSlotData> _listMarketSlot;
    /// <summary>
    /// Index of the empty own slot that was clicked, kept until the set-item popup confirms.
    /// </summary>
    private int tempIndex;
    private UserData myUserData;
    /// <summary>
    /// Slot the player is about to buy from another owner; null means a confirmed PopupYesNo is the
    /// slot-unlock prompt instead.
    /// </summary>
    private TransactionItem tempItem;

    /// <summary>
    /// Owner whose slots are shown. It starts at -1, so unless the player's id is -1, the first My
    /// Store click loads the player's own slots.
    /// </summary>
    private int _userId = -1;

    /// <summary>
    /// Write-only tab selector: 1 shows friends, 2 shows global players. Only a change starts a
    /// rebuild, so clicking the current tab again does nothing.
    /// </summary>
    public int friendsTag
    {
        set
        {
            if (_friendsTag != value){
                _friendsTag = value;
                StartCoroutine (UpdateUserContent ());
            }
        }
    }
    /// <summary>
    /// Starts at 0, so the first assignment of 1 or 2 always rebuilds the user list.
    /// </summary>
    private int _friendsTag;

    protected override void Awake()
    {
        base.Awake();
        // myUserData is captured once here; later methods read its id, coins and slot list from
        // this reference.
        if (Singleton<GameDataManager>.Instance.userData!=null) {
            myUserData = Singleton<GameDataManager>.Instance.userData;
        }
        if (_listTItem.Count<=0) {
            // With maxMarketSlot 6, the items are named "1" through "6", matching server slot
            // indexes.
            for (int i = 1; i <= Singleton<GameDataManager>.Instance.maxMarketSlot; i++) {
                TransactionItem tItem = (Instantiate(transactionItemGo) as GameObject).GetComponent<TransactionItem>();
                tItem.callback = OnTransactionItemClick;
                // worldPositionStays false lets the item take the layout's local placement instead
                // of keeping its prefab world position.
                tItem.transform.SetParent(transactionContent,false);
                tItem.name = i.ToString();
                _listTItem.Add(tItem);
            }
        }

        // Each subscription is removed in OnDestroy so these shared events don't call into a
        // destroyed page.
        SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;

        FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
        FacebookControllerEvent.onLogout += FacebookLogout;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;

        FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
        FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
        FacebookControllerEvent.onLogout -= FacebookLogout;

        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);
        // Dispatches on the button's GameObject name. Each Facebook path steps through init, then
        // login, then the real action, so one click advances a single step when Facebook isn't
        // ready.
        switch (button.name)
        {
            case "ButtonMyStore":
                // Skips the reload when the player's own store is already shown.
                if (_userId!=myUserData.id) {
                    SetContent(myUserData.listMarketSlot, myUserData.id);
                }
                break;
            case "ButtonInviteFriend":
                // Here the click only initializes Facebook and _inviteFbFriend stays unset, so the
                // invite needs another click.
                if (!Singleton<FacebookController>.Instance.IsInitialized) {
                    Singleton<FacebookController>.Instance.Init();
                } else if (!Singleton<FacebookController>.Instance.IsLoggedIn) {
                    // The flag lets the path from FacebookLoginSuccess through the token check
                    // open the invite dialog once login finishes.
                    _inviteFbFriend = true;
                    Singleton<FacebookController>.Instance.LogInWithReadPermissions();
                } else {
                    _inviteFbFriend = true;
                    // Opens the Facebook request dialog with no recipient filters;
                    // FbAppRequestCallback reports the chosen recipients to the server.
                    FB.AppRequest("Invite Message",
                        null,
                        null,
                        null,
                        null,
                        string.Empty,
                        string.Empty,
                        FbAppRequestCallback);
                }
                break;
            case "FacebookBtn":
                if (!Singleton<FacebookController>.Instance.IsInitialized)
                {
                    Singleton<FacebookController>.Instance.Init();
                }
                else if (!Singleton<FacebookController>.Instance.IsLoggedIn)
                {
                    Singleton<FacebookController>.Instance.LogInWithReadPermissions();
                }
                else
                {
                    // Asks the server which game account this Facebook user id is bound to; the
                    // token-check case in ProcessRequestCallback handles the answer.
                    AccessToken aToken = AccessToken.CurrentAccessToken;
                    Dictionary<string, string> paramDict = new Dictionary<string, string>();
                    paramDict.Add("game_user_token", aToken.UserId);
                    Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/check-game-user-token", paramDict, this);
                }
                break;
            case "ButtonFriends":
                // Goes through the setter, which rebuilds the user list only on change.
                friendsTag = 1;
                break;
            case "ButtonGlobal":
                friendsTag = 2;
                break;            
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rebuilds the users under userContent for the current tab. It shows the Facebook bind object
    /// when the player has no fbId, and the invite object otherwise.
    /// </summary>
    private IEnumerator UpdateUserContent() {

        bool bindFb = !String.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId);
        facebookObject.SetActive(!bindFb);
        inviteFdObject.SetActive(bindFb);

        // Destroy is deferred to the end of the frame, so the yield below lets the old children go
        // before new ones are added.
        foreach (Transform child in userContent) {
            Destroy(child.gameObject);
        }
        yield return 0;

        if (_friendsTag == 1) {

            // Brings the toggle in line with the tab when the tab was changed from code rather
            // than by the toggle itself.
            if (!toggleFriend.isOn) {
                toggleFriend.isOn = true;
            }
 
            // The first entry gets no friendData here, so a click on it falls back to
            // defaultFriendData in OnFriendButtonClick, unless SetDefaultFriendContent sets
            // friendData itself.
            FriendItem defaultItem = (Instantiate(friendItemGo) as GameObject).GetComponent<FriendItem>();
            defaultItem.SetDefaultFriendContent ();
            defaultItem.callback = OnFriendButtonClick;
            defaultItem.transform.SetParent (userContent);

            // Only friends with kFriend, kAccept or kAcceptMail status are listed; friends with
            // any other status are left out.
            List<FriendData> listFriend = Singleton<GameDataManager>.Instance.userData.listFriend.FindAll(delegate(FriendData f)
            {
                return f.status == FriendData.FriendStatus.kFriend || f.status == FriendData.FriendStatus.kAccept || f.status == FriendData.FriendStatus.kAcceptMail;
            });
            foreach (FriendData friend in listFriend){
                FriendItem fItem = (Instantiate(friendItemGo) as GameObject).GetComponent<FriendItem>();
                fItem.friendData = friend;
                fItem.callback = OnFriendButtonClick;
                fItem.transform.SetParent(userContent,false);
            }
        } else if (_friendsTag==2){

            if (!toggleGlobal.isOn) {
                toggleGlobal.isOn = true;
            }

            // The global tab lists listGlobal as it stands, with no default entry.
            foreach (FriendData friend in Singleton<GameDataManager>.Instance.userData.listGlobal){
                FriendItem fItem = (Instantiate(friendItemGo) as GameObject).GetComponent<FriendItem>();
                fItem.friendData = friend;
                fItem.callback = OnFriendButtonClick;
                fItem.transform.SetParent(userContent,false);
            }
        }
        yield return 0;
    }

    /// <summary>
    /// Applies _listMarketSlot to the slot items. For the player's own store every item is shown,
    /// with null marketSlotData where no slot matches; OnTransactionItemClick treats that as a slot
    /// to unlock. For another owner, items without a matching slot are hidden.
    /// </summary>
    private IEnumerator UpdateTransactionContent() {

        if (myUserData.id==_userId) {
            foreach (TransactionItem tItem in _listTItem){
                // Matches slots by the parsed item name: item "3" takes the slot whose index is 3.
                MarketSlotData data = _listMarketSlot.Find(delegate(MarketSlotData ms){
                    return int.Parse(tItem.name)==ms.index ;
                });
                tItem.marketSlotData = data;
                tItem.gameObject.SetActive(true);
            }
            textName.text = Singleton<GameDataManager>.Instance.userData.name;

        } else {
           
            // Looks each item up by name rather than list position, so i = 2 always handles the
            // item named "2".
            for (int i = 1; i <= Singleton<GameDataManager>.Instance.maxMarketSlot; i++) {
                TransactionItem tItem = _listTItem.Find(delegate(TransactionItem t){
                    return t.name == i.ToString();
                });
                MarketSlotData data = _listMarketSlot.Find(delegate(MarketSlotData ms){
                    return int.Parse(tItem.name)==ms.index ;
                });
                if (data!=null) {
                    tItem.marketSlotData = data;
                    tItem.gameObject.SetActive(true);
                } else {
                    tItem.gameObject.SetActive(false);                    
                }            
            }
            
            // The name comes from tempUserData only when it describes the same owner; otherwise
            // the text already set, e.g. by OnFriendButtonClick, stays.
            if (Singleton<GameDataManager>.Instance.tempUserData!=null && Singleton<GameDataManager>.Instance.tempUserData.id==_userId) {
                textName.text = Singleton<GameDataManager>.Instance.tempUserData.name;
            }   
        }
        yield return 0;
    }

    public void SetContent (List<MarketSlotData> listMarketSlot,int userId) {
        // Both the list and the owner are stored before the refresh, so UpdateTransactionContent
        // takes the own-or-other branch for the new owner.
        _listMarketSlot = listMarketSlot;
        _userId = userId;
        StartCoroutine (UpdateTransactionContent());
    }

    /// <summary>
    /// Routes a slot click by owner and slot state. An own empty slot opens set-item, an own
    /// sold-out slot collects money, and an own slot without data offers unlock or a top-up.
    /// Another owner's on-sale slot opens a buy confirmation; other states do nothing.
    /// </summary>
    public void OnTransactionItemClick(TransactionItem tItem, Button button){
        PageBtnClick(button);
        if (myUserData.id==_userId) {
            if (tItem.marketSlotData!=null) {
                if (tItem.marketSlotData.status == MarketSlotData.SlotStatus.kEmpty) {
                    tempIndex=tItem.marketSlotData.index;
                    PopupTransactionSetItem popup = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupTransactionSetItem",0.3f) as PopupTransactionSetItem;
                    popup.popupResultButton = OnPopupButtonClick;
                } else if (tItem.marketSlotData.status == MarketSlotData.SlotStatus.kSoldOut) {
                    // Remembers the clicked slot so OnRequestCompleteSetup can start the coin
                    // fly-in from its position.
                    _tempRt = tItem.GetComponent<RectTransform>();
                    Dictionary<string, string> paramDict = new Dictionary<string, string>();
                    paramDict.Add("index",tItem.marketSlotData.index.ToString());
                    Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/market/collect-money", paramDict, this);
                }
            }else if (myUserData.realCoin >= Singleton<GameDataManager>.Instance.marketSlotUnlockCost) {
                tempItem = null;
                PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupYesNo",0.3f) as PopupYesNo;
                popup.title = Localization.Get("lblUnlockSlot");
                popup.message = string.Empty;
                popup.price = Singleton<GameDataManager>.Instance.marketSlotUnlockCost;
                popup.priceType = CurrencyData.Type.kRealCoin;
                popup.popupResultButton = OnPopupButtonClick;
            } else {
                // realCoin is short, so this opens a redirect whose "payment_gem" target later
                // opens the payment popup on its gem tab.
                PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupRedirect",0.3f) as PopupRedirect;
                popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
                popup.message = string.Empty;
                popup.redirectTextChinese = "前往儲值";
                popup.redirectTextEnglish = "Get more";
                popup.redirectPage = "payment_gem";
                popup.popupResultButton = OnPopupButtonClick;
            }
        } else if (tItem.marketSlotData.status == MarketSlotData.SlotStatus.kOnSale) {
            ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(tItem.marketSlotData.itemId);
            PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupYesNo",0.3f) as PopupYesNo;
            popup.title = Localization.Get("lblBuyConfirm");
            // The message joins the item name and amount with "X", so an amount of 5 gives the
            // name followed by "X5".
            popup.message = itemData.name+"X"+tItem.marketSlotData.amount;
            popup.price = tItem.marketSlotData.price;
            popup.priceType = CurrencyData.Type.kCoin;
            popup.popupResultButton = OnPopupButtonClick;
            // Held until the player confirms, when OnPopupButtonClick checks coin and storage
            // before buying.
            tempItem = tItem;
        }
    }

    public void OnPopupButtonClick(PopupPage popupPage,Button button){
        // One handler serves every popup this page opens, told apart by exact runtime type and
        // button name. State stored before opening, such as tempIndex, tempItem and _userId,
        // supplies the request parameters.
        if (popupPage.GetType()==typeof(PopupTransactionSetItem)) {
            if (button.name == "ButtonSetItem") {
                PopupTransactionSetItem p = popupPage as PopupTransactionSetItem;
                ItemInstanceData itemInstance = p.itemInstance;
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                // tempIndex comes from the empty-slot click; the popup's totalPrice is sent as the
                // price.
                paramDict.Add("index",tempIndex.ToString());
                paramDict.Add("item_id",itemInstance.id.ToString());
                paramDict.Add("amount",p.amount.ToString());
                paramDict.Add("price",p.totalPrice.ToString());
                Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/market/set-item", paramDict, this);
            }
        } else if (popupPage.GetType()==typeof(PopupYesNo)) {
            
            PopupYesNo popup = popupPage as PopupYesNo;
            if (button.name == "ButtonConfirm") {

                // A non-null tempItem means this confirm is a purchase; null means it is the
                // slot-unlock prompt.
                if (tempItem!=null) {
                    if (myUserData.coin>=tempItem.marketSlotData.price) {
                        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(tempItem.marketSlotData.itemId);
                        // Storage is checked before buying: with room for 20, holding 18 and
                        // buying 3, 21 exceeds 20, so the storage-full redirect opens instead.
                        if (myUserData.GetItemInstanceTotalCount(itemData.storageType)+tempItem.marketSlotData.amount <= myUserData.GetMaxSizeForStorageType(itemData.storageType)) {
                            Dictionary<string, string> paramDict = new Dictionary<string, string>();
                            paramDict.Add("shop_owner_id",_userId.ToString());
                            paramDict.Add("index",tempItem.marketSlotData.index.ToString());
                            Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/market/buy-item", paramDict, this);
                        } else {
                            PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupRedirect",0.3f) as PopupRedirect;
                            popupRedirect.redirectTextChinese = "前往擴充";
                            popupRedirect.redirectTextEnglish = "Increase storage";
                            popupRedirect.popupResultButton = OnPopupButtonClick;
                            // Fridge items point the redirect at the fridge page; every other
                            // storage type points at the inventory page.
                            if (itemData.storageType == ItemData.StorageType.kFridge) {
                                popupRedirect.title = string.Format(Localization.Get("lblFullTitle"),Localization.Get("lblFridge"));
                                popupRedirect.message = string.Format(Localization.Get("lblFullMsg"),Localization.Get("lblFridge"));
                                popupRedirect.redirectPage = "fridge";
                            } else {
                                popupRedirect.title = string.Format(Localization.Get("lblFullTitle"),Localization.Get("lblInventory"));
                                popupRedirect.message = string.Format(Localization.Get("lblFullMsg"),Localization.Get("lblInventory"));
                                popupRedirect.redirectPage = "inventory";
                            }
                        }
                    } else {
                            PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupRedirect",0.3f) as PopupRedirect;
                        popupRedirect.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
                        popupRedirect.message = string.Empty;
                        popupRedirect.redirectTextChinese = "前往儲值";
                        popupRedirect.redirectTextEnglish = "Get more";
                        popupRedirect.redirectPage = "payment_coin";
                        popupRedirect.popupResultButton = OnPopupButtonClick;
                    }
                    // Cleared after every outcome so a later PopupYesNo isn't taken for this
                    // purchase.
                    tempItem=null;
                } else {
                    Dictionary<string, string> paramDict = new Dictionary<string, string>();
                    // The unlock request sends no parameters; the balance was checked before the
                    // prompt opened.
                    Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/market/unlock-slot", paramDict, this);
                }
            }
        } else if (popupPage.GetType()==typeof(PopupRedirect)) {
            PopupRedirect popup = popupPage as PopupRedirect;
            if (button.name == "ButtonRedirect") {
                // redirectPage is matched by substring. Both payment targets open the payment
                // popup, and "gem" in the name picks its tab.
                if (popup.redirectPage.Contains("payment")) {
                    PopupPayment popupWin = PageManager.OpenPopup(PageManager.popupResourcesPath+"PopupPayment",0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                    popupWin.popuptab = popup.redirectPage.Contains("gem")? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
                } else if (popup.redirectPage.Contains("inventory")) {
                    // Opens the inventory page with its meat toggle selected; the fridge branch
                    // below does the same for the fridge page.
                    InventoryPage inventoryPage = OpenPage(PageManager.pageResourcesPath+"InventoryPage",PageTransitionAniType.PlayTogether, false) as InventoryPage;
                    inventoryPage.type = InventoryPage.ToggleType.kMeat;
                } else if (popup.redirectPage.Contains("fridge")) {
                    FridgePage fridgePage = OpenPage(PageManager.pageResourcesPath+"FridgePage",PageTransitionAniType.PlayTogether, false) as FridgePage;
                    fridgePage.type = FridgePage.ToggleType.kMeat;
                }
            }
        } else if (popupPage.GetType()==typeof(ConfirmMessagePopupPage)) {
            // This popup comes from a buy answered with error -4. Any button on it reloads this
            // owner's slots so the sold slot shows its new state.
            if (popupPage.name=="already_sold") {
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                paramDict.Add("shop_owner_id",_userId.ToString());
                Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/market/list", paramDict, this);
            }
        }
    }

    public void OnFriendButtonClick(FriendItem friendItem,Button button) {
        // Switches the shown store to the clicked user, or to defaultFriendData for the entry
        // without data. _userId and the name change at once, and the market-list response rebuilds
        // the items later.
        PageBtnClick(button);
        if (friendItem.friendData!=null) {
            _userId = friendItem.friendData.id;
            textName.text = friendItem.friendData.name;
        } else {
            _userId = Singleton<GameDataManager>.Instance.defaultFriendData.id;
            textName.text = Singleton<GameDataManager>.Instance.defaultFriendData.name;
        }
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        paramDict.Add("shop_owner_id",_userId.ToString());
        Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/market/list", paramDict, this);
    }

    /// <summary>
    /// Screen position for the collect-money coin fly-in, set by a sold-out slot click.
    /// </summary>
    private RectTransform _tempRt;

    /// <summary>
    /// Runs through the broadcast event after a request completes. For collect-money it sets where
    /// the coin animation starts and plays a sound.
    /// </summary>
    public void OnRequestCompleteSetup(string url) {
        if (url == "https://game-api.example/api/market/collect-money") {
            MainScene mainScene = mainPage as MainScene;
            // Over a friend's restaurant (FriendMainScene) no coin counter takes the fly-in.
            if (mainScene != null) {
                mainScene.startCoinPos = _tempRt.position;
            }
            RestaurantAudio.Instance.PlaySound("sound_21",1);
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        // Dispatches server responses by request URL, with error_code 0 meaning success. Own-store
        // actions redraw from myUserData.listMarketSlot. The method returns Continue in every
        // case.
        switch (request.url)
        {
            case "https://game-api.example/api/market/unlock-slot":
            case "https://game-api.example/api/market/collect-money":
            case "https://game-api.example/api/market/set-item":
                if (jsonNode["error_code"].AsInt == 0) {
                    SetContent(myUserData.listMarketSlot, myUserData.id);
                }
                break;
            case "https://game-api.example/api/market/list":
                if (jsonNode["error_code"].AsInt == 0) {
                    if (jsonNode["data"]!=null) {
                        // Assigns a new list rather than editing the old one, so a list passed in
                        // by SetContent, such as myUserData.listMarketSlot, is left as it was.
                        _listMarketSlot = new List<MarketSlotData>();                    
                        foreach (SimpleJSON.JSONNode data in jsonNode["data"].AsArray) {
                            _listMarketSlot.Add(new MarketSlotData(data));
                        }
                        StartCoroutine(UpdateTransactionContent());
                    }
                }
                break;

            case "https://game-api.example/api/market/buy-item":
                if (jsonNode["error_code"].AsInt == 0) {
                    // A buy response carries the owner's updated slots under data.market_slot_arr
                    // rather than directly under data.
                    if (jsonNode["data"]["market_slot_arr"]!=null) {
                        _listMarketSlot = new List<MarketSlotData>();                    
                        foreach (SimpleJSON.JSONNode data in jsonNode["data"]["market_slot_arr"].AsArray) {
                            _listMarketSlot.Add(new MarketSlotData(data));
                        }
                        StartCoroutine(UpdateTransactionContent());
                    }
                } else if (jsonNode["error_code"].AsInt == -4){
                    ConfirmMessagePopupPage popup = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError,0.3f) as ConfirmMessagePopupPage;
                    popup.title = Localization.Get("lblMarketAlreadySold");
                    popup.message = string.Empty;
                    popup.name = "already_sold";
                    popup.popupResultButton = OnPopupButtonClick;
                }
                break;
            case "https://game-api.example/api/user/check-game-user-token":
                // result is the game account bound to this Facebook id. A negative value means
                // none, so the token is bound to this player. Another account's id logs out of
                // Facebook. The player's own id continues a pending invite.
                if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"]!=null && jsonNode["data"]["result"] != null){
                    int userId = jsonNode["data"]["result"].AsInt;
                    if (userId<0) {
                        Dictionary<string, string> paramDict = new Dictionary<string, string>();
                        paramDict.Add("game_user_token", AccessToken.CurrentAccessToken.UserId);
                        paramDict.Add("game_user_access_token", AccessToken.CurrentAccessToken.TokenString);
                        Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/update-game-user-token", paramDict, this);
                    } else if (userId != Singleton<GameDataManager>.Instance.userData.id) {
                        ConfirmMessagePopupPage popup2 = PageManager.OpenPopup(Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError,0.3f) as ConfirmMessagePopupPage;
                        popup2.title = "綁定錯誤";
                        popup2.message = "此Facebook帳號已綁定其他遊戲帳號\n請更換其他Facebook帳號後再次嘗試。";
                        if(Singleton<FacebookController>.Instance.IsLoggedIn)
                        {
                            Singleton<FacebookController>.Instance.Logout();
                        }
                    } else if (_inviteFbFriend) {
                        _inviteFbFriend = true;
                        FB.AppRequest("Invite Message",
                                null,
                                null,
                                null,
                                null,
                                string.Empty,
                                string.Empty,
                                FbAppRequestCallback);
                    }
                } else{
                    // A failed or empty check logs out of Facebook, so the player is not left
                    // signed in to an unchecked account.
                    if(Singleton<FacebookController>.Instance.IsLoggedIn)
                    {
                        Singleton<FacebookController>.Instance.Logout();
                    }
                }
                break;
            case "https://game-api.example/api/user/update-game-user-token":
                    // Redraws the slots after the binding request, whatever its error_code.
                    StartCoroutine (UpdateTransactionContent ());
                break;
            case "https://game-api.example/api/user/log-facebook-invite":
                if (jsonNode["error_code"].AsInt == 0){
                    StartCoroutine (UpdateTransactionContent ());
                }
                break;
            default:
                break;
        }
        return RequestCallbackResult.Continue;
    }

    /// <summary>
    /// Every successful login, from either button, runs the same token check; the invite dialog
    /// follows only when _inviteFbFriend was set.
    /// </summary>
    private void FacebookLoginSuccess()
    {
        Debug.Log("FacebookLoginSuccess");
        AccessToken aToken = AccessToken.CurrentAccessToken;
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        paramDict.Add("game_user_token", aToken.UserId);
        Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/check-game-user-token", paramDict, this);
    }

    private void FacebookLoginFailed(string error)
    {
        Debug.Log("FacebookLoginFailed: " + error);
        // Login failure and logout both just redraw the current slots.
        StartCoroutine(UpdateTransactionContent());
    }

    private void FacebookLogout()
    {
        Debug.Log("FacebookLogout");
        StartCoroutine(UpdateTransactionContent());
    }

    /// <summary>
    /// Logs the invite to the server only when the dialog returned a non-empty raw result. The flag
    /// is reset on every outcome, so a later token check doesn't reopen the dialog.
    /// </summary>
    private void FbAppRequestCallback(IAppRequestResult result) {
        if (result.Cancelled) {
            Debug.Log("GetInvitableFriendsList Cancelled");
        } else if (!string.IsNullOrEmpty(result.Error)) {
            Debug.Log("GetInvitableFriendsList Error: " + result.Error);
        } else if (!string.IsNullOrEmpty(result.RawResult)) {
            Debug.Log("GetInvitableFriendsList Success: " + result.RawResult);
            string requestId = result.RequestID;
            string fbIds = string.Empty;

            // Joins recipient ids with commas, so ids 11, 22 and 33 become "11,22,33"; the
            // separator goes before every id but the first, leaving no trailing comma.
            List<string> invitableFriendsList = new List<string>(result.To);
            for (int i = 0; i < invitableFriendsList.Count; i++) {
                if (i > 0) {
                    fbIds += ",";
                }
                fbIds += invitableFriendsList[i];
            }
            Dictionary<string, string> paramDict = new Dictionary<string, string>();
            paramDict.Add("request_id", requestId);
            paramDict.Add("fb_ids", fbIds);
            Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/log-facebook-invite", paramDict, this);
        }
        _inviteFbFriend = false;
    }
}
