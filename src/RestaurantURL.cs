/// <summary>
/// Holds the server endpoint addresses as string constants, grouped by game area: user account and
/// social actions, facilities, decorations, suppliers, missions with friends and gifts, market, NPC
/// missions, staff, payment and tutorial. Each constant spells out its full address instead of
/// being built from BASE_URL, so moving to another host means editing every entry. Because they are
/// const, the values are compiled into the code that uses them, which lets
/// RestaurantRequest.CallAPI use USER_LOGIN_API and USER_GET_FRIEND_DATA as switch case labels.
/// </summary>
public class RestaurantURL{	
	/// <summary>
	/// Every endpoint below begins with this prefix, as does RestaurantRequest.updatePushTokenAPI,
	/// but no shown code builds addresses by appending to it.
	/// </summary>
	public const string BASE_URL = "https://game-api.example/api/";

    #region USER API
    public const string CHECK_USER_TOKEN_API = "https://game-api.example/api/user/check-game-user-token";
    public const string UPDATE_USER_TOKEN_API = "https://game-api.example/api/user/update-game-user-token";
    public const string USER_TRANSFER_DEVICE_FACEBOOK_API = "https://game-api.example/api/user/transfer-device-facebook";

    /// <summary>
    /// CallAPI drops a second call to this URL while the current request for it is unfinished.
    /// Changing the string also changes which calls that check catches.
    /// </summary>
    public const string USER_LOGIN_API = "https://game-api.example/api/user/login";
    public const string USER_RELOGIN_API = "https://game-api.example/api/user/re-login";
    public const string USER_CREATE_API = "https://game-api.example/api/user/create";
    public const string USER_UNLOCK_API = "https://game-api.example/api/user/unlock";
    public const string USER_EDIT_SPECIAL_FACILITY = "https://game-api.example/api/user/edit-special-facility";
    public const string USER_SET_ROOM_DATA = "https://game-api.example/api/user/set-room-data";
    public const string USER_UNLOCK_ROOM = "https://game-api.example/api/user/unlock-room";
    public const string USER_BATCH_EDIT = "https://game-api.example/api/user/batch-edit";
    public const string USER_EDIT_NAME = "https://game-api.example/api/user/edit-name";
    /// <summary>
    /// Also checked against repeat calls in CallAPI. A call to any endpoint other than this one and
    /// USER_LOGIN_API is queued even when a request for the same URL is still in progress.
    /// </summary>
    public const string USER_GET_FRIEND_DATA = "https://game-api.example/api/user/get-friend-data";
    public const string USER_COLLECT_CUSTOMER_REWARD = "https://game-api.example/api/user/collect-customer-reward";
    public const string USER_COLLECT_REAL_COIN_REWARD = "https://game-api.example/api/user/collect-real-coin-reward";

    public const string USER_HIRE_STAFF = "https://game-api.example/api/user/hire-staff";
    public const string USER_REJECT_STAFF = "https://game-api.example/api/user/reject-staff";

    public const string USER_EDIT_BANNER = "https://game-api.example/api/user/edit-banner";
    public const string USER_EDIT_CARPET = "https://game-api.example/api/user/edit-carpet";

    public const string USER_LIST_RANKING = "https://game-api.example/api/user/list-ranking";
    public const string USER_LUCKYDRAW = "https://game-api.example/api/user/lucky-draw";
    public const string USER_DAILY_LUCKYDRAW = "https://game-api.example/api/user/daily-lucky-draw";

    public const string USER_GET_DAILY_MISSION_REWARD = "https://game-api.example/api/user/get-daily-mission-reward";
    public const string USER_GET_ACHIEVEMENT_REWARD = "https://game-api.example/api/user/get-achievement-reward";
    public const string USER_LIST_COMPLETED_ACHIEVEMENT = "https://game-api.example/api/user/list-completed-achievement";

    public const string USER_LOG_FACEBOOK_INVITE = "https://game-api.example/api/user/log-facebook-invite";

    public const string USER_CLAIM_RATING_REWARD = "https://game-api.example/api/user/claim-rating-reward";

    public const string API_UPDATE_UNITY_ADS = "https://game-api.example/api/user/update-unity-ads";
    #endregion

