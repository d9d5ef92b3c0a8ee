/*
 * Shows a book of dishes and, while another player's profile held in tempUserData is being viewed,
 * lets the player order one dish from that friend as a friend mission. Start decides whether the
 * order button exists. The book's click callback picks the dish and enables the button, the
 * confirm popup sends the assignment, and the request callback stores the returned mission.
 * _iconBase and _friendMissionData carry the selection and any pending mission between these
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.Audio;
using SolneNo.UI_Page;
using SimpleJSON;
using DG.Tweening;
using Dorretra.Network;

public class BookPage : SubPage, IRequestCallBack
{
	public Book book;
	public Button buttonOrder;

	private IconBase _iconBase;
	/// <summary>
	/// A mission to the viewed friend that is still in kRequest or kReject status. While it is set,
	/// the order button stays disabled.
	/// </summary>
	private FriendMissionData _friendMissionData;

	protected override void Awake ()
	{
		base.Awake ();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();

		book.callback = OnMenuClickback;
		// The button is shown only for a viewed player who is in the friend list with kFriend or
		// kAccept status, and only when CanOrderFriendMission allows it. It starts disabled until
		// a dish is picked.
		if (Singleton<GameDataManager>.Instance.tempUserData != null)
		{
			FriendData foundFriendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find (delegate (FriendData f) {
				return (f.status == FriendData.FriendStatus.kFriend || f.status == FriendData.FriendStatus.kAccept) && f.id == Singleton<GameDataManager>.Instance.tempUserData.id;
			});
			if (foundFriendData != null)
			{
				bool showButton = false;
				if (Singleton<GameDataManager>.Instance.userData.CanOrderFriendMission ())
				{
					showButton = true;
				}

				buttonOrder.gameObject.SetActive (showButton);
				buttonOrder.interactable = false;

				_friendMissionData = Singleton<GameDataManager>.Instance.userData.listFriendMission.Find (delegate (FriendMissionData fm) {
					return fm.toUserId == Singleton<GameDataManager>.Instance.tempUserData.id && (fm.status == FriendMissionData.FriendMissionStatus.kRequest || fm.status == FriendMissionData.FriendMissionStatus.kReject);
				});
				// An existing mission is marked in the book, so the player sees which dish was
				// already ordered.
				if (_friendMissionData != null)
				{
					book.SetFriendMissionIconBase (_friendMissionData.itemId);
				}
			}
			else
			{
				buttonOrder.gameObject.SetActive (false);
			}
		}
		else
		{
			buttonOrder.gameObject.SetActive (false);
		}
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();
	}

	public override void OnTransitionEnd (PageTransitionData transitionData)
	{
		base.OnTransitionEnd (transitionData);

		// Item tooltips are set up only once the page transition has finished.
		book.SetupItemsTooltip ();
	}

	public override void PageBtnClick (Button button)
	{
		base.PageBtnClick (button);
		
		switch (button.name)
		{
		case "ButtonBack" :
			ClosePage (PageTransitionAniType.PlayTogether);
			break;

		case "ButtonOrder" :
			// _iconBase is set before this can run, because the button becomes interactable only
			// after OnMenuClickback selects a dish.
			PopupMenuOrder popupMenuOrder = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupMenuOrder", 0.3f, PopupPage.PopupTag.Normal) as PopupMenuOrder;
			popupMenuOrder.itemData = _iconBase.iconData as ItemData;
			popupMenuOrder.popupResultButton = OnPopupButtonClick;
			break;
		}
	}
	
	public void OnMenuClickback (IconBase iconBase)
	{
		RestaurantAudio.Instance.PlayDefualtButtonClickSound ();

		// Without an order button, clicks only play the sound and change no selection.
		if (!buttonOrder.gameObject.activeSelf)
		{
			return;
		}

		if (_iconBase != null)
		{
			_iconBase.selected = false;
		}
		_iconBase = iconBase;
		_iconBase.selected = true;

		if (_friendMissionData == null)
		{
			buttonOrder.interactable = true;
		}
	}

	public void OnPopupButtonClick (PopupPage popup, Button button)
	{
		if (button.name == "ButtonConfirm")
		{
			PopupMenuOrder popupMenuOrder = popup as PopupMenuOrder;

			Dictionary<string, string> dicParam = new Dictionary<string, string> ();
			// The request names the viewed friend, the chosen item and the amount picked in the
			// popup.
			dicParam.Add ("to_game_user_id", Singleton<GameDataManager>.Instance.tempUserData.id.ToString ());
			dicParam.Add ("item_id", popupMenuOrder.itemData.id.ToString ());
			dicParam.Add ("amount", popupMenuOrder.amount.ToString ());
			Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-server.example/api/friend/assign-mission", dicParam, this, true, true, true);
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url)
		{
		case "https://game-server.example/api/friend/assign-mission" :
			if (jsonNode ["error_code"].AsInt == 0 && jsonNode ["data"] ["friend_mission"] != null)
			{
				_friendMissionData = new FriendMissionData (jsonNode ["data"] ["friend_mission"]);
				Singleton<GameDataManager>.Instance.userData.UpdateFriendMissionData (_friendMissionData);

				book.SetFriendMissionIconBase (_friendMissionData.itemId);
				// Disabling the button after the mission is stored blocks a second order.
				// OnMenuClickback will not re-enable it, because _friendMissionData is now set.
				buttonOrder.interactable = false;
			}
			break;
		}
		return RequestCallbackResult.Continue;
	}
}
