/*
 * Static definition of a staff member read from JSON: name, grade, purchase price and currency,
 * default cloth, sell price, description and three skill slots. It also supplies the icon naming
 * that IconData uses.
 */
using System.Collections.Generic;
using SimpleJSON;

public class StaffData : IconData
{
    public StaffData(JSONNode jsonNode) : base(jsonNode)
    {
        name = (string)jsonNode["n"];
        grade = jsonNode["g"].AsInt;
        priceAmount = jsonNode["pa"].AsInt;
        priceType = CurrencyData.GetTypeByString((string)jsonNode["pt"]);
        defaultClothId = jsonNode["dci"].AsInt;
        sellPrice = jsonNode["spc"].AsInt;

        // Slots 1 to 3 map to skill ids, and skillUnlockExpDic uses the same slot numbers for the
        // exp each skill needs. StaffInstanceData looks skills up by these slot keys.
        skillDic.Add(1, jsonNode["s1i"].AsInt);
        skillDic.Add(2, jsonNode["s2i"].AsInt);
        skillDic.Add(3, jsonNode["s3i"].AsInt);

        skillUnlockExpDic.Add(1, jsonNode["s1ue"].AsInt);
        skillUnlockExpDic.Add(2, jsonNode["s2ue"].AsInt);
        skillUnlockExpDic.Add(3, jsonNode["s3ue"].AsInt);

        desc = (string)jsonNode["desc"];
    }

    public string name;
    public int grade;
    public CurrencyData.Type priceType;
    public int priceAmount;
    public int defaultClothId;
    public int sellPrice;
    public string desc;

    public Dictionary<int, int> skillDic = new Dictionary<int, int>();
    public Dictionary<int, int> skillUnlockExpDic = new Dictionary<int, int>();

    public override string fileName
    {
        get
        {
            // The id is zero-padded to three digits, so id 7 gives char_icon007 while id 1234
            // stays char_icon1234.
            return this.prefix + this.id.ToString("000");
        }
    }
    public override string prefix
    {
        get
        {
            return "char_icon";
        }
    }
    public override string iconPath
    {
        get
        {
            return "Texture/Icon/Staff/";
        }
    }
}
