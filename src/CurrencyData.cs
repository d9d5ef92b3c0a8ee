/*
 * Converts a currency kind between the enum, a lowercase key string such as "real_coin", and a
 * localized display name, and looks up a sprite by that key string. GetStringByType and
 * GetTypeByString are inverses for every enum member. Unknown input logs an error and falls back
 * to coin in every direction.
 */
using SolneNo.Localization;
using UnityEngine;

public class CurrencyData
{
    /// <summary>
    /// The values run explicitly from 1 to 7. An integer cast outside that range gives an unnamed
    /// value, which lands in the default branches below.
    /// </summary>
    public enum Type
    {
        kCoin = 1,
        kRealCoin = 2,
        kFriendPoint = 3,
        kCoupon1 = 4,
        kCoupon2 = 5,
        kCoupon3 = 6,
        kExp = 7,


    }

    public static Type GetTypeByString(string s)
    {
        Type type = Type.kCoin;
        // Matching ignores case through ToLower, so "Coin" and "COIN" both give kCoin. A null
        // string throws NullReferenceException.
        switch(s.ToLower()){
            case "coin":
            type = Type.kCoin;
            break;
            case "real_coin":
            type = Type.kRealCoin;
            break;
            case "friend_point":
            type = Type.kFriendPoint;
            break;
            case "coupon_1":
            type = Type.kCoupon1;
            break;
            case "coupon_2":
            type = Type.kCoupon2;
            break;
            case "coupon_3":
            type = Type.kCoupon3;
            break;
            case "exp":
            type = Type.kExp;
            break;
            default:
                // An unrecognized string keeps the initial kCoin, so only the log tells it apart
                // from a real coin request.
                Debug.LogError("Error Occur!!!");
            break;
        }

        return type;
    }

    public static string GetNameByType(Type type)
    {
        string str = string.Empty;
        // Each member maps to its own "lbl" localization key; the default case reuses the coin
        // key.
        switch(type){
            case Type.kCoin:
                str = Localization.Get("lblCoin");
            break;
            case Type.kRealCoin:
                str = Localization.Get("lblRealCoin");
            break;
            case Type.kFriendPoint:
                str = Localization.Get("lblFriendPoint");
            break;
            case Type.kCoupon1:
                str = Localization.Get("lblCoupon1");
            break;
            case Type.kCoupon2:
                str = Localization.Get("lblCoupon2");
            break;
            case Type.kCoupon3:
                str = Localization.Get("lblCoupon3");
            break;
            case Type.kExp:
                str = Localization.Get("lblExp");
            break;
            default:
                Debug.LogError("Error Occur!!!");
                str = Localization.Get("lblCoin");
            break;
        }

        return str;
    }

    public static string GetStringByType(Type type)
    {
        string str = string.Empty;
        // These strings must match the cases in GetTypeByString, so adding an enum member means
        // updating both switches.
        switch(type){
            case Type.kCoin:
                str = "coin";
            break;
            case Type.kRealCoin:
                str = "real_coin";
            break;
            case Type.kFriendPoint:
                str = "friend_point";
            break;
            case Type.kCoupon1:
                str = "coupon_1";
            break;
            case Type.kCoupon2:
                str = "coupon_2";
            break;
            case Type.kCoupon3:
                str = "coupon_3";
            break;
            case Type.kExp:
                str = "exp";
            break;
            default:
                Debug.LogError("Error Occur!!!");
                str = "coin";
            break;
        }

        return str;
    }
    public static Sprite GetSpriteByType(Type type)
    {
        // The asset name is the key string; for example, kCoupon2 looks up "coupon_2". The as-cast
        // yields null if the returned object is not a Sprite.
        return Singleton<AssetManager>.Instance.GetObjectByName(GetStringByType(type)) as Sprite;
    }
}
