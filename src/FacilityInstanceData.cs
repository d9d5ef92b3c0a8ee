/*
 * Tracks one placed facility and the productions running in it. The constructor reads position and
 * state, then merges any "pd" payload through SetFacilityProduction. Both overloads refresh finish
 * times of known productions by id and append new ones. CollectProduct moves finished productions
 * into the user's items while inventory space allows, and records each removed batch in
 * waitingRemoveQueue; the merge methods check that queue, so an entry already collected is not
 * appended again when a later payload still lists it. Every change ends by calling
 * productionUpdateCallback when one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class FacilityInstanceData : BaseData
{
    public int x;
    public int y;
    public DecorationDirection direction;
    public int facilityId;
    public bool isInventory;
    public int slot;
    /// <summary>
    /// Optional listener invoked after each merge or collection; null means no notification.
    /// </summary>
    public Action productionUpdateCallback;

    public List<ProductionData> listProductionData = new List<ProductionData>();
    /// <summary>
    /// One list per CollectProduct call, kept so later merges can reject productions identical to
    /// ones already collected.
    /// </summary>
    public Queue<List<ProductionData>> waitingRemoveQueue = new Queue<List<ProductionData>>();

    public FacilityInstanceData() : base() { }

    public FacilityInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
        facilityId = jsonNode["fi"].AsInt;
        x = jsonNode["x"].AsInt;
        y = jsonNode["y"].AsInt;
        direction = (DecorationDirection)jsonNode["r"].AsInt;
        isInventory = jsonNode["ii"].AsInt != 0 ? true : false;
        slot = jsonNode["nos"].AsInt;

        if (jsonNode["pd"] != null)
        {
            SetFacilityProduction(jsonNode["pd"]);
        }
    }

    public FacilityData facility
    {
        get { return Singleton<GameDataManager>.Instance.GetFacilityDataById(facilityId); }
    }

    /// <summary>
    /// True as soon as any production has a finishTime at or before the current server time; false
    /// for an empty list.
    /// </summary>
    public bool canCollect
    {
        get
        {
            var serverTime = Singleton<GameDataManager>.Instance.serverTime;
            foreach (var item in listProductionData)
            {
                if (item.finishTime <= serverTime)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the lowest of 1, 2 and 3 not taken by a production id, or -1 when all are used; with
    /// ids 1 and 3 present it returns 2.
    /// </summary>
    public int avabileId
    {
        get
        {
            List<int> listId = new List<int>();
            listId.Add(1);
            listId.Add(2);
            listId.Add(3);
            foreach (var item in listProductionData)
            {
                if (listId.Contains(item.id))
                {
                    listId.Remove(item.id);
                }
            }

            if (listId.Count > 0)
            {
                return listId[0];
            }

            return -1;
        }
    }

    public void SetFacilityProduction(JSONNode jsonNode)
    {
        // Only an array payload is merged; any other node adds nothing, but the callback still
        // runs.
        if (jsonNode.GetType() == typeof(JSONArray))
        {
            foreach (JSONNode node in jsonNode.AsArray)
            {
                ProductionData productionData = new ProductionData(node, -1);

                // A known id only has its finish time refreshed; its other fields stay as they
                // are.
                var finds = listProductionData.Find(p => p.id == productionData.id);
                if (finds == null)
                {
                    var isValid = true;
                    foreach (var queueItem in waitingRemoveQueue)
                    {
                        foreach (var item in queueItem)
                        {
                            // A new entry is skipped only if all six fields match an entry in some
                            // collected batch.
                            if (productionData.id == item.id && productionData.productionIndex == item.productionIndex && productionData.itemID == item.itemID && productionData.amount == item.amount && productionData.duration == item.duration && productionData.finishTime == item.finishTime)
                            {
                                isValid = false;
                            }
                        }
                    }

                    if (isValid)
                    {
                        listProductionData.Add(productionData);
                    }
                }
                else
                {
                    finds.finishTime = productionData.finishTime;
                }
            }
        }

        if (productionUpdateCallback != null)
        {
            productionUpdateCallback();
        }
    }

    /// <summary>
    /// Applies the same merge rules as the JSON overload to productions that are already built.
    /// </summary>
    public void SetFacilityProduction(List<ProductionData> _listProductionData)
    {
        foreach (var productionData in _listProductionData)
        {
            var finds = listProductionData.Find(p => p.id == productionData.id);
            if (finds == null)
            {
                var isValid = true;
                foreach (var queueItem in waitingRemoveQueue)
                {
                    foreach (var item in queueItem)
                    {
                        if (productionData.id == item.id && productionData.productionIndex == item.productionIndex && productionData.itemID == item.itemID && productionData.amount == item.amount && productionData.duration == item.duration && productionData.finishTime == item.finishTime)
                        {
                            isValid = false;
                        }
                    }
                }

                if (isValid)
                {
                    listProductionData.Add(productionData);
                }
            }
            else
            {
                finds.finishTime = productionData.finishTime;
            }
        }

        if (productionUpdateCallback != null)
        {
            productionUpdateCallback();
        }
    }

    public void CollectProduct()
    {
        // Starts from the current inventory total so the capacity test below counts items already
        // held.
        var itemCount = Singleton<GameDataManager>.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kInventory);

        List<ProductionData> removeList = new List<ProductionData>();
        foreach (var item in listProductionData)
        {
            // Each finished production is taken only if it fits, and itemCount grows with each
            // take. With size 50, a count of 45 and finished amounts 3 then 4, the first is taken
            // (48) and the second stays, because 52 exceeds 50.
            if (item.finishTime <= Singleton<GameDataManager>.Instance.serverTime
                && itemCount + item.amount <= Singleton<GameDataManager>.Instance.userData.inventoryInfo.size)
            {
                Singleton<GameDataManager>.Instance.userData.AddItemAmount(item.itemID, item.amount);
                removeList.Add(item);
                itemCount += item.amount;
            }
        }

        // The batch is queued even when empty. Entries are removed after the loop because removing
        // from a list while enumerating it with foreach throws.
        waitingRemoveQueue.Enqueue(removeList);
        foreach (var item in removeList)
        {
            listProductionData.Remove(item);
        }

        if (productionUpdateCallback != null)
        {
            productionUpdateCallback();
        }
    }
}
