/*
 * Builds a timed mission from JSON: an end time, reward amounts and a rewarded flag, plus
 * sub-missions keyed by their index. The indices listed in "ci" are then marked completed and
 * counted.
 */
using System.Collections.Generic;
using SimpleJSON;

public class CarMissionData : BaseData
{
    public double endAt;
    public int rewardCoin;
    public int rewardRealCoin;
    public int rewardExp;

    public int rewardCoupon1;
    public int rewardCoupon2;
    public int rewardCoupon3;

    public int completedCount;
    public bool isRewarded;
    public Dictionary<int,SubMissionData> dicSubMission = new Dictionary<int, SubMissionData>();

    public CarMissionData(JSONNode jsonNode)
        :base(jsonNode)
    {
        endAt = jsonNode["ea"].AsDouble;
        rewardCoin = jsonNode["rc"].AsInt;
        rewardRealCoin = jsonNode["rrc"].AsInt;
        rewardExp = jsonNode["re"].AsInt;
        rewardCoupon1 = jsonNode["rc1"].AsInt;
        rewardCoupon2 = jsonNode["rc2"].AsInt;
        rewardCoupon3 = jsonNode["rc3"].AsInt;
        // Any non-zero "ir" value counts as rewarded.
        isRewarded = jsonNode["ir"].AsInt==0?false:true;
        foreach(JSONNode n in jsonNode["sa"].AsArray)
        {
            SubMissionData smd = new SubMissionData(n);
            // Dictionary.Add throws ArgumentException if two sub-missions share an index.
            dicSubMission.Add(smd.index,smd);
        }

        completedCount = 0;
        foreach(JSONNode n in jsonNode["ci"].AsArray)
        {
            // Each "ci" entry must be an existing sub-mission index, or the indexer throws
            // KeyNotFoundException. A duplicate entry is counted twice.
            dicSubMission[n.AsInt].completed = true;
            completedCount++;
        }
    }

    public float remainTime{
        get{
            // This is endAt minus the server time, so it turns negative once the server time
            // passes endAt; for example, endAt 1000 and serverTime 1200 give -200.
            return (float)(endAt - Singleton<GameDataManager>.Instance.serverTime);
        }
    }
}
