/*
 * Lists the friend mission requests addressed to the current user that still have status kRequest,
 * one MissionItem row each. A row's buttons call OnMissionItemCallback, which sends a complete or
 * reject request naming the sender and remembers the clicked row. For a completion, the broadcast
 * handler copies that row's reward text positions and exp into the main scene. A successful
 * response to either request rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using Dorretra.Network;

public class FriendMissionPage : SubPage, IRequestCallBack
{
    public Transform content;
    public Transform noMissionContent;
    public GameObject missionItemGO;
    /// <summary>
    /// Set to the row clicked most recently; OnRequestCompleteSetup reads it for the completion
    /// broadcast.
    /// </summary>
    MissionItem _tempMissionItem = null;

    #region AWAKE, START, UPDATE AND DESTROY
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        if (content == null)
        {
            this.content = this.transform.Find("ImageBg/ScrollView/Viewport/Content");
        }

        if (noMissionContent == null)
        {
            noMissionContent = this.transform.Find("Panel");
        }

        if(missionItemGO == null)
        {
            missionItemGO = Resources.Load("Prefabs/Pages/MissionItem") as GameObject;
        }

        // The broadcast subscription is removed in OnDestroy so the event never calls a destroyed
        // page.
        SimpleBroadcastEvent.eventOnRequestCompleteSetup += OnRequestCompleteSetup;

        StartCoroutine(UpdateContent());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SimpleBroadcastEvent.eventOnRequestCompleteSetup -= OnRequestCompleteSetup;
    }
    #endregion

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);

        switch (button.name)
        {
            case "ButtonBack":
                {
                    ClosePage(PageTransitionAniType.PlayTogether);
                    break;
                }
        }
    }

    IEnumerator UpdateContent()
    {
        foreach(Transform child in content)
        {
            Destroy(child.gameObject);
        }

        // Destroy only takes effect later in the frame, so this yield lets the old rows go before
        // new ones are added.
        yield return 0;

        // Keeps only missions sent to this user that are still pending; other statuses drop out
        // once the server update reaches the user data.
        List<FriendMissionData> listFriendMission = Singleton<GameDataManager>.Instance.userData.listFriendMission.FindAll(fm => fm.toUserId == Singleton<GameDataManager>.Instance.userData.id && fm.status == FriendMissionData.FriendMissionStatus.kRequest);

        if (listFriendMission.Count > 0)
        {
            foreach (FriendMissionData friendMission in listFriendMission)
            {
                MissionItem missionItem = Instantiate(missionItemGO).GetComponent<MissionItem>();
                missionItem.friendMissionData = friendMission;
                missionItem.callback = OnMissionItemCallback;
                missionItem.transform.SetParent(content);
            }
        }
        else
        {
            // With nothing pending, the panel is shown in place of the list.
            noMissionContent.gameObject.SetActive(true);
            content.gameObject.SetActive(false);
        }

        yield return 0;
    }

    #region MissionItem Callback
    /// <summary>
    /// The Serve button maps to the completion request and Cancel to the rejection; the response
    /// comes back through ProcessRequestCallback.
    /// </summary>
    public void OnMissionItemCallback(Button button, MissionItem missionItem)
    {
        string apiUrl = null;

        switch(button.name)
        {
            case "ButtonServe":
                {
                    apiUrl = RestaurantRequest.AppUrl.kFriendCompleteMission;
                    break;
                }
            case "ButtonCancel":
                {
                    apiUrl = RestaurantRequest.AppUrl.kFriendRejectMission;
                    break;
                }
        }

        Dictionary<string, string> dicPost = new Dictionary<string, string>();
        // The server identifies the mission by the id of the user who sent it.
        dicPost.Add("from_game_user_id", missionItem.friendMissionData.fromUserId.ToString());
        Singleton<RestaurantRequest>.Instance.CallAPI(apiUrl, dicPost, this, true, true, true);

		_tempMissionItem = missionItem;
    }
    #endregion

	public void OnRequestCompleteSetup(string url)
	{
		// Only completions copy the clicked row's reward and exp text positions and its exp amount
		// into the main scene; rejections leave it untouched.
		if (url == RestaurantRequest.AppUrl.kFriendCompleteMission)
		{
			MainScene mainScene = (MainScene)mainPage;
			mainScene.startCoinPos = _tempMissionItem.textReward.GetComponent<RectTransform>().position;
			mainScene.startExpPos = _tempMissionItem.textExp.GetComponent<RectTransform>().position;
			mainScene.tempExp = _tempMissionItem.rewardExp;
		}
	}

    #region IRequestCallBack Implementation
    /// <summary>
    /// Both requests rebuild the list when error_code is 0 and log the API error code otherwise;
    /// every response returns Continue.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
    {
        switch (request.url)
        {
            case RestaurantRequest.AppUrl.kFriendCompleteMission:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        StartCoroutine(UpdateContent());
                    }
                    else
                    {
                        Debug.Log(RestaurantRequest.AppUrl.kFriendCompleteMission + " : " + request.apiErrorCode);
                    }
                    break;
                }
            case RestaurantRequest.AppUrl.kFriendRejectMission:
                {
                    if (jsonNode["error_code"].AsInt == 0)
                    {
                        StartCoroutine(UpdateContent());
                    }
                    else
                    {
                        Debug.Log(RestaurantRequest.AppUrl.kFriendRejectMission + " : " + request.apiErrorCode);
                    }
                    break;
                }
        }

        return RequestCallbackResult.Continue;
    }
    #endregion
}
