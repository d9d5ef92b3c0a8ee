using System.Collections.Generic;
using Dorretra.Network;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Restaurant.Tests
{
    public class RequestTests
    {
        // Records what the game's data held when each reply reached its listener.
        class Listener : IRequestCallBack
        {
            public readonly List<string> seen = new List<string>();

            public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
            {
                UserData user = Singleton<GameDataManager>.Instance.userData;
                seen.Add(request.apiErrorCode + ":" + (user != null ? user.name : "none") + ":" + (Singleton<GameDataManager>.Instance.GetItemDataById(20001) != null));
                return RequestCallbackResult.Continue;
            }
        }

        // The game's own request stack against the server stand-in: the reply's data is applied to GameDataManager
        // before the listener runs, and a refusal's code reaches the listener too.
        [Fact]
        public void RepliesAreAppliedBeforeTheListenerAndErrorCodesReachIt()
        {
            using (Game game = new Game())
            {
                Listener listener = new Listener();
                RestaurantRequest request = Singleton<RestaurantRequest>.Instance;
                request.CallAPI(RestaurantURL.USER_CREATE_API, new Dictionary<string, string> { { "user_name", "Ann" }, { "language", "zh-HK" } }, listener);
                game.Frames(5);
                PlayerPrefs.SetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, game.user.id.ToString());
                request.CallAPI(RestaurantURL.USER_LOGIN_API, null, listener);
                request.CallAPI(RestaurantURL.USER_CLAIM_RATING_REWARD, null, listener);
                request.CallAPI(RestaurantURL.USER_CLAIM_RATING_REWARD, null, listener);
                game.Frames(10);
                Assert.Equal(new[] { "0:Ann:False", "0:Ann:True", "0:Ann:True", "-3:Ann:True" }, listener.seen);
                game.NoExceptions();
            }
        }
    }
}
