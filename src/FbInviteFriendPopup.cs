/*
 * Shows a picker of Facebook friends who can be invited. Start creates a FacebookInvitableFriend,
 * subscribes to its list-update event and asks for the first page. Each update adds
 * InviteFriendItem clones until there is one per friend, rebinds them by index, restarts the
 * picture-loading coroutine and refreshes the More and Invite buttons. Selection flags live on the
 * friend data, which both the items and this popup read. Invite sends a Facebook app request to
 * the selected friends' tokens. A successful result is logged to the game server, and a reply with
 * error_code 0 closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SolneNo.UI_Page;
using SolneNo.Localization;
using Dorretra.Network;
using Dorretra.Util;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class FbInviteFriendPopup : PopupPage, IRequestCallBack
{
    /// <summary>
    /// Source of the friend list and of paging; its friendList entries hold the selection flags
    /// that the item views and this popup both use.
    /// </summary>
    public FacebookInvitableFriend fbInvitableFriend;
    
    /// <summary>
    /// Item views kept in the same order as fbInvitableFriend.friendList, so after an update index
    /// i shows friendList[i]; this class only ever adds to it.
    /// </summary>
    public List<InviteFriendItem> cloneFriendItemList = new List<InviteFriendItem>();
    
    public Button moreFriendBtn;
    public Text  moreFriendBtnText;
    public Button inviteButton;
    public GameObject friendItemPrefab;
    public RectTransform friendItemsParent;

    /// <summary>
    /// Handle of the running LoadProfilePic coroutine, or null when none runs; LoadProfilePic sets
    /// it back to null itself when it finishes.
    /// </summary>
    private Coroutine _loadingProfilePic;
	// Use this for initialization
    protected override void Start() 
    {
        base.Start();

        fbInvitableFriend = new FacebookInvitableFriend();
        // Subscribing before the request makes sure the first page result reaches
        // OnFriendListUpdate.
        fbInvitableFriend.onFriendListUpdate += OnFriendListUpdate;

        // The More button stays disabled until the first page arrives; OnFriendListUpdate then
        // enables it or hides it.
        moreFriendBtnText.text = "Loading";
        moreFriendBtn.interactable = false;
        fbInvitableFriend.GetInvitableFriendList(12, 50);
        
	}

    public override void ButtonClick(Button button) 
    {
        base.ButtonClick(button);

        switch(button.name)
        {
            case "MoreFriendButton":
                // The next page comes back through onFriendListUpdate, which adds views for the
                // new entries.
                fbInvitableFriend.GetNextPage();
                break;
            case "DeselectAllButton":
                fbInvitableFriend.DeselectAllFriend();
                // DeselectAllFriend changes only the data, so each item is redrawn to hide its
                // check mark.
                for(int i = 0; i < cloneFriendItemList.Count; i++) cloneFriendItemList[i].UpdateContent();

                UpdateInviteButtonState();
                break;
            case "InviteButton":
                SendAppRequest();
                break;
			default:
				break;
        }        
    }

    void OnFriendListUpdate()
    {
        // Only the missing views are created. For example, with 12 views and 20 friends, indices
        // 12 to 19 are cloned and the first 12 are reused.
        if(cloneFriendItemList.Count != fbInvitableFriend.friendList.Count)
        {
            for(int i = cloneFriendItemList.Count; i < fbInvitableFriend.friendList.Count; i++)
            {
                GameObject clone = Instantiate(friendItemPrefab);
                // Passing false keeps the prefab's local position and size values under the new
                // parent instead of preserving its world position.
                clone.transform.SetParent(friendItemsParent, false);
                clone.transform.localScale = Vector3.one;

                var item = clone.GetComponent<InviteFriendItem>();
                item.onClicked = OnFriendItemClick;
                cloneFriendItemList.Add(item);
            }
        }

        for(int i = 0; i < cloneFriendItemList.Count; i++)
        {
            // Setting friendData runs UpdateContent on the item, so every view is redrawn, not
            // only the new ones.
            cloneFriendItemList[i].friendData = fbInvitableFriend.friendList[i];
        }

        // Stopping the previous loader keeps a single loader running. The new one rescans all
        // items and skips pictures already loaded.
        if(_loadingProfilePic != null)
        {
            StopCoroutine(_loadingProfilePic);  
            _loadingProfilePic = null;
        }
        _loadingProfilePic = StartCoroutine(LoadProfilePic());

        // An empty next-page URL means there are no further pages, so the More button is hidden.
        if(string.IsNullOrEmpty(fbInvitableFriend.nextPageUrl))
        {
            moreFriendBtnText.text = string.Empty;
            moreFriendBtn.gameObject.SetActive(false);
        }
        else
        {
            moreFriendBtn.interactable = true;
            moreFriendBtnText.text = "More";
        }

        UpdateInviteButtonState();
    }

    /// <summary>
    /// Invite is enabled as soon as one selected friend is found in the data list. With no friends,
    /// none selected or no data object, it is disabled.
    /// </summary>
    void UpdateInviteButtonState() 
    {
        if(fbInvitableFriend != null)
        {   
            for(int i = 0; i < fbInvitableFriend.friendList.Count; i++)
            {
                if(fbInvitableFriend.friendList[i].isSelected) {
                    inviteButton.interactable = true;
                    return;
                }
            }
        }
        inviteButton.interactable = false;
    }
    
    /// <summary>
    /// The item has already toggled its own selection before calling this, so only the Invite
    /// button needs refreshing.
    /// </summary>
    void OnFriendItemClick(InviteFriendItem item)
    {
        UpdateInviteButtonState();
    }

    /// <summary>
    /// Collects the invite tokens of selected friends in list order; when none are selected, no
    /// request is sent.
    /// </summary>
    void SendAppRequest() 
    {
        if(fbInvitableFriend != null)
        {
            var inviteList = new List<string>();
            for(int i = 0; i < fbInvitableFriend.friendList.Count; i++)
            {
                if(fbInvitableFriend.friendList[i].isSelected) {
                    inviteList.Add(fbInvitableFriend.friendList[i].inviteToken);
                }
            }

            if(inviteList.Count > 0)
            {
                FB.AppRequest("Test Message",
                    inviteList,    // to
                    null, 	// filters
                    null,   // excludeIds
                    null,   // maxRecipients
                    string.Empty, 
                    string.Empty,
                    FbAppRequestCallback
                );
            }
        }
    }

    /// <summary>
    /// Loads pictures one at a time in item order, waiting for each download before redrawing that
    /// item. Items without data or with a picture already set are skipped.
    /// </summary>
    IEnumerator LoadProfilePic()
    {
        if(fbInvitableFriend != null)
        {
            for(int i = 0; i < cloneFriendItemList.Count; i++)
            {
                if(cloneFriendItemList[i].friendData != null && cloneFriendItemList[i].friendData.picture == null)
                {
                    yield return StartCoroutine(cloneFriendItemList[i].friendData.LoadPicture());
                    cloneFriendItemList[i].UpdateContent();
                }
            }
        }
        _loadingProfilePic = null;
    }

    /// <summary>
    /// Cancelled and error results are only logged. A success with a non-empty raw result sends the
    /// request id and a comma-joined recipient list to the server; for example, recipients A and B
    /// become "A,B".
    /// </summary>
    void FbAppRequestCallback(IAppRequestResult result)
    {
        if(result.Cancelled) {
            Debug.Log("GetInvitableFriendsList Cancelled");
        }
        else if(!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("GetInvitableFriendsList Error: " + result.Error);
        }
        else if(!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("GetInvitableFriendsList Success: " + result.RawResult);

            string requestId = result.RequestID;
            string faceBookids = string.Empty;
            var ids = new List<string>(result.To);
            for(int i = 0; i < ids.Count; i++)
            {
                if(i > 0) faceBookids += ",";
                faceBookids += ids[i];
            }

            var dic = new Dictionary<string, string>();
            dic.Add("request_id", requestId);
            dic.Add("fb_ids", faceBookids);

            // Passing this as the callback routes the server reply to ProcessRequestCallback.
            RestaurantRequest.Instance.CallAPI("https://game-api.example/api/user/log-facebook-invite", dic, this, true, true, true);
        }
    }

    /// <summary>
    /// Closes the popup only for the invite-log request when error_code is 0. Every other reply is
    /// ignored, and Continue is returned in all cases.
    /// </summary>
    public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode) 
    {
        if(request.url == "https://game-api.example/api/user/log-facebook-invite" && jsonNode["error_code"].AsInt == 0)
        {
            FadeOut();
        }

        return RequestCallbackResult.Continue;
    }
}
