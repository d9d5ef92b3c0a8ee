/*
 * One daily sign-in reward: a day number plus a RewardData built from the "type" string, the item
 * id and the amount.
 */
using SimpleJSON;

public class DailyLoginRewardData : BaseData
{
	/*{
		"day": 1,
		"type": ": "item",
		"item_id": 1,
		"amount": 1
	}*/ 
	public int day;
    public RewardData rewardData;

    public DailyLoginRewardData(JSONNode jsonNode)
        :base(jsonNode)
    {
        day = jsonNode["day"].AsInt;
        rewardData = new RewardData(RewardData.GetRewardTypeFromString(jsonNode["type"]),jsonNode["item_id"].AsInt,jsonNode["amount"].AsInt);
    }

    
}
