namespace Dorretra.Config
{
    /// <summary>
    /// SDK keys and the API urls the game's handlers switch on. Each url equals the string its
    /// caller sends, so replies are routed by exact match; all of them differ.
    /// </summary>
    public static class DorretraSDKConfig
    {
        #region KEYS
        /// <summary>PlayerPrefs key of the stored user id; "-1" (or missing) means no account.</summary>
        public const string USER_ID_PREF = "user_id";
        public const string KEY_ERROR_CODE = "error_code";
        public const string KEY_DATA = "data";
        #endregion

        #region API
        public const string LoginApi = RestaurantURL.USER_LOGIN_API;
        public const string ReLoginApi = RestaurantURL.USER_RELOGIN_API;
        public const string CreateApi = RestaurantURL.USER_CREATE_API;

        // Sent as literals by MapController, FacilityDecoration, SupplierUnit, Staff and Customer.
        public const string BuyFacilityApi = "https://restaurant.example/api/facility/buy";
        public const string BuyDecorationApi = "https://restaurant.example/api/decoration/buy";
        public const string CollectFacilitiItemApi = "https://restaurant.example/api/facility/collect";
        public const string CollectSupplierItemApi = "https://game-server.example/api/supplier/collect";
        public const string CollectStaffItemApi = "https://game-server.example/api/staff/collect";
        public const string UserCollectRealCoinRewardApi = "https://restaurant.example/api/user/collect-real-coin-reward";

        public const string EditDecorationApi = RestaurantURL.DECORATION_EDIT_API;
        public const string EditFacilityApi = RestaurantURL.FACILITY_EDIT_API;
        public const string EditSpecialFacilityApi = RestaurantURL.USER_EDIT_SPECIAL_FACILITY;
        public const string NpcMissionCompleteApi = RestaurantURL.NPCMISSION_COMPLETE_API;
        public const string NpcMissionCancelApi = RestaurantURL.NPCMISSION_CANCEL_API;
        public const string UserHireStaffApi = RestaurantURL.USER_HIRE_STAFF;
        public const string UserRejectStaffApi = RestaurantURL.USER_REJECT_STAFF;
        public const string UpdateAdsApi = RestaurantURL.API_UPDATE_UNITY_ADS;
        public const string ClaimRatingRewardApi = RestaurantURL.USER_CLAIM_RATING_REWARD;
        #endregion
    }
}
