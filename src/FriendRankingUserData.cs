using UnityEngine;
using SimpleJSON;

public class FriendRankingUserData : RankingUserBaseData
{
    public FriendRankingUserData(JSONNode jsonNode)
        : base(jsonNode)
    {
        level = jsonNode["l"].AsInt;
    }

    /// <summary>
    /// Names are not sent with friend ranking rows; they are looked up locally by id.
    /// </summary>
    public string name
    {
        get
        {
            UserData myData = GameDataManager.Instance.userData;

            if (this.id == myData.id)
            {
                return myData.name;
            }
            // Any id that is neither the player nor a known friend makes GetFriendData return
            // null, in which case an empty string is returned.
            FriendData friendData = myData.GetFriendData(this.id);
            return friendData != null ? friendData.name : string.Empty;
        }
    }
    /// <summary>
    /// Returns an empty string, never null, when the friend or their fbId is missing.
    /// </summary>
    public string fbId
    {
        get
        {
            FriendData friendData = GameDataManager.Instance.userData.GetFriendData(this.id);
            if (friendData != null && !string.IsNullOrEmpty(friendData.fbId))
            {
                return friendData.fbId;
            }
            return string.Empty;
        }
    }

    public int level;
}
