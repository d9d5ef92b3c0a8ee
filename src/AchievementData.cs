/*
 * Parses one achievement record from a JSON node into progress, target amount, text, level, type,
 * a completion flag, a reward list and an id string, and reports whether its reward can be claimed
 * now.
 */
using System.Collections.Generic;
using SimpleJSON;

public class AchievementData : BaseData
{
    /*
	{
		"p":10,
		"a":10,
		"t":1,
		"l":12,
		"ic":0,
		"ra":
		[...]
	}

	t:類型
	*/
    public int progress;
    public int amount;
    public string name;
    public string description;
    public int level;
    public int type;
    public bool isCompleted;
    public string achievementId;

    public List<RewardData> listRewardData = new List<RewardData>();

    public AchievementData(JSONNode jsonNode)
        : base(jsonNode)
    {
        progress = jsonNode["p"].AsInt;
        amount = jsonNode["a"].AsInt;
        name = jsonNode["n"];
        // The "d" text is a format string that takes the amount as {0}; for example, "Serve {0}
        // dishes" with a=10 reads "Serve 10 dishes". A placeholder above {0} makes string.Format
        // throw FormatException.
        description = string.Format(jsonNode["d"],amount);
        level = jsonNode["l"].AsInt;
        type = jsonNode["t"].AsInt;
        isCompleted = jsonNode["ic"].AsInt == 1;
        foreach(JSONNode node in jsonNode["ra"].AsArray)
        {
            RewardData r = new RewardData(node);
            listRewardData.Add(r);
        }
        achievementId = jsonNode["aid"];
    }

    public bool canClaim{
        get{
            // Claimable only when progress equals the amount exactly and the achievement is not
            // completed; progress above the amount gives false.
            return progress == amount && !isCompleted;
        }
    }
}
