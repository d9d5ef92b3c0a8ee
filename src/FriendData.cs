/*
 * Parses one friend or friend-request entry from JSON, combining the server status string with the
 * "fui" and "tui" ids into a more specific FriendStatus.
 */
using System;
using SimpleJSON;

[Serializable]
public class FriendData : BaseData
{
    public string name;
    public int level;
    public int itemId = -1;
    public FriendStatus status;
    public int receivedMissionCount;
    public string fbId;

    public enum FriendStatus
    {
        kAcceptMail = 0,
        kAccept,
        kReject,
        kRequest,
        kFriend,
        kRequestFrom,
        kRequestTo,
        kDefaultFriend,
    }

    public FriendData() : base() { }

    public FriendData(JSONNode jsonNode) : base(jsonNode)
    {
        // The id from "gui" replaces any id set by the base constructor.
        id = jsonNode["gui"].AsInt;
        name = jsonNode["n"];
        level = jsonNode["l"].AsInt;
        receivedMissionCount = jsonNode["received_mission_count"].AsInt;
        // Without an "s" key, status keeps its zero value, kAcceptMail.
        if (jsonNode["s"] != null)
        {
            status = GetStatusByString(jsonNode["s"]);
        }

        // A request becomes kRequestTo when "fui" equals this entry's id and kRequestFrom when
        // "tui" does; an accept becomes kAcceptMail when "fui" equals it. Otherwise the parsed
        // status stays.
        if (status == FriendStatus.kRequest)
        {
            if (jsonNode["fui"].AsInt == id)
            {
                status = FriendStatus.kRequestTo;
            }
            else if (jsonNode["tui"].AsInt == id)
            {
                status = FriendStatus.kRequestFrom;
            }
        }
        else if (status == FriendStatus.kAccept)
        {
            if (jsonNode["fui"].AsInt == id)
            {
                status = FriendStatus.kAcceptMail;
            }
        }

        // fbId is never left null: a missing key gives an empty string.
        if (jsonNode["fb_id"] != null)
        {
            fbId = jsonNode["fb_id"];
        }
        else
        {
            fbId = string.Empty;
        }
    }

    /// <summary>
    /// Both "confirm_friend" and any unrecognised string map to kFriend.
    /// </summary>
    private FriendStatus GetStatusByString(string s)
    {
        switch (s)
        {
            case "accept":
                return FriendStatus.kAccept;
            case "reject":
                return FriendStatus.kReject;
            case "request":
                return FriendStatus.kRequest;
            case "confirm_friend":
                return FriendStatus.kFriend;
            default:
                return FriendStatus.kFriend;
        }
    }
}
