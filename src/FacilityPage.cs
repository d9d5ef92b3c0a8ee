/*
 * Shows one facility's recipe list and its production slots, and sends produce, collect, unlock
 * and instant-complete requests to the server. Assigning facilityInstanceData builds one
 * FacilityItem row per recipe and maps the facility's production list onto the first three
 * ProductionSlot components. Ordering either spends materials directly or, when materials are
 * short, opens a paid popup whose confirm button is handled in OnPopupButtonClick; _tempItem
 * carries the pending order between those two calls. Server replies come back through
 * ProcessRequestCallback, which updates facility data and, for unlock and instant-complete,
 * redraws the slots. Slots count down one at a time, since only the first slot with time left is
 * started.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SolneNo.UI_Page;
using SolneNo.Localization;
using SimpleJSON;
using DG.Tweening;

public class FacilityPage : SubPage, IRequestCallBack
{
	/// <summary>
	/// Parent for the recipe rows; Awake finds it by a fixed child path when it is left unset in
	/// the Inspector.
	/// </summary>
	public Transform content;
	/// <summary>
	/// Row prefab, loaded from Resources when not assigned; each recipe gets one instance of it.
	/// </summary>
	public GameObject facilityItemGO;
	/// <summary>
	/// Slots in hierarchy order under ProductionGroup; UpdateProductionContent indexes the first
	/// three, so at least three must exist.
	/// </summary>
	public List<ProductionSlot> _listProductionSlot;

	private FacilityInstanceData _facilityInstanceData;
	/// <summary>
	/// Write-only; each assignment rebuilds both the recipe rows and the slot views, so it must be
	/// set after Awake has resolved content, the prefab and the slot list.
	/// </summary>
	public FacilityInstanceData facilityInstanceData{
		set{
			_facilityInstanceData = value;
			UpdateContent();
			UpdateProductionContent();
		}
	}

	/// <summary>
	/// Recipe row whose order waits on the paid-material popup; while it is null, a confirmed YesNo
	/// popup is treated as a speedup or unlock, chosen by popup name.
	/// </summary>
	private FacilityItem _tempItem;
	
	protected override void Awake ()
	{
		base.Awake ();
		// Each reference falls back to a fixed child path, so renaming these objects in the
		// hierarchy breaks the lookup.
		if(content == null){
			content = transform.Find("ImageBg/ScrollView/Viewport/Content");
		}
		if(facilityItemGO == null){
			facilityItemGO = Resources.Load("Prefabs/Pages/FacilityItem") as GameObject;
		}
		if(_listProductionSlot == null){
			_listProductionSlot = new List<ProductionSlot>();
			ProductionSlot[] productionSlot = transform.Find("ProductionGroup").GetComponentsInChildren<ProductionSlot>();
			for(int i = 0; i < productionSlot.Length; i++){
				_listProductionSlot.Add(productionSlot[i]);
			}
		}
	}

	protected override void Start ()
	{
		base.Start ();
		// Slot indices are 1-based in hierarchy order; the callbacks route slot buttons back to
		// this page, and doneCallback starts the next slot's countdown when one finishes.
		int idx = 1;
		foreach(ProductionSlot slot in _listProductionSlot){
			slot.productionIndex = idx;
			slot.collectCallback = OnCollectButtonClick;
			slot.unlockCallback = OnUnlockButtonClick;
			slot.doneCallback = StartProductionSlotCountDown;
			slot.instantCompleteCallback = OnInstantCompleteClick;
			idx++;
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	private void UpdateContent(){
		// Rows are sorted by unlock level ascending and appended under content; rows already there
		// are not removed here.
		var sortedList = Singleton<GameDataManager>.Instance.GetRecipeListByFacilityId(_facilityInstanceData.facilityId).OrderBy(data => data.unlockLv);
		foreach(var data in sortedList){
			FacilityItem item = Instantiate(facilityItemGO).GetComponent<FacilityItem>();
			item.recipeData = data;
			item.transform.SetParent(content);
			item.callback = OnOrderButtonClick;
		}
	}

	private void UpdateProductionContent(){
		var tempList = _facilityInstanceData.listProductionData;
		// Exactly three slots are filled. Slot i shows the i-th production entry if there is one;
		// otherwise it is empty and unlocked while i is below the facility's slot count. Example:
		// a slot count of 2 with one production gives a filled slot 0, an open slot 1 and a locked
		// slot 2.
		for(int i=0; i<3; i++){
			ProductionSlot slot = _listProductionSlot[i];
			if(tempList.Count > i){
				slot.productionData = tempList[i];
			}
			else{
				slot.productionData = null;
				if(i < _facilityInstanceData.slot){
					slot.isLocked = false;
				}
				else{
					slot.isLocked = true;
				}
			}
			// Every countdown is stopped before the single restart below, so at most one slot is
			// counting afterwards.
			slot.StopCount();
		}
		StartProductionSlotCountDown();
	}

	#region UI_BUTTON

	/// <summary>
	/// Only the back button is handled here; other buttons reach only the base page.
	/// </summary>
	public override void PageBtnClick(UnityEngine.UI.Button button){
		base.PageBtnClick(button);
		switch(button.name){
		case "ButtonBack": ClosePage(PageTransitionAniType.PlayTogether); break;
		}
	}

	/// <summary>
	/// Scrolling hides the item tooltip if it is shown; the main page must be a MainScene for this
	/// cast to work.
	/// </summary>
	public void OnScrollRectChanged(Vector2 pos){
		if((mainPage as MainScene).itemDataTooltip.isShown){
			(mainPage as MainScene).itemDataTooltip.Hide();
		}
	}

	#endregion

	/// <summary>
	/// Puts an order into the first empty slot; if none is empty, nothing is added. Productions run
	/// back to back, so the finish time starts from the latest finish among the slots before it:
	/// with server time 1000, earlier finishes 1060 and 1120 and a duration of 30, the new finish
	/// time is 1150.
	/// </summary>
	private void AddProductToSlot(RecipeData recipeData, int duration, FacilityItem facilityItem){
		double tempFinishTime = Singleton<GameDataManager>.Instance.serverTime;
		foreach(ProductionSlot slot in _listProductionSlot){
			if(slot.status == ProductionSlot.Status.Empty){
				int spriteIndex = 1;
				// One spend animation per requirement flies from the row's requirement image,
				// numbered from 1 in dictionary order, to the slot.
				foreach(KeyValuePair<int, int> kvp in recipeData.dictRequirement){
					int itemId = kvp.Key;
					int amount = kvp.Value;
					ItemInstanceData tempItemInstance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemId);
					Vector3 fromPos = facilityItem.GetRequirementImageByIndex(spriteIndex).transform.position;
					Vector3 toPos = slot.transform.position;
					Sprite sprite = null;
					// The icon comes from the owned instance when the player has the item,
					// otherwise from the static item data.
					if(tempItemInstance != null){
						sprite = tempItemInstance.item.spriteIcon;
					}
					else{
						ItemData tempItemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);
						sprite = tempItemData.spriteIcon;
					}
					(mainPage as MainScene).PlaySpendItemAnimation(sprite, fromPos, toPos, amount, 50, null);
					spriteIndex++;
				}
				ProductionData data = new ProductionData(recipeData.produceItemId, duration, tempFinishTime + duration, recipeData.produceAmount, -1);
				// The id is taken from avabileId on the facility data; the produce reply later
				// passes the server's production data to SetFacilityProduction.
				data.id = _facilityInstanceData.avabileId;
				slot.productionData = data;
				_facilityInstanceData.listProductionData.Add(data);
				break;
			}
			// Reached only for occupied slots, so it tracks the latest finish ahead of the first
			// empty one.
			if(slot.productionData.finishTime > tempFinishTime){
				tempFinishTime = slot.productionData.finishTime;
			}
		}
		StartProductionSlotCountDown();
	}

	/// <summary>
	/// Starts only the first slot with time left and stops; later slots start when a slot's
	/// doneCallback calls this again.
	/// </summary>
	private void StartProductionSlotCountDown(){
		foreach(ProductionSlot slot in _listProductionSlot){
			if(slot.remainTime > 0){
				slot.StartCount();
				break;
			}
		}
	}

	/// <summary>
	/// In tutorial step 3, sub-step 2, the order is placed and materials taken locally with no
	/// server call, then the tutorial advances.
	/// </summary>
	public void OnOrderButtonClick(RecipeData recipeData, FacilityItem facilityItem) {
		RestaurantAudio.Instance.PlayDefualtButtonClickSound();
        if (Singleton<TutorialManager>.Instance.IsTutorial()){
            if (Singleton<TutorialManager>.Instance.tutorialStep == 3 && Singleton<TutorialManager>.Instance.CurrentStep() == 2){
                AddProductToSlot(recipeData, facilityItem.duration, facilityItem);
                Singleton<GameDataManager>.Instance.userData.ReduceItemByRecipe(recipeData);
                facilityItem.recipeData = recipeData;
                Singleton<TutorialManager>.Instance.TutorialNext();
                return;
            }
        }
		// Orders are accepted only while the production count is below the unlocked slot count;
		// otherwise the click does nothing beyond the sound.
		if(_facilityInstanceData.listProductionData.Count < _facilityInstanceData.slot){
			if(facilityItem.canOrder){
				Dictionary<string, string> debugData = new Dictionary<string, string>();
				debugData.Add("facility_instance_id", _facilityInstanceData.id.ToString());
				debugData.Add("recipe_id", recipeData.id.ToString());
				debugData.Add("use_real_coin", "0");
				// Slot, materials and row are updated before the produce request is sent, so the
				// screen does not wait for the reply.
				AddProductToSlot(recipeData, facilityItem.duration, facilityItem);
				Singleton<GameDataManager>.Instance.userData.ReduceItemByRecipe(recipeData);
				facilityItem.recipeData = recipeData;
				Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/produce", debugData, this, false, true, false);
			}
			else{
				// Paying with real coin: each requirement costs round(price / 50), at least 1,
				// times its amount. Example: price 120 and amount 3 give 2 × 3 = 6; price 20
				// rounds to 0 and is raised to 1.
				int tempPrice = 0;
				foreach(KeyValuePair<int, int> kvp in recipeData.dictRequirement){
					int itemId = kvp.Key;
					int amount = kvp.Value;
					ItemData tempItemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);
                    int tempValue = Mathf.RoundToInt(tempItemData.price / 50f);
                    if (tempValue <= 0){
                        tempValue = 1;
                    }
                    tempPrice += tempValue * amount;
				}
				// Kept so OnPopupButtonClick can finish this order once the price is confirmed.
				_tempItem = facilityItem;
				PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
				popup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), Localization.Get("lblMaterial"));
				popup.message = Localization.Get("lblRealCoinPayMsg");
				popup.price = tempPrice;
				popup.priceType = CurrencyData.Type.kRealCoin;
				popup.popupResultButton = OnPopupButtonClick;
			}
		}
	}

	/// <summary>
	/// Collects only when the inventory can hold the slot's whole output: with 18 of 20 spaces
	/// used, an amount of 3 is refused and a redirect popup to the inventory page opens instead.
	/// </summary>
	public void OnCollectButtonClick(ProductionSlot slot){
		RestaurantAudio.Instance.PlayDefualtButtonClickSound();
		if(_facilityInstanceData.listProductionData.Count > 0){
			if(Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + slot.productionData.amount <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size){
				// Local data changes first, then the request is sent and the slots are redrawn
				// from the changed list.
				_facilityInstanceData.CollectProduct();
				Dictionary<string, string> debugData = new Dictionary<string, string>();
				debugData.Add("facility_instance_id", _facilityInstanceData.id.ToString());
				// An extra drop is requested once the produce counter reaches genNextItemNum and
				// one more inventory space is free; the threshold then moves up by 100, for
				// example from 100 to 200.
				if(Singleton<GameDataManager>.Instance.userData.facilityProduceCount >= Singleton<GameDataManager>.Instance.userData.genNextItemNum){
					if(Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + 1 <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size){
						debugData.Add("with_drop_item", "1");
						Singleton<GameDataManager>.Instance.userData.genNextItemNum += 100;
					}
					else{
						debugData.Add("with_drop_item", "0");
					}
				}
				else{
					debugData.Add("with_drop_item", "0");
				}
				Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/collect", debugData, this, false, true, false);
				UpdateProductionContent();
				SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
			}
			else{
				PopupRedirect popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
				popup.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
				popup.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
				// Chinese and English texts for the redirect button; redirectPage selects the
				// inventory branch in OnPopupButtonClick.
				popup.redirectTextChinese = "前往擴充";
				popup.redirectTextEnglish = "Increase storage";
				popup.redirectPage = "inventory";
				popup.popupResultButton = OnPopupButtonClick;
			}
		}
	}

	/// <summary>
	/// Speedup price is the remaining time over 300, rounded up, at least 1: a remaining time of
	/// 650 costs 3. The popup is named speedup so the confirm handler picks the instant-complete
	/// request.
	/// </summary>
	public void OnInstantCompleteClick(ProductionSlot productionSlot)
    {
		RestaurantAudio.Instance.PlayDefualtButtonClickSound();
		int price = Mathf.CeilToInt((float)productionSlot.remainTime/300f);
		if(price <= 0){
			price = 1;
		}
		PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
		popup.title = Localization.Get("lblSpeedup");
		popup.message = string.Empty;
		popup.price = price;
		popup.priceType = CurrencyData.Type.kRealCoin;
		popup.popupResultButton = OnPopupButtonClick;
		popup.name = "speedup";
        // Opening this popup advances tutorial step 3 from sub-step 3; the confirm handler has its
        // own tutorial branch for sub-step 4.
        if (Singleton<TutorialManager>.Instance.IsTutorial())
        {
            if (Singleton<TutorialManager>.Instance.tutorialStep == 3 && Singleton<TutorialManager>.Instance.CurrentStep() == 3)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
            }
        }
	}

	/// <summary>
	/// Unlocking costs the fixed facilitySlotUnlockCost in real coin; the slots are redrawn only
	/// when the server reply succeeds.
	/// </summary>
	public void OnUnlockButtonClick(){
		RestaurantAudio.Instance.PlayDefualtButtonClickSound();
		PopupYesNo popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;
		popup.title = Localization.Get("lblUnlockSlot");
		popup.message = string.Empty;
		popup.price = Singleton<GameDataManager>.Instance.facilitySlotUnlockCost;
		popup.priceType = CurrencyData.Type.kRealCoin;
		popup.popupResultButton = OnPopupButtonClick;
		popup.name = "unlock";
	}

	/// <summary>
	/// Handles every popup this page opens, telling them apart by type and then by button name.
	/// </summary>
	public void OnPopupButtonClick(PopupPage popup, UnityEngine.UI.Button button){
		if(popup.GetType() == typeof(PopupYesNo)){
			PopupYesNo tempYesNo = popup as PopupYesNo;
			if(button.name == "ButtonConfirm"){
				// A tutorial confirm at step 3, sub-step 4 takes the coin locally without a
				// request, advances the tutorial and closes the page.
				if(Singleton<TutorialManager>.Instance.IsTutorial()){
					if(Singleton<TutorialManager>.Instance.tutorialStep == 3 && Singleton<TutorialManager>.Instance.CurrentStep() == 4){
						UserData userData = Singleton<GameDataManager>.Instance.userData;
						userData.realCoin -= tempYesNo.price;
						SimpleBroadcastEvent.UserDataUpdated(userData);
						Singleton<TutorialManager>.Instance.TutorialNext();
						ClosePage(PageTransitionAniType.PlayTogether);
						return;
					}
				}
				// Real coin is checked locally before any request; a shortfall opens a redirect to
				// the gem payment tab.
				if(Singleton<GameDataManager>.Instance.userData.realCoin >= tempYesNo.price){
					// No pending order means the popup came from speedup or unlock, and its name
					// picks the endpoint.
					if(_tempItem == null){
						if(tempYesNo.name == "speedup"){
							Dictionary<string, string> debugData = new Dictionary<string, string>();
							debugData.Add("facility_instance_id", _facilityInstanceData.id.ToString());
							debugData.Add("real_coin", tempYesNo.price.ToString());
							Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/instant-complete", debugData, this, true, true, true);
						}
						else if(tempYesNo.name == "unlock"){
							Dictionary<string, string> debugData = new Dictionary<string, string>();
							debugData.Add("facility_instance_id", _facilityInstanceData.id.ToString());
							Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/unlock-slot", debugData, this, true, true, true);
						}
					}
					else{
						Dictionary<string, string> debugData = new Dictionary<string, string>();
						debugData.Add("facility_instance_id", _facilityInstanceData.id.ToString());
						debugData.Add("recipe_id", _tempItem.recipeData.id.ToString());
						debugData.Add("use_real_coin", "1");
						// Unlike the free path, materials are not reduced locally here; the order
						// is sent with use_real_coin set to 1 and _tempItem is cleared.
						AddProductToSlot(_tempItem.recipeData, _tempItem.duration, _tempItem);
						Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/facility/produce", debugData, this, true, true, true);
						_tempItem = null;
					}
				}
				else{
					PopupRedirect redirectPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
					redirectPopup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kRealCoin));
					redirectPopup.message = string.Empty;
					redirectPopup.redirectTextChinese = "前往儲值";
					redirectPopup.redirectTextEnglish = "Get more";
					redirectPopup.redirectPage = "payment_gem";
					redirectPopup.popupResultButton = OnPopupButtonClick;
				}
			}
			else if(button.name == "ButtonCancel"){
				// Cancelling drops the pending order so a later speedup or unlock popup is not
				// treated as a purchase.
				_tempItem = null;
			}
		}
		else if(popup.GetType() == typeof(PopupRedirect)){
			PopupRedirect tempPopup = popup as PopupRedirect;
			if(button.name == "ButtonRedirect"){
				// Redirect targets match by substring: a page containing payment opens the payment
				// popup, with gem selecting the gem tab and anything else the coin tab.
				if(tempPopup.redirectPage.Contains("payment")){
					PopupPayment paymentPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
					paymentPopup.popuptab = tempPopup.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
				}
				else if(tempPopup.redirectPage.Contains("inventory")){
					InventoryPage subpage = OpenPage(PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether, false) as InventoryPage;
					subpage.type = InventoryPage.ToggleType.kMeat;
				}
			}
		}
	}

	#region API_FUNC

	/// <summary>
	/// Dispatches on the request URL; an error_code of 0 means success, and anything else is only
	/// logged. Every case returns Continue.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch(request.url){
		case "https://restaurant.example/api/facility/produce":
			if (jsonNode ["error_code"].AsInt == 0) {
				if(jsonNode["data"]["production_data"] != null){
					_facilityInstanceData.SetFacilityProduction(jsonNode["data"]["production_data"]);
				}
			} else {
				Debug.Log ("https://restaurant.example/api/facility/produce : " + request.apiErrorCode);
			}
			break;
		case "https://restaurant.example/api/facility/collect":
			if (jsonNode ["error_code"].AsInt == 0) {
				if(jsonNode["data"]["production_data"] != null){
					_facilityInstanceData.SetFacilityProduction(jsonNode["data"]["production_data"]);
					// Each successful collect reply with production data removes one entry from
					// the facility's waiting remove queue, if any remain.
					if(_facilityInstanceData.waitingRemoveQueue.Count > 0){
						_facilityInstanceData.waitingRemoveQueue.Dequeue();
					}
				}
				if(jsonNode["data"]["item_instance_arr"] != null){
					Singleton<GameDataManager>.Instance.userData.UpdateItemInstance(jsonNode["data"]["item_instance_arr"]);
				}
			} else {
				Debug.Log ("https://restaurant.example/api/facility/collect : " + request.apiErrorCode);
			}
			break;
		case "https://restaurant.example/api/facility/unlock-slot":
			if (jsonNode ["error_code"].AsInt == 0) {
				// Unlock and instant-complete change slots only through the server, so the slot
				// views are redrawn on success.
				UpdateProductionContent();
			} else {
				Debug.Log ("https://restaurant.example/api/facility/unlock-slot : " + request.apiErrorCode);
			}
			break;
		case "https://restaurant.example/api/facility/instant-complete":
			if (jsonNode ["error_code"].AsInt == 0) {
				UpdateProductionContent();
			} else {
				Debug.Log ("https://restaurant.example/api/facility/instant-complete : " + request.apiErrorCode);
			}
			break;
		}
		return RequestCallbackResult.Continue;
	}

	#endregion
}