    #region FACILITY API
    /// <summary>
    /// Facility and supplier endpoints both provide produce, collect, unlock-slot and
    /// instant-complete calls. Only facilities add edit and buy.
    /// </summary>
    public const string FACILITY_PRODUCE_API = "https://game-api.example/api/facility/produce";
	public const string FACILITY_COLLECT_API = "https://game-api.example/api/facility/collect";
	public const string FACILITY_EDIT_API = "https://game-api.example/api/facility/edit";
	public const string FACILITY_UNLOCK_SLOT_API = "https://game-api.example/api/facility/unlock-slot";
	public const string FACILITY_BUY_API = "https://game-api.example/api/facility/buy";
	public const string FACILITY_INSTANT_COMPLETE_API = "https://game-api.example/api/facility/instant-complete";
    #endregion

    #region DECORATION API
    public const string DECORATION_BUY_API = "https://game-api.example/api/decoration/buy";
	public const string DECORATION_EDIT_API = "https://game-api.example/api/decoration/edit";
    #endregion

    #region SUPPLIER API
    public const string SUPPLIER_PRODUCE_API = "https://game-api.example/api/supplier/produce";
	public const string SUPPLIER_COLLECT_API = "https://game-api.example/api/supplier/collect";
	public const string SUPPLIER_UNLOCK_SLOT_API = "https://game-api.example/api/supplier/unlock-slot";
	public const string SUPPLIER_INSTANT_COMPLETE_API = "https://game-api.example/api/supplier/instant-complete";
    #endregion

    #region MISSION API
    public const string MISSION_COMPLETE_API = "https://game-api.example/api/mission/complete";
	public const string MISSION_CANCEL_API = "https://game-api.example/api/mission/cancel";

	public const string CARMISSION_COMPLETE_API = "https://game-api.example/api/car-mission/complete";
	public const string CARMISSION_FINAL_COMPLETE_API = "https://game-api.example/api/car-mission/final-complete";

	/// <summary>
	/// The friend and gift endpoints sit inside the mission region, next to the car-mission calls.
	/// </summary>
	public const string FRIEND_REQUEST_API = "https://game-api.example/api/friend/request";
	public const string FRIEND_REPLY_API = "https://game-api.example/api/friend/reply";
	public const string FRIEND_CONFIRM_API = "https://game-api.example/api/friend/confirm";

	public const string FRIEND_ASSIGN_MISSION_API = "https://game-api.example/api/friend/assign-mission";
	public const string FRIEND_COMPLETE_MISSION_API = "https://game-api.example/api/friend/complete-mission";
	public const string FRIEND_CANCEL_MISSION_API = "https://game-api.example/api/friend/cancel-mission";
	public const string FRIEND_REJECT_MISSION_API = "https://game-api.example/api/friend/reject-mission";

	public const string GIFT_CLAIM_API = "https://game-api.example/api/gift/claim";
    #endregion

    #region MARKET API
    /// <summary>
    /// The cost of unlocking a market slot and the slot limit come back in responses as
    /// unlock_market_slot_real_coin and market_slot_max, which RestaurantRequest.UpdateGameData
    /// stores.
    /// </summary>
    public const string MARKET_UNLOCK_SLOT_API = "https://game-api.example/api/market/unlock-slot";
    public const string MARKET_SET_ITEM_API = "https://game-api.example/api/market/set-item";
    public const string MARKET_BUY_ITEM_API = "https://game-api.example/api/market/buy-item";
    public const string MARKET_COLLECT_MONEY_API = "https://game-api.example/api/market/collect-money";

    public const string MARKET_LIST_API = "https://game-api.example/api/market/list";
    #endregion

    #region NPCMISSION API
    public const string NPCMISSION_COMPLETE_API = "https://game-api.example/api/npc-mission/complete";
	public const string NPCMISSION_CANCEL_API = "https://game-api.example/api/npc-mission/cancel";
    #endregion    

    #region STAFF API
    public const string STAFF_SET_ACTIVE_API = "https://game-api.example/api/staff/set-active";
    public const string STAFF_SET_CLOTH = "https://game-api.example/api/staff/set-cloth";
    public const string STAFF_SELL = "https://game-api.example/api/staff/sell";
    public const string STAFF_COLLECT = "https://game-api.example/api/staff/collect";
    #endregion

    #region PAYMENT
    public const string API_PAYMENT_VERIFY_RECEIPT = "https://game-api.example/api/payment/verify-receipt";
    #endregion

    public const string TUTORIAL_COMLETE = "https://game-api.example/api/tutorial/complete";
}
