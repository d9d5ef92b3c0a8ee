/*
 * Parses a daily mission's progress, target amount, texts, claimed flag and reward list from JSON,
 * and reports whether its reward can be claimed.
 */
using System.Collections.Generic;
using SimpleJSON;

public class DailyMissionData : BaseData
{
    public int progress;
    public int amount;
    public string name;
    public string description;
    public bool isClaimed;
    public List<RewardData> listRewardData = new List<RewardData>();

    public DailyMissionData(JSONNode jsonNode) : base(jsonNode)
    {
        progress = jsonNode["p"].AsInt;
        amount = jsonNode["a"].AsInt;
        name = jsonNode["n"];
        // The "d" text is used as a format string with amount as {0}, so "Collect {0} items" with
        // amount 5 becomes "Collect 5 items".
        description = string.Format(jsonNode["d"], amount);
        isClaimed = jsonNode["c"].AsInt == 1;

        JSONArray rdJsonArray = jsonNode["rd"].AsArray;
        foreach (JSONNode node in rdJsonArray)
        {
            RewardData rewardData = new RewardData(node);
            listRewardData.Add(rewardData);
        }
    }

    /// <summary>
    /// Needs exact equality: progress 5 of amount 5 with no claim gives true, while progress 6 of 5
    /// gives false.
    /// </summary>
    public bool canClaim { get { return progress == amount && !isClaimed; } }
}
