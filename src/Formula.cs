using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Real coin prices for serving orders with items the player lacks. Each missing unit costs its
/// item's price / 50 rounded, at least 1, as FacilityPage prices missing materials; items in stock
/// are used and cost nothing.
/// </summary>
public static class Formula
{
    public static int CalculateCompleteCost(MissionData missionData)
    {
        int cost = 0;
        foreach (KeyValuePair<int, int> kvp in missionData.missionItemsDic)
        {
            cost += CalculateItemCost(kvp.Key, kvp.Value);
        }
        return cost;
    }

    public static int CalculateCompleteCost(NPCMissionData npcMissionData)
    {
        return CalculateItemCost(npcMissionData.itemId, npcMissionData.amount);
    }

    private static int CalculateItemCost(int itemId, int amount)
    {
        ItemInstanceData instanceData = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(itemId);
        int missing = amount - (instanceData != null ? instanceData.amount : 0);
        if (missing <= 0)
        {
            return 0;
        }
        ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);
        int unitPrice = itemData != null ? Mathf.RoundToInt(itemData.price / 50f) : 0;
        return Mathf.Max(unitPrice, 1) * missing;
    }
}
