/*
 * Parses a sign-in calendar: the current progress, a name, and lists of rewards keyed by the
 * integer form of each "reward" key. The show property tells whether the current progress day has
 * rewards.
 */
using System.Collections.Generic;
using SimpleJSON;

//簽到系統

public class DailyLoginData : BaseData
{
	/*{
        "progress": 1,
        "name": "常規月簽",
        "reward": {
           "1": [
                {
                    "type": "item",
                    "item_id": 1,
                    "amount": 1
                }
            ]
        }
    }*/ 

	public int progress;
    public string name;

    public Dictionary<int, List<DailyLoginRewardData>> dictDailyLoginRewardData = new Dictionary<int, List<DailyLoginRewardData>>();

	public DailyLoginData(JSONNode jsonNode)
		:base(jsonNode)
	{
		progress = jsonNode["progress"].AsInt;
		name = jsonNode["name"];

        // The null check skips parsing when "reward" is not an object, which leaves the dictionary
        // empty and show false.
        JSONClass rewards = jsonNode["reward"].AsObject;
        if (rewards != null)
        {
            var keys = rewards.GetKeys();
            foreach (var key in keys)
            {
                List<DailyLoginRewardData> listRewardData = new List<DailyLoginRewardData>();
                foreach (JSONNode node in rewards[key].AsArray)
                {
                    DailyLoginRewardData r = new DailyLoginRewardData(node);
                    listRewardData.Add(r);
                }
                // Each key must parse as an integer, or int.Parse throws FormatException; for
                // example, "1" becomes day 1.
                dictDailyLoginRewardData.Add(int.Parse(key), listRewardData);
            }
        }
	}

    public bool show
    {
        get
        {
            // True only if there is a reward entry whose day equals progress; for example,
            // progress 1 matches key "1".
            return dictDailyLoginRewardData.ContainsKey(progress);
        }
    }
}
