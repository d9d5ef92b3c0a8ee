/*
 * Builds one lucky-draw entry from a JSON node, reading its id, item id and amount as integers and
 * parsing its reward type from a string.
 */
using SimpleJSON;

public class DailyLuckyDrawData : BaseData
{
    public int id;
    public RewardData.RewardType rewardType;
    public int itemId;
    public int amount;

    public DailyLuckyDrawData(JSONNode jsonNode) : base(jsonNode)
    {
        id = jsonNode["id"].AsInt;
        rewardType = RewardData.GetRewardTypeFromString(jsonNode["t"]);
        itemId = jsonNode["ii"].AsInt;
        amount = jsonNode["a"].AsInt;
    }
}
