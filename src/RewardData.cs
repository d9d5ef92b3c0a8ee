/*
 * Represents a single reward as a type, an id and an amount, built either from JSON or from
 * explicit values, and resolves the sprite shown for it. What id means depends on the type: a
 * currency index, an item id or a staff id.
 */
using UnityEngine;
using SimpleJSON;

public class RewardData : BaseData
{
    public enum RewardType
    {
        kCurrency = 1,
        kItem = 2,
        kStaff = 3,
        kCloth = 4
    }

    public RewardData(JSONNode jsonNode)
    {
        // The integer t is cast to RewardType without any range check, so a value outside 1 to 4
        // produces an enum value with no named member.
        type = (RewardType)jsonNode["t"].AsInt;
        id = jsonNode["i"].AsInt;
        amount = jsonNode["a"].AsInt;
    }
    public RewardData(RewardType _type, int _id, int _amount)
    {
        type = _type;
        id = _id;
        amount = _amount;
    }

    /// <summary>
    /// Unrecognised or null strings fall back to kItem rather than failing.
    /// </summary>
    public static RewardType GetRewardTypeFromString(string s)
    {
        switch (s)
        {
            case "currency":
                return RewardType.kCurrency;

            case "item":
                return RewardType.kItem;

            case "staff":
                return RewardType.kStaff;

            case "cloth":
                return RewardType.kCloth;
        }

        return RewardType.kItem;
    }

    /// <summary>
    /// Currency ids 1, 2 and 4 to 7 map to fixed currency sprites, while id 3 and any other id give
    /// null. Item and staff rewards use the icon of the looked-up data, or null if the lookup
    /// fails. Every cloth reward shares one asset named cloth, and the result is null if that asset
    /// is not a Sprite.
    /// </summary>
    public Sprite GetSprite()
    {
        switch(type)
        {
            case RewardType.kCurrency:
                switch(id)
                {
                    case 1:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                    case 2:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
                    case 3:
                        return null;
                    case 4:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon1);
                    case 5:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon2);
                    case 6:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon3);
                    case 7:
                        return CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                }
                break;

            case RewardType.kItem:
                ItemData itemData = GameDataManager.Instance.GetItemDataById(id);
                if (itemData != null)
                {
                    return itemData.spriteIcon;
                }
                break;

            case RewardType.kStaff:
                StaffData staffData = GameDataManager.Instance.GetStaffDataById(id);
                if (staffData != null)
                {
                    return staffData.spriteIcon;
                }
                break;

            case RewardType.kCloth:
                return AssetManager.Instance.GetObjectByName("cloth") as Sprite;
        }

        return null;
    }

    public RewardType type;
    public int amount;
}
