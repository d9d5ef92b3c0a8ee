/*
 * Describes a purchasable facility loaded from JSON: name, price and currency, unlock level and
 * new or on-sale flags, plus icon and resource names built from the id.
 */
using System;
using SimpleJSON;

[Serializable]
public class FacilityData : IconData
{
    public string name;
    public CurrencyData.Type priceType;
    public int price;
    public int unlockLv;
    public bool isNew;
    public bool isOnSale;

    public enum PriceType
    {
        kCoin = 0,
        kRealCoin,
    }

    public enum FacilityType
    {
        kFunctional = 0,
        kDecoration,
    }

    public FacilityData(JSONNode jsonNode) : base(jsonNode)
    {
        name = jsonNode["n"];
        price = jsonNode["pa"].AsInt;
        priceType = CurrencyData.GetTypeByString(jsonNode["pt"]);
        unlockLv = jsonNode["ul"].AsInt;
        // Any non-zero value counts as true for both flags.
        isNew = jsonNode["in"].AsInt == 0 ? false : true;
        isOnSale = jsonNode["ios"].AsInt == 0 ? false : true;
    }

    public override string fileName
    {
        // Puts the inherited prefix before FacilityIcon_ and the id, e.g. FacilityIcon_7 after the
        // prefix for id 7.
        get { return prefix + "FacilityIcon_" + id; }
    }

    public virtual string iconPath
    {
        get { return "Texture/Icon/Facility/"; }
    }

    /// <summary>
    /// Any string other than "functional" or "decoration", including null, gives kFunctional.
    /// </summary>
    public FacilityType GetFacilityTypeFromString(string _type)
    {
        switch (_type)
        {
            case "functional":
                return FacilityType.kFunctional;
            case "decoration":
                return FacilityType.kDecoration;
            default:
                return FacilityType.kFunctional;
        }
    }

    public string GetResourcesName()
    {
        return "Facility_" + id;
    }
}
