/*
 * Static events carry Facebook init, login, logout and profile results to subscribers: a caller
 * invokes the matching raiser, which forwards its arguments to the handlers subscribed at that
 * moment.
 */
using System;
using UnityEngine;

/// <summary>
/// Static hub for FacebookController's events. Each raiser invokes its event only when someone
/// listens.
/// </summary>
public static class FacebookControllerEvent
{
	/// <summary>
	/// These events are static, so a subscription outlives the object that added it; a subscriber
	/// must remove its handler before it is destroyed, or that handler keeps being called.
	/// </summary>
	public static event Action onInitSuccess;
	public static event Action onInitFailed;
	public static event Action onLoginSuccess;
	public static event Action<string> onLoginFailed;
	public static event Action onLogout;
	public static event Action<string, Texture2D> onProfilePicLoaded;
	public static event Action<FacebookMeProfile> onMeProfileUpdated;

	public static void InitSuccess()
	{
		// Invoking an event with no subscribers would throw, hence the null check in every raiser.
		if (onInitSuccess != null) onInitSuccess();
	}

	public static void InitFailed()
	{
		if (onInitFailed != null) onInitFailed();
	}

	public static void LoginSuccess()
	{
		if (onLoginSuccess != null) onLoginSuccess();
	}

	public static void LoginFailed(string error)
	{
		if (onLoginFailed != null) onLoginFailed(error);
	}

	public static void Logout()
	{
		if (onLogout != null) onLogout();
	}

	public static void ProfilePictureLoaded(string userId, Texture2D texture)
	{
		if (onProfilePicLoaded != null) onProfilePicLoaded(userId, texture);
	}

	public static void MeProfileUpdated(FacebookMeProfile profile)
	{
		if (onMeProfileUpdated != null) onMeProfileUpdated(profile);
	}
}
