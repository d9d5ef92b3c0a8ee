/*
 * Wraps the Facebook Unity SDK as a singleton and reports every outcome through
 * FacebookControllerEvent. Awake starts SDK init; the init and login callbacks both call
 * UpdateMeProfile, which fetches the user's own profile with up to 50 friends and then queues each
 * of their profile pictures. Pictures are cached by user id and downloaded one at a time by a
 * coroutine. Head index 0 of _listQueueProfilePicId is always the request in flight, and whichever
 * callback finishes it removes that entry. Invitable-friend queries hand their parsed list to a
 * single stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;
using SimpleJSON;

public class FacebookController : Singleton<FacebookController>
{
	public static List<string> DEFUALT_READ_PERMISSIONS = new List<string>(new string[]{"public_profile", "email", "user_friends"});
	public static List<string> DEFUALT_PUBLISH_PERMISSIONS = new List<string>(new string[]{"publish_actions"});

	protected bool _debug = false;

	/// <summary>
	/// Time scale saved when the SDK hides the game, so it can be put back when the game is shown
	/// again.
	/// </summary>
	protected float _gameCurrentTime = 1f;

	/// <summary>
	/// Set while FB.Init is pending so a second Init does not start another one; cleared by the
	/// callback whatever the outcome.
	/// </summary>
	protected bool _isIniting = false;

	protected FacebookMeProfile _meProfile = null;
	protected bool _isMeProfileUpdating = false;

	/// <summary>
	/// True while the GetProfilePic coroutine runs, so IsProfilePicReady does not start a second
	/// one.
	/// </summary>
	protected bool isGettingProfilePic = false;
	/// <summary>
	/// The coroutine waits frame by frame on this flag until GetProfilePicCallback clears it.
	/// </summary>
	protected bool waitGetProfilePic = false;
	protected Coroutine _getProfilePicCoroutine = null;
	/// <summary>
	/// FIFO of user ids waiting for a picture; ids already queued are not added again.
	/// </summary>
	protected List<string> _listQueueProfilePicId = new List<string>();
	/// <summary>
	/// Holds every cached texture; when a user's picture is replaced, the old texture is removed
	/// from here too.
	/// </summary>
	protected List<Texture2D> _listProfilePic = new List<Texture2D>();
	protected Dictionary<string,Texture2D> _dictProfilePic = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Only one request can be pending: a new GetInvitableFriendsList call replaces an unfinished
	/// one's callback.
	/// </summary>
	protected System.Action<List<FacebookInvitableFriendData>> _getInvitableFriendsCallback;

	public bool debug
	{
		get
		{
			return _debug;
		}
		set
		{
			_debug = value;
		}
	}

	public bool IsInitialized
	{
		get
		{
			return FB.IsInitialized;
		}
	}

	public bool IsLoggedIn
	{
		get
		{
			if(IsInitialized)
			{
				return FB.IsLoggedIn;
			}
			else
			{
				return false;
			}
		}
	}

	public FacebookMeProfile meProfile
	{
		get
		{
			return _meProfile;
		}
	}
	
	public bool isMeProfileReady
	{
		get
		{
			// False while a refresh is in flight, even if an older profile is still held.
			return _meProfile != null && !_isMeProfileUpdating;
		}
	}

	// Awake function from Unity's MonoBehavior
	void Awake ()
	{
		Init ();
	}
	
	public void Init()
	{
		if(_isIniting)
			return;

		// When the SDK is already initialized, the callback runs at once, so the init and login
		// events still fire.
		if(IsInitialized)
		{
			InitFBCallback();
		}
		else
		{
			_isIniting = true;
			FB.Init(InitFBCallback, OnHideUnity, null);
		}
	}

	private void InitFBCallback()
	{
		if(IsInitialized)
		{
			DebugLog("Facebook SDK Initialize Success");
			FB.ActivateApp();
			FacebookControllerEvent.InitSuccess();

			// A session restored by the SDK counts as logged in here, so the profile refresh and
			// LoginSuccess happen without a login call.
			if(IsLoggedIn)
			{
				DebugLog("Login Success. Start Update Profile");
				UpdateMeProfile();
				FacebookControllerEvent.LoginSuccess();
			}
		}
		else
		{
			DebugLog("Failed to Initialize the Facebook SDK");
			FacebookControllerEvent.InitFailed();
		}
		_isIniting = false;
	}
	
	private void OnHideUnity(bool isGameShown)
	{
		// Example: timeScale 1.5 when the SDK hides the game is stored and replaced by 0; when the
		// game is shown again, it goes back to 1.5.
		if (isGameShown)
		{
			Time.timeScale = _gameCurrentTime;
		}
		else
		{
			// Pause the game - we will need to hide
			_gameCurrentTime = Time.timeScale;
			Time.timeScale = 0;
		}
	}

	public void LogInWithReadPermissions()
	{
		LogInWithReadPermissions(DEFUALT_READ_PERMISSIONS);
	}

	public void LogInWithReadPermissions(List<string> permissions)
	{
		// Empty or null permissions and an uninitialized SDK return silently, and no event is
		// raised.
		if(permissions == null || permissions.Count < 1)
		{
			return;
		}

		if(!IsInitialized)
		{
			return;
		}

		FB.LogInWithReadPermissions(permissions, AuthCallback);
	}

	public void LogInWithPublishPermissions()
	{
		LogInWithPublishPermissions(DEFUALT_PUBLISH_PERMISSIONS);
	}
	
	public void LogInWithPublishPermissions(List<string> permissions)
	{
		if(permissions == null || permissions.Count < 1)
		{
			return;
		}
		
		if(!IsInitialized)
		{
			return;
		}

		FB.LogInWithPublishPermissions(permissions, AuthCallback);
	}

	private void AuthCallback(ILoginResult result)
	{
		if(string.IsNullOrEmpty(result.Error) || result.Error == string.Empty)
		{
			// No error but no session still counts as a failure and is reported as "not logged
			// in".
			if(IsLoggedIn)
			{
				DebugLog("Login Success. Start Update Profile");
				UpdateMeProfile();
				FacebookControllerEvent.LoginSuccess();
			}
			else
			{
				DebugLog("Login failed. Error: not logged in");
				_meProfile = null;
				FacebookControllerEvent.LoginFailed("not logged in");
			}
		}
		else
		{
			DebugLog("Login failed. Error: " + result.Error);
			_meProfile = null;
			FacebookControllerEvent.LoginFailed(result.Error);
		}
	}

	public void Logout()
	{
		if(IsLoggedIn)
		{
			// The polling coroutine starts before FB.LogOut; the Logout event fires on the first
			// frame IsLoggedIn reads false.
			this.StartCoroutine(this.CheckLogoutEnd());
			FB.LogOut();
		}
	}

	private IEnumerator CheckLogoutEnd()
	{
		while(IsLoggedIn)
		{
			yield return null;
		}
		DebugLog("Logout");
		_meProfile = null;
		FacebookControllerEvent.Logout();
	}
	
	public void UpdateMeProfile()
	{
		// Calls made while not logged in, or while a request is already running, are dropped.
		if(!IsLoggedIn || _isMeProfileUpdating)
			return;

		_isMeProfileUpdating = true;
		FB.API("/me?fields=id,name,first_name,last_name,friends.limit(50){id,name,first_name,last_name}", HttpMethod.GET, RequestMeProfileDataCallback);
	}

	private void RequestMeProfileDataCallback(IGraphResult result)
	{
		// On cancel or error the previous _meProfile is kept, and MeProfileUpdated is still raised
		// with it, which may be null.
		if (result.Cancelled)
		{
			FacebookController.Instance.DebugLog("RequestBasicData Cancelled");
		}
		else if (!string.IsNullOrEmpty (result.Error))
		{
			FacebookController.Instance.DebugLogError("RequestBasicData Error: " + result.Error);
		}
		else
		{
			FacebookController.Instance.DebugLog("RequestBasicData RawResult: " + result.RawResult);
			JSONNode jsonNode = JSON.Parse(result.RawResult);
			_meProfile = new FacebookMeProfile(jsonNode);
			//下載頭貼
			IsProfilePicReady(_meProfile.userId, true);
			foreach(FacebookBasicProfile friend in _meProfile.friendList)
			{
				IsProfilePicReady(friend.userId, true);
			}
		}
		_isMeProfileUpdating = false;
		FacebookControllerEvent.MeProfileUpdated(_meProfile);
	}

	/// <summary>
	/// Returns true only for a cached picture. On a miss it returns false even when it queues a
	/// download; callers learn of the result through the ProfilePictureLoaded event.
	/// </summary>
	public bool IsProfilePicReady(string fbUserId, bool loadFromWeb = true)
	{
		if(_dictProfilePic.ContainsKey(fbUserId))
		{
			return true;
		}
		else
		{
			if(loadFromWeb)
			{
				if(!_listQueueProfilePicId.Contains(fbUserId))
				{
					_listQueueProfilePicId.Add(fbUserId);
				}
				if(!isGettingProfilePic)
				{
					_getProfilePicCoroutine = StartCoroutine(GetProfilePic());
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Returns null until the picture is cached.
	/// </summary>
	public Texture2D GetProfilePic(string fbUserId, bool loadFromWeb = true)
	{
		if(IsProfilePicReady(fbUserId, loadFromWeb))
		{
			return _dictProfilePic[fbUserId];
		}
		
		return null;
	}
	
	private IEnumerator GetProfilePic()
	{
		isGettingProfilePic = true;
		while(_listQueueProfilePicId.Count > 0)
		{
			string userId = _listQueueProfilePicId[0];
			// When logged in, the SDK fetches a 200-pixel-high picture; otherwise a plain HTTP
			// request goes to the public Graph picture URL.
			if(IsLoggedIn)
			{
				waitGetProfilePic = true;
				FB.API(string.Format("/{0}/picture?height={1}", userId, 200), HttpMethod.GET, GetProfilePicCallback);
				while(waitGetProfilePic)
				{
					yield return null;
				}
			}
			else
			{
				string uriString = System.Uri.EscapeUriString(string.Format("https://graph.facebook.com/{0}/picture?height={1}", userId, 200));
				WWW url = new WWW (uriString);
				yield return url;
				DebugLog("GetProfilePic Load Profile Pic(" + userId + ") without logedin Completed.");
				if(url.error == null && url.isDone)
				{
					Texture2D t = new Texture2D(200, 200, TextureFormat.DXT1, false);
					url.LoadImageIntoTexture(t);
					if(_dictProfilePic.ContainsKey(userId))
					{
						_listProfilePic.Remove(_dictProfilePic[userId]);
						_dictProfilePic[userId] = t;
					}
					else
					{
						_dictProfilePic.Add(userId, t);
					}
					_listProfilePic.Add(t);
					// The queue head is removed whether the download succeeds or fails, so one bad
					// id cannot stall the loop.
					if(_listQueueProfilePicId.Count > 0)
					{
						_listQueueProfilePicId.RemoveAt(0);
					}
					FacebookControllerEvent.ProfilePictureLoaded(userId, _dictProfilePic[userId]);
				}
				else
				{
					if(_listQueueProfilePicId.Count > 0)
					{
						_listQueueProfilePicId.RemoveAt(0);
					}
				}
				url.Dispose();
			}
		}
		isGettingProfilePic = false;
	}
	
	private void GetProfilePicCallback(IGraphResult result)
	{
		// An empty queue means ClearAllProfilePic ran while this request was in flight, so the
		// late result is dropped and only the coroutine is released.
		if(_listQueueProfilePicId.Count == 0)
		{
			waitGetProfilePic = false;
			return;
		}
		if (result.Cancelled)
		{
			FacebookController.Instance.DebugLog("RequestBasicData Cancelled");
			_listQueueProfilePicId.RemoveAt(0);
		}
		else if (!string.IsNullOrEmpty (result.Error))
		{
			FacebookController.Instance.DebugLogError("RequestBasicData Error: " + result.Error);
			if(_listQueueProfilePicId.Count > 0)
			{
				_listQueueProfilePicId.RemoveAt(0);
			}
		}
		else
		{
			string userId = _listQueueProfilePicId[0];
			if(result.Texture != null)
			{
				if(_dictProfilePic.ContainsKey(userId))
				{
					_listProfilePic.Remove(_dictProfilePic[userId]);
					_dictProfilePic[userId] = result.Texture;
				}
				else
				{
					_dictProfilePic.Add(userId, result.Texture);
				}
				_listProfilePic.Add(result.Texture);
				FacebookControllerEvent.ProfilePictureLoaded(userId, _dictProfilePic[userId]);
			}
			else
			{
				// A result without a texture is not cached; only the picture URL from data.url is
				// logged before the entry is dequeued.
				JSONNode jsonNode = JSON.Parse(result.RawResult);
				DebugLog("ProfilePic Url: " + jsonNode["data"]["url"].Value);
			}
			_listQueueProfilePicId.RemoveAt(0);
		}

		waitGetProfilePic = false;
	}

	/// <summary>
	/// Stops the running download and resets both flags, so the next IsProfilePicReady starts a
	/// fresh coroutine on an empty cache.
	/// </summary>
	public void ClearAllProfilePic()
	{
		if(isGettingProfilePic)
		{
			if(_getProfilePicCoroutine != null)
			{
				StopCoroutine(_getProfilePicCoroutine);
				_getProfilePicCoroutine = null;
			}
			isGettingProfilePic = false;
			waitGetProfilePic = false;
		}
		_listQueueProfilePicId.Clear();
		_dictProfilePic.Clear();
		_listProfilePic.Clear();
	}

	public void InviteFriends()
	{
		FB.AppRequest("Test: Come play this great game!", null, null, null, null, null, null, InviteFriendsCallback);
	}

	/// <summary>
	/// Only logs the outcome; nothing is raised to other code.
	/// </summary>
	private void InviteFriendsCallback(IAppRequestResult result)
	{
		if (result.Cancelled)
		{
			DebugLog("InviteFriends Cancelled");
		}
		else if (!string.IsNullOrEmpty (result.Error))
		{
			DebugLog("InviteFriends Error: " + result.Error);
		}
		else if (!string.IsNullOrEmpty (result.RawResult))
		{
			DebugLog("InviteFriends Success: " + result.RawResult);
		}
	}
	
	public void RequestFriendList(string userId)
	{
		FB.API(string.Format("/{0}/invitable_friends", userId), HttpMethod.GET, RequestFriendListCallback);
	}
	
	private void RequestFriendListCallback(IGraphResult result)
	{
		if (result.Cancelled)
		{
			DebugLog("RequestFriendList Cancelled");
		}
		else if (!string.IsNullOrEmpty (result.Error))
		{
			DebugLog("RequestFriendList Error: " + result.Error);
		}
		else if (!string.IsNullOrEmpty (result.RawResult))
		{
			DebugLog("RequestFriendList Success: " + result.RawResult);
		}
	}

	/// <summary>
	/// limit caps the number of entries, and size is used for both picture height and width.
	/// Example: limit 10, size 50 gives
	/// "/me/invitable_friends?fields=id,name,picture.height(50).width(50)&amp;limit=10".
	/// </summary>
	public void GetInvitableFriendsList(System.Action<List<FacebookInvitableFriendData>> callback, int limit = 10, int size = 50)
	{
		_getInvitableFriendsCallback = callback;
		FB.API(string.Format("/me/invitable_friends?fields=id,name,picture.height({1}).width({2})&limit={0}", limit, size, size), HttpMethod.GET, GetInvitableFriendsCallback);
	}
	
	public void GetInvitableFriendsCallback(IGraphResult result)
	{
		// The callback gets null on cancel, error or an empty response; otherwise it gets one
		// entry per element of the data array, which may be zero.
		List<FacebookInvitableFriendData> invitableFriendDatas = null;
		if (result.Cancelled)
		{
			DebugLog("GetInvitableFriendsList Cancelled");
		}
		else if (!string.IsNullOrEmpty (result.Error))
		{
			DebugLog("GetInvitableFriendsList Error: " + result.Error);
		}
		else if (!string.IsNullOrEmpty (result.RawResult))
		{
			DebugLog("GetInvitableFriendsList Success: " + result.RawResult);
			invitableFriendDatas = new List<FacebookInvitableFriendData>();
			JSONNode jsonNode = JSON.Parse(result.RawResult);
			foreach(JSONNode dataNode in jsonNode["data"].AsArray)
			{
				FacebookInvitableFriendData invitableFriendData = new FacebookInvitableFriendData(dataNode);
				invitableFriendDatas.Add(invitableFriendData);
			}
		}
		if(_getInvitableFriendsCallback != null)
		{
			_getInvitableFriendsCallback(invitableFriendDatas);
			_getInvitableFriendsCallback = null;
		}
	}

	/// <summary>
	/// Logs only while debug is set, with the class name as a prefix.
	/// </summary>
	public void DebugLog(object message)
	{
		if(_debug)
		{
			Debug.Log ("FacebookController " + message);
		}
	}

	public void DebugLogWarning(object message)
	{
		if(_debug)
		{
			Debug.LogWarning ("FacebookController " + message);
		}
	}
	
	public void DebugLogError(object message)
	{
		if(_debug)
		{
			Debug.LogError ("FacebookController " + message);
		}
	}
}
