// Stand-in for the Facebook SDK (Facebook.Unity): sign-in as one local test account, answers built locally, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get { return false; } }
        public Texture2D Texture { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }

        /// <summary>The signed-in account's token; null when signed out.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }
    }

    /// <summary>
    /// The SDK. The one account is env FB_TEST_USER_ID / FB_TEST_TOKEN (defaults "1000000000000001" / "test-token"),
    /// named "Test User". Callbacks come on the next tick of the frame loop, as the SDK's come later than the call.
    /// </summary>
    public static class FB
    {
        internal const string TestUserName = "Test User";
        static long nextId = 9000000000000001;

        // A fresh engine (Player.Reset) is an app that has not started the SDK. The SDK keeps its sign-in on the device
        // (here in PlayerPrefs), so Init signs in again after a restart of the same device.
        const string SessionPref = "FBStandInSession";
        static FB() { Player.onReset += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Later(() =>
            {
                IsInitialized = true;
                if (PlayerPrefs.GetString(SessionPref, "") == UserId) AccessToken.CurrentAccessToken = new AccessToken(UserId, Token);
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(SessionPref);
        }

        /// <summary>
        /// Graph queries: "/me..." gives the account (id, name, first_name, last_name, friends {data: []}),
        /// ".../invitable_friends..." the account's friends (a page of "limit" from "after"), ".../picture..." a blank
        /// texture. Signed out, every query fails.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            string path = query.Split('?')[0];
            if (!IsLoggedIn)
                result.Error = "not logged in";
            else if (path.EndsWith("/invitable_friends"))
                result.RawResult = InvitableFriends(query);
            else if (path.EndsWith("/picture"))
            {
                result.RawResult = "{}";
                result.Texture = new Texture2D(200, 200, TextureFormat.DXT1, false);
            }
            else if (path == "/me" || path == "/" + UserId)
            {
                result.RawResult = "{\"id\":\"" + UserId + "\",\"name\":\"" + TestUserName + "\",\"first_name\":\"Test\",\"last_name\":\"User\","
                    + "\"friends\":{\"data\":[],\"summary\":{\"total_count\":0}}}";
            }
            else
                result.RawResult = "{\"data\":[]}";
            Answer(callback, result);
        }

        /// <summary>Sends the request to the given ids and answers a new request id. With no ids the SDK's own dialog
        /// would let the player pick: the player picks every friend of the account (env FB_TEST_FRIENDS, ids separated by commas).</summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            var result = new Result();
            if (!IsLoggedIn)
                result.Error = "not logged in";
            else
            {
                List<string> ids = to == null ? Friends.ToList() : to.ToList();
                result.RequestID = NewId();
                result.To = ids;
                result.RawResult = "{\"request\":\"" + result.RequestID + "\",\"to\":[" + string.Join(",", ids.Select(id => "\"" + id + "\"")) + "]}";
            }
            Answer(callback, result);
        }

        /// <summary>Posts the link and answers a new post id.</summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
            FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result();
            if (!IsLoggedIn)
                result.Error = "not logged in";
            else
            {
                result.PostId = UserId + "_" + NewId();
                result.RawResult = "{\"postId\":\"" + result.PostId + "\"}";
            }
            Answer(callback, result);
        }

        static string UserId
        {
            get { return Environment.GetEnvironmentVariable("FB_TEST_USER_ID") ?? "1000000000000001"; }
        }

        static string[] Friends
        {
            get { return (Environment.GetEnvironmentVariable("FB_TEST_FRIENDS") ?? "1000000000000002,1000000000000003").Split(',', StringSplitOptions.RemoveEmptyEntries); }
        }

        // A page of the friends as invitable friends (id as the invite token, no picture); paging.next while more are left.
        static string InvitableFriends(string query)
        {
            Dictionary<string, string> args = (query.Contains('?') ? query.Split('?')[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Split('=')).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
            int limit = args.ContainsKey("limit") ? int.Parse(args["limit"]) : 25;
            int after = args.ContainsKey("after") ? int.Parse(args["after"]) : 0;
            string[] page = Friends.Skip(after).Take(limit).ToArray();
            string next = after + limit < Friends.Length
                ? "https://graph.facebook.com/v2.8/me/invitable_friends?limit=" + limit + "&after=" + (after + limit) : "";
            return "{\"data\":[" + string.Join(",", page.Select(id => "{\"id\":\"" + id + "\",\"name\":\"Friend " + id + "\"}"))
                + "],\"paging\":{\"next\":\"" + next + "\"}}";
        }

        static string Token
        {
            get { return Environment.GetEnvironmentVariable("FB_TEST_TOKEN") ?? "test-token"; }
        }

        static string NewId()
        {
            return (nextId++).ToString();
        }

        static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            Later(() =>
            {
                var result = new Result();
                if (!IsInitialized)
                    result.Error = "FB.Init has not been called";
                else
                {
                    AccessToken.CurrentAccessToken = new AccessToken(UserId, Token);
                    PlayerPrefs.SetString(SessionPref, UserId);
                    result.RawResult = "{\"user_id\":\"" + UserId + "\",\"access_token\":\"" + Token + "\"}";
                }
                if (callback != null) callback(result);
            });
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) Later(() => callback(result));
        }

        /// <summary>Runs the action on the frame loop, as the SDK answers later (the frame loop reports an exception in it).</summary>
        static void Later(Action action)
        {
            Player.After(0f, action);
        }
    }
}
