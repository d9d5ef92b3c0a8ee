/*
 * Parses a friend mission from JSON: the to and from user ids, the requested item and amount, and
 * a status mapped from its string.
 */
using SimpleJSON;

public class FriendMissionData : BaseData
{
    public int toUserId;
    public int fromUserId;
    public int itemId;
    public int amount;
    public FriendMissionStatus status;

    public enum FriendMissionStatus
    {
        kWait = 0,
        kRequest,
        kReject,
    }

    /// <summary>
    /// Empty constructor for building an entry in code instead of from JSON.
    /// </summary>
    public FriendMissionData() : base() { }

    public FriendMissionData(JSONNode jsonNode) : base(jsonNode)
    {
        toUserId = jsonNode["tui"].AsInt;
        fromUserId = jsonNode["fui"].AsInt;
        itemId = jsonNode["ii"].AsInt;
        amount = jsonNode["ia"].AsInt;
        status = GetFriendMissionStatusFromString(jsonNode["s"]);
    }

    /// <summary>
    /// Maps "wait", "request" and "reject"; any other string, including null, falls back to kWait.
    /// </summary>
    private FriendMissionStatus GetFriendMissionStatusFromString(string s)
    {
        switch (s)
        {
            case "wait":
                return FriendMissionStatus.kWait;
            case "request":
                return FriendMissionStatus.kRequest;
            case "reject":
                return FriendMissionStatus.kReject;
            default:
                return FriendMissionStatus.kWait;
        }
    }
}
