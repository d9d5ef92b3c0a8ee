/*
 * Lists of what the loading flow preloads: Resources prefabs and sprites with the keys they are
 * cached under, bundle names to load and bundles to leave out of the download check. Each property
 * builds a new list on every get. AssetManager appends to these lists, so that never changes the
 * defaults.
 */
using SolneNo.AssetBundles2;
using System.Collections.Generic;

public class LoadAssetConfig
{
    public const string prefabPath = "Prefabs/";
    public const string spritePath = "Texture/";

    /// <summary>
    /// Keys become the lookup names for AssetManager.GetObjectByName. The sprite entries pass
    /// typeof(Sprite) so the load returns the Sprite rather than the texture's main object; the
    /// other entries load as UnityEngine.Object.
    /// </summary>
    public static List<LoadResourceAssetData> DefaultResourceAssetPath
    {
        get
        {
            List<LoadResourceAssetData> result = new List<LoadResourceAssetData>();
            result.Add(new LoadResourceAssetData("UnitMale", "Prefabs/Character/UnitMale"));
            result.Add(new LoadResourceAssetData("UnitFemale", "Prefabs/Character/UnitFemale"));
            result.Add(new LoadResourceAssetData("Unit", "Prefabs/Character/Unit"));

            result.Add(new LoadResourceAssetData("EditButton", "Prefabs/Other/EditButton"));

            result.Add(new LoadResourceAssetData("CollectItem", "Prefabs/Other/CollectItem"));
            result.Add(new LoadResourceAssetData("IconBase", "Prefabs/Other/IconBase"));

            result.Add(new LoadResourceAssetData("EmojiItem_Happy", "Prefabs/Other/EmojiItem_Happy"));
            result.Add(new LoadResourceAssetData("EmojiItem_Kiss", "Prefabs/Other/EmojiItem_Kiss"));
            result.Add(new LoadResourceAssetData("EmojiItem_Like", "Prefabs/Other/EmojiItem_Like"));

            result.Add(new LoadResourceAssetData("coin", "Texture/Common/Currency/coins", typeof(UnityEngine.Sprite)));
            result.Add(new LoadResourceAssetData("real_coin", "Texture/Common/Currency/gems", typeof(UnityEngine.Sprite)));
            result.Add(new LoadResourceAssetData("coupon_1", "Texture/Common/Currency/COUPON01", typeof(UnityEngine.Sprite)));
            result.Add(new LoadResourceAssetData("coupon_2", "Texture/Common/Currency/COUPON02", typeof(UnityEngine.Sprite)));
            result.Add(new LoadResourceAssetData("coupon_3", "Texture/Common/Currency/COUPON03", typeof(UnityEngine.Sprite)));
            result.Add(new LoadResourceAssetData("exp", "Texture/Common/Currency/star_lv", typeof(UnityEngine.Sprite)));
            result.Add(new LoadResourceAssetData("cloth", "Texture/Staff/clothes_icon", typeof(UnityEngine.Sprite)));

            return result;
        }
    }

    /// <summary>
    /// Passed to UpdateDownloadCachedAssetBundles as the bundles to skip; it is always empty.
    /// </summary>
    public static List<string> CheckDownloadIgnoreAssetBundleList
    {
        get
        {
            List<string> result = new List<string>();
            return result;
        }
    }

    /// <summary>
    /// Seven bundle names that every scene transition loads, merged into any caller list that lacks
    /// them.
    /// </summary>
    public static List<string> DefaultLoadAssetbundleNameList
    {
        get
        {
            List<string> result = new List<string>();
            result.Add("material");
            result.Add("character");
            result.Add("inapppurchase");
            result.Add("spinedata");
            result.Add("icon");
            result.Add("ingameimage");
            result.Add("ingameobject");
            return result;
        }
    }

}

/// <summary>
/// One Resources preload entry: key is the cache name, path is the Resources path without extension
/// and type filters what the load returns.
/// </summary>
[System.Serializable]
public struct LoadResourceAssetData
{
    public string key;
    public string path;
    public System.Type type;

    /// <summary>
    /// Without an explicit type the entry loads as UnityEngine.Object.
    /// </summary>
    public LoadResourceAssetData(string key, string path)
    {
        this.key = key;
        this.path = path;
        this.type = typeof(UnityEngine.Object);
    }

    public LoadResourceAssetData(string key, string path, System.Type type)
    {
        this.key = key;
        this.path = path;
        this.type = type;
    }
}
