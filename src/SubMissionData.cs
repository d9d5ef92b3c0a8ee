/*
 * A sub-mission read from JSON: its index, its type, its coin and exp rewards, and the item id,
 * star level and amount fields. completed is not read from JSON and starts as false.
 */
using UnityEngine;
using SimpleJSON;

public class SubMissionData : BaseData
{
    /// <summary>
    /// kItem and kStar take the implicit values 1 and 2.
    /// </summary>
    public enum SubMissionType
    {
        kUnknown = 0,
        kItem,
        kStar
    }

    public SubMissionData(JSONNode jsonNode) : base(jsonNode)
    {
        index = jsonNode["i"].AsInt;
        type = GetTypeFromString((string)jsonNode["t"]);
        rewardCoin = jsonNode["rc"].AsInt;
        rewardExp = jsonNode["re"].AsInt;
        itemId = jsonNode["ii"].AsInt;
        starLv = jsonNode["sl"].AsInt;
        amount = jsonNode["a"].AsInt;
        completed = false;
    }

    /// <summary>
    /// Only item and star are recognised, and any other string or null gives kUnknown.
    /// </summary>
    public SubMissionType GetTypeFromString(string _type)
    {
        switch (_type)
        {
            case "item":
                return SubMissionType.kItem;

            case "star":
                return SubMissionType.kStar;

        }

        return SubMissionType.kUnknown;
    }

    public int index;
    public SubMissionType type;
    public int rewardCoin;
    public int rewardExp;
    public int itemId;
    public int amount;
    public int starLv;
    public bool completed;
}
