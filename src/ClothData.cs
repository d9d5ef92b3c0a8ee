/*
 * Clothing record holding a name and a sell price, read from the JSON keys "n" and "s".
 */
using UnityEngine;
using SimpleJSON;

public class ClothData : BaseData{

    public string name;
    public int sellPrice;

    public ClothData(){}

    public ClothData(JSONNode jsonNode)
        : base(jsonNode)
    {
        name = jsonNode["n"];
        sellPrice = jsonNode["s"].AsInt;
    }
}
