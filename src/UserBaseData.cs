/*
 * Holds a player's room state read from SimpleJSON nodes: profile values, where the inventory,
 * fridge, supplier and menu sit, room size and tile data, facility and decoration instances,
 * market slots and unlocked recipes. The JSON constructor builds everything from a full node.
 * UpdateUserData(JSONNode) merges a partial node and changes only the keys it finds, while
 * UpdateUserData(UserBaseData) merges from another object. Facilities live both in a list and in
 * an id-keyed dictionary of the same objects, so every insert touches both. Decorations are
 * matched by id and market slots by index, and existing entries are updated in place.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class UserBaseData : BaseData
{
    public string idPrefix;
    public string name;
    public int level;
    public string fbId;
    public int bannerId, carpetId;
    /// <summary>
    /// Tile data for the floor and the two walls, one int per comma-separated entry of the strings
    /// under "rd".
    /// </summary>
    public List<int> listFloorData = new List<int>();
    public List<int> listLWallData = new List<int>();
    public List<int> listRWallData = new List<int>();
    /// <summary>
    /// Both are set from the single "rd" "size" value, so the room is always square here.
    /// </summary>
    public int maxX, maxY;
    public Vector2 inventoryPos;
    public DecorationDirection inventoryDirection;

    public Vector2 frigdePos;
    public DecorationDirection fridgeDirection;

    public Vector2 supplierPos;
    public DecorationDirection supplierDirection;

    public Vector2 menuPos;
    public List<int> listUnlockRecipe = new List<int>();
    /// <summary>
    /// Index by facility id over the same objects held in listFacilityInstance; the two must be
    /// kept in step, and Dictionary.Add throws if an id repeats.
    /// </summary>
    protected Dictionary<int, FacilityInstanceData> _dictFacilityInstance = new Dictionary<int, FacilityInstanceData>();
    public List<FacilityInstanceData> listFacilityInstance = new List<FacilityInstanceData>();
    public List<DecorationInstanceData> listDecorationInstance = new List<DecorationInstanceData>();
    public List<MarketSlotData> listMarketSlot = new List<MarketSlotData>();
    public Dictionary<int, StaffInstanceData> dictActiveStaff = new Dictionary<int, StaffInstanceData>();
    /// <summary>
    /// Number of decoration instances per decorationId, incremented each time a new instance is
    /// added from JSON.
    /// </summary>
    public Dictionary<int, int> dictDecorationCount = new Dictionary<int, int>();

    public UserBaseData()
    {
    }

    /// <summary>
    /// Expects "rd" to carry "size" and the three tile strings; every other key is optional or
    /// falls back to SimpleJSON's default conversion.
    /// </summary>
    public UserBaseData(JSONNode jsonNode)
        : base(jsonNode)
    {
        this.idPrefix = (string)jsonNode["idp"];
        this.name = (string)jsonNode["n"];
        this.level = jsonNode["l"].AsInt;
        this.bannerId = jsonNode["bi"].AsInt;
        this.carpetId = jsonNode["ci"].AsInt;
      
        // A missing Facebook id becomes an empty string rather than null, unlike the update
        // method, which keeps the old value.
        if (jsonNode["fb_id"] != null)
            this.fbId = (string)jsonNode["fb_id"];
        else
            this.fbId = string.Empty;

        if (jsonNode ["ura"] != null) {
            foreach (JSONNode item in jsonNode["ura"].AsArray) {
                this.listUnlockRecipe.Add (item.AsInt);
            }
        }

        // Coordinates are read as ints and stored as floats in the Vector2.
        this.inventoryPos = new Vector2(jsonNode["ix"].AsInt, jsonNode["iy"].AsInt);
        this.inventoryDirection = (DecorationDirection)jsonNode["ir"].AsInt;

        this.frigdePos = new Vector2(jsonNode["fx"].AsInt, jsonNode["fy"].AsInt);
        this.fridgeDirection = (DecorationDirection)jsonNode["fr"].AsInt;

        this.supplierPos = new Vector2(jsonNode["sx"].AsInt, jsonNode["sy"].AsInt);
        this.supplierDirection = (DecorationDirection)jsonNode["sr"].AsInt;

        this.menuPos = new Vector2(jsonNode["mx"].AsInt, jsonNode["my"].AsInt);

        this.maxY = this.maxX = jsonNode["rd"]["size"].AsInt;

        if (jsonNode["fia"] != null) {
            foreach (JSONNode item in jsonNode["fia"].AsArray)
            {
                FacilityInstanceData facilityInstanceData = new FacilityInstanceData(item);
                this.listFacilityInstance.Add(facilityInstanceData);
                // A repeated facility id in "fia" makes this Add throw and aborts the whole
                // constructor.
                this._dictFacilityInstance.Add(facilityInstanceData.id, facilityInstanceData);
            }
        }

        if (jsonNode["dia"] != null) {
            foreach (JSONNode item in jsonNode["dia"].AsArray)
            {
                DecorationInstanceData deco = new DecorationInstanceData(item);
                this.listDecorationInstance.Add(deco);
                // Example: three decorations with decorationId 5 leave dictDecorationCount[5]
                // equal to 3.
                if (!this.dictDecorationCount.ContainsKey(deco.decorationId))
                {
                    dictDecorationCount.Add(deco.decorationId, 0);
                }
                dictDecorationCount[deco.decorationId]++;
            }
        }

        string listStrFloor = (string)jsonNode["rd"]["floor_data"];
        Debug.Log("floorData: "+listStrFloor);
        // StringSplitOptions.None keeps empty pieces, so "1,2,,3" yields "" and int.Parse throws
        // FormatException; an empty string fails the same way.
        foreach (string item in listStrFloor.Split(new string[] { "," }, System.StringSplitOptions.None))
        {
            this.listFloorData.Add(int.Parse(item));
        }

        string listStrWRight = (string)jsonNode["rd"]["wall_data_r"];
        foreach (string item in listStrWRight.Split(new string[] { "," }, System.StringSplitOptions.None))
        {
            this.listRWallData.Add(int.Parse(item));
        }

        string listStrWLeft = (string)jsonNode["rd"]["wall_data_l"];
        foreach (string item in listStrWLeft.Split(new string[] { "," }, System.StringSplitOptions.None))
        {
            this.listLWallData.Add(int.Parse(item));
        }

        // Slots are appended in array order with no check for a repeated index.
        if (jsonNode["msa"] != null)
        {
            foreach (JSONNode item in jsonNode["msa"].AsArray)
            {
                MarketSlotData marketSlot = new MarketSlotData(item);
                this.listMarketSlot.Add(marketSlot);

            }
        }
    }

    /// <summary>
    /// Partial update: each scalar changes only when its key compares unequal to null, which is how
    /// SimpleJSON reports a missing key. Nothing is ever removed from the facility, decoration or
    /// market slot collections.
    /// </summary>
    public virtual void UpdateUserData(JSONNode jsonNode)
    {
        if (jsonNode["idp"] != null)
            this.idPrefix = (string)jsonNode["idp"];

        if (jsonNode["n"] != null)
            this.name = (string)jsonNode["n"];

        if (jsonNode["l"] != null)
            this.level = jsonNode["l"].AsInt;

        if (jsonNode["bi"] != null)
            this.bannerId = jsonNode["bi"].AsInt;
        if (jsonNode["ci"] != null)
            this.carpetId = jsonNode["ci"].AsInt;

        if (jsonNode["fb_id"] != null)
            this.fbId = (string)jsonNode["fb_id"];
       
        // Unlike the entity arrays, the recipe list is replaced wholesale when "ura" is present.
        if (jsonNode["ura"] != null) {
            this.listUnlockRecipe.Clear ();
            foreach (JSONNode item in jsonNode["ura"].AsArray) {
                this.listUnlockRecipe.Add (item.AsInt);
            }
        }

        // A position changes only when both coordinates are present; a lone "ix" is ignored.
        if (jsonNode["ix"] != null && jsonNode["iy"] != null)
            this.inventoryPos = new Vector2(jsonNode["ix"].AsInt, jsonNode["iy"].AsInt);
        if (jsonNode["ir"] != null)
            this.inventoryDirection = (DecorationDirection)jsonNode["ir"].AsInt;

        if (jsonNode["fx"] != null && jsonNode["fy"] != null)
            this.frigdePos = new Vector2(jsonNode["fx"].AsInt, jsonNode["fy"].AsInt);
        if (jsonNode["fr"] != null)
            this.fridgeDirection = (DecorationDirection)jsonNode["fr"].AsInt;

        if (jsonNode["sx"] != null && jsonNode["sy"] != null)
            this.supplierPos = new Vector2(jsonNode["sx"].AsInt, jsonNode["sy"].AsInt);
        if (jsonNode["sr"] != null)
            this.supplierDirection = (DecorationDirection)jsonNode["sr"].AsInt;

        if (jsonNode["mx"] != null && jsonNode["my"] != null)
            this.menuPos = new Vector2(jsonNode["mx"].AsInt, jsonNode["my"].AsInt);

        if (jsonNode["rd"]["size"] != null)
            this.maxY = this.maxX = jsonNode["rd"]["size"].AsInt;

        if (jsonNode["fia"] != null)
        {
            foreach (JSONNode item in jsonNode["fia"].AsArray)
            {
                FacilityInstanceData facilityInstanceData = new FacilityInstanceData(item);
                // A known id updates the existing object in place, so the list and the dictionary,
                // which share it, both see the new values.
                if (this._dictFacilityInstance.ContainsKey(facilityInstanceData.id))
                {
                    FacilityInstanceData oldInstance = this._dictFacilityInstance[facilityInstanceData.id];
                    oldInstance.x = facilityInstanceData.x;
                    oldInstance.y = facilityInstanceData.y;
                    oldInstance.direction = facilityInstanceData.direction;
                    oldInstance.isInventory = facilityInstanceData.isInventory;
                    // Production data goes through SetFacilityProduction rather than a plain field
                    // copy.
                    oldInstance.SetFacilityProduction(facilityInstanceData.listProductionData);
                    oldInstance.slot = facilityInstanceData.slot;
                }
                else {
                    this.listFacilityInstance.Add(facilityInstanceData);
                    this._dictFacilityInstance.Add(facilityInstanceData.id, facilityInstanceData);
                }
            }
        }

        if (jsonNode["dia"] != null)
        {
            foreach (JSONNode item in jsonNode["dia"].AsArray)
            {
                DecorationInstanceData decoInstance = new DecorationInstanceData(item);
                // Linear search by instance id, so each incoming decoration costs a pass over the
                // current list.
                DecorationInstanceData oldDeco = this.listDecorationInstance.Find(delegate(DecorationInstanceData d)
                    {
                        if (decoInstance.id == d.id)
                            return true;
                        return false;
                    });
                // Only a newly seen instance raises the count; moving an existing one leaves
                // dictDecorationCount unchanged.
                if (oldDeco == null)
                {
                    this.listDecorationInstance.Add(decoInstance);
                    if (!this.dictDecorationCount.ContainsKey(decoInstance.decorationId))
                    {
                        dictDecorationCount.Add(decoInstance.decorationId, 0);
                    }
                    dictDecorationCount[decoInstance.decorationId]++;
                }
                else
                {
                    // Only position, direction and inventory flag are copied; the existing
                    // decorationId is kept.
                    oldDeco.x = decoInstance.x;
                    oldDeco.y = decoInstance.y;
                    oldDeco.direction = decoInstance.direction;
                    oldDeco.isInventory = decoInstance.isInventory;
                }
            }
        }

        // Each tile list is cleared and rebuilt only when its string is present, with the same
        // int.Parse rules as the constructor.
        if (jsonNode["rd"]["floor_data"] != null)
        {
            this.listFloorData.Clear();
            string listStrFloor = (string)jsonNode["rd"]["floor_data"];
            foreach (string item in listStrFloor.Split(new string[] { "," }, System.StringSplitOptions.None))
            {
                this.listFloorData.Add(int.Parse(item));
            }
        }

        if (jsonNode["rd"]["wall_data_r"] != null)
        {
            this.listRWallData.Clear();
            string listStrWRight = (string)jsonNode["rd"]["wall_data_r"];
            foreach (string item in listStrWRight.Split(new string[] { "," }, System.StringSplitOptions.None))
            {
                this.listRWallData.Add(int.Parse(item));
            }
        }

        if (jsonNode["rd"]["wall_data_l"] != null)
        {
            this.listLWallData.Clear();
            string listStrWLeft = (string)jsonNode["rd"]["wall_data_l"];
            foreach (string item in listStrWLeft.Split(new string[] { "," }, System.StringSplitOptions.None))
            {
                this.listLWallData.Add(int.Parse(item));
            }
        }

        if (jsonNode["msa"] != null)
        {
            foreach (JSONNode item in jsonNode["msa"].AsArray)
            {
                MarketSlotData marketSlot = new MarketSlotData(item);
                // Market slots are keyed by index; a match is refreshed through UpdateMarketSlot,
                // and an unmatched slot is appended.
                MarketSlotData oldSlot = this.listMarketSlot.Find(delegate(MarketSlotData ms)
                {
                    if (marketSlot.index == ms.index)
                        return true;
                    return false;
                });
                if (oldSlot == null)
                {
                    this.listMarketSlot.Add(marketSlot);
                }
                else {
                    oldSlot.UpdateMarketSlot(marketSlot);
                }
            }
        }
    }

	/// <summary>
	/// Merges from another object. name and fbId are not copied. New facilities, decorations and
	/// slots are added as the same objects held by data, not copies.
	/// </summary>
	public virtual void UpdateUserData(UserBaseData data)
	{
		this.idPrefix = data.idPrefix;
		this.level = data.level;
		this.bannerId = data.bannerId;
		this.carpetId = data.carpetId;

		this.inventoryPos = data.inventoryPos;
		this.inventoryDirection = data.inventoryDirection;

		this.frigdePos = data.frigdePos;
		this.fridgeDirection = data.fridgeDirection;

		this.supplierPos = data.supplierPos;
		this.supplierDirection = data.supplierDirection;

		this.menuPos = data.menuPos;

		// Same in-place merge as the JSON version, so the list and the dictionary stay in step.
		foreach (FacilityInstanceData item in data.listFacilityInstance)
		{
			if (this._dictFacilityInstance.ContainsKey(item.id))
			{
				FacilityInstanceData oldInstance = this._dictFacilityInstance[item.id];
				oldInstance.x = item.x;
				oldInstance.y = item.y;
				oldInstance.direction = item.direction;
				oldInstance.isInventory = item.isInventory;
				oldInstance.SetFacilityProduction(item.listProductionData);
				oldInstance.slot = item.slot;
			}
			else {
				this.listFacilityInstance.Add(item);
				this._dictFacilityInstance.Add(item.id, item);
			}

		}

		// New decorations do not touch the count here because the whole count dictionary is taken
		// from data just after the loop.
		foreach (DecorationInstanceData item in data.listDecorationInstance)
		{
			DecorationInstanceData decoInstance = item;
			DecorationInstanceData oldDeco = this.listDecorationInstance.Find(delegate(DecorationInstanceData d)
			                                                                  {
				if (decoInstance.id == d.id)
					return true;
				return false;
			});
			if (oldDeco == null)
			{
				this.listDecorationInstance.Add(decoInstance);
			}
			else
			{
				oldDeco.x = decoInstance.x;
				oldDeco.y = decoInstance.y;
				oldDeco.direction = decoInstance.direction;
				oldDeco.isInventory = decoInstance.isInventory;
			}
		}

		// From here the count dictionary, the tile lists and the recipe list are assigned by
		// reference, so both objects share those collections and a change through either is seen
		// by the other.
		this.dictDecorationCount = data.dictDecorationCount;
		// maxY is taken from data.maxX as well, which keeps the room square.
		this.maxY = this.maxX = data.maxX;

		this.listFloorData = data.listFloorData;
		this.listLWallData = data.listLWallData;
		this.listRWallData = data.listRWallData;

		// Slots not present in data are kept, so this merge never shrinks listMarketSlot.
		foreach (MarketSlotData item in data.listMarketSlot)
		{
			MarketSlotData marketSlot = item;
			MarketSlotData oldSlot = this.listMarketSlot.Find(delegate(MarketSlotData ms)
			{
				if (marketSlot.index == ms.index)
					return true;
				return false;
			});
			if (oldSlot == null)
			{
				this.listMarketSlot.Add(marketSlot);
			}
			else {
				oldSlot.UpdateMarketSlot(marketSlot);
			}
		}

		this.listUnlockRecipe = data.listUnlockRecipe;
	}
}
