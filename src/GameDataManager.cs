/*
 * Holds the game's catalogs and session state in one shared instance. Server responses go to the
 * ReplaceAll methods, which clear and rebuild id-keyed dictionaries or lists. The lookup and
 * filter methods then read those collections and return null or -1 when nothing matches. Server
 * time is the last value received plus the frame time that Update has added since then. NPC data
 * comes from a bundled text asset, and InitNpcData must load it before the NPC accessors are used.
 * ReplaceAllPaymentItemData also starts in-app purchasing or tells listeners that the payment
 * items changed.
 */
using UnityEngine;
using SolneNo.Util;
using Stores;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public class GameDataManager : Singleton<GameDataManager>
{
	/// <summary>
	/// Seconds added by Update since serverTime was last assigned; the setter sets it back to 0. It
	/// sums Unity's scaled frame time, so it follows Time.timeScale.
	/// </summary>
	public float deltaTime = 0.0f;
	private UserData _userData = null;

	public double serverTime
	{
		// Example: after assigning 1000 and then 2.5 seconds of frames, this returns 1002.5.
		// Reading the value changes no state.
		get { return this._serverTime + this.deltaTime; }
		set
		{
			this._serverTime = value;
			this.deltaTime = 0.0f;
		}
	}

	/// <summary>
	/// Each catalog dictionary is keyed by its record's id and is rebuilt as a whole by the
	/// matching ReplaceAll method.
	/// </summary>
	private Dictionary<int, ClothData> _dictCloth = new Dictionary<int, ClothData>();
	private Dictionary<int, FacilityData> _dictFacility = new Dictionary<int, FacilityData>();
	private Dictionary<int, RecipeData> _dictRecipe = new Dictionary<int, RecipeData>();
	private Dictionary<int, SupplierData> _dictSupplier = new Dictionary<int, SupplierData>();
	private Dictionary<int, DecorationData> _dictDecoration = new Dictionary<int, DecorationData>();
	private Dictionary<int, ItemData> _dictItem = new Dictionary<int, ItemData>();
	private Dictionary<int, StaffData> _dictStaff = new Dictionary<int, StaffData>();
	private Dictionary<int, StaffSkillData> _dictStaffSkill = new Dictionary<int, StaffSkillData>();
	/// <summary>
	/// Keyed by the asset's supplier_index rather than by a record id.
	/// </summary>
	private Dictionary<int, NPCData> _dictSupplierNpc = new Dictionary<int, NPCData>();
	/// <summary>
	/// InitNpcData fills this once from the npc_data asset, and RandomCustomerNpcData picks from
	/// it.
	/// </summary>
	private List<NPCData> _listCustomerNpc = new List<NPCData>();
	private List<LuckyDrawData> _listLuckyDraw = new List<LuckyDrawData>();
	public List<RankingRewardData> listGlobalRankingReward = new List<RankingRewardData>();
    public List<RankingRewardData> listFriendRankingReward = new List<RankingRewardData>();
    public List<NewsData> listNews = new List<NewsData>();
    public List<LevelUpData> listLevelUp = new List<LevelUpData>();
    public List<int> listStaffLevelUp = new List<int>();
    public bool showedNews = false;
    public bool showedDailyLogin = false;

    public List<LuckyDrawData> listLuckyDraw
    {
    	get { return this._listLuckyDraw; }
    }

	public UserData userData
	{
		set
		{
			// The first assignment stores the object itself. Later assignments merge into it
			// through UpdateUserData, so callers keep seeing the same instance. A later null is
			// passed to UpdateUserData instead of clearing the field.
			if (this._userData == null)
                this._userData = value;
            else
                this._userData.UpdateUserData(value);
		}
		get
		{
			return this._userData;
		}
	}

	private double _serverTime = 0.0f;

	private FriendUserData _defaultFriendData = null;
	public FriendUserData defaultFriendData
	{
		get
		{
			// Loaded from the bundled Default_Friend text asset on first read and cached
			// afterwards. The friend record sits under data.friend_user in that JSON.
			if (this._defaultFriendData == null) {
				TextAsset textAsset = null;
				textAsset = Resources.Load<TextAsset>("Default_Friend");
				var node = JSONNode.Parse (textAsset.text);
			    this._defaultFriendData = new FriendUserData (node["data"]["friend_user"]);
			}

			return this._defaultFriendData;
		}
	}

	public int supplierSlotUnlockCost = -1;
	public int facilitySlotUnlockCost = -1;
    public int marketSlotUnlockCost = -1;
    public int maxMarketSlot = -1;
    public FriendUserData tempUserData = null;
    public bool newFurnitures = false;
    public BaseData tempData = null;

	//商品
	private List<PaymentItemData> _listPaymentItem = new List<PaymentItemData> ();

	public List<PaymentItemData> listPaymentItem
	{
		get
		{
			return this._listPaymentItem;
		}
	}

	public void ReplaceAllClothData(JSONNode jsonNode)
	{
		// The catalog is cleared before it is refilled. If a duplicate id makes Dictionary.Add
		// throw, the loop stops and the entries added before it stay. The same holds for the other
		// id-keyed ReplaceAll methods below.
		this._dictCloth.Clear ();

		JSONArray arrayNode = jsonNode.AsArray;

		foreach (JSONNode node in arrayNode) {
            ClothData clothData = new ClothData(node);
			this._dictCloth.Add (clothData.id, clothData);
		}
	}

	public void ReplaceAllFacilityData(JSONNode jsonNode)
	{
		this._dictFacility.Clear ();

		JSONArray arrayNode = jsonNode.AsArray;

		foreach (JSONNode node in arrayNode) {
			FacilityData facilityData = new FacilityData (node);
			this._dictFacility.Add (facilityData.id, facilityData);
		}
	}

	public void ReplaceAllRecipeData(JSONNode jsonNode)
	{
		this._dictRecipe.Clear ();

		JSONArray arrayNode = jsonNode.AsArray;

		foreach (JSONNode node in arrayNode) {
			RecipeData recipeData = new RecipeData (node);
			this._dictRecipe.Add (recipeData.id, recipeData);
		}
	}

	public void ReplaceAllSupplierData(JSONNode jsonNode)
	{
		this._dictSupplier.Clear ();

		JSONArray arrayNode = jsonNode.AsArray;

		foreach (JSONNode node in arrayNode) {
			SupplierData supplierData = new SupplierData (node);
			this._dictSupplier.Add (supplierData.id, supplierData);
		}
	}

	public void ReplaceAllLuckyDrawData(JSONNode jsonNode)
	{
		// Kept as a list in server order, so duplicate records are kept and there is no lookup by
		// id.
		this._listLuckyDraw.Clear ();

		JSONArray arrayNode = jsonNode.AsArray;

		foreach (JSONNode node in arrayNode) {
			LuckyDrawData luckyDrawData = new LuckyDrawData (node);
			this._listLuckyDraw.Add (luckyDrawData);
		}
	}

	public void ReplaceAllPaymentItemData(JSONNode jsonNode)
	{
		this._listPaymentItem.Clear ();

		JSONArray arrayNode = jsonNode.AsArray;

		foreach (JSONNode node in arrayNode) {
			this._listPaymentItem.Add (new PaymentItemData (node));
		}

		//doing unity pruchasing after got payment item data
		if (!UnityPurchasingManager.Instance.isInited) {
			// The first call initialises purchasing. Once isInited is true, later refreshes only
			// raise GameDataPaymentItemUpdate.
			UnityPurchasingManager.Instance.Init ();
		} else {
			SimpleBroadcastEvent.GameDataPaymentItemUpdate ();
		}
	}

    public void ReplaceAllDecorationData(JSONNode jsonNode)
    {
        this._dictDecoration.Clear();

        JSONArray arrayNode = jsonNode.AsArray;

        foreach (JSONNode node in arrayNode)
        {
            DecorationData decorationData = new DecorationData(node);
            this._dictDecoration.Add(decorationData.id, decorationData);
        }
    }

    public void ReplaceAllItemData(JSONNode jsonNode)
    {
        this._dictItem.Clear();

        JSONArray arrayNode = jsonNode.AsArray;

        foreach (JSONNode node in arrayNode)
        {
            ItemData itemData = new ItemData(node);
            this._dictItem.Add(itemData.id, itemData);
        }
    }

    public void ReplaceAllStaffData(JSONNode jsonNode)
    {
        this._dictStaff.Clear();

        JSONArray arrayNode = jsonNode.AsArray;

        foreach (JSONNode node in arrayNode)
        {
            StaffData staffData = new StaffData(node);
            this._dictStaff.Add(staffData.id, staffData);
        }
    }

    public void ReplaceAllStaffSkillData(JSONNode jsonNode)
    {
        this._dictStaffSkill.Clear();

        JSONArray arrayNode = jsonNode.AsArray;

        foreach (JSONNode node in arrayNode)
        {
            StaffSkillData staffSkillData = new StaffSkillData(node);
            this._dictStaffSkill.Add(staffSkillData.id, staffSkillData);
        }
    }

	/// <summary>
	/// Single-id lookups return null instead of throwing when the id is absent, including before
	/// the catalog has been loaded.
	/// </summary>
	public ClothData GetClothDataById(int id)
	{
		if (this._dictCloth.ContainsKey (id)) {
			return this._dictCloth [id];
		} else {
			return null;
		}
	}

    public FacilityData GetFacilityDataById(int id)
    {
        if (this._dictFacility.ContainsKey(id))
        {
            return this._dictFacility[id];
        }
        else
        {
            return null;
        }
    }

    public DecorationData GetDecorationDataById(int id)
    {
        if (this._dictDecoration.ContainsKey(id))
        {
            return this._dictDecoration[id];
        }
        else
        {
            return null;
        }
    }

    public RecipeData GetRecipeDataById(int id)
    {
        if (this._dictRecipe.ContainsKey(id))
        {
            return this._dictRecipe[id];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Linear scan that returns the first recipe producing the item, or null if none does. When
    /// several recipes match, dictionary enumeration order decides which one is returned.
    /// </summary>
    public RecipeData GetRecipeDataByProduceItemId(int produceItemId)
    {
        foreach (RecipeData recipeData in this._dictRecipe.Values)
        {
            if (recipeData.produceItemId == produceItemId)
            {
                return recipeData;
            }
        }
        return null;
    }

    public SupplierData GetSupplierDataById(int id)
    {
        if (this._dictSupplier.ContainsKey(id))
        {
            return this._dictSupplier[id];
        }
        else
        {
            return null;
        }
    }

    public ItemData GetItemDataById(int id)
    {
        if (this._dictItem.ContainsKey(id))
        {
            return this._dictItem[id];
        }
        else
        {
            return null;
        }
    }

    public StaffData GetStaffDataById(int id)
    {
        if (this._dictStaff.ContainsKey(id))
        {
            return this._dictStaff[id];
        }
        else
        {
            return null;
        }
    }

    public StaffSkillData GetStaffSkillDataById(int id)
    {
        if (this._dictStaffSkill.ContainsKey(id))
        {
            return this._dictStaffSkill[id];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Maps ids to recipes in the given order. Ids missing from the catalog add null entries to the
    /// list.
    /// </summary>
    public List<RecipeData> GetUnlockRecipeList(List<int> unlockList)
    {
        List<RecipeData> list = new List<RecipeData>();
        foreach (int id in unlockList)
        {
            list.Add(this.GetRecipeDataById(id));
        }
        return list;
    }

    /// <summary>
    /// Keeps only the recipes whose facilityId matches and preserves the order of unlockList.
    /// </summary>
    public List<RecipeData> GetUnlockRecipeListByFacilityId(List<int> unlockList, int facilityId)
    {
        List<RecipeData> list = new List<RecipeData>();
        foreach (int id in unlockList)
        {
            RecipeData recipeData = this.GetRecipeDataById(id);
            if (recipeData.facilityId == facilityId)
            {
                list.Add(recipeData);
            }
        }
        return list;
    }

    /// <summary>
    /// Filters on the type of the item each supplier produces.
    /// </summary>
    public List<SupplierData> GetSupplierListByType(ItemData.ItemType itemType)
    {
        List<SupplierData> list = new List<SupplierData>();
        foreach (SupplierData supplierData in this._dictSupplier.Values)
        {
            if (supplierData.produceItem.type == itemType)
            {
                list.Add(supplierData);
            }
        }
        return list;
    }

    public List<RecipeData> GetRecipeListByFacilityId(int facilityId)
    {
        List<RecipeData> list = new List<RecipeData>();
        foreach (RecipeData recipeData in this._dictRecipe.Values)
        {
            if (recipeData.facilityId == facilityId)
            {
                list.Add(recipeData);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the duration of the first supplier found that produces the item. -1 means no
    /// supplier produces it.
    /// </summary>
    public int GetSupplierDurationByItemId(int itemId)
    {
        foreach (SupplierData supplierData in this._dictSupplier.Values)
        {
            if (supplierData.produceItemId == itemId)
            {
                return supplierData.duration;
            }
        }
        return -1;
    }

    /// <summary>
    /// ToList returns a new list each call, so callers can change the list without changing the
    /// catalog. The records in it are the same objects the catalog holds.
    /// </summary>
    public List<FacilityData> GetFacilityDataList()
    {
        return this._dictFacility.Values.ToList();
    }

    public List<DecorationData> GetDecorationDataList()
    {
        return this._dictDecoration.Values.ToList();
    }

    /// <summary>
    /// Returns a new empty list on every call.
    /// </summary>
    public List<LoadResourceAssetData> GetLoadResourceData()
    {
        List<LoadResourceAssetData> list = new List<LoadResourceAssetData>();
        return list;
    }

    /// <summary>
    /// Same scan as GetSupplierDurationByItemId, but over recipes; -1 means no recipe produces the
    /// item.
    /// </summary>
    public int GetRecipeDurationByItemId(int itemId)
    {
        foreach (RecipeData recipeData in this._dictRecipe.Values)
        {
            if (recipeData.produceItemId == itemId)
            {
                return recipeData.duration;
            }
        }
        return -1;
    }

    /// <summary>
    /// Only "中文" maps to zh-HK; "English", null and any other name give en-US.
    /// </summary>
    public static string ConvertLangToLangCode(string language)
    {
        string text = "en-US";
        switch (language)
        {
            case "English":
                text = "en-US";
                break;
            case "中文":
                text = "zh-HK";
                break;
            default:
                text = "en-US";
                break;
        }
        return text;
    }

    public static string ConvertLangCodeToLanguage(string langCode)
    {
        // The switch covers every input, so the result is "中文" for zh-HK and "English" for any
        // other code, null included.
        string result = SolneNo.Localization.Localization.defualtLanguage;
        switch (langCode)
        {
            case "zh-HK":
                result = "中文";
                break;
            case "en-US":
            default:
                result = "English";
                break;
        }
        return result;
    }

	/// <summary>
	/// Cumulative: a recipe is included when level is at or above its unlockLv, so level 5 returns
	/// recipes that unlock at levels 1 through 5.
	/// </summary>
	public List<RecipeData> GetRecipeDataByLevel(int level)
    {
        List<RecipeData> list = new List<RecipeData>();
        foreach (RecipeData recipeData in this._dictRecipe.Values)
        {
            if (level >= recipeData.unlockLv)
            {
                list.Add(recipeData);
            }
        }
        return list;
    }

    /// <summary>
    /// Walks the listLevelUp field. For each entry it collects the sprites of everything whose
    /// unlockLv equals that entry's level. Sprites are grouped by kind: all facilities, then
    /// supplier products, then recipe products, then decorations. A matching facility or decoration
    /// sets newFurnitures to true, and this method never sets it back to false.
    /// </summary>
    public List<Sprite> GetUnlockItemSpriteByLevelUpData(List<LevelUpData> listLevelup)
    {
        var list = new List<Sprite>();
        foreach (LevelUpData data in listLevelUp)
        {
            foreach (FacilityData data2 in this._dictFacility.Values)
            {
                if (data.level == data2.unlockLv)
                {
                    list.Add(data2.spriteIcon);
                    newFurnitures = true;
                }
            }
        }
        foreach (LevelUpData data in listLevelUp)
        {
            foreach (SupplierData data2 in this._dictSupplier.Values)
            {
                if (data.level == data2.unlockLv)
                {
                    list.Add(data2.produceItem.spriteIcon);
                }
            }
        }
        foreach (LevelUpData data in listLevelUp)
        {
            foreach (RecipeData data2 in this._dictRecipe.Values)
            {
                if (data.level == data2.unlockLv)
                {
                    list.Add(data2.produceItem.spriteIcon);
                }
            }
        }
        foreach (LevelUpData data in listLevelUp)
        {
            foreach (DecorationData data2 in this._dictDecoration.Values)
            {
                if (data.level == data2.unlockLv)
                {
                    list.Add(data2.spriteIcon);
                    newFurnitures = true;
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Builds the same four groups in the same order for one exact level and leaves newFurnitures
    /// unchanged. Example: level 3 returns only sprites whose unlockLv is exactly 3.
    /// </summary>
    public List<Sprite> GetUnlockItemSpriteByLevel(int level)
    {
        var list = new List<Sprite>();
        foreach (FacilityData data in this._dictFacility.Values)
        {
            if (level == data.unlockLv)
            {
                list.Add(data.spriteIcon);
            }
        }
        foreach (SupplierData data in this._dictSupplier.Values)
        {
            if (level == data.unlockLv)
            {
                list.Add(data.produceItem.spriteIcon);
            }
        }
        foreach (RecipeData data in this._dictRecipe.Values)
        {
            if (level == data.unlockLv)
            {
                list.Add(data.produceItem.spriteIcon);
            }
        }
        foreach (DecorationData data in this._dictDecoration.Values)
        {
            if (level == data.unlockLv)
            {
                list.Add(data.spriteIcon);
            }
        }
        return list;
    }

    public void InitNpcData()
    {
        // Loads only while both collections are empty, so calls after the first successful load do
        // nothing.
        if ((this._listCustomerNpc.Count == 0) && (this._dictSupplierNpc.Count == 0))
        {
            TextAsset textAsset = null;
            textAsset = Resources.Load<TextAsset>("npc_data");
            JSONNode node = JSON.Parse(textAsset.text);
            foreach (JSONNode node2 in node["customer"].AsArray)
            {
                NPCData item = new NPCData(node2);
                this._listCustomerNpc.Add(item);
            }
            foreach (JSONNode node2 in node["supplier"].AsArray)
            {
                NPCData data2 = new NPCData(node2);
                // A repeated supplier_index makes Dictionary.Add throw.
                this._dictSupplierNpc.Add(node2["supplier_index"].AsInt, data2);
            }
        }
    }

    public NPCData RandomCustomerNpcData()
    {
        // Random.Range with int bounds excludes the maximum, so the index runs from 0 to Count-1.
        // With an empty list the index is 0 and ElementAt throws, so InitNpcData must run first.
        return this._listCustomerNpc.ElementAt<NPCData>(UnityEngine.Random.Range(0, this._listCustomerNpc.Count));
    }

    public NPCData GetSupplierNpcData(int supplierIndex)
    {
        if (this._dictSupplierNpc.ContainsKey(supplierIndex))
        {
            return this._dictSupplierNpc[supplierIndex];
        }
        // An unknown index falls back to the first entry in enumeration order. An empty dictionary
        // makes ElementAt throw.
        return this._dictSupplierNpc.Values.ElementAt<NPCData>(0);
    }

    private void Update()
    {
        // Runs each frame while the component updates and advances the offset that serverTime
        // adds.
        this.deltaTime += Time.deltaTime;
    }

    private void OnApplicationPause(bool pause)
    {
        // Does nothing until userData has been assigned. Pausing schedules local notifications
        // from the user data; resuming resets the badge and cancels notifications.
        if (this.userData != null)
        {
            if (pause)
            {
                this.userData.ScheduledLocalNotifications();
            }
            else
            {
                Dorretra.Util.Notification.ResetAppBadgeIcon();
                Dorretra.Util.Notification.CancelNotiifcation();
            }
        }
    }
}
