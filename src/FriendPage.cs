/*
 * Shows either the player's friend list or the global list as a scroll of FriendItem tiles, and
 * links the game account to Facebook. Start filters the user's friends to accepted statuses and
 * selects the friends tab, whose setter rebuilds the list through the UpdateContent coroutine.
 * Clicking a tile or the built-in default friend sends a server request, and
 * ProcessRequestCallback stores the fetched data in GameDataManager.tempUserData before loading
 * the FriendMain scene. The Facebook buttons and login events start a token check against the
 * server. That check then binds the account, rejects a Facebook account already bound to another
 * user, or opens the invite dialog, whose result is logged back to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;
using Facebook.Unity;

public class FriendPage : SubPage, IRequestCallBack
{
	public GameObject friendItemGo;
	public Transform content;

	/// <summary>
	/// Holds friends whose status is kFriend, kDefaultFriend or kAccept. It is filled once in
	/// Start, so status changes made after that are not picked up by this list.
	/// </summary>
	List<FriendData> listFriendData;

	bool _isFriendsTag;

	// Facebook
	public GameObject facebookObject;
	public GameObject inviteFdObject;

	/// <summary>
	/// Set when the invite button has to log in first, so that the token check after login ends in
	/// the invite dialog. FbAppRequestCallback clears it.
	/// </summary>
	bool _inviteFbFriend;

	public bool isFriendsTag
	{
		set
		{
			// Rebuilds only when the value changes. The field starts false, so Start's assignment
			// of true triggers the first build, and pressing the already active tab does nothing.
			if (_isFriendsTag != value) {
				_isFriendsTag = value;
				StartCoroutine (UpdateContent ());
			}
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		if (content == null) {
			content = transform.Find ("ImageBg/ScrollView/Viewport/Content");
		}
		if (friendItemGo == null) {
			friendItemGo = Resources.Load ("Prefabs/Pages/FriendItem") as GameObject;
		}
		// Subscribed here and removed in OnDestroy, so a login started from this page reports back
		// to it and a destroyed page receives no events.
		FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
		FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
		FacebookControllerEvent.onLogout += FacebookLogout;
	}

	protected override void Start ()
	{
		base.Start ();
		// Without user data the list is never filled and no tab is selected, so the content stays
		// empty.
		if (Singleton<GameDataManager>.Instance.userData != null) {
			listFriendData = Singleton<GameDataManager>.Instance.userData.listFriend.FindAll ((f) => {
				return f.status == FriendData.FriendStatus.kFriend || f.status == FriendData.FriendStatus.kDefaultFriend || f.status == FriendData.FriendStatus.kAccept;
			});
			isFriendsTag = true;
		}
	}

	protected override void OnDestroy ()
	{
		FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
		FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
		FacebookControllerEvent.onLogout -= FacebookLogout;
		base.OnDestroy ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	public override void PageBtnClick (Button button)
	{
		base.PageBtnClick (button);
		switch (button.name) {
		case "ButtonFriends":
			isFriendsTag = true;
			break;

		case "ButtonGlobal":
			isFriendsTag = false;
			break;

		case "FacebookBtn":
			// Each press advances one step: first initialize the SDK, then log in, and only once
			// logged in ask the server whether this Facebook user id is already bound. A
			// successful login runs the same check through FacebookLoginSuccess.
			if(!Singleton<FacebookController>.Instance.IsInitialized){
				Singleton<FacebookController>.Instance.Init();
			}else{
				if(!Singleton<FacebookController>.Instance.IsLoggedIn){
					Singleton<FacebookController>.Instance.LogInWithReadPermissions();
				}else{
					// Get Facebook AccessToken.CurrentAccessToken.UserId
					AccessToken accessToken = AccessToken.CurrentAccessToken;
					// The server's reply is handled in the token-check case of
					// ProcessRequestCallback, where the sign and value of its result decide what
					// happens next.
					Dictionary<string,string> dict = new Dictionary<string, string>();
					dict.Add("game_user_token", accessToken.UserId);
					Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/check-game-user-token", dict, this, true, true, true);
				}
			}
			break;

		case "ButtonInviteFriend":
			if(!Singleton<FacebookController>.Instance.IsInitialized){
				Singleton<FacebookController>.Instance.Init();
			}else{
				if(!Singleton<FacebookController>.Instance.IsLoggedIn){
					// Remembered so that after login the token check ends in the invite dialog
					// instead of only binding.
					_inviteFbFriend = true;
					Singleton<FacebookController>.Instance.LogInWithReadPermissions();
				}else{
					// Signed in: the game's own friend picker sends the invites and logs them.
					PageManager.OpenPopup (PageManager.popupResourcesPath + "FbInviteFriendPopup");
				}
			}
			break;

		case "ButtonBack":
			ClosePage (PageTransitionAniType.PlayTogether);
			break;
		}
	}

	IEnumerator UpdateContent ()
	{
		// A non-empty fbId means the account is bound. In that case the invite button is shown,
		// otherwise the Facebook bind prompt is shown.
		bool bindFb = !string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.userData.fbId);
		facebookObject.SetActive (!bindFb);
		inviteFdObject.SetActive (bindFb);
		foreach (Transform t in content) {
			Destroy (t.gameObject);
		}
		// Destroy takes effect at the end of the frame, so waiting one frame keeps the old tiles
		// from sitting in the layout beside the new ones.
		yield return 0;
		if (_isFriendsTag) {
			// On the friends tab the default friend tile always comes first. It has its own click
			// handler, which opens that friend's market.
			FriendItem fdItem = Instantiate (friendItemGo).GetComponent<FriendItem> ();
			fdItem.SetDefaultFriendContent ();
			fdItem.callback = OnDefaultFriendButtonClick;
			fdItem.transform.SetParent (content);
			foreach (FriendData fd in listFriendData) {
				FriendItem item = Instantiate (friendItemGo).GetComponent<FriendItem> ();
				item.friendData = fd;
				item.callback = OnFriendButtonClick;
				item.transform.SetParent (content);
				item.help = Singleton<GameDataManager>.Instance.userData.CheckFriendMissionExist (fd);
			}
		} else {
			foreach (FriendData fd in Singleton<GameDataManager>.Instance.userData.listGlobal) {
				FriendItem item = Instantiate (friendItemGo).GetComponent<FriendItem> ();
				item.friendData = fd;
				item.callback = OnFriendButtonClick;
				item.transform.SetParent (content);
			}
		}
		yield return 0;
	}

	public void OnDefaultFriendButtonClick (FriendItem friendItem, Button button)
	{
		// The first visit to the default friend moves the FriendMissionPartOne tutorial past
		// status 0. Later clicks leave it alone.
		if(Singleton<TutorialManager>.Instance.GetTutorialFeatureStatus(TutorialManager.TutorialFeature.FriendMissionPartOne) == 0){
			Singleton<TutorialManager>.Instance.UpdateTutorialFeatureStatus(TutorialManager.TutorialFeature.FriendMissionPartOne);
		}

		Dictionary<string,string> dict = new Dictionary<string, string> ();
		// The reply is handled in the market-list case of ProcessRequestCallback.
		dict.Add ("shop_owner_id", Singleton<GameDataManager>.Instance.defaultFriendData.id.ToString ());
		Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-api.example/api/market/list", dict, this, true, true, true);
	}

	public void OnFriendButtonClick (FriendItem friendItem, Button button)
	{
		// Routes the click through PageBtnClick first so the base page's button handling runs. The
		// switch there reacts only to the buttons it names.
		PageBtnClick(button);

		Dictionary<string,string> dict = new Dictionary<string, string> ();
		dict.Add ("friend_game_user_id", friendItem.friendData.id.ToString ());
		Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-api.example/api/user/get-friend-data", dict, this, true, true, true);
	}

	#region IRequestCallBack implementation
	/// <summary>
	/// Dispatches on the request URL and returns Continue for every request. A non-zero error code
	/// leaves the page unchanged, except in the token check, where it logs out of Facebook.
	/// </summary>
	public RequestCallbackResult ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url) {
		case "https://game-api.example/api/market/list":
			if (jsonNode["error_code"].AsInt == 0) {
				if (jsonNode ["data"] != null) {
					// Cleared before refilling so repeated visits do not pile up slots from
					// earlier replies.
					Singleton<GameDataManager>.Instance.defaultFriendData.listMarketSlot.Clear ();
					foreach (JSONNode subNode in jsonNode["data"].AsArray) {
						Singleton<GameDataManager>.Instance.defaultFriendData.listMarketSlot.Add (new MarketSlotData (subNode));
					}
					// tempUserData is set before the scene load, so it holds the shop being
					// visited, here the default friend itself.
					Singleton<GameDataManager>.Instance.tempUserData = Singleton<GameDataManager>.Instance.defaultFriendData;
					Singleton<AssetManager>.Instance.ReleaseAndLoadScene ("FriendMain", Singleton<GameDataManager>.Instance.GetLoadResourceData(), null);
				}
			} else {
				// API錯誤
			}
			break;

		case "https://game-api.example/api/user/get-friend-data":
			if (jsonNode["error_code"].AsInt == 0) {
				if (jsonNode ["data"] ["friend_user"] != null) {
					Singleton<GameDataManager>.Instance.tempUserData = new FriendUserData (jsonNode ["data"] ["friend_user"]);
					Singleton<AssetManager>.Instance.ReleaseAndLoadScene ("FriendMain", Singleton<GameDataManager>.Instance.GetLoadResourceData(), null);
				}
			} else {
				// API錯誤
			}
			break;

		case "https://game-api.example/api/user/check-game-user-token":
			if(jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null && jsonNode["data"]["result"] != null){
				int result = jsonNode["data"]["result"].AsInt;
				// A negative result means no game account is bound to this Facebook id, so the id
				// and access token are sent to bind it. That reply rebuilds the list.
				if(result < 0){
					// 未綁定過
					Dictionary<string,string> dict = new Dictionary<string, string> ();
					dict.Add ("game_user_token", AccessToken.CurrentAccessToken.UserId);
					dict.Add ("game_user_access_token", AccessToken.CurrentAccessToken.TokenString);
					Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-api.example/api/user/update-game-user-token", dict, this, true, true, true);
				}else if(result != Singleton<GameDataManager>.Instance.userData.id){
					// 已綁定過，不同id
					ConfirmMessagePopupPage popup = PageManager.OpenPopup (Singleton<Dorretra.Config.DorretraConfigManager>.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
					// A non-negative result that differs from the user's id means this Facebook
					// account belongs to another game account. The user is told so and logged out,
					// so a different account can be tried.
					popup.title = "綁定錯誤";
					popup.message = "此Facebook帳號已綁定其他遊戲帳號\n請更換其他Facebook帳號後再次嘗試。";
					if(Singleton<FacebookController>.Instance.IsLoggedIn){
						Singleton<FacebookController>.Instance.Logout();
					}
				}else if(_inviteFbFriend){
					// 已綁定過，相同id
					_inviteFbFriend = true;
					// The Facebook account is bound to this same user and an invite is pending, so
					// this opens the Facebook request dialog with no preset recipients. Its result
					// goes to FbAppRequestCallback.
					FB.AppRequest ("Invite Message",null,null,null,null,string.Empty,string.Empty,FbAppRequestCallback);
				}
			}else{
				// A failed or incomplete check logs out, so the next press starts the login again.
				if(Singleton<FacebookController>.Instance.IsLoggedIn){
					Singleton<FacebookController>.Instance.Logout();
				}
			}
			break;

		case "https://game-api.example/api/user/update-game-user-token":
			// Rebuilds whatever error code the bind reply carries.
			StartCoroutine(UpdateContent());
			break;

		case "https://game-api.example/api/user/log-facebook-invite":
			if(jsonNode["error_code"].AsInt == 0){
				StartCoroutine(UpdateContent());
			}
			break;
		}
		return RequestCallbackResult.Continue;
	}
	#endregion

	/// <summary>
	/// Runs after every successful login, including logins started by the invite button, and starts
	/// the bind check with the Facebook user id.
	/// </summary>
	void FacebookLoginSuccess()
	{
		Debug.Log("FacebookLoginSuccess");
		// Get Facebook AccessToken.CurrentAccessToken.UserId
		AccessToken accessToken = AccessToken.CurrentAccessToken;
		Dictionary<string,string> dict = new Dictionary<string, string>();
		dict.Add("game_user_token", accessToken.UserId);
		Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/check-game-user-token", dict, this, true, true, true);
	}

	void FacebookLoginFailed(string error)
	{
		Debug.Log("FacebookLoginFailed: "+error);
		// Rebuilds so the bind prompt and invite button match the current state.
		StartCoroutine(UpdateContent());
	}

	void FacebookLogout()
	{
		Debug.Log("FacebookLogout");
		StartCoroutine(UpdateContent());
	}

	/// <summary>
	/// Handles the invite dialog's result. On success it joins the recipient ids with commas, so
	/// ["11","22","33"] becomes "11,22,33", and logs them with the request id. Cancel, error or an
	/// empty result only print a message. The pending-invite flag is cleared in every case.
	/// </summary>
	private void FbAppRequestCallback(IAppRequestResult result) 
	{
		if (result.Cancelled) {
			Debug.Log("GetInvitableFriendsList Cancelled");
		}else if (!string.IsNullOrEmpty (result.Error)) {
			Debug.Log ("GetInvitableFriendsList Error: " + result.Error);
		} else if (!string.IsNullOrEmpty (result.RawResult)) {
			Debug.Log ("GetInvitableFriendsList Success: " + result.RawResult);
			string requestId = result.RequestID;
			string fbIds = string.Empty;
			List<string> inviteList = new List<string>(result.To);
			for(int i=0;i<inviteList.Count;i++){
				if(i>0){
					fbIds += ",";
				}
				fbIds += inviteList[i];
			}
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("request_id", requestId);
			dict.Add("fb_ids", fbIds);
			Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/log-facebook-invite", dict, this, true, true, true);
		}
		_inviteFbFriend = false;
	}
}
