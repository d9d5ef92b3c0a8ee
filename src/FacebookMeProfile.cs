using System.Collections.Generic;

using SimpleJSON;

/// <summary>
/// The player's own profile from "/me?fields=id,name,first_name,last_name,friends{...}": the basic
/// fields plus the friends who play the game, read from me["friends"]["data"].
/// </summary>
public class FacebookMeProfile : FacebookBasicProfile
{
	protected List<FacebookBasicProfile> _friendList = new List<FacebookBasicProfile>();

	public FacebookMeProfile(JSONNode me)
		: base(me)
	{
		// A reply without friends (no user_friends permission) leaves the list empty.
		foreach (JSONNode friendNode in me["friends"]["data"].AsArray)
		{
			_friendList.Add(new FacebookBasicProfile(friendNode));
		}
	}

	public List<FacebookBasicProfile> friendList
	{
		get
		{
			return _friendList;
		}
	}
}
