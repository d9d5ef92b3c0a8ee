/*
 * Toggles sound effects and background music, shows the account label, and links a Facebook
 * account. The Facebook button steps through initialising, logging in and asking the server about
 * the logged-in user, and a login-success event runs the same check. The check response either
 * registers the Facebook user and token, or rejects an account bound to another game account with
 * a popup and a logout. On an error it logs out. Login failure, logout and the registration
 * response each refresh the button and label through UpdatePageContent.
 */
using UnityEngine;
using SolneNo.UI_Page;
using UnityEngine.UI;
using System.Collections.Generic;
using SolneNo.Localization;
using Dorretra.Network;
using Dorretra.Config;

public class SettingsPage : SubPage, IRequestCallBack {
	
	public Color[] color;
	public Text TextSoundOn;
	public Text TextSoundOff;
	public Text TextBgmOn;
	public Text TextBgmOff;
	public Text TextUserID;
	public Button ButtonSoundOn;
	public Button ButtonSoundOff;
	public Button ButtonBgmOn;
	public Button ButtonBgmOff;
	public Dropdown languageDropdown;
	
	public GameObject gameCenterContent;
	
	public Button buttonFB;
	
	/// <summary>
	/// OnDestroy removes these same handlers, so a destroyed page is not called by later Facebook
	/// events.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		FacebookControllerEvent.onLoginSuccess += FacebookLoginSuccess;
		FacebookControllerEvent.onLoginFailed += FacebookLoginFailed;
		FacebookControllerEvent.onLogout += FacebookLogout;
	}
	
	protected override void Start() {
		base.Start();
		
		gameCenterContent.SetActive(false);
		// The label reads "fb@" when a Facebook id is stored and "guest@" otherwise, followed by
		// idPrefix and id.
		TextUserID.text = (!string.IsNullOrEmpty(GameDataManager.Instance.userData.fbId) ? "fb" : "guest") + "@" + GameDataManager.Instance.userData.idPrefix + GameDataManager.Instance.userData.id;
		
		// Passing the current unmuted state writes the same value back; the call only syncs the
		// labels and buttons.
		UpdateSound(!RestaurantAudio.Instance.isSoundMuted);
		UpdateBgm(!RestaurantAudio.Instance.isBgmMuted);
	}
	
	protected override void OnDestroy() {
		FacebookControllerEvent.onLoginSuccess -= FacebookLoginSuccess;
		FacebookControllerEvent.onLoginFailed -= FacebookLoginFailed;
		FacebookControllerEvent.onLogout -= FacebookLogout;
		
		base.OnDestroy();
	}

	public void DropdownClick(int index) {
		string text = languageDropdown.options[index].text;
	}
	
	/// <summary>
	/// True means sound on: it unmutes, gives the On label color[0] and the Off label color[1], and
	/// shows the button for the opposite state. color therefore needs at least two entries.
	/// </summary>
	private void UpdateSound(bool boolean) {
		RestaurantAudio.Instance.isSoundMuted = !boolean;
		
		if (boolean) {
			TextSoundOn.color = color[0];
			TextSoundOff.color = color[1];
			
			ButtonSoundOn.gameObject.SetActive(false);
			ButtonSoundOff.gameObject.SetActive(true);
		} else {
			TextSoundOn.color = color[1];
			TextSoundOff.color = color[0];
			ButtonSoundOn.gameObject.SetActive(true);
			ButtonSoundOff.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same pattern as UpdateSound, applied to background music.
	/// </summary>
	private void UpdateBgm(bool boolean) {
		RestaurantAudio.Instance.isBgmMuted = !boolean;
		
		if (boolean) {
			TextBgmOn.color = color[0];
			TextBgmOff.color = color[1];
			
			ButtonBgmOn.gameObject.SetActive(false);
			ButtonBgmOff.gameObject.SetActive(true);
		} else {
			TextBgmOn.color = color[1];
			TextBgmOff.color = color[0];
			ButtonBgmOn.gameObject.SetActive(true);
			ButtonBgmOff.gameObject.SetActive(false);
		}
	}
	
	#region override methods
	public override void UpdatePageContent() {
		base.UpdatePageContent();
		
		// The button is usable only while not logged in to Facebook and no Facebook id is stored
		// on the user.
		buttonFB.interactable = !FacebookController.Instance.IsLoggedIn && string.IsNullOrEmpty(GameDataManager.Instance.userData.fbId);
		TextUserID.text = (!string.IsNullOrEmpty(GameDataManager.Instance.userData.fbId) ? "fb" : "guest") + "@" + GameDataManager.Instance.userData.idPrefix + GameDataManager.Instance.userData.id;
	}
	
	public override void PageBtnClick(Button button) {
		base.PageBtnClick(button);
		
		switch (button.name) {
			case "ButtonSfxOn": {
				UpdateSound(true);
				break;
			}
			case "ButtonSfxOff": {
				UpdateSound(false);
				break;
			}
			case "ButtonBgmOn": {
				UpdateBgm(true);
				break;
			}
			case "ButtonBgmOff": {
				UpdateBgm(false);
				break;
			}
			case "ButtonFb": {
				// Each press advances one step. The first press initialises, a later one logs in,
				// and once logged in a press asks the server whether this Facebook user already
				// belongs to a game account.
				if (!FacebookController.Instance.IsInitialized) {
					FacebookController.Instance.Init();
				} else if (!FacebookController.Instance.IsLoggedIn) {
					FacebookController.Instance.LogInWithReadPermissions();
				} else {
					Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
					
					Dictionary<string, string> apiVariableDictionary = new Dictionary<string, string>();
					apiVariableDictionary.Add("game_user_token", aToken.UserId);
					RestaurantRequest.Instance.CallAPI("https://restaurant.example/api/user/check-game-user-token", apiVariableDictionary, this, true, true, true);
				} 
				break;
			}
			case "ButtonGameCenter": {
				SocialManager.Instance.ShowAchievement();
				
				break;
			}
			case "ButtonBack": {
				ClosePage(PageTransitionAniType.PlayTogether);
				
				break;
			}
		}
	}
	#endregion
	
	#region IRequestCallBack implementation
	public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode) {
		
		switch (request.url) {
			case "https://restaurant.example/api/user/check-game-user-token": {
				// Result handling requires error_code 0 with data.result present; any other
				// response logs out of Facebook.
				if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null && jsonNode["data"]["result"] != null) {
					int result = jsonNode["data"]["result"].AsInt;
					
					// A negative result means no game account holds this Facebook user yet, so its
					// user id and access token are sent for registration.
					if (result < 0) {
						
						Dictionary<string, string> apiVariableDictionary = new Dictionary<string, string>();
						apiVariableDictionary.Add("game_user_token", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
						apiVariableDictionary.Add("game_user_access_token", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
						RestaurantRequest.Instance.CallAPI("https://restaurant.example/api/user/update-game-user-token", apiVariableDictionary, this, true, true, true);
					} else if (result != GameDataManager.Instance.userData.id) {
						// 綁定已被其他遊戲帳號綁定
						ConfirmMessagePopupPage confirmMessagePopupPage = PageManager.OpenPopup(DorretraConfigManager.Instance.config.popupAPIError, 0.3f, PopupPage.PopupTag.Normal) as ConfirmMessagePopupPage;
						confirmMessagePopupPage.title = "綁定錯誤";
						confirmMessagePopupPage.message = "此Facebook帳號已綁定其他遊戲帳號\n請更換其他Facebook帳號後再次嘗試。";
						
						if (FacebookController.Instance.IsLoggedIn) {
							FacebookController.Instance.Logout();
						}
					}
				} else {
					if (FacebookController.Instance.IsLoggedIn) {
						FacebookController.Instance.Logout();
					}
				}
				break;
			}
			case "https://restaurant.example/api/user/update-game-user-token": {
				// The registration response is not inspected; the page only refreshes the button
				// and label.
				UpdatePageContent();
				break;
			}
		}
		
		return RequestCallbackResult.Continue;
	}
	#endregion
	
	#region callback
	
	/// <summary>
	/// Runs the same server check as a Facebook button press made while already logged in.
	/// </summary>
	private void FacebookLoginSuccess() {
		Debug.Log("FacebookLoginSuccess");
		
		Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
		
		Dictionary<string, string> apiVariableDictionary = new Dictionary<string, string>();
		apiVariableDictionary.Add("game_user_token", aToken.UserId);
		RestaurantRequest.Instance.CallAPI("https://restaurant.example/api/user/check-game-user-token", apiVariableDictionary, this, true, true, true);
	}
	
	private void FacebookLoginFailed(string error) {
		Debug.Log("FacebookLoginFailed: " + error);
		UpdatePageContent();
	}
	
	private void FacebookLogout() {
		Debug.Log("FacebookLogout");
		UpdatePageContent();
	}
	#endregion
}
