/*
 * Shows the car mission: a list of sub-missions, a detail panel for the selected one, a countdown,
 * and a final reward that unlocks when every sub-mission is done. UpdateContent rebuilds the
 * reward texts, icon list and selection from user data, and runs again after each successful
 * complete or final-complete request. Selecting an icon sets the index property, which refreshes
 * the detail panel and _subMissionData. The order button then either sends the completion directly
 * or, for star sub-missions, opens a popup. OnRequestCompleteSetup hands reward text positions to
 * MainScene through the broadcast event subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SolneNo.Audio;
using SolneNo.UI_Page;
using SimpleJSON;
using DG.Tweening;
using Dorretra.Network;

public class CarMissionPage : SubPage, IRequestCallBack
{
	public Transform rewardCouponContent;
	public GameObject iconBase;
	public Sprite unknownSprite;
	public Sprite finalClaimSprite;
	public Sprite finalCannotClaimSprite;
	public Transform subMissionContent;
	public Text textRemainTime;
	public Text textSubMissionName;
	public Text textSubMissionCoin;
	public Text textSubMissionExp;
	public Text textSubMissionRequire;
	public Image imageSubMissionIcon;
	public EventTrigger iconEventTrigger;
	public Transform rarityTransform;
	public Text textFinalCoin;
	public Text textFinalExp;
	public Text textFinalRealCoin;
	public Text textFinalCoupon2;
	public Text textFinalCoupon3;
	public Button buttonOrder;
	public Button buttonFinalClaim;
	public Image imageDetailDone;
	public Image imageFinalDone;

	/// <summary>
	/// Cached in Start for the countdown and the final reward positions. UpdateContent and
	/// UpdateSubMissionDetail read user data again instead.
	/// </summary>
	private CarMissionData carMissionData;
	private IconBase _iconBase;
	/// <summary>
	/// Selected sub-mission index. 0 means nothing is selected yet, and the first build then
	/// selects index 1.
	/// </summary>
	private int _index;
	/// <summary>
	/// Write-only. A new value refreshes the detail panel unless it is -1, and setting the current
	/// value does nothing. Code that needs a refresh with the same index calls
	/// UpdateSubMissionDetail directly.
	/// </summary>
	private int index
	{
		set
		{
			if (value != _index)
			{
				_index = value;
				if (_index != -1)
				{
					UpdateSubMissionDetail ();
				}
			}
		}
	}
	private SubMissionData _subMissionData;

	protected override void Awake ()
	{
		base.Awake ();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		
		SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;
		
		if (Singleton<GameDataManager>.Instance.userData.carMissionData != null)
		{
			carMissionData = Singleton<GameDataManager>.Instance.userData.carMissionData;
			StartCoroutine (UpdateContent ());
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();

		// Shown as hours, minutes and seconds: a remainTime of 3725 gives 01:02:05. At zero or
		// below, the text keeps its last value.
		if (carMissionData != null && carMissionData.remainTime > 0)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds (carMissionData.remainTime);
			textRemainTime.text = (new DateTime (timeSpan.Ticks)).ToString ("HH:mm:ss");
		}
	}

	public override void PageBtnClick (Button button)
	{
		base.PageBtnClick (button);

		// After the switch, the item tooltip is hidden whichever button was pressed.
		switch (button.name)
		{
			case "ButtonOrder" :
				// Star sub-missions need the player to choose which food to hand in, so a popup
				// collects it. Item sub-missions are sent at once with an empty resource_id.
				if (_subMissionData.type == SubMissionData.SubMissionType.kStar)
				{
					PopupSubMissionStar popupSubMissionStar = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupSubMissionStar", 0.3f, PopupPage.PopupTag.Normal) as PopupSubMissionStar;
					popupSubMissionStar.popupResultButton = PopupButtonClick;
					popupSubMissionStar.subMissionData = _subMissionData;
				}
				else
				{
					Dictionary<string, string> dicParam = new Dictionary<string, string> ();
					dicParam.Add ("index", _index.ToString ());
					dicParam.Add ("resource_id", string.Empty);
					Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-server.example/api/car-mission/complete", dicParam, this, true, true, true);
				}
				break;

			case "ButtonFinalClaim" :
				Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-server.example/api/car-mission/final-complete", new Dictionary<string, string> (), this, true, true, true);
				break;
			
			case "ButtonBack" :
				ClosePage (PageTransitionAniType.PlayTogether);
				break;
		}
		(Singleton<PageManager>.Instance.currMainPage as MainScene).itemDataTooltip.Hide ();
	}

	private IEnumerator UpdateContent()
	{
		// This local shadows the field and is reread, so a rebuild after a request shows current
		// data.
		CarMissionData carMissionData = Singleton<GameDataManager>.Instance.userData.carMissionData;

		textFinalCoin.text = carMissionData.rewardCoin.ToString ();
		textFinalExp.text = carMissionData.rewardExp.ToString ();
		textFinalRealCoin.text = carMissionData.rewardRealCoin.ToString ();
		// When neither coupon reward is positive, the whole coupon row is hidden instead of
		// showing zeros.
		if (carMissionData.rewardCoupon2 > 0 || carMissionData.rewardCoupon3 > 0)
		{
			textFinalCoupon2.text = carMissionData.rewardCoupon2.ToString ();
			textFinalCoupon3.text = carMissionData.rewardCoupon3.ToString ();
		}
		else
		{
			rewardCouponContent.gameObject.SetActive (false);
		}

		// The button is clickable only when every sub-mission is completed and the final reward is
		// not yet taken. The sprite depends only on completion, so a claimed mission keeps the
		// claim sprite with imageFinalDone shown.
		buttonFinalClaim.interactable = carMissionData.isRewarded ? false : carMissionData.completedCount == carMissionData.dicSubMission.Count;
		buttonFinalClaim.image.sprite = carMissionData.completedCount == carMissionData.dicSubMission.Count ? finalClaimSprite : finalCannotClaimSprite;
		imageFinalDone.gameObject.SetActive (carMissionData.isRewarded);

		foreach (Transform child in subMissionContent)
		{
			Destroy (child.gameObject);
		}
		
		// Waits a frame so the destroyed icons are gone before new ones are added.
		yield return 0;

		// Item sub-missions show owned versus required amounts: the owned amount comes from the
		// item instance, or is 0 with the plain item definition when nothing is owned. Star
		// sub-missions show the unknown sprite with -1 as the owned amount.
		foreach (SubMissionData subMissionData in carMissionData.dicSubMission.Values)
		{
			IconBase instance = Instantiate (iconBase).GetComponent<IconBase>();

			if (subMissionData.type == SubMissionData.SubMissionType.kItem)
			{
				ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId (subMissionData.itemId);
				ItemData itemData = (itemInstanceData != null) ? itemInstanceData.item : Singleton<GameDataManager>.Instance.GetItemDataById (subMissionData.itemId);
				int amount = (itemInstanceData != null) ? itemInstanceData.amount : 0;

				instance.iconData = itemData;
				instance.SetAmount (amount, subMissionData.amount);
				instance.SetRarity (itemData.star);
			}
			else if (subMissionData.type == SubMissionData.SubMissionType.kStar)
			{
				instance.sprite = unknownSprite;
				instance.SetAmount (-1, subMissionData.amount);
				instance.SetRarity (subMissionData.starLv);
			}

			instance.needBackground = true;
			instance.completed = subMissionData.completed;
			instance.clickCallback = SubMissionOnClickCallback;
			// The icon's name holds its sub-mission index, which SubMissionOnClickCallback parses
			// back.
			instance.name = subMissionData.index.ToString ();
			instance.transform.SetParent (subMissionContent);

			// On the first build the icon with index 1 becomes the selection. On later builds the
			// icon matching the current _index stays selected.
			if (_index == 0)
			{
				if (subMissionData.index == 1)
				{
					_iconBase = instance;
				}
			}
			else
			{
				if (subMissionData.index == _index)
				{
					_iconBase = instance;
				}
			}
		}
		
		yield return 0;

		// Setting index to 1 runs the setter, which refreshes the detail panel. On a rebuild
		// _index is unchanged, so the setter would skip it and the detail is refreshed directly.
		if (_index == 0)
		{
			index = 1;
			_iconBase.selected = true;
		}
		else
		{
			UpdateSubMissionDetail ();
			_iconBase.selected = true;
		}
	}

	private void UpdateSubMissionDetail ()
	{
		CarMissionData carMissionData = Singleton<GameDataManager>.Instance.userData.carMissionData;
		// dicSubMission is looked up by the selected index, so _index must be one of its keys.
		_subMissionData = carMissionData.dicSubMission [_index];

		textSubMissionCoin.text = _subMissionData.rewardCoin.ToString ();
		textSubMissionExp.text = _subMissionData.rewardExp.ToString ();

		// The trigger is found or added once, and its entries are cleared on every refresh so no
		// tooltip registration from an earlier selection remains. Only item sub-missions register
		// a new one.
		if (iconEventTrigger == null)
		{
			iconEventTrigger = imageSubMissionIcon.GetComponent<EventTrigger> ();
			if (iconEventTrigger == null)
			{
				iconEventTrigger = imageSubMissionIcon.gameObject.AddComponent<EventTrigger> ();
			}
		}
		iconEventTrigger.triggers.Clear ();

		MainScene mainScene = Singleton<PageManager>.Instance.currMainPage as MainScene;
		mainScene.itemDataTooltip.Hide ();

		if (_subMissionData.type == SubMissionData.SubMissionType.kItem)
		{
			ItemInstanceData itemInstanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId (_subMissionData.itemId);
			ItemData itemData = (itemInstanceData != null) ? itemInstanceData.item : Singleton<GameDataManager>.Instance.GetItemDataById (_subMissionData.itemId);
			int amount = (itemInstanceData != null) ? itemInstanceData.amount : 0;

			imageSubMissionIcon.sprite = itemData.spriteIcon;
			textSubMissionName.text = itemData.name;
			textSubMissionRequire.text = amount + "/" + _subMissionData.amount;
			// Owning 3 of 5 shows "3/5" in brown and keeps the order button disabled. Owning 5 of
			// 5 turns the text green and enables the button unless the sub-mission is already
			// completed.
			textSubMissionRequire.color = (amount >= _subMissionData.amount) ? RestaurantConfig.greenColor : RestaurantConfig.brownColor;
			buttonOrder.interactable = _subMissionData.completed ? false : amount >= _subMissionData.amount;

			int starLv = 0;
			// Each child of rarityTransform is a star slot. With star 3, the first three are
			// active and the rest hidden.
			foreach (Transform child in rarityTransform)
			{
				child.gameObject.SetActive (itemData.star > starLv);
				starLv++;
			}

			mainScene.RegistItemDataTooltip (iconEventTrigger, itemData.id);
		}
		else if (_subMissionData.type == SubMissionData.SubMissionType.kStar)
		{
			// The required food is not known ahead for star sub-missions, so the owned amount is
			// shown as ?? and the button stays enabled until completion.
			textSubMissionRequire.text = "??/" + _subMissionData.amount;
			textSubMissionRequire.color = RestaurantConfig.greenColor;
			imageSubMissionIcon.sprite = unknownSprite;
			buttonOrder.interactable = _subMissionData.completed ? false : true;
			textSubMissionName.text = _subMissionData.starLv + "星食物";

			int starLv = 0;
			foreach (Transform child in rarityTransform)
			{
				child.gameObject.SetActive (_subMissionData.starLv > starLv);
				starLv++;
			}
		}

		imageDetailDone.gameObject.SetActive (_subMissionData.completed);
	}

	public void OnRequestCompleteSetup (string url)
	{
		// Gives MainScene the screen positions of the reward texts, plus the experience amount,
		// for these two requests.
		if (url == "https://game-server.example/api/car-mission/complete")
		{
			MainScene mainScene = mainPage as MainScene;
			mainScene.startCoinPos = textSubMissionCoin.rectTransform.position;
			mainScene.startExpPos = textSubMissionExp.rectTransform.position;

			mainScene.tempExp = _subMissionData.rewardExp;
		}
		else if (url == "https://game-server.example/api/car-mission/final-complete")
		{
			MainScene mainScene = mainPage as MainScene;
			mainScene.startCoinPos = textFinalCoin.rectTransform.position;
			mainScene.startExpPos = textFinalExp.rectTransform.position;
			mainScene.startRealCoinPos = textFinalRealCoin.rectTransform.position;
			mainScene.tempExp = carMissionData.rewardExp;
			// A coupon position is zero when that coupon is not rewarded.
			mainScene.startCoupon2Pos = carMissionData.rewardCoupon2 > 0 ? textFinalCoupon2.rectTransform.position : Vector3.zero;
			mainScene.startCoupon3Pos = carMissionData.rewardCoupon3 > 0 ? textFinalCoupon3.rectTransform.position : Vector3.zero;
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url)
		{
			case "https://game-server.example/api/car-mission/complete" :
				if (jsonNode ["error_code"].AsInt == 0)
				{
					RestaurantAudio.Instance.PlaySound ("sound_25", 1f);

					// A successful request rebuilds the whole page, so completion marks, counts
					// and the final claim button reflect the new user data.
					StartCoroutine (UpdateContent ());
				}
				else
				{
					// A failed sub-mission completion is only logged, with the request's API error
					// code.
					Debug.Log ("https://game-server.example/api/car-mission/complete : " + request.apiErrorCode);
				}
				break;

			case "https://game-server.example/api/car-mission/final-complete" :
				if (jsonNode ["error_code"].AsInt == 0)
				{
					StartCoroutine (UpdateContent ());
				}
				break;
		}

		return RequestCallbackResult.Continue;
	}

	public void SubMissionOnClickCallback (IconBase iconBase)
	{
		RestaurantAudio.Instance.PlayDefualtButtonClickSound ();

		if (_iconBase != null)
		{
			_iconBase.selected = false;
		}
		_iconBase = iconBase;
		_iconBase.selected = true;

		// The index comes from the icon name set in UpdateContent. Clicking the already selected
		// icon changes only the highlight.
		index = int.Parse (iconBase.name);
	}

	public void PopupButtonClick (PopupPage popupPage, Button button)
	{
		if (popupPage.GetType () == typeof (PopupSubMissionStar))
		{
			PopupSubMissionStar popupSubMissionStar = popupPage as PopupSubMissionStar;
			switch (button.name)
			{
			// Sends the food picked in the popup as resource_id for the current index.
			case "ButtonConfirm" :
				Dictionary<string, string> dicParam = new Dictionary<string, string> ();
				dicParam.Add ("index", _index.ToString ());
				dicParam.Add ("resource_id", popupSubMissionStar.iconBase.iconData.id.ToString());
				Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-server.example/api/car-mission/complete", dicParam, this, true, true, true);
				break;
			// Cancelling resets the reward start positions on MainScene and sets tempExp to -1.
			case "ButtonCancel" :
				(mainPage as MainScene).startCoinPos = Vector3.zero;
				(mainPage as MainScene).startExpPos = Vector3.zero;
				(mainPage as MainScene).tempExp = -1;
				break;
			}
		}
	}
}
