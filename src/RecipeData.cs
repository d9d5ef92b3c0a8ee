/*
 * Describes a recipe read from JSON: the facility id, the duration, the produced item and amount,
 * the unlock level, and the required inputs.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class RecipeData : BaseData
{
    public RecipeData(JSONNode jsonNode) : base(jsonNode)
    {
        name = (string)jsonNode["n"];
        facilityId = jsonNode["fi"].AsInt;
        duration = jsonNode["d"].AsInt;
        produceItemId = jsonNode["pii"].AsInt;
        produceAmount = jsonNode["pa"].AsInt;
        unlockLv = jsonNode["ul"].AsInt;

        {
            // Each requirement maps an item id i to an amount a, and a repeated item id makes
            // Dictionary.Add throw ArgumentException.
            foreach (JSONNode jsonRequirementNode in jsonNode["r"].AsArray)
            {
                dictRequirement.Add(jsonRequirementNode["i"].AsInt,
                                    jsonRequirementNode["a"].AsInt);
            }
        }
    }

    /// <summary>
    /// Looked up through GameDataManager on every access rather than cached.
    /// </summary>
    public ItemData produceItem
    {
        get
        {
            return GameDataManager.Instance.GetItemDataById(produceItemId);
        }
    }

    public string name;
    public int facilityId;
    public int duration;
    public int produceItemId;
    public int produceAmount;
    public int unlockLv;
    public Dictionary<int, int> dictRequirement = new Dictionary<int, int>();
}
