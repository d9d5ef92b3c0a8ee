/*
 * Shows a global and a friend leaderboard side by side and, on request, a reward-tier panel for
 * either one. Start and every list-ranking response run the UpdateContent coroutine. It rebuilds
 * both lists from GameDataManager's user data and copies the global list's remaining time into
 * remainTime. Update turns that value into a countdown on both end-time labels and requests a
 * fresh list once it runs out. The ranking and reward panels swap through DOTween scale sequences,
 * and isAnimation drops button clicks until a swap finishes.
 */
using UnityEngine;
using System.Collections;
using SolneNo.UI_Page;
using SolneNo.Localization;
using UnityEngine.UI;
using Dorretra.Network;
using Facebook.Unity;
using Dorretra.Config;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// Implements IRequestCallBack so the page can pass itself as the receiver of its own list-ranking
/// request.
/// </summary>
public class RankingPage : SubPage, IRequestCallBack {
	
	public Transform rankingPageContent;
	public Text textGlobalRankingEndTime;
	public Text textGlobalRankingMyRanking;
	public Text textGlobalRankingMyScore;
	public Text textGlobalNoRanking;
	
	public Text textFriendRankingEndTime;
	public Text textFriendRankingMyRanking;
	public Text textFriendRankingMyScore;
	public Text textFriendNoRanking;
	
	public Transform rankingGlobalContent;
	public Transform rankingFriendContent;
	
	public GameObject rankingGlobalItemGo;
	public GameObject rankingFriendItemGo;
	
	/// <summary>
	/// Seconds left in the ranking period, as last read from the global list data. Zero or below
	/// shows the processing text, and -1 marks that a refresh was already requested.
	/// </summary>
	private double remainTime;
	
	public Transform rewardPageContent;
	public List<RankingRewardItem> listNo1To3RankingRewardItem;
	public Transform rewardContent;
	public Transform globalRankingNotice;
	public Transform friendRankingNotice;
	
	public GameObject rankingRewardItemGo;
	
	/// <summary>
	/// True while the reward panel is the visible one. The Back button reads it to decide between
	/// returning to the rankings and closing the page.
	/// </summary>
	private bool isOpenRewardPage;
	/// <summary>
	/// Set when a panel swap starts and cleared by OnAnimationComplete, so clicks during the
	/// 0.4-second swap are ignored.
	/// </summary>
	private bool isAnimation;
	
	#region MonoBehaviour
	
