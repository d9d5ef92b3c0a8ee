/*
 * Holds the basic identity fields of one Facebook user, read once from a Graph API JSON node and
 * exposed through read-only properties.
 */
using UnityEngine;
using System;

using SimpleJSON;

[Serializable]
public class FacebookBasicProfile
{
	protected string _userId;

	protected string _fullName;
	protected string _firstName;
	protected string _lastName;
	
	/// <summary>
	/// Takes the id, name, first_name and last_name keys, the same fields the profile request asks
	/// for.
	/// </summary>
	public FacebookBasicProfile (JSONNode jsonNode)
	{
		_userId = jsonNode["id"];
		_fullName = jsonNode["name"];
		_firstName = jsonNode["first_name"];
		_lastName = jsonNode["last_name"];
	}

	public string userId
	{
		get
		{
			return _userId;
		}
	}

	public string fullName
	{
		get
		{
			return _fullName;
		}
	}
	
	public string firstName
	{
		get
		{
			return _firstName;
		}
	}
	
	public string lastName
	{
		get
		{
			return _lastName;
		}
	}
}
