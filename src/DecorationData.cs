/*
 * Describes a shop decoration loaded from JSON: its category, price, unlock level, flags and an
 * optional server-time sale window. The category chosen in the constructor drives every later
 * lookup: the shortened id, the resource and icon names, and, through fileName and iconPath, the
 * icon file to load. The window checks read the current server time from GameDataManager on every
 * access, so their result changes as time passes without the object being rebuilt.
 */
using SimpleJSON;

public class DecorationData : IconData
{
    public string name;
    public DecorationType type;
    public CurrencyData.Type priceType;
    public int price;
    public int unlockLv;
    public bool isNew;
    public bool isOnSale;
    public int startAt;
    public int endAt;
    public int ownLimit;

    public enum PriceType
    {
        kCoin = 0,
        kRealCoin,
    }

    /// <summary>
    /// Numbering starts at 1, so kBanner is 1 and kFDecoration is 10; the zero value is not a named
    /// member.
    /// </summary>
    public enum DecorationType
    {
        kBanner = 1,
        kWallPaper,
        kTableAndChairs,
        kFloor,
        kWindow,
        kDecoration,
        kWallDecoration,
        kCarpet,
        kPet,
        kFDecoration,
    }

    public DecorationData(JSONNode jsonNode) : base(jsonNode)
    {
        name = jsonNode["n"];
        // Unknown or missing category strings fall back to kDecoration.
        type = GetDecorationTypeFromString(jsonNode["t"]);
        priceType = CurrencyData.GetTypeByString(jsonNode["pt"]);
        price = jsonNode["pa"].AsInt;
        unlockLv = jsonNode["ul"].AsInt;
        // Any non-zero value counts as true for the new and on-sale flags.
        isNew = jsonNode["in"].AsInt == 0 ? false : true;
        isOnSale = jsonNode["ios"].AsInt == 0 ? false : true;
        startAt = jsonNode["sa"].AsInt;
        endAt = jsonNode["ea"].AsInt;
        ownLimit = jsonNode["ol"].AsInt;
    }

    public override string fileName
    {
        get
        {
            return GetIconName();
        }
    }

    public override string iconPath
    {
        get { return "Texture/Icon/Decoration/"; }
    }

    /// <summary>
    /// Strips a category offset from id for wallpapers, floors and pets: 10005 gives 5 as
    /// wallpaper, 60012 gives 12 as floor, 90003 gives 3 as pet; other categories return id
    /// unchanged.
    /// </summary>
    public int decorationId
    {
        get
        {
            if (type == DecorationType.kWallPaper)
                return id % 10000;
            else if (type == DecorationType.kFloor)
                return id % 60000;
            else if (type == DecorationType.kPet)
                return id % 90000;
            else
                return id;
        }
    }

    /// <summary>
    /// True when there is no window (both bounds -1); otherwise true only while server time lies
    /// between startAt and endAt, both ends inclusive. A single -1 bound is still compared as a
    /// time.
    /// </summary>
    public bool canShow
    {
        get
        {
            if (startAt == -1 && endAt == -1)
            {
                return true;
            }
            else
            {
                return (Singleton<GameDataManager>.Instance.serverTime >= startAt && Singleton<GameDataManager>.Instance.serverTime <= endAt);
            }
        }
    }

    /// <summary>
    /// Same window test as canShow, but with no window it returns false, so it is true only for
    /// items inside a set window.
    /// </summary>
    public bool limit
    {
        get
        {
            if (startAt == -1 && endAt == -1)
            {
                return false;
            }
            else
            {
                return (Singleton<GameDataManager>.Instance.serverTime >= startAt && Singleton<GameDataManager>.Instance.serverTime <= endAt);
            }
        }
    }

    /// <summary>
    /// Maps the JSON category string to the enum; any unmatched string, including null, yields
    /// kDecoration.
    /// </summary>
    public DecorationType GetDecorationTypeFromString(string _type)
    {
        switch (_type)
        {
            case "banner":
                return DecorationType.kBanner;
            case "decoration":
                return DecorationType.kDecoration;
            case "floor":
                return DecorationType.kFloor;
            case "table_chair":
                return DecorationType.kTableAndChairs;
            case "window":
                return DecorationType.kWindow;
            case "wallpaper":
                return DecorationType.kWallPaper;
            case "wall_decoration":
                return DecorationType.kWallDecoration;
            case "carpet":
                return DecorationType.kCarpet;
            case "f_decoration":
                return DecorationType.kFDecoration;
            case "pet":
                return DecorationType.kPet;
            default:
                return DecorationType.kDecoration;
        }
    }

    /// <summary>
    /// Returns a category label; windows give an empty string, and any value outside the named
    /// members gives the text "null".
    /// </summary>
    public string GetTypeString()
    {
        switch (type)
        {
            case DecorationType.kBanner:            return "Banner";
            case DecorationType.kDecoration:        return "Decoration";
            case DecorationType.kFloor:             return "FloorTile";
            case DecorationType.kTableAndChairs:    return "TableChair";
            case DecorationType.kWallDecoration:    return "WallDecoration";
            case DecorationType.kWallPaper:         return "Wallpaper";
            case DecorationType.kWindow:            return "";
            case DecorationType.kCarpet:            return "Carpet";
            case DecorationType.kFDecoration:       return "F_Decoration";
            case DecorationType.kPet:               return "Pet";
            default:                                return "null";
        }
    }

    /// <summary>
    /// Builds the resource name from a category prefix plus the full id, not decorationId, e.g.
    /// Floor_60012; windows give an empty string.
    /// </summary>
    public string GetResourcesName()
    {
        switch (type)
        {
            case DecorationType.kBanner:            return "Banner_" + id;
            case DecorationType.kDecoration:        return "Dec_" + id;
            case DecorationType.kFloor:             return "Floor_" + id;
            case DecorationType.kTableAndChairs:    return "TableChair_" + id;
            case DecorationType.kWallDecoration:    return "WallDec_" + id;
            case DecorationType.kWallPaper:         return "Wallpaper_" + id;
            case DecorationType.kWindow:            return "";
            case DecorationType.kCarpet:            return "Carpet_" + id;
            case DecorationType.kFDecoration:       return "FDec_" + id;
            case DecorationType.kPet:               return "Pet_" + id;
            default:                                return "null";
        }
    }

    /// <summary>
    /// Icon names also use the full id; wallpapers use the wallpageIcon_ prefix with a trailing n,
    /// e.g. wallpageIcon_10005n.
    /// </summary>
    public string GetIconName()
    {
        switch (type)
        {
            case DecorationType.kBanner:            return "BannerIcon_" + id;
            case DecorationType.kDecoration:        return "DecIcon_" + id;
            case DecorationType.kFloor:             return "FloorTile_" + id;
            case DecorationType.kTableAndChairs:    return "TableChairIcon_" + id;
            case DecorationType.kWallDecoration:    return "WallDecIcon_" + id;
            case DecorationType.kWallPaper:         return "wallpageIcon_" + id + "n";
            case DecorationType.kWindow:            return "";
            case DecorationType.kCarpet:            return "CarpetIcon_" + id;
            case DecorationType.kFDecoration:       return "FDecIcon_" + id;
            case DecorationType.kPet:               return "PetIcon_" + id;
            default:                                return "null";
        }
    }
}