	/// <summary>
	/// Each reference left empty in the Inspector is looked up by a fixed child path. If those
	/// children are moved or renamed, the GetComponent calls or later field uses fail with a null
	/// reference. The no-ranking texts, prefabs and top-three item list are not looked up here and
	/// must be assigned.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		if (rankingPageContent == null) {
			rankingPageContent = transform.Find("ImageRankingBg");
		}
		
		if (textGlobalRankingEndTime == null) {
			textGlobalRankingEndTime = transform.Find("ImageRankingBg/ImageLeft/ImageTop/ImageEndTimeBg/TextEndTime").GetComponent<Text>();
		}
		
		if (textGlobalRankingMyRanking == null) {
			textGlobalRankingMyRanking = transform.Find("ImageRankingBg/ImageLeft/ImageBottom/HLayoutGroup/VLayoutGroup/TextMyRanking").GetComponent<Text>();
		}

		if (textGlobalRankingMyScore == null) {
			textGlobalRankingMyScore = transform.Find("ImageRankingBg/ImageLeft/ImageBottom/HLayoutGroup/ImageScoreBg/TextScore").GetComponent<Text>();
		}
		
		if (textFriendRankingEndTime == null) {
			textFriendRankingEndTime = transform.Find("ImageRankingBg/ImageRight/ImageTop/ImageEndTimeBg/TextEndTime").GetComponent<Text>();
		}

		if (textFriendRankingMyRanking == null) {
			textFriendRankingMyRanking = transform.Find("ImageRankingBg/ImageRight/ImageBottom/HLayoutGroup/VLayoutGroup/TextMyRanking").GetComponent<Text>();
		}
		
		if (textFriendRankingMyScore == null) {
			textFriendRankingMyScore = transform.Find("ImageRankingBg/ImageRight/ImageBottom/HLayoutGroup/ImageScoreBg/TextScore").GetComponent<Text>();
		}
		
		if (rankingGlobalContent == null) {
			rankingGlobalContent = transform.Find("ImageRankingBg/ImageLeft/ScrollView/Viewport/Content");
		}
		
		if (rankingFriendContent == null) {
			rankingFriendContent = transform.Find("ImageRankingBg/ImageRight/ScrollView/Viewport/Content");
		}
		
		if (rewardPageContent == null) {
			rewardPageContent = transform.Find("ImageRewardBg");
		}
		
		if (rewardContent == null) {
			rewardContent = transform.Find("ImageRewardBg/GridLayoutGroup");
		}
		
		if (globalRankingNotice == null) {
			globalRankingNotice = transform.Find("ImageRewardBg/GlobalRankingNotice");
		}
		
		if (friendRankingNotice == null) {
			friendRankingNotice = transform.Find("ImageRewardBg/FriendRankingNotice");
		}
	}
	
	/// <summary>
	/// Without user data, neither the lists nor the refresh request are started. Update still shows
	/// the processing text because remainTime stays at zero.
	/// </summary>
	protected override void Start() {
		base.Start();
		
		if (GameDataManager.Instance.userData != null) {
			StartCoroutine(UpdateContent());
			
			// A negative remaining time in the stored data triggers an immediate list request, on
			// top of building from what is stored.
			if (GameDataManager.Instance.userData.globalRankingList.remainTime < 0) {
				CallListAPI();
			}
		}
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
	}

	protected override void Update() {
		base.Update();
		
		if (remainTime > 0) {
			float a;
			// The countdown is remainTime minus GameDataManager's deltaTime. remainTime itself is
			// not decreased here, so it only changes when UpdateContent reloads it.
			a = (float)(remainTime - GameDataManager.Instance.deltaTime);
			
			if (a > 0) {
				System.TimeSpan ts = System.TimeSpan.FromSeconds(a);
				int days = ts.Days;
				
				// Days get a singular or plural localized label and the rest is formatted as a
				// clock. For example, 93,784 seconds gives 1 day 2:03:04, which produces "1 " plus
				// the lblDay text plus " 02:03:04". HH is the hour within the day because the
				// ticks are read as a DateTime.
				string timeStr = (days > 0 ? days + " " + (days > 1 ? Localization.Get("lblDays") + " " : Localization.Get("lblDay") + " ") : string.Empty) + new System.DateTime(ts.Ticks).ToString("HH:mm:ss");
				
				textFriendRankingEndTime.text = timeStr;
				textGlobalRankingEndTime.text = timeStr;
			} else {
				string processStr = Localization.Get("lblRankingProcess");
				textFriendRankingEndTime.text = processStr;
				textGlobalRankingEndTime.text = processStr;
				// Setting -1 sends later frames to the else branch below, so the list request goes
				// out once instead of every frame until the response arrives.
				remainTime = -1.0;
				CallListAPI();
			}
		} else {
			string processStr = Localization.Get("lblRankingProcess");
			textFriendRankingEndTime.text = processStr;
			textGlobalRankingEndTime.text = processStr;
		}
	}
	
	public override void PageBtnClick(Button button) {
		// Returning before base.PageBtnClick means a click during a panel swap is dropped
		// completely, including whatever the base class does with it.
		if (isAnimation) {
			return;
		}
		
		base.PageBtnClick(button);
		
		switch (button.name) {
			case "ButtonGlobalRankingReward": {
				StartCoroutine(OpenRewardPage(true));
				break;
			}
			case "ButtonFriendRankingReward": {
				StartCoroutine(OpenRewardPage(false));
				break;
			}
			case "ButtonBack": {
				// Back first leaves the reward panel; only from the ranking panel does it close
				// the whole page.
				if (isOpenRewardPage) {
					OpenRankingPage();
				} else {
					ClosePage(PageTransitionAniType.PlayTogether);
				}
				break;
			}
		}
	}
	#endregion
	
	private IEnumerator OpenRewardPage(bool isGlobalRanking) {
		isOpenRewardPage = true;
		isAnimation = true;
		
		// Destroy only takes effect at the end of the frame. The yield below lets the old reward
		// rows and the top-three items' reward icons disappear before new ones are added.
		foreach (Transform trans in rewardContent) {
			Destroy(trans.gameObject);
		}
		
		foreach (RankingRewardItem rankingRewardItem in listNo1To3RankingRewardItem) {
			foreach (Transform trans in rankingRewardItem.rewardContent) {
				Destroy(trans.gameObject);
			}
		}
		
		yield return 0;
		
		List<RankingRewardData> listRankingRewardData = isGlobalRanking ? GameDataManager.Instance.listGlobalRankingReward : GameDataManager.Instance.listFriendRankingReward;
		// fromRank carries the previous tier's upper rank plus one, so each range starts where the
		// last one ended. For tiers with to = 1, 2, 3, 10 and -1, the first three fill the fixed
		// items and a "4-10" row follows. Last comes a row with fromRank 11 and toRank -1, which
		// RankingRewardItem shows as ">11".
		int fromRank = 0;
		foreach (RankingRewardData rankingRewardData in listRankingRewardData) {
			int toRank = rankingRewardData.to;
			
			// Ranks 1 to 3 reuse the fixed items by index, so listNo1To3RankingRewardItem must
			// hold them in rank order.
			if (toRank >= 1 && toRank <= 3) {
				listNo1To3RankingRewardItem[toRank - 1].SetContent(isGlobalRanking, toRank, toRank, rankingRewardData.listRewardData);
			} else if (toRank == -1 || toRank >= 4) {
				RankingRewardItem rankingRewardItem = Instantiate(rankingRewardItemGo).GetComponent<RankingRewardItem>();
				rankingRewardItem.SetContent(isGlobalRanking, fromRank, toRank, rankingRewardData.listRewardData);
				rankingRewardItem.transform.SetParent(rewardContent, false);
			}
			
			fromRank = toRank + 1;
		}
		
		globalRankingNotice.gameObject.SetActive(isGlobalRanking);
		friendRankingNotice.gameObject.SetActive(!isGlobalRanking);
		
		// The reward panel is reset to full scale because From() below animates its X scale from 0
		// up to the current value. The ranking panel is left at X scale 0, which is why
		// OpenRankingPage resets it in turn.
		rewardPageContent.transform.localScale = Vector3.one;
		Sequence seq = DOTween.Sequence();
		// The outgoing panel shrinks horizontally over 0.2 seconds. The panels are swapped while
		// collapsed, then the incoming one grows back over 0.2 seconds.
		seq.Append(rankingPageContent.transform.DOScaleX(0f, 0.2f));
		seq.AppendCallback(() => rankingPageContent.gameObject.SetActive(false));
		seq.AppendCallback(() => rewardPageContent.gameObject.SetActive(true));
		seq.Append(rewardPageContent.transform.DOScaleX(0f, 0.2f).From());
		seq.OnComplete(OnAnimationComplete);
		seq.Play();
		
		yield return 0;
	}
	
	/// <summary>
	/// Mirrors the swap in OpenRewardPage in the other direction; the ranking lists are not rebuilt
	/// here.
	/// </summary>
	private void OpenRankingPage() {
		isOpenRewardPage = false;
		isAnimation = true;
		
		rankingPageContent.transform.localScale = Vector3.one;
		Sequence seq = DOTween.Sequence();
		seq.Append(rewardPageContent.transform.DOScaleX(0f, 0.2f));
		seq.AppendCallback(() => rewardPageContent.gameObject.SetActive(false));
		seq.AppendCallback(() => rankingPageContent.gameObject.SetActive(true));
		seq.Append(rankingPageContent.transform.DOScaleX(0f, 0.2f).From());
		seq.OnComplete(OnAnimationComplete);
		seq.Play();
	}
	
	/// <summary>
	/// Clears both scroll lists and waits a frame so the deferred Destroy calls complete. It then
	/// rebuilds both lists from user data, which must be non-null.
	/// </summary>
	private IEnumerator UpdateContent() {
		
		foreach (Transform trans in rankingGlobalContent) {
			Destroy(trans.gameObject);
		}
		
		foreach (Transform trans in rankingFriendContent) {
			Destroy(trans.gameObject);
		}
		
		yield return 0;
		
		// global ranking
		GlobalRankingListData globalRankingListData = GameDataManager.Instance.userData.globalRankingList;
		// Only the global list's remaining time feeds the countdown shared by both end-time
		// labels.
		remainTime = globalRankingListData.remainTime;
		textGlobalRankingMyRanking.text = globalRankingListData.myRank == -1 ? "--" : globalRankingListData.myRank.ToString();
		// N0 adds group separators and drops decimals; under an English culture, 1234567 becomes
		// "1,234,567". Both panels show the same myRankingScore.
		textGlobalRankingMyScore.text = GameDataManager.Instance.userData.myRankingScore.ToString("N0");
		
		List<GlobalRankingUserData> listGlobalRankingUserData = globalRankingListData.listRankingUserData;
		foreach (GlobalRankingUserData globalRankingUserData in listGlobalRankingUserData) {
			RankingItem rankingItem = Instantiate(rankingGlobalItemGo).GetComponent<RankingItem>();
			rankingItem.globalRankingUserData = globalRankingUserData;
			rankingItem.transform.SetParent(rankingGlobalContent, false);
		}
		
		// The no-ranking text appears only when the list is empty.
		textGlobalNoRanking.gameObject.SetActive(listGlobalRankingUserData.Count == 0);
		
		// friend ranking
		FriendRankingListData friendRankingListData = GameDataManager.Instance.userData.friendRankingList;
		textFriendRankingMyRanking.text = friendRankingListData.myRank == -1 ? "--" : friendRankingListData.myRank.ToString();
		textFriendRankingMyScore.text = GameDataManager.Instance.userData.myRankingScore.ToString("N0");
		
		List<FriendRankingUserData> listFriendRankingUserData = friendRankingListData.listRankingUserData;
		foreach (FriendRankingUserData friendRankingUserData in listFriendRankingUserData) {
			RankingItem rankingItem = Instantiate(rankingFriendItemGo).GetComponent<RankingItem>();
			rankingItem.friendRankingUserData = friendRankingUserData;
			rankingItem.transform.SetParent(rankingFriendContent, false);
		}
		
		textFriendNoRanking.gameObject.SetActive(listFriendRankingUserData.Count == 0);
		
		yield return 0;
	}
	
	private void OnAnimationComplete() {
		isAnimation = false;
	}
	
	/// <summary>
	/// Sends the request with no parameters and passes this page as the receiver, so the response
	/// reaches ProcessRequestCallback.
	/// </summary>
	private void CallListAPI() {
		Dictionary<string, string> d = new Dictionary<string, string>();
		RestaurantRequest.Instance.CallAPI("https://restaurant.example/api/user/list-ranking", d, this, true, true, true);
	}
	
	#region IRequestCallBack implementation
	/// <summary>
	/// The explicit implementation is only reachable through IRequestCallBack. The response JSON is
	/// not read; the page rebuilds from GameDataManager's user data instead. It returns Continue
	/// for any URL.
	/// </summary>
	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode) {
		switch (request.url) {
			case "https://restaurant.example/api/user/list-ranking": {
				StartCoroutine(UpdateContent());
				break;
			}
		}
		
		return RequestCallbackResult.Continue;
	}
	#endregion
}
