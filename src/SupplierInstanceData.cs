/*
 * Tracks one supplier instance and its production jobs, keyed by production id. Server payloads,
 * given as JSON or as a ready dictionary, are merged into dictProductionData. CollectProduct moves
 * finished goods into the fridge and retires the job. waitingRemoveQueue remembers retired jobs so
 * that a later merge still carrying them does not bring them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class SupplierInstanceData : BaseData
{
    public SupplierInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
        index = jsonNode["i"].AsInt;
        slot = jsonNode["nos"].AsInt;

        // pd is optional, and without it the instance starts with no production jobs.
        if (jsonNode["pd"] != null)
        {
            SetSupplierInstanceProduction(jsonNode["pd"]);
        }
    }

    /// <summary>
    /// Relies on index already being set, because each new job copies it into supplierIndex; the
    /// constructor sets index before calling this method.
    /// </summary>
    public void SetSupplierInstanceProduction(JSONNode jsonNode)
    {
        if (jsonNode.AsObject != null)
        {
            foreach (string idStr in jsonNode.AsObject.GetKeys())
            {
                // Keys are production ids, and a non-numeric key throws FormatException. The id
                // also becomes the job's productionIndex.
                int id = int.Parse(idStr);

                ProductionData pd = new ProductionData(jsonNode.AsObject[idStr], id);
                pd.supplierIndex = this.index;

                // For a known id only finishTime is refreshed, which keeps the existing object and
                // its other fields.
                if (dictProductionData.ContainsKey(id))
                {
                    dictProductionData[id].finishTime = pd.finishTime;
                }
                else
                {
                    bool ifAdd = true;
                    // A new id is skipped when all six compared fields equal those of a retired
                    // job, for example a job collected locally that is still present in the next
                    // payload with the same finishTime. If finishTime differs, the exact double
                    // comparison treats the job as new and it is added.
                    foreach (ProductionData removeData in waitingRemoveQueue)
                    {
                        if (pd.supplierIndex == removeData.supplierIndex &&
                            pd.productionIndex == removeData.productionIndex &&
                            pd.itemID == removeData.itemID &&
                            pd.amount == removeData.amount &&
                            pd.duration == removeData.duration &&
                            pd.finishTime == removeData.finishTime)
                        {
                            ifAdd = false;
                        }
                    }
                    if (ifAdd)
                    {
                        dictProductionData.Add(id, pd);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same merge rules as the JSON overload, but new entries store the caller's
    /// ProductionData objects by reference, so they are shared with the caller's dictionary.
    /// </summary>
    public void SetSupplierInstanceProduction(Dictionary<int, ProductionData> _dictProductionData)
    {
        foreach (var data in _dictProductionData)
        {
            if (dictProductionData.ContainsKey(data.Key))
            {
                dictProductionData[data.Key].finishTime = data.Value.finishTime;
            }
            else
            {
                bool ifAdd = true;
                foreach (ProductionData removeData in waitingRemoveQueue)
                {
                    if (data.Value.supplierIndex == removeData.supplierIndex &&
                        data.Value.productionIndex == removeData.productionIndex &&
                        data.Value.itemID == removeData.itemID &&
                        data.Value.amount == removeData.amount &&
                        data.Value.duration == removeData.duration &&
                        data.Value.finishTime == removeData.finishTime)
                    {
                        ifAdd = false;
                    }
                }
                if (ifAdd)
                {
                    dictProductionData.Add(data.Key, data.Value);
                }
            }
        }
    }

    /// <summary>
    /// Unknown keys do nothing. The items are added only when the job's finish time has passed and
    /// they fit: with 18 items in a fridge of size 20, an amount of 2 fits but 3 does not. In
    /// either case the job is queued as retired and removed from the dictionary.
    /// </summary>
    public void CollectProduct(int keyIndex)
    {
        if (dictProductionData.ContainsKey(keyIndex))
        {
            int totalAmount = GameDataManager.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge);
            ProductionData pd = dictProductionData[keyIndex];
            if (pd.finishTime <= GameDataManager.Instance.serverTime && totalAmount + pd.amount <= GameDataManager.Instance.userData.fridgeInfo.size)
            {
                GameDataManager.Instance.userData.AddItemAmount(pd.itemID, pd.amount);
                totalAmount += pd.amount;
            }
            waitingRemoveQueue.Enqueue(dictProductionData[keyIndex]);
            dictProductionData.Remove(keyIndex);
        }
    }

    public int index;                   // Server 供應商索引
    public int slot;
    public Dictionary<int, ProductionData> dictProductionData = new Dictionary<int, ProductionData>();
    public Queue<ProductionData> waitingRemoveQueue = new Queue<ProductionData>();
}
