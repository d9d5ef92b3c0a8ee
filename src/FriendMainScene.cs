/*
 * Drives the scene for visiting another player's map, using the visited user held in tempUserData.
 * Awake fills any unassigned references by adding or finding components, and hooks the tram and
 * car animation events to sound playback. Start sets up the map and shows one of three cards: an
 * existing friend, a stranger with an add-friend button, or a default card for id -1. Button
 * clicks send a friend request, open sub-pages, or clear the visit and reload the main scene.
 * Opening a page turns a dim layer on, and destroying a sub-page turns it off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using Dorretra.Network;
using SimpleJSON;

public class FriendMainScene : MainPage, IRequestCallBack
{
	public MapController mapController;
    public InputController inputController;

	public Image dimBg;
    public Button buttonAddFriend;
    public FriendItem friendItem;

    public AnimationCallback tramAnimationCallback;
    public AnimationCallback taxiAnimationCallback;

    /// <summary>
    /// The entry in the local player's friend list that matches the visited user. It is null when
    /// the visited user is not a friend, and it is looked up again after a friend request succeeds.
    /// </summary>
    private FriendData _friendData;
	protected override void Awake()
	{
		base.Awake();
		// Only a controller created here is flagged as a visit scene; one assigned in the
		// Inspector keeps its own setting.
		if(mapController == null){
			mapController = gameObject.AddComponent<MapController>();
            mapController.isVisitScene = true;

		}

        if(inputController == null){
            inputController = gameObject.AddComponent<InputController>();
        }

        if(tramAnimationCallback == null){
            // These fallback lookups need scene objects named "tram" and "car". GameObject.Find
            // returns null when no such object exists, and the next call then throws.
            tramAnimationCallback = GameObject.Find("tram").GetComponent<AnimationCallback>();
        }
        // Both animations share OnAnimationCallback.
        tramAnimationCallback.eventCallback = OnAnimationCallback;

        if(taxiAnimationCallback == null){
            taxiAnimationCallback = GameObject.Find("car").GetComponent<AnimationCallback>();
        }
        taxiAnimationCallback.eventCallback = OnAnimationCallback;

        if(friendItem == null){
            friendItem = transform.Find("FriendItem").GetComponent<FriendItem>();
        }
	}

	// Use this for initialization
	protected override void Start () 
	{
		base.Start();

        if(dimBg == null){
            // The Image on the sub-page parent acts as the dim layer. It starts hidden, and
            // OpenPage and OnSubPageDestroy switch it on and off.
            dimBg = subPageParent.GetComponent<Image>();
        }
        dimBg.enabled = false;

		// Start dereferences tempUserData, so it must hold the visited user when this scene loads;
		// userData is the local player.
		mapController.Setup(Singleton<GameDataManager>.Instance.tempUserData);

        _friendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find(f=> f.id == Singleton<GameDataManager>.Instance.tempUserData.id);

        if(_friendData == null){
            // An id of -1 hides the add-friend button and shows the default card. Any other
            // non-friend gets a temporary FriendData copied from the visited user's id, name,
            // level and fbId.
            buttonAddFriend.gameObject.SetActive(Singleton<GameDataManager>.Instance.tempUserData.id == -1 ? false : true);

            if(Singleton<GameDataManager>.Instance.tempUserData.id == -1){
                friendItem.SetDefaultFriendContent();
            }else{
                FriendData f = new FriendData();
                f.id = Singleton<GameDataManager>.Instance.tempUserData.id;
                f.name = Singleton<GameDataManager>.Instance.tempUserData.name;
                f.level = Singleton<GameDataManager>.Instance.tempUserData.level;
                f.fbId = Singleton<GameDataManager>.Instance.tempUserData.fbId;
                friendItem.friendData = f;
            }
        }else{
            friendItem.friendData = _friendData;
            buttonAddFriend.gameObject.SetActive(false);
        }

        // Moves the friend-mission tutorial on to part two when part one's status is 1.
        if(Singleton<TutorialManager>.Instance.GetTutorialFeatureStatus(TutorialManager.TutorialFeature.FriendMissionPartOne) == 1){
            Singleton<TutorialManager>.Instance.ShowTutorialByFeature(TutorialManager.TutorialFeature.FriendMissionPartTwo);
        }
	}
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {//resume
            // On resume, a re-login request is sent with no parameters, with this scene as the
            // callback receiver. The callback switch has no case for it, so the call just returns
            // Continue.
            Singleton<RestaurantRequest>.Instance.CallAPI(

                "https://restaurant.example/api/user/re-login",
                new System.Collections.Generic.Dictionary<string, string>(),
                this,
                false,
                true,

                false

            );
        }
    }


    public override void UpdatePageContent()
    {
        base.UpdatePageContent();
    }
    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);
        switch(button.name)
        {
            case "ButtonAddFriend":
                 var dicReqParams = new Dictionary<string, string>();
                // The request names the visited user's id; ProcessRequestCallback handles the
                // reply.
                dicReqParams.Add("to_game_user_id",Singleton<GameDataManager>.Instance.tempUserData.id.ToString());
                Singleton<RestaurantRequest>.Instance.CallAPI(
                    "https://restaurant.example/api/friend/request", dicReqParams,this, true, true, true);
            break;

            case "ButtonMenu":
            OpenPage(PageManager.pageResourcesPath+"BookPage");
            // The tutorial only advances while part two's status is 0.
            if(Singleton<TutorialManager>.Instance.GetTutorialFeatureStatus(TutorialManager.TutorialFeature.FriendMissionPartTwo) == 0){
                Singleton<TutorialManager>.Instance.TutorialNext();
            }
            break;
            case "ButtonTransaction":
                TransactionPage transPage = OpenPage(PageManager.pageResourcesPath+"TransactionPage") as TransactionPage;
                transPage.SetContent(Singleton<GameDataManager>.Instance.tempUserData.listMarketSlot,Singleton<GameDataManager>.Instance.tempUserData.id);
         
                if(_friendData == null){
                    // friendsTag is 2 for a real non-friend and for a pending request in either
                    // direction. It is 1 for the id -1 card and for any other friend status.
                    transPage.friendsTag = Singleton<GameDataManager>.Instance.tempUserData.id == -1 ? 1 : 2;
                }else{
                    transPage.friendsTag = (_friendData.status == FriendData.FriendStatus.kRequestTo || _friendData.status == FriendData.FriendStatus.kRequestFrom) ? 2 : 1;
                }
                break;
            case "ButtonHome":
                // The visited user is cleared before "Main" is loaded with the resource list from
                // GetLoadResourceData.
                Singleton<GameDataManager>.Instance.tempUserData = null;
                Singleton<AssetManager>.Instance.ReleaseAndLoadScene("Main",Singleton<GameDataManager>.Instance.GetLoadResourceData());
            break;

        }
    }

    #region IRequestCallback
    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        // Replies are matched by request URL, and only the friend request is handled. An
        // error_code of 0 hides the button, merges the returned friend data and looks up
        // _friendData again, so later transaction tags see the new status.
        switch(request.url){
            case "https://restaurant.example/api/friend/request":
                if(jsonNode["error_code"].AsInt == 0){
                    buttonAddFriend.gameObject.SetActive(false);
                    Singleton<GameDataManager>.Instance.userData.UpdateFriendData(jsonNode["data"]);
                    _friendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find(f=> f.id == Singleton<GameDataManager>.Instance.tempUserData.id);
                }
            break;
        }
        // Continue is returned for every request, whether it succeeded or not.
        return RequestCallbackResult.Continue;
    }
    #endregion

    public override Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool clearCurrChild = false)
    {
        // Every page opened through this scene turns the dim layer on before the base class opens
        // it.
        dimBg.enabled = true;

        return base.OpenPage(path, transitionType, clearCurrChild);
    }

    public override void OnSubPageDestroy(SolneNo.UI_Page.SubPage subPage)
    {
        base.OnSubPageDestroy(subPage);
        // The dim layer is switched off once a sub-page is destroyed.
        dimBg.enabled = false;
    }

	//processing Tram,Car callback...
	public void OnAnimationCallback(string parma, GameObject gameObject)
	{
        // The animation event's string parameter is used directly as the sound name.
        RestaurantAudio.Instance.PlaySound(parma, 1f);
	}
}
