/*
 * Shows the player's mail as MailItem rows under content and sends the matching server request
 * when a row or Claim All is pressed. The rows cover friend requests and replies, gifts, and
 * rejected friend missions. UpdateContent rebuilds every row from GameDataManager's userData.
 * OnMailItemButtonClick, or the Claim All branch of PageBtnClick, posts a request and records the
 * pressed row in _tempMailItem. ProcessRequestCallback then reads the response, updates user data,
 * plays reward animations and removes that row, or rebuilds the whole list when _tempMailItem is
 * null. When gifts would overflow the fridge or inventory, a PopupRedirect opens instead, and
 * OnPopupButtonClick opens the storage page it names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolneNo;
using SolneNo.UI_Page;
using SolneNo.Audio;
using SolneNo.Localization;
using Dorretra.Network;
using SimpleJSON;

/// <summary>
/// Passes itself as the IRequestCallBack in every CallAPI it makes, so all of its responses come
/// back through ProcessRequestCallback.
/// </summary>
public class MailPage : SolneNo.UI_Page.SubPage, IRequestCallBack
{
	/// <summary>
	/// Parent of all MailItem rows; its childCount decides whether the empty-mail view is shown and
	/// whether Claim All can be pressed.
	/// </summary>
	public Transform content;
	public Transform noMailContent;
	/// <summary>
	/// Prefab instantiated once per mail entry; it must carry a MailItem component, because
	/// GetComponent is used on it right away.
	/// </summary>
	public GameObject mailItemGo;

	public Button buttonClaimAll;

	/// <summary>
	/// Row whose request is in flight; the response handler animates from it and destroys it on
	/// success. It is null after Claim All, which makes the gift-claim handler rebuild the whole
	/// list.
	/// </summary>
	private MailItem _tempMailItem;

	private bool claimAll;

	protected override void Awake()
	{
		base.Awake();

		// Falls back to a fixed hierarchy path when the field was not set in the Inspector; if
		// that path does not exist, Find returns null and content stays null.
		if(content == null)
		{
			content = transform.Find("ImageBg/ImageContentBg/ScrollView/Viewport/Content");
		}
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();

		// Rows are built only once user data is loaded; otherwise no rows are created here.
		if(Singleton<GameDataManager>.Instance.userData != null)
		{
			StartCoroutine(UpdateContent());
		}

	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}

	public override void PageBtnClick(Button button)
	{
		base.PageBtnClick(button);

		switch(button.name)
		{
			case "ButtonClaimAll":

				// 先領道具領不完的都不領
				string giftBeenClaimString = ClaimAllGiftList();
				// An empty string means no gift could be included, for example because every item
				// gift would overflow its storage, so the else branch explains which storage is
				// full.
				if(giftBeenClaimString.Length > 0)
				{
					// Excute the actual 'Claim All' action
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					// Drops the trailing comma that ClaimAllGiftList leaves, so "5,9," becomes
					// "5,9" and is sent as a single gift_id value.
					giftBeenClaimString = giftBeenClaimString.Substring(0, giftBeenClaimString.Length-1);
					parameters.Add("gift_id", giftBeenClaimString);
					_tempMailItem = null;
					Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/gift/claim", parameters, this, true, true, true);
					// Setting claimAll does not change how the response is handled. What matters
					// is that _tempMailItem is cleared above, because the claim handler only
					// rebuilds the whole list when _tempMailItem is null.
					claimAll = true;
				}
				else
				{
					// Reached when nothing can be claimed. The loop stops at the first item gift,
					// so at most one popup opens, and if there are no item gifts nothing is shown.
					foreach(GiftData giftData in Singleton<GameDataManager>.Instance.userData.listGift)
					{
						if(giftData.giftType == GiftData.GiftType.kItem)
						{
							// 這只會找一個item type
							var tmpItemData = Singleton<GameDataManager>.Instance.GetItemDataById(giftData.giftId);
							
							PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
							popupRedirect.popupResultButton = OnPopupButtonClick;
							popupRedirect.redirectTextChinese = "前往擴充";
							popupRedirect.redirectTextEnglish = "Increase storage";
							
							// Any storage type other than fridge is reported as the inventory.
							if(tmpItemData.storageType == ItemData.StorageType.kFridge)
							{
								popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
								popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
								popupRedirect.redirectPage = "fridge";
							}
							else
							{
								// 不是冰箱的道具，直接顯示倉庫
								popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
								popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
								popupRedirect.redirectPage = "inventory";
							}

							break;
						}
					}
				}
				break;
			case "ButtonBack":
				ClosePage(PageTransitionAniType.PlayTogether);
				break;
		}
	}

	// Controls the true Mail Item instantiation
	private IEnumerator UpdateContent()
	{
		// Destroy is deferred to the end of the frame, so the yield below lets the old rows
		// disappear before childCount is checked.
		foreach(Transform child in content)
		{
			Destroy(child.gameObject);
		}

		yield return 0;

		// Keeps only friend entries that still need a mail row; established friends and the
		// kRequestFrom and kAccept statuses are left out.
		List<FriendData> listFriendData = Singleton<GameDataManager>.Instance.userData.listFriend.FindAll(f => f.status != FriendData.FriendStatus.kFriend && f.status != FriendData.FriendStatus.kRequestFrom && f.status != FriendData.FriendStatus.kAccept);

		foreach(FriendData friendData in listFriendData)
		{
			MailItem mailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
			mailItem.friendData = friendData;
			mailItem.transform.SetParent(content, false);
			mailItem.callback = OnMailItemButtonClick;
		}
		
		foreach(GiftData giftData in Singleton<GameDataManager>.Instance.userData.listGift)
		{
			MailItem mailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
			mailItem.giftData = giftData;
			mailItem.transform.SetParent(content, false);
			mailItem.callback = OnMailItemButtonClick;
		}

		// Only missions this user sent that were then rejected appear; pressing one sends the
		// cancel-mission request.
		List<FriendMissionData> listFriendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.FindAll(fm => fm.fromUserId == Singleton<GameDataManager>.Instance.userData.id && fm.status == FriendMissionData.FriendMissionStatus.kReject);

		foreach(FriendMissionData friendMissionData in listFriendMissionData)
		{
			MailItem mailItem = Instantiate(mailItemGo).GetComponent<MailItem>();
			mailItem.friendMissionData = friendMissionData;
			mailItem.transform.SetParent(content, false);
			mailItem.callback = OnMailItemButtonClick;
		}

		if(content.childCount == 0)
		{
			noMailContent.gameObject.SetActive(true);
			buttonClaimAll.interactable = false;
		}
		else
		{

			noMailContent.gameObject.SetActive(false);
			// Claim All is enabled only if a non-cloth gift exists, because ClaimAllGiftList never
			// includes cloth gifts.
			buttonClaimAll.interactable = Singleton<GameDataManager>.Instance.userData.listGift.FindAll(g => g.giftType != GiftData.GiftType.kCloth).Count > 0;
		}

		yield return 0;
	}

	public void OnMailItemButtonClick(MailItem mailItem, Button button)
	{
		// Routes the pressed button through the page's shared button handling before the request
		// is built.
		PageBtnClick(button);

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		string apiUrl = string.Empty;

		// 友誼任務回覆
		if(mailItem.friendMissionData != null)
		{
			apiUrl = "https://restaurant.example/api/friend/cancel-mission";
			parameters.Add("to_game_user_id", mailItem.friendMissionData.toUserId.ToString());
		}
		// 好友回覆
		else if(mailItem.friendData != null)
		{
			// 按拒絕或是確認
			if(mailItem.friendData.status == FriendData.FriendStatus.kAcceptMail || mailItem.friendData.status == FriendData.FriendStatus.kReject)
			{
				apiUrl = "https://restaurant.example/api/friend/confirm";
				parameters.Add("to_game_user_id", mailItem.friendData.id.ToString());
			}
			// 要求中
			else if(mailItem.friendData.status == FriendData.FriendStatus.kRequestTo)
			{
				apiUrl = "https://restaurant.example/api/friend/reply";
				parameters.Add("from_game_user_id", mailItem.friendData.id.ToString());
				// The answer comes from the pressed button's name: any name containing "Accept"
				// sends 1, and every other name sends 0.
				parameters.Add("answer", button.name.Contains("Accept") ? "1" : "0");
			}
		}
		// Gift
		else
		{
			apiUrl = "https://restaurant.example/api/gift/claim";
			parameters.Add("gift_id", mailItem.giftData.id.ToString());

			// Only item gifts are checked against storage; currency, staff and cloth gifts are
			// sent without a capacity check.
			if(mailItem.giftData.giftType == GiftData.GiftType.kItem)
			{
				var tmpItemData = Singleton<GameDataManager>.Instance.GetItemDataById(mailItem.giftData.giftId);
				
				if(tmpItemData.storageType == ItemData.StorageType.kFridge)
				{
					// The test allows storage to be filled exactly: 18 stored plus 2 gifted with a
					// fridge maximum of 20 passes, while plus 3 opens the popup and returns
					// without sending a request.
					if(Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge) + mailItem.giftData.amount > Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge))
					{
						PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
						popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblFridge"));
						popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblFridge"));
						popupRedirect.redirectTextChinese = "前往擴充";
						popupRedirect.redirectTextEnglish = "Increase storage";
						popupRedirect.redirectPage = "fridge";
						popupRedirect.popupResultButton = OnPopupButtonClick;

						return;
					}
				}
				else
				{
					if(Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory) + mailItem.giftData.amount > Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kInventory))
					{
						PopupRedirect popupRedirect = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
						popupRedirect.title = string.Format(Localization.Get("lblFullTitle"), Localization.Get("lblInventory"));
						popupRedirect.message = string.Format(Localization.Get("lblFullMsg"), Localization.Get("lblInventory"));
						popupRedirect.redirectTextChinese = "前往擴充";
						popupRedirect.redirectTextEnglish = "Increase storage";
						popupRedirect.redirectPage = "inventory";
						popupRedirect.popupResultButton = OnPopupButtonClick;

						return;
					}
				}
			}
		}
		Singleton<RestaurantRequest>.Instance.CallAPI(apiUrl, parameters, this, true, true, true);
			
		// Remembered so ProcessRequestCallback knows which row to animate from and remove.
		_tempMailItem = mailItem;		
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		// Responses are matched by their exact request URL. Each branch acts only when error_code
		// is 0, and the friend branches also need a non-null data node.
		switch(request.url)
		{
			case "https://restaurant.example/api/friend/cancel-mission":
				if(jsonNode["error_code"].AsInt == 0)
				{
					if(jsonNode["data"] != null)
					{
						// The mission row is removed without any change to user data.
						Destroy(_tempMailItem.gameObject);
						_tempMailItem = null;
					}
				}
				else
				{

				}
				
				break;
			case "https://restaurant.example/api/friend/reply":
				if(jsonNode["error_code"].AsInt == 0)
				{
					if(jsonNode["data"] != null)
					{
						// Friend responses update the stored friend list and broadcast the change
						// before the row is removed.
						Singleton<GameDataManager>.Instance.userData.UpdateFriendData(jsonNode["data"]);
						SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
						Destroy(_tempMailItem.gameObject);
						_tempMailItem = null;
					}
				}
				else
				{
					
				}
				break;
			case "https://restaurant.example/api/friend/confirm":
				if(jsonNode["error_code"].AsInt == 0)
				{
					if(jsonNode["data"] != null)
					{
						Singleton<GameDataManager>.Instance.userData.UpdateFriendData(jsonNode["data"]);
						SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
						Destroy(_tempMailItem.gameObject);
						_tempMailItem = null;
					}
				}
				else
				{
					
				}
				break;
			case "https://restaurant.example/api/gift/claim":
				
				if(jsonNode["error_code"].AsInt == 0)
				{
					// Animation targets are the HUD images on MainScene, obtained by casting
					// mainPage.
					MainScene mainScene = mainPage as MainScene;
					Vector3 target = Vector3.zero;
					AudioClip audioClip = null;

					if(_tempMailItem != null)
					{
						switch(_tempMailItem.giftData.giftType)
						{
							case GiftData.GiftType.kCurrency:
								// Each currency giftId chooses its HUD target and sound; the icon
								// then flies from the row's icon position to that target with the
								// gift amount.
								switch(_tempMailItem.giftData.giftId)
								{
									case 1:
										target = mainScene.imageCoin.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8", true);
										break;
									case 2:
										target = mainScene.imageRealCoin.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_10", true);
										break;
									
									case 3:
										break;
									
									case 4:
										target = mainScene.imageCoupon1.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_11", true);
										break;
									case 5:
										target = mainScene.imageCoupon2.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_11", true);
										break;
									case 6:
										target = mainScene.imageCoupon3.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_11", true);
										break;
									
									case 7:
										target = mainScene.imageExp.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_9", true);
										break;
								}

								mainScene.PlayReceiveCurrencyAnimation(_tempMailItem.imageIcon.sprite, _tempMailItem.imageIcon.rectTransform.position, target, _tempMailItem.giftData.amount, audioClip);
								break;

							case GiftData.GiftType.kItem:
								var tmpItemData = Singleton<GameDataManager>.Instance.GetItemDataById(_tempMailItem.giftData.giftId);
								
								if(tmpItemData != null)
								{
									// Items fly toward the inventory or fridge bar. The bar then
									// slides from the current count to the current count plus the
									// gift amount, out of the storage maximum, with both counts
									// read from user data when the response arrives.
									RectTransform targetRect = tmpItemData.storageType == ItemData.StorageType.kInventory ? mainScene.csInventory.rectTransform : mainScene.csFridge.rectTransform;
									int currentCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(tmpItemData.storageType);
									int targetCount  = Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(tmpItemData.storageType);

									mainScene.PlayCollectItemAnimation(_tempMailItem.imageIcon.sprite, _tempMailItem.imageIcon.rectTransform.position, targetRect.position + new Vector3(120,0,0), _tempMailItem.giftData.amount, 50, Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_6", true));
									mainScene.PlayBarSlideAnimation(tmpItemData.storageType == ItemData.StorageType.kInventory ? "Facility" : "Supplier", currentCount, currentCount + _tempMailItem.giftData.amount, targetCount);
								}
								break;

							case GiftData.GiftType.kCloth:
								// Cloth gifts animate only when the response reports
								// reward_cloth_coin above zero, and they use the coin sprite
								// rather than the row icon.
								if(jsonNode["data"]["reward_cloth_coin"] != null)
								{
									int coinGained = jsonNode["data"]["reward_cloth_coin"].AsInt;
									
									if(coinGained > 0)
									{
										target = mainScene.imageCoin.rectTransform.position;
										audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8", true);

										mainScene.PlayReceiveCurrencyAnimation(mainScene.imageCoin.sprite, _tempMailItem.imageIcon.rectTransform.position, target, coinGained, audioClip);
									}
								}
								break;
							case GiftData.GiftType.kStaff:
								break;
						}

						Destroy(_tempMailItem.gameObject);
						_tempMailItem = null;
					}
					else
					{
						// A null _tempMailItem means a Claim All response, which can cover many
						// gifts, so the whole list is rebuilt from user data instead of one row
						// being removed.
						StartCoroutine(UpdateContent());
					}
				}
				else
				{
					
				}
				break;
		}

		// Runs after every response. Destroy is deferred, so a row removed just above still
		// counts; a childCount of 1 therefore means it was the last row.
		noMailContent.gameObject.SetActive(content.childCount == 1);
		
		return RequestCallbackResult.Continue;
	}

	/// <summary>
	/// Builds the comma-terminated id list for Claim All. Currency and staff gifts are always
	/// included. Item gifts are included greedily in list order while they fit their storage, using
	/// a running count. Example: the fridge holds 18 of 20 and gifts of 3 then 2 follow; the 3 is
	/// skipped (21 &gt; 20), the 2 is taken, and the count becomes 20. Cloth gifts and any other
	/// types are skipped.
	/// </summary>
	private string ClaimAllGiftList()
	{
		string giftString = string.Empty;
		int tmpFridgeNowItemCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge);
		int tmpInventoryNowItemCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);

		foreach(GiftData giftData in Singleton<GameDataManager>.Instance.userData.listGift)
		{
			switch(giftData.giftType)
			{
				case GiftData.GiftType.kCurrency:
				case GiftData.GiftType.kStaff:
					giftString += giftData.id + ",";
					break;

				case GiftData.GiftType.kItem:
					var tmpItemData = Singleton<GameDataManager>.Instance.GetItemDataById(giftData.giftId);
					
					if(tmpItemData.storageType == ItemData.StorageType.kFridge)
					{
						if(tmpFridgeNowItemCount + giftData.amount <= Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge))
						{
							tmpFridgeNowItemCount += giftData.amount;
							giftString += giftData.id + ",";
						}
					}
					else if(tmpItemData.storageType == ItemData.StorageType.kInventory)
					{
						if(tmpInventoryNowItemCount + giftData.amount <= Singleton<GameDataManager>.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kInventory))
						{
							tmpInventoryNowItemCount += giftData.amount;
							giftString += giftData.id + ",";
						}
					}
					
					break;
			}
		}
		
		return giftString;
	}


	public void OnPopupButtonClick(PopupPage popup, Button button)
	{
		// Dispatches on the popup's runtime type name; only PopupRedirect is handled, and only its
		// ButtonRedirect.
		switch(popup.GetType().ToString())
		{
			case "PopupRedirect":
				PopupRedirect popupRedirect = popup as PopupRedirect;

				switch(button.name)
				{
					case "ButtonRedirect":
						// Matched by substring of redirectPage, which the popups this page opens
						// set to "fridge" or "inventory"; either page opens with its kMeat tab
						// selected.
						if(popupRedirect.redirectPage.Contains("fridge"))
						{
							FridgePage fridge = OpenPage(PageManager.pageResourcesPath + "FridgePage", PageTransitionAniType.PlayTogether, false) as FridgePage;

							fridge.type = FridgePage.ToggleType.kMeat;
						}else if(popupRedirect.redirectPage.Contains("inventory")) 
						{
							InventoryPage inventory = OpenPage(PageManager.pageResourcesPath + "InventoryPage", PageTransitionAniType.PlayTogether, false) as InventoryPage;
							
							inventory.type = InventoryPage.ToggleType.kMeat;
							
						}
						

						break;
				}

				break;
		}
	}
}
