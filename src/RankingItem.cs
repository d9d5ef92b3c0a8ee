/*
 * Shows one leaderboard row for either a global or a friend ranking entry. Ranks 1 to 3 get a
 * medal sprite and other ranks a number, and the player's own row gets a highlighted background
 * and no visit button. Setting either data property redraws the row, and the global entry takes
 * precedence when both are set. Profile pictures come from the Facebook controller, and a static
 * load event later replaces the picture when its id matches this row. The visit button requests
 * the friend's data and, on success, stores it and loads the friend scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using System.Collections.Generic;

public class RankingItem: MonoBehaviour, IRequestCallBack {

	public Image imageBg;
	public Image imageRanking;
	public Text textRanking;
	public RawImage rawImageProfilePic;
	public Text textName;
	public Text textScore;
	public Sprite spriteSelfBg;
	public Sprite spriteOthersBg;
	public Sprite spriteNo1Rank;
	public Sprite spriteNo2Rank;
	public Sprite spriteNo3Rank;
	public Sprite spriteDefaultProfilePic;

	public Button buttonVisit;

	private GlobalRankingUserData _globalRankingUserData;
	private FriendRankingUserData _friendRankingUserData;

	/// <summary>
	/// Remembers the id currently shown so the static load event can match late pictures to this
	/// row. Empty means no picture is awaited.
	/// </summary>
	string fbId = string.Empty;

	public GlobalRankingUserData globalRankingUserData
	{
		get
		{
			return _globalRankingUserData;
		}
		// Null is ignored, so an entry cannot be cleared through the setter.
		set
		{
			if(value != null)
			{
				_globalRankingUserData = value;
				UpdateContent();
			}
		}
	}
	public FriendRankingUserData friendRankingUserData
	{
		get
		{
			return _friendRankingUserData;
		}
		set
		{
			if(value != null)
			{
				_friendRankingUserData = value;
				UpdateContent();
			}
		}
	}

	void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy, so the static event keeps no reference to
		// a destroyed row.
		FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
	}

	void OnDestroy()
	{
		FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
	}

	// Use this for initialization
	void Start () {
		// These lookups run in Start, after Awake. If data is set before Start, UpdateContent sees
		// only the fields assigned in the inspector.
		if(imageBg == null)
		{
			imageBg = GetComponent<Image>();
		}
		if(imageRanking == null)
		{
			imageRanking = transform.Find("Ranking/ImageRanking").GetComponent<Image>();
		}
		if(textRanking == null)
		{
			textRanking = transform.Find("Ranking/TextRanking").GetComponent<Text>();
		}
		if(rawImageProfilePic == null)
		{
			rawImageProfilePic = transform.Find("RawImageProfilePic").GetComponent<RawImage>();
		}
		if(textName == null)
		{
			textName = transform.Find("VLayoutGroup/TextName").GetComponent<Text>();
		}
		if(textScore == null)
		{
			textScore = transform.Find("VLayoutGroup/TextScore").GetComponent<Text>();
		}

		GetComponent<RectTransform> ().localRotation = Quaternion.identity;
		GetComponent<RectTransform> ().localScale = Vector3.one;
	}

	private void UpdateContent()
	{
		if (_globalRankingUserData != null)
		{
			UpdateContent(_globalRankingUserData.rank, _globalRankingUserData.fbId, _globalRankingUserData.name, _globalRankingUserData.score, Singleton<GameDataManager>.Instance.userData.globalRankingList.myRank);
		}
		else if (_friendRankingUserData != null)
		{
			UpdateContent(_friendRankingUserData.rank, _friendRankingUserData.fbId, _friendRankingUserData.name, _friendRankingUserData.score, Singleton<GameDataManager>.Instance.userData.friendRankingList.myRank);
		}
	}

	private void UpdateContent(int _rank, string _fbId, string _name, int _score, int _myRank)
	{
		if (_rank == 1)
		{
			imageRanking.sprite = spriteNo1Rank;
		}
		else if (_rank == 2)
		{
			imageRanking.sprite = spriteNo2Rank;
		}
		else if (_rank == 3)
		{
			imageRanking.sprite = spriteNo3Rank;
		}
		else
		{
			textRanking.text = _rank.ToString();
		}
		// Only one of the medal image and the rank text is visible. The text is not updated for
		// ranks 1 to 3, since it stays hidden for them.
		imageRanking.gameObject.SetActive(_rank <= 3);
		textRanking.gameObject.SetActive(_rank > 3);

		// The player's own row is recognised by an equal rank. Example: myRank 5 highlights the
		// row with rank 5 and hides its visit button.
		imageBg.sprite = _myRank == _rank ? spriteSelfBg : spriteOthersBg;
		buttonVisit.gameObject.SetActive(_myRank != _rank);
		textName.text = _name;
		// "N0" adds group separators and no decimals for the current culture, so 12345 shows as
		// 12,345 in an English culture.
		textScore.text = _score.ToString("N0");
		
		fbId = _fbId;
		if (!string.IsNullOrEmpty(_fbId))
		{
			// When the picture is not ready, the default is shown and the load event swaps in the
			// real one later. A ready but null picture leaves the previous texture in place.
			if (Singleton<FacebookController>.Instance.IsProfilePicReady(_fbId, true))
			{
				Texture2D profilePic = Singleton<FacebookController>.Instance.GetProfilePic(_fbId, true);
				if (profilePic != null)
				{
					rawImageProfilePic.texture = profilePic;
				}
			}
			else
			{
				rawImageProfilePic.texture = spriteDefaultProfilePic.texture;
			}
		}
		else
		{
			rawImageProfilePic.texture = spriteDefaultProfilePic.texture;
		}
	}

	void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
	{
		if (fbId != string.Empty)
		{
			if (fbId == fbUserId)
			{
				rawImageProfilePic.texture = texture;
			}
		}
	}

	public void OnButtonClick(Button button)
	{
		switch (button.name)
		{
		case "ButtonVisit":
			Dictionary<string, string> param = new Dictionary<string, string>();
			// -1 marks that no entry is set, in which case no request is sent.
			int userId = -1;
			if (_globalRankingUserData != null)
			{
				userId = _globalRankingUserData.id;
			}
			else if (_friendRankingUserData != null)
			{
				userId = _friendRankingUserData.id;
			}
			if (userId != -1)
			{
				param.Add("friend_game_user_id", userId.ToString());
				Singleton<RestaurantRequest>.Instance.CallAPI("https://api.example/api/user/get-friend-data", param, this, true, true, true);
			}
			break;
		default:
			break;
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
	{
		switch (request.url)
		{
			case "https://api.example/api/user/get-friend-data":
				// Both a zero error code and a friend_user node are required before tempUserData
				// is replaced and the scene switches.
				if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"]["friend_user"] != null)
				{
					Singleton<GameDataManager>.Instance.tempUserData = new FriendUserData(jsonNode["data"]["friend_user"]);
					Singleton<AssetManager>.Instance.ReleaseAndLoadScene("FriendMain", Singleton<GameDataManager>.Instance.GetLoadResourceData(), null);
				}
				break;
		}
		return RequestCallbackResult.Continue;
	}

}
