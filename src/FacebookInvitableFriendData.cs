using System.Collections;
using UnityEngine;

using SimpleJSON;

/// <summary>
/// One element of the "/me/invitable_friends" data array. The id is an invite token, only good for
/// an app request; the picture is downloaded on demand by LoadPicture.
/// </summary>
public class FacebookInvitableFriendData
{
	public string name;
	public string inviteToken;
	public Texture2D picture;
	public bool isSelected;

	private string _pictureUrl;

	public FacebookInvitableFriendData(JSONNode node)
	{
		name = node["name"];
		inviteToken = node["id"];
		_pictureUrl = node["picture"]["data"]["url"];
	}

	/// <summary>
	/// Downloads the picture once; a failed download leaves picture null so it can be tried again.
	/// </summary>
	public IEnumerator LoadPicture()
	{
		if (picture != null || string.IsNullOrEmpty(_pictureUrl))
			yield break;

		WWW www = new WWW(_pictureUrl);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			picture = www.texture;
		}
		else
		{
			Debug.Log("FacebookInvitableFriendData LoadPicture(" + name + ") error: " + www.error);
		}
		www.Dispose();
	}
}
