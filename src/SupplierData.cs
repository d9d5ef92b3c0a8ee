/*
 * Static definition of a supplier read from JSON: name, duration, produced item and amount, price
 * and unlock level.
 */
using UnityEngine;
using SimpleJSON;

public class SupplierData : BaseData
{
    public SupplierData(JSONNode jsonNode) : base(jsonNode)
    {
        name = (string)jsonNode["n"];
        duration = jsonNode["d"].AsInt;
        produceItemId = jsonNode["pii"].AsInt;
        produceAmount = jsonNode["pa"].AsInt;
        price = jsonNode["p"].AsInt;
        unlockLv = jsonNode["ul"].AsInt;
    }

    /// <summary>
    /// Looked up through GameDataManager each time it is read.
    /// </summary>
    public ItemData produceItem
    {
        get
        {
            return GameDataManager.Instance.GetItemDataById(produceItemId);
        }
    }

    public string name;
    public int duration;
    public int produceItemId;
    public int produceAmount;
    public int price;            // 進貨費用
    public int unlockLv;        // 需求等級
}
