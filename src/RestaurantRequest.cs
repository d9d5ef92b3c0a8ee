/*
 * Sends the game's API calls through the Request base class. It adds shared identity and device
 * parameters to each call, shows error popups and copies response data into GameDataManager.
 * CallAPI merges the base parameters into the caller's dictionary and refuses to repeat a login or
 * friend-data call while one is still the unfinished current request; otherwise it queues a
 * RequestQueueItem. CheckErrorAndShowErrorPopup picks a popup from the connection error or the API
 * error code and sets its close handler. UpdateGameData refreshes the cached data for each key
 * found in a response.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using Dorretra.Config;
using Dorretra.Util;

using SimpleJSON;

public class RestaurantRequest : Request<RestaurantRequest>
{
    #region BASE / OVERRIDE
	/// <summary>
	/// Built again on every read, so each read reflects the user id stored at that moment. When no
	/// id is stored, "-1" is sent.
	/// </summary>
	protected override Dictionary<string, string> GetBaseParam
	{
		get
		{
			Dictionary<string, string> baseParams = new Dictionary<string, string>();
			baseParams.Add("user_id", PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1"));            
            baseParams.Add("token", GetPassword());
			baseParams.Add("device_type", GetAPIPlatformFromUnityPlatform());
			baseParams.Add("device_id", SystemInfo.deviceUniqueIdentifier);
			baseParams.Add("app_version", Util.GetAppVersion());

			return baseParams;
		}
	}

    /// <summary>
    /// Passes straight through to the base implementation. Its result is sent as the token
    /// parameter.
    /// </summary>
    protected override string GetPassword()
    {
        return base.GetPassword();
    }

    /// <summary>
    /// Returns a fixed endpoint on the same host as the RestaurantURL constants.
    /// </summary>
    public override string updatePushTokenAPI
    {
        get
        {
            return "https://game-api.example/api/user/update-notification-token";
        }
    }
    #endregion

    #region CALL API
    /// <summary>
    /// Call API to URL with parameters list
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="parameters">Parameters list</param>
    /// <param name="callbackListener">Callback listener</param>
    /// <param name="showLoadingPopup">Show Popup Loading during process API call</param>
    /// <param name="showErrorPopup">Show Popup Error when got API error</param>  
    /// <param name="autoCloseLoadingPopup">Auto Close Loading Popup when API call done or api error</param>
    /// <returns>RequestQueueItem object</returns>
    public override RequestQueueItem CallAPI(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, bool showLoadingPopup = true, bool showErrorPopup = true, bool autoCloseLoadingPopup = true)
    {        
        // A key the caller has already set is kept, and a base parameter is added only when it is
        // missing. The caller's dictionary is changed in place, and every read of GetBaseParam
        // builds a new dictionary.
        if (parameters != null)
        {
            foreach (var key in GetBaseParam.Keys)
            {
                if (!parameters.ContainsKey(key))
                {
                    parameters.Add(key, GetBaseParam[key]);
                }
            }
        }
        else
        {
            // With no parameters given, the request carries exactly the base parameters.
            parameters = new Dictionary<string, string>();
            foreach (var key in GetBaseParam.Keys)
            {
                parameters.Add(key, GetBaseParam[key]);
            }
        }

        //Some request won't allow multiple retry/process request until current one done
        switch(url)
        {
            case RestaurantURL.USER_LOGIN_API:
            case RestaurantURL.USER_GET_FRIEND_DATA:                
                for (int i = 0; i < _queueRequestList.Count; i++)
                {
                    var queueItem = _queueRequestList[i];
                    if (currRequestItem == queueItem)
                    {
                        if (queueItem.url == url && queueItem.isDone == false)
                        {
                            //prevent multiple call this api during loading/retry
                            return null;
                        }
                    }
                }
                break;
        }

        // Wraps everything in a queue item and returns whatever the base overload returns for it.
        RequestQueueItem queueRequestItem = new RequestQueueItem(url, parameters, callbackListener, showLoadingPopup, showErrorPopup, autoCloseLoadingPopup);
        return CallAPI(queueRequestItem);
    }
    #endregion

    #region ERROR HANDLING
    /// <summary>
    /// Does nothing when the request asked for no error popup. A connection error takes precedence
    /// over any API error code. An apiErrorCode of zero or less with no connection error shows
    /// nothing. The configured popupAPIError must be a ConfirmMessagePopupPage, because each branch
    /// casts it with as and then sets its fields.
    /// </summary>
    protected override void CheckErrorAndShowErrorPopup(RequestQueueItem requestItem)
    {
        if (requestItem.showErrorPopup)
        {            
            string title = string.Empty;
            string message = string.Empty;
            bool updatePwd = false;

            if (!string.IsNullOrEmpty(requestItem.connectionError))
            {
                title = Localization.Get("lbRequestErrorTitle");
                message = Localization.Get("lbRequestErrorRecallMsg");
                // In development builds the raw connection error is appended to the message, so it
                // shows on screen.
                if (Debug.isDebugBuild)
                {
                    message += "(" + requestItem.connectionError + ")";
                }
                // On close, this popup runs OnCloseErrorPopupAniFinish, the same handler the
                // old-version popup finishes with.
                _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError);
                (_popupPageError as ConfirmMessagePopupPage).title = title;
                (_popupPageError as ConfirmMessagePopupPage).message = message;
                (_popupPageError as ConfirmMessagePopupPage).popupFadeOutResultButton = OnCloseErrorPopupAniFinish;                
            }
            else if (requestItem.apiErrorCode > 0)
            {
                switch (requestItem.apiErrorCode)
                {
                    // Code 7 shows the old-version title and opens the store link when the popup
                    // closes.
                    case 7:
                        _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError);
                        (_popupPageError as ConfirmMessagePopupPage).title = Localization.Get("lbOldAppVersion");
                        (_popupPageError as ConfirmMessagePopupPage).message = string.Empty;
                        (_popupPageError as ConfirmMessagePopupPage).popupFadeOutResultButton = OnOldAppVersionErrorPopupAniFinish;
                        break;
                    // Code 8 appends the server's error description to the maintenance title and
                    // returns to Landing when the popup closes.
                    case 8:
                        _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError);
                        (_popupPageError as ConfirmMessagePopupPage).title = Localization.Get("lbMaintenance") + requestItem.apiErrorDescription;
                        (_popupPageError as ConfirmMessagePopupPage).message = string.Empty;
                        (_popupPageError as ConfirmMessagePopupPage).popupFadeOutResultButton = OnMaintenanceErrorPopupAniFinish;
                        break;   
                    // Code 9 shows the account-transferred message, and its close handler wipes
                    // all saved preferences.
                    case 9:
                        _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError);
                        (_popupPageError as ConfirmMessagePopupPage).title = "Error";
                        (_popupPageError as ConfirmMessagePopupPage).message = Localization.Get("lbAccountTransferred");
                        (_popupPageError as ConfirmMessagePopupPage).popupFadeOutResultButton = OnClosePwdErrorPopupAniFinish;
                        break;
                    default:
                        // Any other positive code is written into the message. For example, code
                        // 12 fills the first placeholder of lbRequestErrorMsg with 12.
                        _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError);
                        (_popupPageError as ConfirmMessagePopupPage).title = Localization.Get("lbRequestErrorTitle");
                        (_popupPageError as ConfirmMessagePopupPage).message = string.Format(Localization.Get("lbRequestErrorMsg"), requestItem.apiErrorCode);;
                        (_popupPageError as ConfirmMessagePopupPage).popupFadeOutResultButton = OnDefaultPopupErrorPopupAniFinish;
                        break;
                }
            }

        }
    }    

    public void OnOldAppVersionErrorPopupAniFinish(PopupPage popup, Button button)
    {
        // If the store URL is empty, no link is opened, but the popup is still closed.
        string url = Util.GetAppStoreUrl();
        if(!string.IsNullOrEmpty(url))
        {
		    Application.OpenURL(url);
        }
        OnCloseErrorPopupAniFinish(popup, button);        
    }

    public void OnMaintenanceErrorPopupAniFinish(PopupPage popup, Button button)
    {
        DestroyErrorPopup();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Landing");
        Singleton<AssetManager>.Instance.ReleaseAll();
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll also removes the stored user id. After the reload, GetBaseParam sends
    /// user_id "-1" until a new id is saved.
    /// </summary>
    public override void OnClosePwdErrorPopupAniFinish(PopupPage popup, Button button)
    {
        DestroyErrorPopup();
        PlayerPrefs.DeleteAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Landing");
        Singleton<AssetManager>.Instance.ReleaseAll();
    }

    public void OnDefaultPopupErrorPopupAniFinish(PopupPage popup, Button button)
    {
        DestroyErrorPopup();
        // Clearing the queue means no pending request is left waiting when the game returns to
        // Landing.
        _queueRequestList.Clear();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Landing");
        Singleton<AssetManager>.Instance.ReleaseAll();
    }
    #endregion

    #region DATA
    /// <summary>
    /// Runs the base update first and sends the completion broadcast for url before any keyed data
    /// below is applied. Each block acts only when its key is present in the response, and an
    /// absent key leaves the matching cached data unchanged.
    /// </summary>
    public override void UpdateGameData(string url, JSONNode jsonNode)
    {
        base.UpdateGameData(url, jsonNode);

        SimpleBroadcastEvent.RequestCompleteSetup(url);

        if (jsonNode["recipe_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllRecipeData(jsonNode["recipe_arr"]);
        }

        if (jsonNode["facility_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllFacilityData(jsonNode["facility_arr"]);
        }

        if (jsonNode["decoration_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllDecorationData(jsonNode["decoration_arr"]);
        }

        if (jsonNode["item_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllItemData(jsonNode["item_arr"]);
        }

        if (jsonNode["supplier_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllSupplierData(jsonNode["supplier_arr"]);
        }

        if (jsonNode["lucky_draw_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllLuckyDrawData(jsonNode["lucky_draw_arr"]);
        }

        if (jsonNode["staff_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllStaffData(jsonNode["staff_arr"]);
        }
        if (jsonNode["staff_skill_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllStaffSkillData(jsonNode["staff_skill_arr"]);
        }
        if (jsonNode["cloth_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllClothData(jsonNode["cloth_arr"]);
        }

        // Server time is read as a double. The unlock costs and the market slot limit below are
        // read as integers.
        if (jsonNode["time"] != null)
        {
            Singleton<GameDataManager>.Instance.serverTime = jsonNode["time"].AsDouble;
        }

        if (jsonNode["unlock_supplier_slot_real_coin"] != null)
        {
            Singleton<GameDataManager>.Instance.supplierSlotUnlockCost = jsonNode["unlock_supplier_slot_real_coin"].AsInt;
        }

        if (jsonNode["unlock_facility_slot_real_coin"] != null)
        {
            Singleton<GameDataManager>.Instance.facilitySlotUnlockCost = jsonNode["unlock_facility_slot_real_coin"].AsInt;
        }

        if (jsonNode["unlock_market_slot_real_coin"] != null)
        {
            Singleton<GameDataManager>.Instance.marketSlotUnlockCost = jsonNode["unlock_market_slot_real_coin"].AsInt;
        }

        if(jsonNode["market_slot_max"] != null)
        {
            Singleton<GameDataManager>.Instance.maxMarketSlot = jsonNode["market_slot_max"].AsInt;
        }

        if (jsonNode["lucky_draw_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllLuckyDrawData(jsonNode["lucky_draw_arr"]);
        }

        if (jsonNode["payment_arr"] != null)
        {
            Singleton<GameDataManager>.Instance.ReplaceAllPaymentItemData(jsonNode["payment_arr"]);
        }

        // Each user level entry is added to listLevelUp as LevelUpData. Staff entries are added to
        // listStaffLevelUp as plain integers.
        if (jsonNode["levelup_exp_arr"] != null)
        {
            if (jsonNode["levelup_exp_arr"]["user"] != null)
            {
                foreach (JSONNode node in jsonNode["levelup_exp_arr"]["user"].AsArray)
                {
                    LevelUpData data = new LevelUpData(node);
                    Singleton<GameDataManager>.Instance.listLevelUp.Add(data);
                }
            }

            if (jsonNode["levelup_exp_arr"]["staff"] != null)
            {
                foreach (JSONNode node in jsonNode["levelup_exp_arr"]["staff"].AsArray)
                {
                    Singleton<GameDataManager>.Instance.listStaffLevelUp.Add(node.AsInt);
                }
            }
        }

        // Both ranking reward lists are cleared before they are filled, so each response replaces
        // their whole contents.
        if (jsonNode["global_ranking_reward"] != null)
        {
            Singleton<GameDataManager>.Instance.listGlobalRankingReward.Clear();
            foreach (JSONNode node in jsonNode["global_ranking_reward"].AsArray)
            {
                RankingRewardData data = new RankingRewardData(node);
                Singleton<GameDataManager>.Instance.listGlobalRankingReward.Add(data);
            }
        }

        if (jsonNode["friend_ranking_reward"] != null)
        {
            Singleton<GameDataManager>.Instance.listFriendRankingReward.Clear();
            foreach (JSONNode node in jsonNode["friend_ranking_reward"].AsArray)
            {
                RankingRewardData data = new RankingRewardData(node);
                Singleton<GameDataManager>.Instance.listFriendRankingReward.Add(data);
            }
        }

        // Each news entry is wrapped in a NewsData and added to listNews.
        if (jsonNode["daily_news_arr"] != null)
        {
            foreach (JSONNode node in jsonNode["daily_news_arr"].AsArray)
            {
                NewsData data = new NewsData(node);
                Singleton<GameDataManager>.Instance.listNews.Add(data);
            }
        }

        // The user key replaces the whole UserData, while user_update merges into the existing
        // one, which must already be set. When both keys appear, the full replacement happens
        // first and the update is applied on top of it. Each one broadcasts UserDataUpdated.
        if (jsonNode["user"] != null)
        {
            Singleton<GameDataManager>.Instance.userData = new UserData(jsonNode["user"]);
            SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
        }

        if (jsonNode["user_update"] != null)
        {
            Singleton<GameDataManager>.Instance.userData.UpdateUserData(jsonNode["user_update"]);
            SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);
        }
    }
    #endregion    
}
