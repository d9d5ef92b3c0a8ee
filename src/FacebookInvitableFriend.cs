using System;
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;
using SimpleJSON;

/// <summary>
/// The player's invitable friends, fetched page by page through the Graph API. Each page is
/// appended to friendList and onFriendListUpdate is raised; nextPageUrl is empty after the last
/// page.
/// </summary>
public class FacebookInvitableFriend
{
	public List<FacebookInvitableFriendData> friendList = new List<FacebookInvitableFriendData>();
	public string nextPageUrl;

	public event Action onFriendListUpdate;

	private bool _isLoading = false;

	public void GetInvitableFriendList(int limit, int pictureSize)
	{
		RequestPage(string.Format("/me/invitable_friends?fields=id,name,picture.height({1}).width({1})&limit={0}", limit, pictureSize));
	}

	public void GetNextPage()
	{
		if (string.IsNullOrEmpty(nextPageUrl))
			return;

		// paging.next is a full Graph URL ("https://graph.facebook.com/v2.x/me/invitable_friends?...");
		// FB.API takes the path after the host and version.
		string query = nextPageUrl;
		int hostIndex = query.IndexOf("graph.facebook.com/", StringComparison.Ordinal);
		if (hostIndex >= 0)
		{
			query = query.Substring(hostIndex + "graph.facebook.com".Length);
			if (query.StartsWith("/v", StringComparison.Ordinal))
			{
				int slash = query.IndexOf('/', 1);
				if (slash > 0) query = query.Substring(slash);
			}
		}
		RequestPage(query);
	}

	public void DeselectAllFriend()
	{
		for (int i = 0; i < friendList.Count; i++)
		{
			friendList[i].isSelected = false;
		}
	}

	private void RequestPage(string query)
	{
		// One page at a time; a call made while a page is loading is dropped.
		if (_isLoading)
			return;

		_isLoading = true;
		FB.API(query, HttpMethod.GET, OnPageLoaded);
	}

	private void OnPageLoaded(IGraphResult result)
	{
		_isLoading = false;

		if (result.Cancelled)
		{
			Debug.Log("FacebookInvitableFriend Cancelled");
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("FacebookInvitableFriend Error: " + result.Error);
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			JSONNode jsonNode = JSON.Parse(result.RawResult);
			foreach (JSONNode dataNode in jsonNode["data"].AsArray)
			{
				friendList.Add(new FacebookInvitableFriendData(dataNode));
			}
			nextPageUrl = jsonNode["paging"]["next"].Value;
		}

		// Raised on failure too, so the popup leaves its loading state; the list is then unchanged.
		if (onFriendListUpdate != null)
			onFriendListUpdate();
	}
}
