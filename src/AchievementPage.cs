/*
 * Builds a scrollable list of the player's achievements from the shared game data and lets each
 * entry claim its reward from the server. Start runs UpdateContent only when user data is loaded.
 * Each created AchievementItem calls back into OnAchievementItemButtonClick, which sends the claim
 * and remembers the item in _tempAchievementItem. The request callback reads that field to report
 * the platform achievement, then either rebinds the item to the matching user-data entry or
 * removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using SimpleJSON;
using Dorretra.Network;

public class AchievementPage : SubPage, IRequestCallBack
{
	public Transform content;
	public GameObject achievementItemGo;

	/// <summary>
	/// Holds the item whose claim request is in flight. The reward callback reads it, and each new
	/// click overwrites it.
	/// </summary>
	private AchievementItem _tempAchievementItem;

	protected override void Awake ()
	{
		base.Awake ();

		// Falls back to the fixed hierarchy path when the field is not assigned in the inspector.
		if (content == null)
		{
			content = transform.Find ("ImageBg/ScrollView/Viewport/Content");
		}
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();

		if (Singleton<GameDataManager>.Instance.userData != null)
		{
			StartCoroutine (UpdateContent ());
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();
	}

	public override void PageBtnClick (Button button)
	{
		base.PageBtnClick (button);
		
		switch (button.name)
		{
			case "ButtonBack" :
				ClosePage (PageTransitionAniType.PlayTogether);
				break;
		}
	}

	private IEnumerator UpdateContent()
	{
		foreach (Transform child in content)
		{
			Destroy (child.gameObject);
		}
		// Destroy only takes effect at the end of the frame, so waiting one frame clears the old
		// entries before new ones are added.
		yield return 0;

		List<AchievementData> listAchievementData = new List<AchievementData> ();
		listAchievementData.AddRange (Singleton<GameDataManager>.Instance.userData.listAchievement);
		// Negating canClaim makes claimable entries compare as false, so they sort first.
		// List.Sort is not stable, so order inside each group may change.
		listAchievementData.Sort(delegate (AchievementData a, AchievementData b) {
			return (!a.canClaim).CompareTo (!b.canClaim);
		});

		foreach (AchievementData achievementData in listAchievementData)
		{
			AchievementItem instance = Instantiate (achievementItemGo).GetComponent<AchievementItem> ();
			instance.achievementData = achievementData;
			instance.transform.SetParent (content, false);
			instance.callback = OnAchievementItemButtonClick;
		}

		yield return 0;
	}

	public void OnAchievementItemButtonClick (AchievementItem achievementItem, Button button)
	{
		PageBtnClick (button);
		Dictionary<string, string> dicParam = new Dictionary<string, string> ();
		
		string url = string.Empty;
		if (achievementItem.achievementData != null)
		{
			url = "https://game-server.example/api/user/get-achievement-reward";
			dicParam.Add ("achievement_id", achievementItem.achievementData.id.ToString ());
		}
		
		Singleton<RestaurantRequest>.Instance.CallAPI (url, dicParam, this, true, true, true);

		_tempAchievementItem = achievementItem;
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url)
		{
			case "https://game-server.example/api/user/get-achievement-reward" :
				if (jsonNode ["error_code"].AsInt == 0 && jsonNode ["data"] != null)
				{
					if (!string.IsNullOrEmpty (_tempAchievementItem.achievementData.achievementId))
					{
						string achievementId = _tempAchievementItem.achievementData.achievementId;
						// Reports the platform achievement with a value of 100, but only when it
						// is not already marked completed.
						if (!Singleton<SocialManager>.Instance.IsAchievementCompleted (achievementId))
						{
							Singleton<SocialManager>.Instance.ReportAchievement (achievementId, 100);
						}
					}

					// Looks the entry up by type, not by id. If user data still holds an entry of
					// that type, the item is rebound to it; otherwise the item is destroyed and
					// the field cleared.
					AchievementData foundAchievementData = Singleton<GameDataManager>.Instance.userData.listAchievement.Find (delegate(AchievementData data) {
						return data.type == _tempAchievementItem.achievementData.type;
					});
					if (foundAchievementData != null)
					{
						_tempAchievementItem.achievementData = foundAchievementData;
					}
					else
					{
						Destroy (_tempAchievementItem.gameObject);
						_tempAchievementItem = null;
					}
				}
				break;
		}
		return RequestCallbackResult.Continue;
	}
}
