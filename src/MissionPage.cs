/*
 * Shows the player's mission list and carries out serving and cancelling for it. Start fills the
 * list with one MissionItem per mission, or with a single tutorial mission during tutorial step 4.
 * A card's button press reaches OnMissionItemCallback, which remembers the card in
 * _tempMissionItem and sends a complete or cancel request. When materials are short it first opens
 * a premium-currency popup. A successful response reaches ProcessRequestCallback, whose
 * UpdateMissionItem refreshes the other cards and gives the handled card the next unshown mission
 * or removes it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SolneNo.UI_Page;
using SolneNo.Utility;
using SolneNo.Localization;
using SimpleJSON;
using Dorretra.Network;

public class MissionPage : SubPage, IRequestCallBack
{
	#region Public Attribute
	public Transform content;
	public GameObject missionItemGO;
	public Transform noMissionContent;
	public Transform missionContent;
	#endregion

	#region Private Attribute
	/// <summary>
	/// The card whose request is in flight; set on each serve or cancel and cleared by
	/// UpdateMissionItem once a successful response is handled.
	/// </summary>
	private MissionItem _tempMissionItem;
	/// <summary>
	/// Cards built by UpdateContent, used to match missions in the updated list to existing cards;
	/// the tutorial card is never added.
	/// </summary>
	private List<MissionItem> listMissionItem = new List<MissionItem> ();
	#endregion

	#region MonoBehaviour
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Start ()
	{
		base.Start ();

		if (content == null) {
			content = transform.Find ("ImageBg/ScrollView/Viewport/Content");
		}
		if (missionItemGO == null) {
			missionItemGO = Resources.Load ("Prefabs/Pages/MissionItem") as GameObject;
		}
		if (noMissionContent == null) {
			noMissionContent = transform.Find ("Panel");
		}
		if (missionContent == null) {
			missionContent = transform.Find ("ImageBg");
		}
		// Tutorial step 4 replaces the real list with one tutorial mission; without user data
		// neither panel is toggled.
		if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 4) {
			StartCoroutine (UpdateTutorialContent (1));
		} else {
			if (Singleton<GameDataManager>.Instance.userData != null) {
				if (Singleton<GameDataManager>.Instance.userData.listMission.Count > 0) {
					noMissionContent.gameObject.SetActive (false);
					StartCoroutine (UpdateContent ());
				} else {
					missionContent.gameObject.SetActive (false);
				}
			}
		}
		// Subscribed here and removed in OnDestroy, so a destroyed page receives no further
		// broadcasts.
		SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
	}
	#endregion

	#region Public Method

	public override void PageBtnClick (Button button)
	{
		base.PageBtnClick (button);
		// Only the back button is handled here; card buttons arrive through OnMissionItemCallback,
		// which also passes them here first.
		switch (button.name) {
		case "ButtonBack":
			ClosePage (PageTransitionAniType.PlayTogether);
			break;
		}
	}

	/// <summary>
	/// Hides the item tooltip as soon as the list scrolls.
	/// </summary>
	public void OnScrollRectChanged (Vector2 pos)
	{
		if (((MainScene)mainPage).itemDataTooltip.isShown) {
			((MainScene)mainPage).itemDataTooltip.Hide ();
		}
	}
	#endregion

	#region Private Method
	/// <summary>
	/// Rebuilds every card from userData.listMission one frame after clearing, so destroyed cards
	/// are gone first, and shows the empty panel instead when the list is empty.
	/// </summary>
	private IEnumerator UpdateContent ()
	{
		listMissionItem.Clear ();
		foreach (Transform t in content) {
			Destroy (t.gameObject);
		}
		yield return 0;

		if (Singleton<GameDataManager>.Instance.userData.listMission.Count > 0) {
			noMissionContent.gameObject.SetActive (false);
			missionContent.gameObject.SetActive (true);
			foreach (MissionData data in Singleton<GameDataManager>.Instance.userData.listMission) {
				GameObject go = Instantiate (missionItemGO);
				MissionItem missionItem = go.GetComponent<MissionItem> ();
				missionItem.missionData = data;
				missionItem.callback = OnMissionItemCallback;
				missionItem.transform.SetParent (content, false);
				listMissionItem.Add (missionItem);
			}
		} else {
			noMissionContent.gameObject.SetActive (true);
			missionContent.gameObject.SetActive (false);
		}
		yield return 0;
	}

	/// <summary>
	/// The tutorial card is not added to listMissionItem, so UpdateMissionItem never refreshes it.
	/// </summary>
	public IEnumerator UpdateTutorialContent (int step)
	{
		listMissionItem.Clear ();
		foreach (Transform t in content) {
			Destroy (t.gameObject);
		}
		yield return 0;

		noMissionContent.gameObject.SetActive (false);
		missionContent.gameObject.SetActive (true);

		GameObject go = Instantiate (missionItemGO);
		MissionItem missionItem = go.GetComponent<MissionItem> ();
		missionItem.missionData = MissionData.CreateTutorialMissionData (step);
		missionItem.callback = OnMissionItemCallback;
		missionItem.transform.SetParent (content, false);
		yield return 0;
	}
	#endregion

	#region Callback
	/// <summary>
	/// Routes card buttons by name: serve completes the mission and cancel drops it, both through
	/// the request queue outside the tutorial.
	/// </summary>
	public void OnMissionItemCallback (Button button, MissionItem missionItem)
	{
		PageBtnClick (button);
		if (button.name == "ButtonServe") {
			MainScene mainPage = this.mainPage as MainScene;
			_tempMissionItem = missionItem;
			// In the tutorial the serve completes locally with no request: reward positions and
			// exp go straight to MainScene, the card is destroyed and the page closes.
			if (Singleton<TutorialManager>.Instance.IsTutorial () && Singleton<TutorialManager>.Instance.tutorialStep == 4 && Singleton<TutorialManager>.Instance.CurrentStep () == 10) {
				Singleton<TutorialManager>.Instance.TutorialNext ();
				mainPage.startCoinPos = missionItem.textReward.GetComponent<RectTransform> ().position;
				mainPage.startExpPos = missionItem.textExp.GetComponent<RectTransform> ().position;
				mainPage.tempExp = missionItem.rewardExp;
				Destroy (missionItem.gameObject);
				RestaurantAudio.Instance.PlaySound ("sound_15");
				Singleton<TutorialManager>.Instance.FinishTutorialStep (4);
				ClosePage (PageTransitionAniType.PlayTogether);
			} else {
				// With every item in stock, serving is sent with use_real_coin as 0. Otherwise a
				// popup offers to pay premium currency at the cost from Formula.
				if (missionItem.canServe) {
					Dictionary<string,string> postData = new Dictionary<string, string> ();
					postData.Add ("mission_id", missionItem.missionData.id.ToString ());
					postData.Add ("use_real_coin", "0");
					Singleton<RestaurantRequest>.Instance.CallAPI ("https://restaurant.example/api/mission/complete", postData, this, displayRequestingMessage: true, displayApiErrorPopup: true, displayNetworkErrorPopup: true);
				} else {
					// The price comes from Formula.CalculateCompleteCost; the answer returns to
					// OnPopupButtonClick, which relies on the card still held in _tempMissionItem.
					PopupYesNo popup = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupYesNo") as PopupYesNo;
					popup.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), Localization.Get ("lblMaterial"));
					popup.message = Localization.Get ("lblRealCoinPayMsg");
					popup.price = Formula.CalculateCompleteCost (missionItem.missionData);
					popup.priceType = CurrencyData.Type.kRealCoin;
					popup.popupResultButton = OnPopupButtonClick;
				}
				_tempMissionItem = missionItem;
			}
		} else if (button.name == "ButtonCancel") {
			// Cancelling sends only the mission id.
			Dictionary<string,string> postData = new Dictionary<string, string> ();
			postData.Add ("mission_id", missionItem.missionData.id.ToString ());
			Singleton<RestaurantRequest>.Instance.CallAPI ("https://restaurant.example/api/mission/cancel", postData, this, displayRequestingMessage: true, displayApiErrorPopup: true, displayNetworkErrorPopup: true);
			_tempMissionItem = missionItem;
		}
	}

	/// <summary>
	/// Handles both popups this page opens. Confirming sends complete with use_real_coin 1 only
	/// when the local balance covers the price; otherwise a redirect popup opens, and its answer
	/// comes back to this same method.
	/// </summary>
	public void OnPopupButtonClick (PopupPage popup, Button button)
	{
		if (popup.GetType () == typeof(PopupYesNo)) {
			PopupYesNo popupYesNo = popup as PopupYesNo;
			if (button.name == "ButtonConfirm") {
				if (Singleton<GameDataManager>.Instance.userData.realCoin >= popupYesNo.price) {
					Dictionary<string,string> postData = new Dictionary<string, string> ();
					postData.Add ("mission_id", _tempMissionItem.missionData.id.ToString ());
					postData.Add ("use_real_coin", "1");
					Singleton<RestaurantRequest>.Instance.CallAPI ("https://restaurant.example/api/mission/complete", postData, this, displayRequestingMessage: true, displayApiErrorPopup: true, displayNetworkErrorPopup: true);
				} else {
					PopupRedirect popupRedirect = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupRedirect") as PopupRedirect;
					popupRedirect.title = string.Format (Localization.Get ("lblCurrencyNotEnough"), CurrencyData.GetNameByType (CurrencyData.Type.kRealCoin));
					popupRedirect.message = string.Empty;
					popupRedirect.redirectTextChinese = "前往儲值";
					popupRedirect.redirectTextEnglish = "Get more";
					popupRedirect.redirectPage = "payment_gem";
					popupRedirect.popupResultButton = OnPopupButtonClick;
				}
			}
		} else if (popup.GetType () == typeof(PopupRedirect)) {
			PopupRedirect popupRedirect = popup as PopupRedirect;
			if (button.name == "ButtonRedirect" && popupRedirect.redirectPage.Contains ("payment")) {
				PopupPayment popupPayment = PageManager.OpenPopup (PageManager.popupResourcesPath + "PopupPayment", 0.3f, PopupPage.PopupTag.DoesNotGetDestroy) as PopupPayment;
				// redirectPage was set to payment_gem above, which contains both "payment" and
				// "gem", so the payment popup opens on the Gem tab.
				popupPayment.popuptab = popupRedirect.redirectPage.Contains ("gem") ? PopupPayment.PopupTab.Gem : PopupPayment.PopupTab.Coin;
			}
		}
	}

	/// <summary>
	/// Matches missions in the updated list against existing cards: each mission already on a card
	/// refreshes that card, and the first mission on no card is given to the handled card through
	/// MissionAnimation. With no such mission, the handled card is removed from the list and
	/// destroyed.
	/// </summary>
	private void UpdateMissionItem ()
	{
		if (_tempMissionItem != null) {
			MissionData newMissionData = null;
			foreach (MissionData data in Singleton<GameDataManager>.Instance.userData.listMission) {
				bool isNeedAdd = false;
				foreach (MissionItem item in listMissionItem) {
					if (item.missionData.id == data.id) {
						isNeedAdd = true;
						item.Refresh ();
						break;
					}
				}
				if (!isNeedAdd && newMissionData == null) {
					newMissionData = data;
				}
			}

			if (newMissionData != null) {
				_tempMissionItem.MissionAnimation (newMissionData);
			} else if (_tempMissionItem != null) {
				listMissionItem.Remove (_tempMissionItem);
				Destroy (_tempMissionItem.gameObject);
			}

			// The sound plays whether the card was reused or removed.
			RestaurantAudio.Instance.PlaySound ("sound_15");
			_tempMissionItem = null;
		}
	}

	/// <summary>
	/// Broadcast handler: for a completed mission it hands the card's reward text positions and exp
	/// to MainScene.
	/// </summary>
	public void OnRequestCompleteSetup (string url)
	{
		if (url == "https://restaurant.example/api/mission/complete") {
			MainScene mainScene = this.mainPage as MainScene;
			mainScene.startCoinPos = _tempMissionItem.textReward.GetComponent<RectTransform> ().position;
			mainScene.startExpPos = _tempMissionItem.textExp.GetComponent<RectTransform> ().position;
			mainScene.tempExp = _tempMissionItem.rewardExp;
		}
	}


	/// <summary>
	/// Both endpoints update cards only on error_code 0; on failure the error is only logged and
	/// _tempMissionItem stays set. Continue is returned in every case.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url) {
		case "https://restaurant.example/api/mission/complete":
			if (jsonNode ["error_code"].AsInt == 0) {
				if (_tempMissionItem != null) {
					UpdateMissionItem ();
				}
			} else {
				Debug.Log ("https://restaurant.example/api/facility/produce : " + request.apiErrorCode);
			}
			break;
		case "https://restaurant.example/api/mission/cancel":
			if (jsonNode ["error_code"].AsInt == 0) {
				if (_tempMissionItem != null) {
					UpdateMissionItem ();
				}
			} else {
				Debug.Log ("https://restaurant.example/api/facility/produce : " + request.apiErrorCode);
			}
			break;
		default:
			break;
		}
		return RequestCallbackResult.Continue;
	}
	#endregion Callback
}
