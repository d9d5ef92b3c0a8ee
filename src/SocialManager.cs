using System;
using System.Collections.Generic;
using UnityEngine;

using Dorretra.Network;
using SimpleJSON;

/// <summary>
/// The platform achievement service (Game Center / Play Games in the store builds). There is no
/// native service here: the player authenticates locally as the device's player and achievements
/// are kept in memory. The server's completed-achievement list (a login callback) marks every
/// listed achievement as completed.
/// </summary>
public class SocialManager : Singleton<SocialManager>, IRequestCallBack
{
	private bool _isAuthenticate = false;
	private string _localUserId;

	/// <summary>
	/// Achievement ids reported at 100% or listed by the server.
	/// </summary>
	private HashSet<string> _completedAchievements = new HashSet<string>();

	public bool isAuthenticate
	{
		get { return _isAuthenticate; }
	}

	public void Authenticate(Action<bool> callback)
	{
		if (!_isAuthenticate)
		{
			_localUserId = SystemInfo.deviceUniqueIdentifier;
			_isAuthenticate = true;
			Debug.Log("SocialManager Authenticate as local player " + _localUserId);
		}

		if (callback != null)
			callback(_isAuthenticate);
	}

	public bool IsAchievementCompleted(string achievementId)
	{
		return !string.IsNullOrEmpty(achievementId) && _completedAchievements.Contains(achievementId);
	}

	/// <summary>
	/// Progress is a percentage; 100 or more completes the achievement. Like the platform service,
	/// nothing is reported before the player is authenticated.
	/// </summary>
	public void ReportAchievement(string achievementId, double progress)
	{
		if (string.IsNullOrEmpty(achievementId))
			return;

		if (!_isAuthenticate)
		{
			Debug.Log("SocialManager ReportAchievement(" + achievementId + ") skipped: not authenticated");
			return;
		}

		if (progress >= 100.0)
			_completedAchievements.Add(achievementId);

		Debug.Log("SocialManager ReportAchievement " + achievementId + " " + progress + "%");
	}

	/// <summary>
	/// No native achievement UI here: the completed achievements are logged.
	/// </summary>
	public void ShowAchievement()
	{
		Debug.Log("SocialManager ShowAchievement: " + (_isAuthenticate ? "completed [" + string.Join(", ", _completedAchievements) + "]" : "not authenticated"));
	}

	/// <summary>
	/// The list-completed-achievement reply: data is an array of achievement id strings.
	/// </summary>
	public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		if (request.url == KCSNetworkAPI.API_USER_LIST_COMPLETED_ACHIEVEMENT && jsonNode != null && jsonNode["error_code"].AsInt == 0)
		{
			JSONArray list = jsonNode["data"] as JSONArray;
			if (list != null)
			{
				foreach (JSONNode idNode in list)
				{
					string achievementId = idNode.Value;
					if (!string.IsNullOrEmpty(achievementId))
						_completedAchievements.Add(achievementId);
				}
			}
		}
		return RequestCallbackResult.Continue;
	}
}
