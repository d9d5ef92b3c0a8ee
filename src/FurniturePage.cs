/*
 * Drives a catalog page that lists facilities and decorations, lets the player pick one to place
 * or buy, and handles the server replies to purchases. The main category and each category's
 * sub-category live in enum properties whose setters act only when the value changes. Each setter
 * calls an Update method that builds a list of catalog entries or owned inventory instances and
 * hands it to the UpdateContent coroutine, which rebuilds the item grid. Tab buttons and item
 * clicks both pass through PageBtnClick; item clicks then go on to ClickItem, which hands data to
 * the InputController for placement, opens a confirm or currency popup, or sends a request whose
 * JSON reply arrives in ProcessRequestCallback. The item waiting on a purchase confirmation is
 * held in _tempItem from the popup until the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using System;

using Dorretra.Network;
using Dorretra.Config;
using SolneNo.Localization;
using SolneNo.UI_Page;

/// <summary>
/// Implements IRequestCallBack so the page itself can be passed as the callback target to CallAPI
/// and receive the unlock and buy replies.
/// </summary>
public class FurniturePage : SubPage, IRequestCallBack
{
	/// <summary>
	/// Prefab instantiated once per listed entry, plus once for the expand entry; if left
	/// unassigned in the inspector, Start loads it from Resources.
	/// </summary>
	public GameObject furnitureItemGO;
	/// <summary>
	/// Parent of all item instances; UpdateContent destroys every child here before refilling, so
	/// anything else parented under it is removed on each rebuild.
	/// </summary>
	public Transform content;
	public Transform subTypeContent;
	/// <summary>
	/// These three toggle groups are slid on local Y to 0 to show them or to -80 to hide them, so
	/// only the active category's sub-type row is visible.
	/// </summary>
	public Transform roomSubTypeContent;
	public Transform furnitureSubTypeContent;
	public Transform specialSubTypeContent;
    /// <summary>
    /// Only ever shown on the facility tab when the grid ends up with no children; every other tab
    /// forces it off.
    /// </summary>
    public Text textFacilityEmpty;

    /// <summary>
    /// Last button passed to PageBtnClick; a second press of the same button returns early, before
    /// the base handler and the switch.
    /// </summary>
    private Button tempButton;
    /// <summary>
    /// Set only when the purchase confirm popup opens; read when the confirm button is pressed and
    /// again by the buy reply, which then clears it.
    /// </summary>
    private FurnitureItem _tempItem;

	/// <summary>
	/// Found in the scene in Start if not assigned; it receives the data of items chosen for
	/// placement and the tutorial registrations.
	/// </summary>
	private InputController input;

	private FurnitureType _type;
	/// <summary>
	/// Write-only; the rest of the class reads _type directly.
	/// </summary>
	private FurnitureType type
	{
		set
		{
            // Assigning the current value does nothing, so re-selecting the active tab does not
            // rebuild the list. Start depends on this: _type defaults to kNone, so setting
            // kFacility counts as a change and triggers the first build.
            if(_type != value)
            {
    			_type = value;
	    		UpdateFurnitureType();
            }
		}
	}
    
	private RoomSubType _roomSubType;
	private RoomSubType roomSubType
	{
		get
		{
			return _roomSubType;
		}
		set
		{
			// Because of this guard, UpdateFurnitureType refreshes a sub-type by setting kNone and
			// then the old value again; the kNone step returns early in UpdateRoomSubType, and
			// restoring the old value then counts as a change.
			if(_roomSubType != value)
            {
				_roomSubType = value;
				UpdateRoomSubType();
			}
		}
	}

	/// <summary>
	/// kNone is the zero value, so every backing field starts as kNone and the first real
	/// assignment always runs its Update method.
	/// </summary>
	private enum FurnitureType
	{
		kNone,
		kFacility,
		kRoom,
		kFurniture,
		kSpecial
	}

	/// <summary>
	/// kExpand lists no catalog data; it shows a single room-expansion entry instead.
	/// </summary>
	private enum RoomSubType
	{
		kNone,
		kWallpaper,
		kFloorTile,
		kExpand
	}

	private FurnitureSubType _furnitureSubType;
	private FurnitureSubType furnitureSubType
	{
		get
		{
			return _furnitureSubType;
		}
		set
		{
			if(_furnitureSubType != value)
            {
				_furnitureSubType = value;
				UpdateFurnitureSubType();
			}
		}
	}

	private enum FurnitureSubType
	{
		kNone,
		kTableAndChair,
		kWallDecoration,
		kDecoration,
		kCarpet
	}

	private SpecialSubType _specialSubType;
	private SpecialSubType specialSubType
	{
		get
		{
			return _specialSubType;
		}
		set
		{
			if(_specialSubType != value)
            {
				_specialSubType = value;
				UpdateSpecialSubType();
			}
		}
	}
    
	private enum SpecialSubType
	{
		kNone,
		kPet,
		kFDecoration
    }

	/// <summary>
	/// Adds nothing to the base class; Start does the setup.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Fills in any reference left unassigned in the inspector by path lookups under this
    /// transform, and only then selects the facility tab, because the list build needs content, the
    /// toggle groups and the prefab.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if(input == null)
            input = FindObjectOfType<InputController>();

        if(content == null)
            content = transform.Find("VLayout/ImageBottomBg/ScrollViewContent/Viewport/Content");
        if(subTypeContent == null)
            subTypeContent = transform.Find("VLayout/ImageSubTypeBg");
        if(roomSubTypeContent == null)
            roomSubTypeContent = transform.Find("VLayout/ImageSubTypeBg/ToggleGroupRoomSubType");
        if(furnitureSubTypeContent == null)
            furnitureSubTypeContent = transform.Find("VLayout/ImageSubTypeBg/ToggleGroupFurnitureSubType");
        if(specialSubTypeContent == null)
            specialSubTypeContent = transform.Find("VLayout/ImageSubTypeBg/ToggleGroupSpecialSubType");

		if(furnitureItemGO == null)
			furnitureItemGO = Resources.Load("Prefabs/Pages/FurnitureItem") as GameObject;
        
        if (textFacilityEmpty == null)
            textFacilityEmpty = transform.Find("VLayout/ImageBottomBg/TextEmpty").GetComponent<Text>();

        // _type is still kNone here, so this assignment runs UpdateFurnitureType and fills the
        // grid with facilities.
        type = FurnitureType.kFacility;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

	/// <summary>
	/// Runs once per actual category change. The facility tab builds its list here; the other three
	/// tabs pick or re-apply a sub-type and leave the list building to that sub-type's setter. Each
	/// branch also animates the three toggle groups over 0.3 seconds.
	/// </summary>
	private void UpdateFurnitureType()
	{
        List<BaseData> listBaseData = new List<BaseData>();

        if (_type == FurnitureType.kFacility)
		{
            // Clearing these means the next visit to the room or furniture tab falls back to
            // wallpaper or table-and-chair. The special sub-type is not cleared, so the special
            // tab reopens on its last sub-type.
            roomSubType = RoomSubType.kNone;
            furnitureSubType = FurnitureSubType.kNone;

            roomSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
			furnitureSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
            specialSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
            
            // Sorted by ascending unlockLv. A facility the user has but that is not in inventory
            // is left out; one the user lacks is shown as its catalog entry. For example, with no
            // instance the FacilityData itself is listed, and with an instance where isInventory
            // is true the instance is listed instead.
            var listData = Singleton<GameDataManager>.Instance.GetFacilityDataList().OrderBy(data => data.unlockLv);
            foreach(var facilityData in listData)
            {
                FacilityInstanceData facilityInstance = Singleton<GameDataManager>.Instance.userData.CheckFacilityIsExist(facilityData);
                if(facilityInstance != null)
                {
                    if(facilityInstance.isInventory)
                        listBaseData.Add(facilityInstance);
                }
                else
                    listBaseData.Add(facilityData);
            }

            StartCoroutine(UpdateContent(listBaseData));
        }
        else if (_type == FurnitureType.kRoom)
        {
            // Re-applies the previous sub-type so its list is rebuilt, since the setter alone
            // would ignore the same value; with no previous choice it defaults to wallpaper.
            if (roomSubType != RoomSubType.kNone)
            {
                var tmp = roomSubType;
                roomSubType = RoomSubType.kNone;
                roomSubType = tmp;
            }
            else
                roomSubType = RoomSubType.kWallpaper;

			roomSubTypeContent.DOLocalMoveY(0f, 0.3f).SetEase(Ease.InOutSine);
			furnitureSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
            specialSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
        }
        else if (_type == FurnitureType.kFurniture)
        {
            if(furnitureSubType != FurnitureSubType.kNone)
            {
                var tmp = furnitureSubType;
                furnitureSubType = FurnitureSubType.kNone;
                furnitureSubType = tmp;
            }
            else
                furnitureSubType = FurnitureSubType.kTableAndChair;

            roomSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
			furnitureSubTypeContent.DOLocalMoveY(0f, 0.3f).SetEase(Ease.InOutSine);
            specialSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
        }
        else if(_type == FurnitureType.kSpecial)
        {
            if(specialSubType != SpecialSubType.kNone)
            {
                var tmp = specialSubType;
                specialSubType = SpecialSubType.kNone;
                specialSubType = tmp;
            }
            else
                specialSubType = SpecialSubType.kPet;

            roomSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
			furnitureSubTypeContent.DOLocalMoveY(-80f, 0.3f).SetEase(Ease.InOutSine);
            specialSubTypeContent.DOLocalMoveY(0f, 0.3f).SetEase(Ease.InOutSine);
        }
	}

    /// <summary>
    /// The early return for kNone is what makes the kNone half of the re-select step in
    /// UpdateFurnitureType build nothing.
    /// </summary>
    private void UpdateRoomSubType()
    {
        if (_roomSubType == RoomSubType.kNone)
            return;

        List<BaseData> listBaseData = new List<BaseData>();

        // Every sub-type below filters this level-ordered decoration catalog the same way: for
        // each entry of the matching decoration type, an owned instance with the same id and
        // isInventory set is listed in its place; otherwise the catalog entry is listed only if
        // canShow is true.
        var listData = Singleton<GameDataManager>.Instance.GetDecorationDataList().OrderBy(data => data.unlockLv);
        // If it is wallpaper...
        if (_roomSubType == RoomSubType.kWallpaper)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kWallPaper)
                {
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }

            StartCoroutine(UpdateContent(listBaseData));
        }

        // If it is floor tile...
        if (_roomSubType == RoomSubType.kFloorTile)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kFloor)
                {
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }

            StartCoroutine(UpdateContent(listBaseData));
        }

        // If it is expand...
        if (_roomSubType == RoomSubType.kExpand)
        {
            // The list stays empty; the true flag makes UpdateContent add the single expand entry
            // instead.
            StartCoroutine(UpdateContent(listBaseData, true));
        }
    }

	/// <summary>
	/// Same pattern as UpdateRoomSubType. All four sub-types share the single StartCoroutine call
	/// at the end.
	/// </summary>
	private void UpdateFurnitureSubType()
	{
		if(_furnitureSubType == FurnitureSubType.kNone)
			return;
		       
        List<BaseData> listBaseData = new List<BaseData>();

        var listData = Singleton<GameDataManager>.Instance.GetDecorationDataList().OrderBy(data => data.unlockLv);
        if (_furnitureSubType == FurnitureSubType.kTableAndChair)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kTableAndChairs)
                {
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }
        }

        if (_furnitureSubType == FurnitureSubType.kWallDecoration)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kWallDecoration || deco.type == DecorationData.DecorationType.kBanner)
                {
                    // Wall decorations match only instances that are in inventory, but banners
                    // match any owned instance with that id, whether or not isInventory is set.
                    DecorationInstanceData decorationInstanceData = (deco.type == DecorationData.DecorationType.kWallDecoration)?
                        Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory):
                        Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }
        }

        if (_furnitureSubType == FurnitureSubType.kDecoration)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kDecoration)
                {
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }
        }

        if (_furnitureSubType == FurnitureSubType.kCarpet)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kCarpet)
                {
                    // Carpets also ignore isInventory, so any owned carpet instance replaces its
                    // catalog entry.
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }
        }

        StartCoroutine(UpdateContent(listBaseData));
    }

    /// <summary>
    /// Same filtering as the other sub-types, for pets and for the kFDecoration type.
    /// </summary>
    private void UpdateSpecialSubType()
    {
        if (_specialSubType == SpecialSubType.kNone)
            return;
        
        List<BaseData> listBaseData = new List<BaseData>();

        var listData = Singleton<GameDataManager>.Instance.GetDecorationDataList().OrderBy(data => data.unlockLv);
        // If it is pet...
        if (_specialSubType == SpecialSubType.kPet)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kPet)
                {
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }
        }

        if (_specialSubType == SpecialSubType.kFDecoration)
        {
            foreach (var deco in listData)
            {
                if (deco.type == DecorationData.DecorationType.kFDecoration)
                {
                    DecorationInstanceData decorationInstanceData = Singleton<GameDataManager>.Instance.userData.listDecorationInstance.Find(d => d.decorationId == deco.id && d.isInventory);
                    if (decorationInstanceData != null)
                        listBaseData.Add(decorationInstanceData);
                    else if (deco.canShow)
                        listBaseData.Add(deco);
                }
            }
        }
        
        StartCoroutine(UpdateContent(listBaseData));
    }

    /// <summary>
    /// Rebuilds the grid from listBaseData, or with isExpand true, from the room-unlock state
    /// alone. Destroy is deferred by Unity until the end of the frame, so waiting one frame before
    /// refilling makes sure the old children are gone before content.childCount is tested below.
    /// </summary>
    private IEnumerator UpdateContent(List<BaseData> listBaseData, bool isExpand = false)
    {
        foreach (Transform child in content)
            Destroy(child.gameObject);

        yield return 0;
        
        if (!isExpand)
        {
            foreach (var baseData in listBaseData)
            {
                // Each item gets its data and ClickItem as its callback. SetParent with false
                // keeps the prefab's local layout values rather than its world position.
                FurnitureItem item = Instantiate(furnitureItemGO).GetComponent<FurnitureItem>();

                item.data = baseData;
                item.callback = ClickItem;
                item.transform.SetParent(content, false);
            }
        }
        else
        {
            // The expand entry appears only while roomUnlockRequire has entries; with none, the
            // grid stays empty.
            if (Singleton<GameDataManager>.Instance.userData.roomUnlockRequire.Count > 0)
            {
                FurnitureItem item = Instantiate(furnitureItemGO).GetComponent<FurnitureItem>();

                item.isExpand = true;
                item.callback = ClickItem;
                item.transform.SetParent(content, false);
            }
        }

        // childCount here counts only the new items, thanks to the frame wait above.
        if (_type == FurnitureType.kFacility)
            textFacilityEmpty.gameObject.SetActive(content.childCount <= 0);
        else
            textFacilityEmpty.gameObject.SetActive(false);
        
        yield return 0;
    }

	/// <summary>
	/// Handles both tab buttons and item buttons (ClickItem routes through here). Dispatch is by
	/// the button's GameObject name, so renaming a button in the scene silently drops it into the
	/// default case.
	/// </summary>
	public override void PageBtnClick(Button button)
	{
        if (tempButton == button)
            return;
        tempButton = button;

		base.PageBtnClick(button);

		switch(button.name)
		{
			case "ButtonFacility":
				type = FurnitureType.kFacility;
				break;
			case "ButtonWallAndFloor":
				type = FurnitureType.kRoom;
				break;
			case "ButtonFurniture":
                type = FurnitureType.kFurniture;
                // Picking the furniture tab advances the tutorial only when tutorialStep is 1 and
                // CurrentStep() is 6.
                if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1 && Singleton<TutorialManager>.Instance.CurrentStep() == 6)
                    Singleton<TutorialManager>.Instance.TutorialNext();
				break;
            case "ButtonSpecial":
                type = FurnitureType.kSpecial;
				break;
			case "ButtonWallpaper":
				roomSubType = RoomSubType.kWallpaper;
				break;
			case "ButtonFloorTile":
				roomSubType = RoomSubType.kFloorTile;
				break;
			case "ButtonExpand":
				roomSubType = RoomSubType.kExpand;
				break;
			case "ButtonTableAndChair":
				furnitureSubType = FurnitureSubType.kTableAndChair;
				break;
			case "ButtonWallDecoration":
				furnitureSubType = FurnitureSubType.kWallDecoration;
				break;
			case "ButtonDecoration":
				furnitureSubType = FurnitureSubType.kDecoration;
				break;
			case "ButtonCarpet":
				furnitureSubType = FurnitureSubType.kCarpet;
				break;
			case "ButtonPet":
				specialSubType = SpecialSubType.kPet;
				break;
            case "ButtonFDecoration":
				specialSubType = SpecialSubType.kFDecoration;
				break;
			case "ButtonBack":
				ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Called by a FurnitureItem when it is clicked. It first routes the item's button through
	/// PageBtnClick, which makes that button tempButton and runs the base handler unless it was
	/// also the last button pressed.
	/// </summary>
	private void ClickItem(FurnitureItem item)
    {
        PageBtnClick(item.buttonItem);
        
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1)
        {
            // During tutorial step 1 at CurrentStep() 2 or 7, the click registers the tutorial
            // object with the input controller, advances the tutorial and closes the page,
            // skipping every purchase and placement branch below.
            if (Singleton<TutorialManager>.Instance.CurrentStep() == 2 || Singleton<TutorialManager>.Instance.CurrentStep() == 7)
            {
                input.AddTutorialIsoGameObject(TutorialManager.TutorialStep.Shop, Singleton<TutorialManager>.Instance.CurrentStep());
                Singleton<TutorialManager>.Instance.TutorialNext();
                ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
                return;
            }
        }

        if (item.isExpand)
        {
            if(item.canBuy)
            {
                // The unlock request carries no parameters; on success ProcessRequestCallback
                // reloads the Main scene.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/user/unlock-room", dictionary, this, true, true, true);
            }
            else
            {
                // An expand entry that cannot be bought always points the redirect at the coin
                // payment tab.
                PopupRedirect tmpPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                tmpPopup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(CurrencyData.Type.kCoin));
                tmpPopup.message = string.Empty;
                tmpPopup.redirectTextChinese = "前往儲值";
                tmpPopup.redirectTextEnglish = "Get more";
                tmpPopup.redirectPage = "payment_coin";
                tmpPopup.popupResultButton = OnPopupButtonClick;
            }
        }
		else if(item.canBuy)
        {
            // This is an exact type test, so only plain DecorationData entries, meaning unowned
            // catalog items, can reach the confirm popup; instances and facility data go straight
            // to placement.
            if(item.data.GetType() == typeof(DecorationData))
            {
                DecorationData dec = item.data as DecorationData;

                // These four decoration types are bought through a confirm popup and the buy
                // request; every other buyable entry is handed to the input controller for
                // placement and the page closes.
                if(dec.type == DecorationData.DecorationType.kWallPaper || 
                   dec.type == DecorationData.DecorationType.kFloor ||
                   dec.type == DecorationData.DecorationType.kBanner ||
                   dec.type == DecorationData.DecorationType.kCarpet)
                {
                    // Kept so OnPopupButtonClick and the buy reply know which item the
                    // confirmation belongs to.
                    _tempItem = item;
                    PopupYesNo tmpPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupYesNo", 0.3f, PopupPage.PopupTag.Normal) as PopupYesNo;

                    tmpPopup.title = "確定要購買" + dec.name + "?";
                    tmpPopup.message = string.Empty;
                    tmpPopup.price = dec.price;
                    tmpPopup.priceType = dec.priceType;
                    tmpPopup.popupResultButton = OnPopupButtonClick;
                }
                else
                {
                    input.AddIsoGameObject(item.data);

                    ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
                }
            }
            else
            {
                input.AddIsoGameObject(item.data);

                ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
            }
        }
        else
        {
            // Currencies other than coin and realCoin get a plain message popup, loaded from the
            // path in the config manager, with no way to buy more.
            if(item.priceType != CurrencyData.Type.kCoin && item.priceType != CurrencyData.Type.kRealCoin)
            {
                ConfirmMessagePopupPage tmpPopup = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
                tmpPopup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(item.priceType));
                tmpPopup.message = string.Empty;
            }
            else
            {
                PopupRedirect tmpPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupRedirect", 0.3f, PopupPage.PopupTag.Normal) as PopupRedirect;
                tmpPopup.title = string.Format(Localization.Get("lblCurrencyNotEnough"), CurrencyData.GetNameByType(item.priceType));
                tmpPopup.message = string.Empty;
                tmpPopup.redirectTextChinese = "前往儲值";
                tmpPopup.redirectTextEnglish = "Get more";
                // For example, realCoin gives "payment_gem" and coin gives "payment_coin";
                // OnPopupButtonClick reads this string back to choose the payment tab.
                tmpPopup.redirectPage = (item.priceType == CurrencyData.Type.kRealCoin) ? "payment_gem" : "payment_coin";
                tmpPopup.popupResultButton = OnPopupButtonClick;
            }
        }
	}

    /// <summary>
    /// Shared result handler for every popup this page opens. It branches on the popup's exact type
    /// and the pressed button's name.
    /// </summary>
    public void OnPopupButtonClick(PopupPage popup, Button button)
    {
        if (popup.GetType() == typeof(PopupYesNo))
        {
            // Only the confirm button on a popup whose stored item still holds catalog
            // DecorationData sends a buy request; any other button closes without action.
            if (button.name == "ButtonConfirm" && _tempItem.data.GetType() == typeof(DecorationData))
            {
                DecorationData dec = _tempItem.data as DecorationData;

                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("decoration_id", dec.id.ToString());
                // Fixed values of 1 are sent for x, y, rotation and in_inventory together with the
                // decoration id.
                dictionary.Add("x", "1");
                dictionary.Add("y", "1");
                dictionary.Add("rotation", "1");
                dictionary.Add("in_inventory", "1");

                Singleton<RestaurantRequest>.Instance.CallAPI("https://restaurant.example/api/decoration/buy", dictionary, this, true, true, true);
            }
        }
        else if (popup.GetType() == typeof(PopupRedirect))
        {
            PopupRedirect p = popup as PopupRedirect;
            // Both conditions are needed: the redirect button must be pressed and redirectPage
            // must contain "payment". A page containing "gem" opens the Gem tab; anything else
            // opens the Coin tab.
            if (button.name == "ButtonRedirect" && p.redirectPage.Contains("payment"))
            {
                var paymentPopup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
                paymentPopup.popuptab = p.redirectPage.Contains("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
            }
        }
    }

	/// <summary>
	/// Replies are matched by request URL. Both handled requests act only when error_code is 0, and
	/// the method returns Continue in every case.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
	{
        switch (request.url)
        {
			// 解鎖房間
            case "https://restaurant.example/api/user/unlock-room":
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // A successful room unlock reloads the whole Main scene with freshly gathered
                    // resource data rather than updating this page.
                    Singleton<AssetManager>.Instance.ReleaseAndLoadScene("Main", Singleton<GameDataManager>.Instance.GetLoadResourceData(), null);
                }
                else
                {
                    // A failed unlock is only logged, with the request's apiErrorCode.
                    Debug.Log("https://restaurant.example/api/user/unlock-room : " + request.apiErrorCode);
                }
                break;
			// 購買家具
			case "https://restaurant.example/api/decoration/buy":
                if (jsonNode["error_code"].AsInt == 0)
                {
                    // Nothing is changed unless the reply carries a new_instance node.
                    if (jsonNode["data"]["new_instance"] != null)
                    {
                        UserData userData = Singleton<GameDataManager>.Instance.userData;

                        DecorationInstanceData d = userData.AddDecorationInstance(jsonNode["data"]["new_instance"]);
                        // The price and currency type come from the decoration linked to the new
                        // instance, not from the popup that was shown.
                        DecorationData dec = d.decoration;
                        
                        // Add or Minus the currency here
                        if (dec.priceType == CurrencyData.Type.kRealCoin)
                            userData.realCoin -= dec.price;
                        else
                            userData.coin -= dec.price;

                        // Sent after the currency is deducted, so listeners see the new balance.
                        SimpleBroadcastEvent.UserDataUpdated(userData);

                        // Swapping the item's data to the owned instance means a later click no
                        // longer passes the exact DecorationData test and goes to placement
                        // instead of buying again.
                        _tempItem.data = d;
                        _tempItem = null;
                    }
                }
                break;
        }

        // Returned for every URL, including failures and ones not handled here.
        return RequestCallbackResult.Continue;
    }
}
