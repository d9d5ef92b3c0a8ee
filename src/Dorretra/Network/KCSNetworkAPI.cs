namespace Dorretra.Network
{
    /// <summary>
    /// The account API urls used by the landing flow. They equal the RestaurantURL strings, so the
    /// login duplicate guard in RestaurantRequest.CallAPI applies to them.
    /// </summary>
    public static class KCSNetworkAPI
    {
        public const string API_USER_LOGIN = RestaurantURL.USER_LOGIN_API;
        public const string API_USER_CREATE = RestaurantURL.USER_CREATE_API;
        public const string API_USER_CHECK_GAME_USER_TOKEN = RestaurantURL.CHECK_USER_TOKEN_API;
        public const string API_USER_UPDATE_GAME_USER_TOKEN = RestaurantURL.UPDATE_USER_TOKEN_API;
        public const string API_USER_TRANSFER_DEVICE_FACEBOOK = RestaurantURL.USER_TRANSFER_DEVICE_FACEBOOK_API;
        public const string API_USER_LIST_COMPLETED_ACHIEVEMENT = RestaurantURL.USER_LIST_COMPLETED_ACHIEVEMENT;
    }
}
