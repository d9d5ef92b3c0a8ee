/*
 * Holds one production job: which item, how many, how long it takes and when it finishes. It can
 * be built from explicit values or from a JSON node.
 */
using UnityEngine;
using SimpleJSON;

public class ProductionData
{
    public ProductionData(int itemID, int duration, double finishTime, int amount, int productionIndex = -1)
    {
        this.productionIndex = productionIndex;
        this.itemID = itemID;
        this.duration = duration;
        this.finishTime = finishTime;
        this.amount = amount;
    }
    public ProductionData(JSONNode jsonNode, int productionIndex = -1)
    {
        this.productionIndex = productionIndex;
        itemID = jsonNode["id"].AsInt;
        duration = jsonNode["d"].AsInt;
        finishTime = jsonNode["ft"].AsDouble;
        amount = jsonNode["a"].AsInt;
        // When i is absent, id keeps its default value of 0.
        if (jsonNode["i"] != null)
        {
            id = jsonNode["i"].AsInt;
        }
    }

    public int productionIndex;
    public int itemID;
    public int duration;
    public double finishTime;
    public int amount;
    /// <summary>
    /// Neither constructor sets this field; SupplierInstanceData assigns it after construction.
    /// </summary>
    public int supplierIndex;
    public int id;
}
