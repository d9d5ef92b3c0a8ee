/*
 * Renders one tile of a furniture shop or inventory grid and reports clicks through callback.
 * Setting data or isExpand rebuilds the tile in UpdateContent, which picks a layout by the exact
 * runtime type of data. The layouts are a decoration or facility for sale, an owned decoration or
 * facility instance, or a room expansion when data is null. Each layout decides which of price,
 * unlock level, stock or a blocking reason is shown. RefreshPrice then compares the user's balance
 * in the tile's currency with its price to set canBuy and the price colour, and runs again
 * whenever user data is broadcast as updated.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

public class FurnitureItem : MonoBehaviour
{
	// @cond
	public Button buttonItem;
	public Sprite spriteEnableBg;
	public Sprite spriteDisableBg;

	public Sprite spritePetBg;
	public Sprite spriteLvUpBg;

	public Sprite spriteExpand;

	public Sprite spritePetPriceBg;
	public Sprite spriteLvUpPriceBg;

	public Text textName;
	public Image imageItem;
	public Image imagePriceType;

	public Image imageNew;
	public Image imageHot;
	public Image imageUpgrade;
	public Image imageLimitTime;

	public SkeletonGraphic skeletonGraphic;

	public Button buttonInfo;

	public Transform priceContent;
	public Transform unlockLvContent;
	public Transform stockContent;
	public Text textReason;
	public Text textPrice;
	public Text textUnlockLv;
	public Text textStockQuantity;

	/// <summary>
	/// Only the expansion, decoration and facility layouts set _price and _priceType. Instance
	/// layouts keep the previous values, which are 0 and coin on a fresh tile.
	/// </summary>
	int _price;
	CurrencyData.Type _priceType = CurrencyData.Type.kCoin;

	BaseData _data;
	bool _isExpand;

	public System.Action<FurnitureItem> callback;
	// @endcond

	//! 是否可購買(因預算不足)
	public bool canBuy;

	public CurrencyData.Type priceType
	{
		get
		{
			return _priceType;
		}
	}

	/// <summary>
	/// Any assignment rebuilds the tile, even one that passes the same object again.
	/// </summary>
	public BaseData data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			UpdateContent ();
		}
	}

	public bool isExpand
	{
		get
		{
			return _isExpand;
		}
		set
		{
			_isExpand = value;
			UpdateContent ();
		}
	}

	void Awake()
	{
		// Subscribed here and removed in OnDestroy, so balance changes recolour the price for as
		// long as the tile exists.
		SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
	}

	// Use this for initialization
	void Start ()
	{
		// Fills each reference not assigned in the inspector by its child path. UpdateContent uses
		// these references, so data should be set only after Start has run unless they were
		// assigned in the inspector.
		if (buttonItem == null) {
			buttonItem = GetComponent<Button> ();
		}
		if (spriteEnableBg == null) {
			spriteEnableBg = Resources.Load ("Texture/Furniture/main_bg") as Sprite;
		}
		if (spriteDisableBg == null) {
			spriteDisableBg = Resources.Load ("Texture/Furniture/main_none") as Sprite;
		}
		if (spriteExpand == null) {
			spriteExpand = Resources.Load ("Texture/Furniture/expand") as Sprite;
		}
		if (textName == null) {
			textName = transform.Find ("TextName").GetComponent<Text> ();
		}
		if (imageItem == null) {
			imageItem = transform.Find ("ImageItem").GetComponent<Image> ();
		}
		if (imageLimitTime == null) {
			imageLimitTime = transform.Find ("ImageLimitTime").GetComponent<Image> ();
		}
		if (imagePriceType == null) {
			imagePriceType = transform.Find ("PriceContent/ImagePrice").GetComponent<Image> ();
		}
		if (skeletonGraphic == null) {
			skeletonGraphic = transform.Find ("SkeletonGraphicPet").GetComponent<SkeletonGraphic> ();
		}
		if (priceContent == null) {
			priceContent = transform.Find ("PriceContent");
		}
		if (unlockLvContent == null) {
			unlockLvContent = transform.Find ("UnlockLvContent");
		}
		if (textReason == null) {
			textReason = transform.Find ("TextReason").GetComponent<Text> ();
		}
		if (stockContent == null) {
			stockContent = transform.Find ("StockContent");
		}
		if (textPrice == null) {
			textPrice = transform.Find ("PriceContent/TextPrice").GetComponent<Text> ();
		}
		if (textUnlockLv == null) {
			textUnlockLv = transform.Find ("UnlockLvContent/TextUnlockLv").GetComponent<Text> ();
		}
		if (textStockQuantity == null) {
			textStockQuantity = transform.Find ("StockContent/TextStockQuantity").GetComponent<Text> ();
		}
		// Resets local rotation and scale to identity and one, so the tile appears unrotated and
		// at unit scale under whatever parent holds it.
		GetComponent<RectTransform> ().localRotation = Quaternion.identity;
		GetComponent<RectTransform> ().localScale = Vector3.one;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
	}

	void OnUserDataUpdate(UserData userData)
	{
		RefreshPrice ();
	}

	void UpdateContent()
	{
		// Counts only placed table-and-chair sets, not those in inventory. This count is checked
		// against maxTableCount to block buying or placing another table.
		int userLv = Singleton<GameDataManager>.Instance.userData.level;
		int tableCount = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.FindAll (
			(d) => {
				return d.decoration.type == DecorationData.DecorationType.kTableAndChairs && !d.isInventory;
			}).Count;

		// Every flag starts false, so each branch only turns on what it shows, and anything left
		// off is hidden at the end.
		Sprite buttonNormal = spriteEnableBg;
		Sprite priceBg = null;

		bool showStock = false;
		bool showUnlockLv = false;
		bool showPrice = false;
		bool showNew = false;
		bool showHot = false;
		bool showUpgrade = false;
		bool showInfoBtn = false;
		bool showSkeleton = false;
		bool showReason = false;
		bool showLimitTime = false;

		// Expansion tile, with price and level taken from roomUnlockRequire. For example, with
		// level 8 required, a level-7 user sees the unlock text, a level-8 user sees the price and
		// the new badge, and a level-9 user sees only the price.
		if (_data == null && isExpand) {
			_price = Singleton<GameDataManager>.Instance.userData.roomUnlockRequire ["coin"];
			int lv = Singleton<GameDataManager>.Instance.userData.roomUnlockRequire ["level"];
			_priceType = CurrencyData.Type.kCoin;

			textName.text = "擴張1X1";
			imageItem.sprite = spriteExpand;
			textPrice.text = _price.ToString ();
			imagePriceType.sprite = CurrencyData.GetSpriteByType (_priceType);
			textUnlockLv.text = lv.ToString () + "級後解鎖";
			if (lv > userLv) {
				showUnlockLv = true;
			} else {
				showPrice = true;
			}
			showNew = lv == userLv;

		} else if (_data != null && _data.GetType () == typeof(DecorationData)) {
			// The type checks use GetType equality, so only these exact classes match. Any other
			// data shows nothing but the default background, with the button enabled.
			DecorationData decoData = _data as DecorationData;
			_priceType = decoData.priceType;
			_price = decoData.price;

			textName.text = decoData.name;
			textPrice.text = _price.ToString ();
			imagePriceType.sprite = CurrencyData.GetSpriteByType (_priceType);
			textUnlockLv.text = decoData.unlockLv.ToString () + "級後解鎖";
			// Blocking reasons are checked in order: the table cap, then the unlock level, then
			// the owner limit. So a locked table at the cap shows the table message rather than
			// the level.
			if (decoData.type == DecorationData.DecorationType.kTableAndChairs && tableCount >= Singleton<GameDataManager>.Instance.userData.maxTableCount) {
				showReason = true;
				textReason.text = SolneNo.Localization.Localization.Get("lblStoreTable");
			} else if (decoData.unlockLv > userLv) {
				showUnlockLv = true;
			} else if (Singleton<GameDataManager>.Instance.userData.GetDecorationCount (decoData.id) >= decoData.ownLimit) {
				showReason = true;
				textReason.text = SolneNo.Localization.Localization.Get("lblReachOwnLimit");
			} else {
				showPrice = true;
			}
			// Pets show a looping Spine animation instead of the icon. The asset name joins the
			// type string, the decoration id padded to three digits, and _SkeletonData, so id 7
			// gives a name ending in 007_SkeletonData.
			if (decoData.type == DecorationData.DecorationType.kPet) {
				showSkeleton = true;
				skeletonGraphic.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle ("spinedata", decoData.GetTypeString () + decoData.decorationId.ToString ("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
				skeletonGraphic.Initialize (true);
				skeletonGraphic.AnimationState.SetAnimation (0, "normal", true);
			} else {
				imageItem.sprite = decoData.spriteIcon;
			}
			if (decoData.type == DecorationData.DecorationType.kPet) {
				buttonNormal = spritePetBg;
				priceBg = spritePetPriceBg;
			}
			showLimitTime = decoData.limit;
			// The new badge marks items that unlock exactly at the user's current level.
			showNew = decoData.unlockLv == userLv;
		} else if (_data != null && _data.GetType () == typeof(FacilityData)) {
			FacilityData facilityData = _data as FacilityData;
			_priceType = facilityData.priceType;
			_price = facilityData.price;

			textName.text = facilityData.name;
			imageItem.sprite = facilityData.spriteIcon;
			textPrice.text = _price.ToString ();
			imagePriceType.sprite = CurrencyData.GetSpriteByType (_priceType);
			textUnlockLv.text = facilityData.unlockLv.ToString () + "級後解鎖";
			if (facilityData.unlockLv > userLv) {
				showUnlockLv = true;
			} else {
				showPrice = true;
			}
			showNew = facilityData.unlockLv == userLv;
		} else if (_data != null && _data.GetType () == typeof(FacilityInstanceData)) {
			FacilityInstanceData facilityInstance = _data as FacilityInstanceData;
			FacilityData facilityData = facilityInstance.facility;

			textName.text = facilityData.name;
			imageItem.sprite = facilityData.spriteIcon;
			textPrice.transform.parent.gameObject.SetActive (false);
			textUnlockLv.text = facilityData.unlockLv.ToString () + "級後解鎖";
			// Stock is the number of inventory instances of the same facility, shown as X followed
			// by the count.
			List<FacilityInstanceData> inventoryList = Singleton<GameDataManager>.Instance.userData.listFacilityInstance.FindAll (
				                                           (f) => {
					bool inventory = true;

					return f.facilityId == facilityInstance.facilityId && f.isInventory == inventory;
				});
			textStockQuantity.text = "X" + inventoryList.Count.ToString ();
			showStock = true;
		} else if (_data != null && _data.GetType () == typeof(DecorationInstanceData)) {
			DecorationInstanceData decoInstance = _data as DecorationInstanceData;
			DecorationData decoData = decoInstance.decoration;

			textName.text = decoData.name;
			textPrice.transform.parent.gameObject.SetActive (false);
			textUnlockLv.text = decoData.unlockLv.ToString () + "級後解鎖";
			List<DecorationInstanceData> inventoryList = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.FindAll (
				(d) => {
					bool inventory = true;

					return d.decorationId == decoInstance.decorationId && d.isInventory == inventory;
				});
			textStockQuantity.text = "X" + inventoryList.Count.ToString ();

			// Wallpaper, floor, banner and carpet leave every flag off, so the tile stays
			// clickable and shows no stock. A table at the cap shows the reason and is disabled.
			// Every other type shows the stock count.
			if (decoData.type == DecorationData.DecorationType.kWallPaper ||
			    decoData.type == DecorationData.DecorationType.kFloor ||
			    decoData.type == DecorationData.DecorationType.kBanner ||
			    decoData.type == DecorationData.DecorationType.kCarpet) {


			} else if (decoData.type == DecorationData.DecorationType.kTableAndChairs && tableCount >= Singleton<GameDataManager>.Instance.userData.maxTableCount) {
				showReason = true;
				textReason.text = SolneNo.Localization.Localization.Get("lblStoreTable");
			} else {
				showStock = true;
			}
			if (decoData.type == DecorationData.DecorationType.kPet) {
				showSkeleton = true;
				skeletonGraphic.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle ("spinedata", decoData.GetTypeString () + decoData.decorationId.ToString ("000") + "_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
				skeletonGraphic.Initialize (true);
				skeletonGraphic.AnimationState.SetAnimation (0, "normal", true);
			} else {
				imageItem.sprite = decoData.spriteIcon;
			}
			if (decoData.type == DecorationData.DecorationType.kPet) {
				buttonNormal = spritePetBg;
				priceBg = spritePetPriceBg;
			}
			showLimitTime = decoData.limit;
		}

		// Price or stock enables the button with the normal background, and unlock level or reason
		// disables it with the disabled background. The last branch covers exactly the remaining
		// case, where nothing is shown, and enables the button too.
		if (showPrice || showStock) {
			buttonItem.image.sprite = buttonNormal;
			buttonItem.interactable = true;
		} else if (showUnlockLv || showReason) {
			buttonItem.image.sprite = spriteDisableBg;
			buttonItem.interactable = false;
		} else if (!showPrice && !showStock && !showUnlockLv && !showReason) {
			buttonItem.image.sprite = buttonNormal;
			buttonItem.interactable = true;
		}
		priceContent.gameObject.SetActive (showPrice);
		unlockLvContent.gameObject.SetActive (showUnlockLv);
		textReason.gameObject.SetActive (showReason);
		stockContent.gameObject.SetActive (showStock);
		imageNew.gameObject.SetActive (showNew);
		imageHot.gameObject.SetActive (showHot);
		imageUpgrade.gameObject.SetActive (showUpgrade);
		imageLimitTime.gameObject.SetActive (showLimitTime);
		buttonInfo.gameObject.SetActive (showInfoBtn);
		skeletonGraphic.gameObject.SetActive (showSkeleton);
		imageItem.enabled = !showSkeleton;
		
		// Affordability is re-evaluated on every rebuild because the price and currency may have
		// changed.
		RefreshPrice ();
	}

	/// <summary>
	/// Forwards the tile itself to callback, if one is set, so the listener can read data,
	/// priceType and canBuy.
	/// </summary>
	public void OnButtonClicked ()
	{
		if (callback != null) {
			callback (this);
		}
	}

	/// <summary>
	/// Sets canBuy from the balance that matches _priceType. For example, 500 coin against a price
	/// of 800 gives false and a red price, while 800 or more gives true and the brown colour (102,
	/// 46, 22 out of 255). A currency type with no case here leaves canBuy unchanged.
	/// </summary>
	void RefreshPrice ()
	{
		switch (_priceType) {
		case CurrencyData.Type.kCoin:
			canBuy = Singleton<GameDataManager>.Instance.userData.coin >= _price;
			break;

		case CurrencyData.Type.kRealCoin:
			canBuy = Singleton<GameDataManager>.Instance.userData.realCoin >= _price;
			break;

		case CurrencyData.Type.kCoupon1:
			canBuy = Singleton<GameDataManager>.Instance.userData.coupon1 >= _price;
			break;

		case CurrencyData.Type.kCoupon2:
			canBuy = Singleton<GameDataManager>.Instance.userData.coupon2 >= _price;
			break;

		case CurrencyData.Type.kCoupon3:
			canBuy = Singleton<GameDataManager>.Instance.userData.coupon3 >= _price;
			break;
		}
		textPrice.color = canBuy ? new Color (102f / 255f, 46f / 255f, 22f / 255f) : Color.red;
	}
}
