/*
 * Holds one player's game state, read from short-keyed JSON through SimpleJSON, and keeps it in
 * step with later server data. The JSON constructor builds everything, UpdateUserData(JSONNode)
 * applies a partial payload where only the keys present change, and UpdateUserData(UserData)
 * merges another parsed instance. Staff and friends are kept both in lists and in id-keyed
 * dictionaries over the same objects, and both must change together. Active staff slots point at
 * objects from the staff index, so staff must be loaded or merged before slots are rebuilt. The
 * rest are queries: counts for badges, skill-shortened durations and local notification
 * scheduling.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine;

[System.Serializable]
public class UserData : UserBaseData
{
	public int      coin;
	public int      realCoin;
	public int      friendPoint;
	public int      exp;
	public int      requireExp;
	public string   language;
	public string   transferId;
	public InventoryInfoData    inventoryInfo;
	public InventoryInfoData    fridgeInfo;
	public int      maxTableCount;
	public int      coupon1;
	public int      coupon2;
	public int      coupon3;
	public string   genRewardCode;
	public int      genRealCoinTime;
	public int      genRealCoinAmount;
	public int      genStaffTime;
	public int      genStaffId;
	public int          dailyLuckyDrawNum;
	public List<DailyLuckyDrawData> listDailyLuckyDraw = new List<DailyLuckyDrawData>();
	public int      todayFriendMissionCount;
	/// <summary>
	/// Holds "level" and "coin" entries only once a "rur" object with a "coin" key has been read;
	/// otherwise it stays empty.
	/// </summary>
	public Dictionary<string, int> roomUnlockRequire = new Dictionary<string, int>();
	public int      myRankingScore;
	public GlobalRankingListData globalRankingList;
	public FriendRankingListData    friendRankingList;
	public CarMissionData   carMissionData;
	public NPCMissionData   npcMissionData;
	public int      friendMissionLimit;
	public int      tutorialStep;
	public List<ItemInstanceData>    listItemInstance = new List<ItemInstanceData>();
	public List<MissionData>         listMission = new List<MissionData>();
	public List<SupplierInstanceData>       listSupplierInstance = new List<SupplierInstanceData>();
	public List<StaffInstanceData>          listStaffInstance = new List<StaffInstanceData>();
	/// <summary>
	/// Index by staff id over the same objects held in listStaffInstance; every add and remove in
	/// this class touches both, and active slots are resolved through it.
	/// </summary>
	protected Dictionary<int, StaffInstanceData>   _dictStaffInstance = new Dictionary<int, StaffInstanceData>();
	public List<FriendData>         listFriend = new List<FriendData>();
	/// <summary>
	/// Index by friend id over the objects in listFriend, used by GetFriendData; it is rebuilt or
	/// replaced whenever listFriend is.
	/// </summary>
	private Dictionary<int, FriendData> _dictFriend = new Dictionary<int, FriendData>();
	public List<FriendData>         listGlobal = new List<FriendData>();
	public List<GiftData>           listGift = new List<GiftData>();
	public List<int>                listUnlockCloth = new List<int>();
	public List<FriendMissionData>  listFriendMission = new List<FriendMissionData>();
	public List<DailyMissionData>   listDailyMission = new List<DailyMissionData>();
	public List<AchievementData>    listAchievement = new List<AchievementData>();
	/// <summary>
	/// These -1 values survive only with the parameterless constructor, because the JSON
	/// constructor assigns the three fields unconditionally and a missing key reads as 0 through
	/// AsInt.
	/// </summary>
	public int      genNextItemNum = -1;
	public int      genNextItemId = -1;
	public int      facilityProduceCount = -1;
	public List<DailyLoginData>			listDailyLogin = new List<DailyLoginData>();

	/// <summary>
	/// Produces an empty state: numbers at their defaults, collections empty and object references
	/// null.
	/// </summary>
	public UserData() : base() {

	}

	/// <summary>
	/// Scalars are read unconditionally, so a missing key gives 0 or the string cast of a missing
	/// node; nested objects and collections are built only when their key is present.
	/// </summary>
	public UserData(JSONNode jsonNode) : base (jsonNode)
	{
		this.coin       = jsonNode["c"].AsInt;
		this.realCoin   = jsonNode["rc"].AsInt;
		this.friendPoint   = jsonNode["fp"].AsInt;
		this.exp        = jsonNode["e"].AsInt;
		this.requireExp = jsonNode["etnl"].AsInt;
		this.language = (string)jsonNode["la"];
		this.transferId = (string)jsonNode["ti"];
		this.coupon1        = jsonNode["c1"].AsInt;
		this.coupon2        = jsonNode["c2"].AsInt;
		this.coupon3        = jsonNode["c3"].AsInt;
		this.maxTableCount = jsonNode["tl"].AsInt;
		this.genRewardCode = (string)jsonNode["grc"];
		this.genRealCoinTime        = jsonNode["grct"].AsInt;
		this.genRealCoinAmount        = jsonNode["grca"].AsInt;
		this.genStaffTime        = jsonNode["gst"].AsInt;
		this.genStaffId        = jsonNode["gsi"].AsInt;
		this.dailyLuckyDrawNum = jsonNode["ndld"].AsInt;
		this.todayFriendMissionCount = jsonNode["tfmc"].AsInt;
		this.friendMissionLimit = jsonNode["fml"].AsInt;
		this.genNextItemNum = jsonNode["gnin"].AsInt;
		this.genNextItemId = jsonNode["gnii"].AsInt;
		this.facilityProduceCount = jsonNode["fpc"].AsInt;
		this.myRankingScore = jsonNode["rs"].AsInt;
		// Unlike the objects below, both ranking lists are constructed even when "grk" or "frk" is
		// absent, receiving whatever node the indexer returns.
		this.globalRankingList = new GlobalRankingListData(jsonNode["grk"]);
		this.friendRankingList = new FriendRankingListData(jsonNode["frk"]);
		this.tutorialStep = jsonNode["ts"].AsInt;

		// inventoryInfo and fridgeInfo stay null when their keys are absent, and
		// GetMaxSizeForStorageType reads them without a check.
		if (jsonNode["i_i"] != null)
		{
			this.inventoryInfo = new InventoryInfoData(jsonNode["i_i"]);
		}

		if (jsonNode["f_i"] != null)
		{
			this.fridgeInfo = new InventoryInfoData(jsonNode["f_i"]);
		}

		if (jsonNode["iia"] != null)
		{
			foreach (JSONNode node in jsonNode["iia"].AsArray)
			{
				ItemInstanceData itemInstanceData = new ItemInstanceData(node);
				this.listItemInstance.Add(itemInstanceData);
			}
		}

		if (jsonNode["ma"] != null)
		{
            foreach (JSONNode node in jsonNode["ma"].AsArray)
			{
				MissionData missionData = new MissionData(node);
				this.listMission.Add(missionData);
			}
		}

		// Both entries are added only when "coin" exists; "level" is still read and becomes 0 if
		// missing.
		if (jsonNode["rur"] != null && jsonNode["rur"]["coin"] != null)
		{
			this.roomUnlockRequire.Add("level", jsonNode["rur"]["level"].AsInt);
			this.roomUnlockRequire.Add("coin", jsonNode["rur"]["coin"].AsInt);
		}

		if (jsonNode["ssa"] != null)
		{
			foreach (JSONNode node in jsonNode["ssa"].AsArray)
			{
				SupplierInstanceData supplierInstanceData = new SupplierInstanceData(node);
				this.listSupplierInstance.Add(supplierInstanceData);
			}
		}

		// Staff must be indexed before "saa" below, because active slots look staff up by id; a
		// repeated staff id in the array makes Dictionary.Add throw.
		if (jsonNode["sia"] != null)
		{
			foreach (JSONNode node in jsonNode["sia"].AsArray)
			{
				StaffInstanceData staffInstanceData = new StaffInstanceData(node);
				this.listStaffInstance.Add(staffInstanceData);
				this._dictStaffInstance.Add(staffInstanceData.id, staffInstanceData);
			}
		}

		// Each entry maps a slot_id to a staff instance id; entries missing either key, or naming
		// a staff id not loaded above, are skipped silently.
		if (jsonNode["saa"] != null)
		{
			foreach (JSONNode node in jsonNode["saa"].AsArray)
			{
				if ((node["slot_id"] != null) && (node["staff_instance_id"] != null))
				{
					int staffInstanceId = node["staff_instance_id"].AsInt;
					if (_dictStaffInstance.ContainsKey(staffInstanceId))
					{
						// The slot stores the very object held in listStaffInstance, so later
						// in-place staff edits are seen through dictActiveStaff too; a repeated
						// slot_id throws.
						this.dictActiveStaff.Add(node["slot_id"].AsInt, _dictStaffInstance[staffInstanceId]);
					}
				}
			}
		}

		if (jsonNode["fa"] != null)
		{
			foreach (JSONNode node in jsonNode["fa"].AsArray)
			{
				FriendData friendData = new FriendData(node);
				this.listFriend.Add(friendData);
				// A repeated friend id in "fa" makes Dictionary.Add throw.
				this._dictFriend.Add(friendData.id, friendData);
			}
		}

		// Global entries reuse FriendData but are not indexed in _dictFriend, so GetFriendData
		// never returns them.
		if (jsonNode["gma"] != null)
		{
			foreach (JSONNode node in jsonNode["gma"].AsArray)
			{
                FriendData friendData = new FriendData(node);
                this.listGlobal.Add(friendData);
			}
		}

		if (jsonNode["ga"] != null)
		{
			foreach (JSONNode node in jsonNode["ga"].AsArray)
			{
				GiftData giftData = new GiftData(node);
				this.listGift.Add(giftData);
			}
		}

		if (jsonNode["uca"] != null)
		{
            // Each array element is a bare number rather than an object.
            foreach ( JSONNode node in jsonNode["uca"].AsArray)
            {
                int clothId = node.AsInt;
                this.listUnlockCloth.Add(clothId);
            }
		}

		if (jsonNode["cm"] != null)
		{
			this.carMissionData = new CarMissionData(jsonNode["cm"]);
		}

		if (jsonNode["nm"] != null)
		{
			this.npcMissionData = new NPCMissionData(jsonNode["nm"]);
		}

		if (jsonNode["fm"] != null)
		{
			this.listFriendMission.Clear();
			foreach (JSONNode node in jsonNode["fm"].AsArray)
			{
				FriendMissionData friendMissionData = new FriendMissionData(node);
				this.listFriendMission.Add(friendMissionData);
			}
		}

		if (jsonNode["da"] != null)
		{
			this.listDailyMission.Clear();
			foreach (JSONNode node in jsonNode["da"].AsArray)
			{
				DailyMissionData dailyMissionData = new DailyMissionData(node);
				this.listDailyMission.Add(dailyMissionData);
			}
		}

		if (jsonNode["aa"] != null)
		{
			this.listAchievement.Clear();
			foreach (JSONNode node in jsonNode["aa"].AsArray)
			{
				AchievementData achievementData = new AchievementData(node);
				this.listAchievement.Add(achievementData);
			}
		}

		if (jsonNode["dldia"] != null)
		{
			this.listDailyLuckyDraw.Clear();
			foreach (JSONNode node in jsonNode["dldia"].AsArray)
			{
				DailyLuckyDrawData dldData = new DailyLuckyDrawData(node);
				this.listDailyLuckyDraw.Add(dldData);
			}
		}

		if (jsonNode["dle"] != null)
		{ 
			this.listDailyLogin.Clear();

			foreach (JSONNode dlData in jsonNode["dle"].AsArray)
			{
				this.listDailyLogin.Add(new DailyLoginData(dlData));
			}
		}
	}

	/// <summary>
	/// Applies a partial server payload after the base fields: each key is used only when present,
	/// scalars are overwritten, and collections are either rebuilt from scratch or merged into
	/// existing objects, as noted per block.
	/// </summary>
	public override void UpdateUserData(JSONNode jsonNode)
	{
		base.UpdateUserData(jsonNode);

		if (jsonNode["c"] != null) { coin = jsonNode["c"].AsInt; }
		if (jsonNode["rc"] != null) { realCoin = jsonNode["rc"].AsInt; }
		if (jsonNode["fp"] != null) { friendPoint = jsonNode["fp"].AsInt; }
		if (jsonNode["e"] != null) { exp = jsonNode["e"].AsInt; }
		if (jsonNode["etnl"] != null) { requireExp = jsonNode["etnl"].AsInt; }
		if (jsonNode["la"] != null) { language = (string)jsonNode["la"]; }
		if (jsonNode["ti"] != null) { transferId = (string)jsonNode["ti"]; }
		if (jsonNode["c1"] != null) { coupon1 = jsonNode["c1"].AsInt; }
		if (jsonNode["c2"] != null) { coupon2 = jsonNode["c2"].AsInt; }
		if (jsonNode["c3"] != null) { coupon3 = jsonNode["c3"].AsInt; }
		if (jsonNode["tl"] != null) { maxTableCount = jsonNode["tl"].AsInt; }
		if (jsonNode["grc"] != null) { genRewardCode = (string)jsonNode["grc"]; }
		if (jsonNode["grct"] != null) { genRealCoinTime = jsonNode["grct"].AsInt; }
		if (jsonNode["grca"] != null) { genRealCoinAmount = jsonNode["grca"].AsInt; }
		if (jsonNode["gst"] != null) { genStaffTime = jsonNode["gst"].AsInt; }
		if (jsonNode["gsi"] != null) { genStaffId = jsonNode["gsi"].AsInt; }
		if (jsonNode["ndld"] != null) { dailyLuckyDrawNum = jsonNode["ndld"].AsInt; }
		if (jsonNode["tfmc"] != null) { todayFriendMissionCount = jsonNode["tfmc"].AsInt; }
		if (jsonNode["fml"] != null) { friendMissionLimit = jsonNode["fml"].AsInt; }
		if (jsonNode["gnin"] != null) { genNextItemNum = jsonNode["gnin"].AsInt; }
		if (jsonNode["gnii"] != null) { genNextItemId = jsonNode["gnii"].AsInt; }
		if (jsonNode["fpc"] != null) { facilityProduceCount = jsonNode["fpc"].AsInt; }
		if (jsonNode["rs"] != null) { myRankingScore = jsonNode["rs"].AsInt; }
		// Ranking lists and inventory objects are replaced with new instances, not merged.
		if (jsonNode["grk"] != null) { this.globalRankingList = new GlobalRankingListData(jsonNode["grk"]); }
		if (jsonNode["frk"] != null) { this.friendRankingList = new FriendRankingListData(jsonNode["frk"]); }
		if (jsonNode["ts"] != null) { tutorialStep = jsonNode["ts"].AsInt; }

        if (jsonNode["i_i"] != null) { this.inventoryInfo = new InventoryInfoData(jsonNode["i_i"]); }
        if (jsonNode["f_i"] != null) { this.fridgeInfo = new InventoryInfoData(jsonNode["f_i"]); }

        // Items are merged, not replaced: see UpdateItemInstance, so items absent from the payload
        // keep their amounts.
        if (jsonNode["iia"] != null) { this.UpdateItemInstance(jsonNode["iia"]); }
		if (jsonNode["ma"] != null)
		{
			this.listMission.Clear();
            foreach (JSONNode node in jsonNode["ma"].AsArray)
			{
				MissionData missionData = new MissionData(node);
				this.listMission.Add(missionData);
			}
		}

		// Update-or-insert is needed here because the constructor may have left the dictionary
		// empty when "rur" lacked "coin", and Add would throw on a key that is already there.
		if (jsonNode["rur"] != null && jsonNode["rur"]["coin"] != null)
		{
			if (this.roomUnlockRequire.ContainsKey("level"))
			{
				this.roomUnlockRequire["level"] = jsonNode["rur"]["level"].AsInt;
			}
			else
			{
				this.roomUnlockRequire.Add("level", jsonNode["rur"]["level"].AsInt);
			}

			if (this.roomUnlockRequire.ContainsKey("coin"))
			{
				this.roomUnlockRequire["coin"] = jsonNode["rur"]["coin"].AsInt;
			}
			else
			{
				this.roomUnlockRequire.Add("coin", jsonNode["rur"]["coin"].AsInt);
			}
		}

		// Suppliers are only updated in place; a payload cannot add new suppliers.
		if (jsonNode["ssa"] != null) { UpdateSupplierInstance(jsonNode["ssa"]); }

		// Staff is merged before "saa" is rebuilt, so a staff member first sent in this payload
		// can already be placed in a slot by the same payload.
		if (jsonNode["sia"] != null) { UpdateStaffInstance(jsonNode["sia"]); }

		if (jsonNode["saa"] != null)
		{
			// Slots are cleared first, so any slot not listed in "saa" ends up empty; entries
			// naming unknown staff ids are skipped as in the constructor.
			this.dictActiveStaff.Clear();
			foreach (JSONNode node in jsonNode["saa"].AsArray)
			{
				if ((node["slot_id"] != null) && (node["staff_instance_id"] != null))
				{
					int staffInstanceId = node["staff_instance_id"].AsInt;
					if (_dictStaffInstance.ContainsKey(staffInstanceId))
					{
						this.dictActiveStaff.Add(node["slot_id"].AsInt, _dictStaffInstance[staffInstanceId]);
					}
				}
			}
		}

		if (jsonNode["fa"] != null)
		{
			// List and index are cleared together so GetFriendData matches the new list.
			this.listFriend.Clear();
			this._dictFriend.Clear();
			foreach (JSONNode node in jsonNode["fa"].AsArray)
			{
				FriendData friendData = new FriendData(node);
				this.listFriend.Add(friendData);
				this._dictFriend.Add(friendData.id, friendData);
			}
		}

		if (jsonNode["gma"] != null)
		{
			this.listGlobal.Clear();
			foreach (JSONNode node in jsonNode["gma"].AsArray)
			{
                FriendData friendData = new FriendData(node);
                this.listGlobal.Add(friendData);
			}
		}

		if (jsonNode["ga"] != null)
		{
			this.listGift.Clear();
			foreach (JSONNode node in jsonNode["ga"].AsArray)
			{
				GiftData giftData = new GiftData(node);
				this.listGift.Add(giftData);
			}
		}

		if (jsonNode["uca"] != null)
		{
            this.listUnlockCloth.Clear();
            foreach (JSONNode node in jsonNode["uca"].AsArray)
            {
                int clothId = node.AsInt;
                this.listUnlockCloth.Add(clothId);
            }
		}

		if (jsonNode["cm"] != null)
		{
			this.carMissionData = new CarMissionData(jsonNode["cm"]);
		}

		if (jsonNode["nm"] != null)
		{
			this.npcMissionData = new NPCMissionData(jsonNode["nm"]);
		}

		if (jsonNode["fm"] != null)
		{
			this.listFriendMission.Clear();
			foreach (JSONNode node in jsonNode["fm"].AsArray)
			{
				FriendMissionData friendMissionData = new FriendMissionData(node);
				this.listFriendMission.Add(friendMissionData);
			}
		}

		if (jsonNode["da"] != null)
		{
			this.listDailyMission.Clear();
			foreach (JSONNode node in jsonNode["da"].AsArray)
			{
				DailyMissionData dailyMissionData = new DailyMissionData(node);
				this.listDailyMission.Add(dailyMissionData);
			}
		}

		if (jsonNode["aa"] != null)
		{
			this.listAchievement.Clear();
			foreach (JSONNode node in jsonNode["aa"].AsArray)
			{
				AchievementData achievementData = new AchievementData(node);
				this.listAchievement.Add(achievementData);
			}
		}

		if (jsonNode["dldia"] != null)
		{
			this.listDailyLuckyDraw.Clear();
			foreach (JSONNode node in jsonNode["dldia"].AsArray)
			{
				DailyLuckyDrawData dldData = new DailyLuckyDrawData(node);
				this.listDailyLuckyDraw.Add(dldData);
			}
		}

		if (jsonNode["dle"] != null)
		{ 
			this.listDailyLogin.Clear();

			foreach (JSONNode dlData in jsonNode["dle"].AsArray)
			{
				this.listDailyLogin.Add(new DailyLoginData(dlData));
			}
		}
	}

	/// <summary>
	/// Merges another parsed instance into this one. Scalars are copied; items and staff are merged
	/// into this instance's existing objects; suppliers are updated in place; most other
	/// collections and nested objects are taken by reference, so both instances share them
	/// afterwards.
	/// </summary>
	public void UpdateUserData(UserData data)
	{
		base.UpdateUserData((UserBaseData)data);

		this.name = data.name;
		this.coin       = data.coin;
		this.realCoin   = data.realCoin;
		this.friendPoint   = data.friendPoint;
		this.exp        = data.exp;
		this.requireExp = data.requireExp;
		this.language = data.language;
		this.transferId = data.transferId;
		this.coupon1 = data.coupon1;
		this.coupon2 = data.coupon2;
		this.coupon3 = data.coupon3;
		this.genRewardCode = data.genRewardCode;
		this.genRealCoinTime = data.genRealCoinTime;
		this.genRealCoinAmount = data.genRealCoinAmount;
		this.genStaffTime = data.genStaffTime;
		this.genStaffId = data.genStaffId;
		this.dailyLuckyDrawNum = data.dailyLuckyDrawNum;
		this.maxTableCount = data.maxTableCount;
		this.todayFriendMissionCount = data.todayFriendMissionCount;
		this.friendMissionLimit = data.friendMissionLimit;
		this.genNextItemNum = data.genNextItemNum;
		this.genNextItemId = data.genNextItemId;
		this.facilityProduceCount = data.facilityProduceCount;
		this.inventoryInfo = data.inventoryInfo;
		this.fridgeInfo = data.fridgeInfo;
		this.myRankingScore = data.myRankingScore;
		this.globalRankingList = data.globalRankingList;
		this.friendRankingList = data.friendRankingList;
		this.tutorialStep = data.tutorialStep;

		// Items are matched by id and only amount is copied; unmatched items from data are
		// appended as the same objects data holds. Items missing from data are kept.
		foreach (ItemInstanceData instanceData in data.listItemInstance)
		{
			ItemInstanceData existData = listItemInstance.Find(delegate(ItemInstanceData i) {
				return (instanceData.id == i.id);
			});

			if (existData != null)
			{
				existData.amount = instanceData.amount;
			}
			else
			{
				listItemInstance.Add(instanceData);
			}
		}

		// The Count check only skips Clear on an empty list; either way the list ends up holding
		// exactly data's mission objects.
		if (listMission.Count > 0)
		{
			listMission.Clear ();
		}

		foreach (MissionData mission in data.listMission)
		{
			listMission.Add(mission);
		}

		this.roomUnlockRequire = data.roomUnlockRequire;


		// Each supplier in data is expected to exist here with the same index, because the Find
		// result is used without a null check.
		foreach (SupplierInstanceData instanceData in data.listSupplierInstance)
		{
			SupplierInstanceData existData = listSupplierInstance.Find(delegate(SupplierInstanceData s) {
				return (instanceData.index == s.index);
			});

			existData.SetSupplierInstanceProduction(instanceData.dictProductionData);
			existData.slot = instanceData.slot;
		}
		// Listeners are notified once, after every supplier has been updated.
		SimpleBroadcastEvent.SupplierInstanceUpdate();

		// Existing staff objects are edited in place so references held in dictActiveStaff stay
		// valid. Only cloth, exp, and skill and drop entries are copied, and dictionary keys
		// present only on the existing object are kept. New ids are added to both list and index.
		foreach (StaffInstanceData instanceData in data.listStaffInstance)
		{
			if (_dictStaffInstance.ContainsKey(instanceData.id))
			{
				StaffInstanceData existStaffData = _dictStaffInstance[instanceData.id];
				existStaffData.equippedClothId = instanceData.equippedClothId;
				existStaffData.exp = instanceData.exp;

				foreach (KeyValuePair<int, bool> kvp in instanceData.unlockSkillDic)
				{
					existStaffData.unlockSkillDic[kvp.Key] = kvp.Value;
				}

				foreach (KeyValuePair<int, int> kvp in instanceData.dropItemDic)
				{
					existStaffData.dropItemDic[kvp.Key] = kvp.Value;
				}
			}
			else
			{
				listStaffInstance.Add(instanceData);
				_dictStaffInstance.Add(instanceData.id, instanceData);
			}

		}

		// Slots are rebuilt from data but resolved through this instance's index, so for staff
		// that already existed they point at this instance's objects rather than data's copies.
		this.dictActiveStaff.Clear();
		foreach (KeyValuePair<int, StaffInstanceData> kvp in data.dictActiveStaff)
		{
			if (_dictStaffInstance.ContainsKey(kvp.Value.id))
			{
				this.dictActiveStaff.Add(kvp.Key, _dictStaffInstance[kvp.Value.id]);
			}
		}

		// From here collections are adopted by reference; the friend list and its index are taken
		// as a pair so GetFriendData keeps matching listFriend.
		this.listFriend = data.listFriend;
		this._dictFriend = data._dictFriend;
		this.listGlobal = data.listGlobal;
		this.listGift = data.listGift;
		this.listFriendMission = data.listFriendMission;
		this.listDailyMission = data.listDailyMission;
		this.listAchievement = data.listAchievement;
		this.listDailyLuckyDraw = data.listDailyLuckyDraw;
		this.listUnlockCloth = data.listUnlockCloth;

		this.listDailyLogin = data.listDailyLogin;

		this.carMissionData = data.carMissionData;
		this.npcMissionData = data.npcMissionData;
	}

	/// <summary>
	/// Returns null for an id not loaded from "fa" or UpdateFriendData.
	/// </summary>
	public FriendData GetFriendData(int friendID)
	{
		if (!_dictFriend.ContainsKey(friendID))
		{
			return null;
		}

		return _dictFriend[friendID];
	}

	/// <summary>
	/// Expects the array node itself and replaces the mission list with its contents; an empty
	/// array leaves the list empty.
	/// </summary>
	public void UpdateMission(JSONNode jsonNode)
	{
		if (listMission.Count > 0)
		{
			listMission.Clear ();
		}

        foreach (JSONNode node in jsonNode.AsArray)
		{
			MissionData missionData = new MissionData(node);
			listMission.Add(missionData);
		}
	}

	/// <summary>
	/// Matches each entry's "id" against held items and overwrites the amount with "a" instead of
	/// adding to it; unseen ids are parsed and appended. Example: held id 5 with amount 3 and entry
	/// {id:5, a:7} gives amount 7.
	/// </summary>
	public void UpdateItemInstance(JSONNode jsonNode)
	{
        foreach (JSONNode data in jsonNode.AsArray)
        {
            ItemInstanceData existData = listItemInstance.Find(delegate(ItemInstanceData i) {
                return (data["id"].AsInt == i.id);
            });

            if (existData != null)
            {
                existData.amount = data["a"].AsInt;
            }
            else
            {
                listItemInstance.Add(new ItemInstanceData(data));
            }
        }
	}

	/// <summary>
	/// Each entry is parsed first; for a known id only selected fields are copied into the existing
	/// object and the parsed one is dropped, so references to that staff member stay valid. Unknown
	/// ids go into both list and index.
	/// </summary>
	public void UpdateStaffInstance(JSONNode jsonNode)
	{
        foreach (JSONNode node in jsonNode.AsArray)
		{
			StaffInstanceData instanceData = new StaffInstanceData(node);
			if (_dictStaffInstance.ContainsKey(instanceData.id))
			{
				StaffInstanceData existStaffData = _dictStaffInstance[instanceData.id];
				existStaffData.equippedClothId = instanceData.equippedClothId;
				existStaffData.exp = instanceData.exp;

				foreach (KeyValuePair<int, bool> kvp in instanceData.unlockSkillDic)
				{
					existStaffData.unlockSkillDic[kvp.Key] = kvp.Value;
				}

				foreach (KeyValuePair<int, int> kvp in instanceData.dropItemDic)
				{
					existStaffData.dropItemDic[kvp.Key] = kvp.Value;
				}
			}
			else
			{
				listStaffInstance.Add(instanceData);
				_dictStaffInstance.Add(instanceData.id, instanceData);
			}
		}
	}

	/// <summary>
	/// Looks the stored object up by id and removes that object, so a different object with the
	/// same id still removes the right entry. Active slots are not changed here.
	/// </summary>
	public void RemoveStaffInstance (StaffInstanceData staffInstanceData)
	{
		if (_dictStaffInstance.ContainsKey(staffInstanceData.id))
		{
			listStaffInstance.Remove(_dictStaffInstance[staffInstanceData.id]);
			_dictStaffInstance.Remove(staffInstanceData.id);
		}
	}

	/// <summary>
	/// Matches each entry's "i" against supplier index, then sets production from "pd" and slot
	/// from "nos". Each index must already exist, since the Find result is used without a check;
	/// listeners are notified once at the end.
	/// </summary>
	public void UpdateSupplierInstance(JSONNode jsonNode)
	{
        foreach (JSONNode data in jsonNode.AsArray)
		{
			SupplierInstanceData existData = listSupplierInstance.Find(delegate(SupplierInstanceData s) {
                return (data["i"].AsInt == s.index);
			});
			existData.SetSupplierInstanceProduction(data["pd"]);
			existData.slot = data["nos"].AsInt;
		}
		SimpleBroadcastEvent.SupplierInstanceUpdate();
	}

	public void UpdateFriendData(JSONNode jsonNode)
	{
		// listFriend and _dictFriend are rebuilt together so that GetFriendData matches the list.
		listFriend.Clear();
		_dictFriend.Clear();
        foreach (JSONNode node in jsonNode.AsArray)
		{
			FriendData data = new FriendData(node);
			listFriend.Add(data);
			// Indexer assignment lets a repeated id overwrite instead of throwing: two entries
			// with id 9 leave both in listFriend but only the second in _dictFriend.
			_dictFriend[data.id] = data;
		}
	}

	/// <summary>
	/// Replaces the daily mission list wholesale with the array contents.
	/// </summary>
	public void UpdateDailyMission(JSONNode jsonNode)
	{
		listDailyMission.Clear();
        foreach (JSONNode node in jsonNode.AsArray)
		{
			DailyMissionData data = new DailyMissionData(node);
			listDailyMission.Add(data);
		}
	}

	/// <summary>
	/// Replaces the achievement list wholesale with the array contents.
	/// </summary>
	public void UpdateAchievement(JSONNode jsonNode)
	{
		listAchievement.Clear();
        foreach (JSONNode node in jsonNode.AsArray)
		{
			AchievementData data = new AchievementData(node);
			listAchievement.Add(data);
		}
	}

	/// <summary>
	/// Returns the first supplier whose index matches, or null.
	/// </summary>
	public SupplierInstanceData GetSupplierInstanceDataByIndex(int index)
	{
		return listSupplierInstance.Find (delegate(SupplierInstanceData s) {
				return (index == s.index);
		});
	}

	/// <summary>
	/// Returns the first held item with this id, or null when the player has none.
	/// </summary>
	public ItemInstanceData GetItemInstanceDataByItemId(int itemId)
	{
		return listItemInstance.Find (delegate(ItemInstanceData i) {
				return (itemId == i.id);
		});
	}

	/// <summary>
	/// Returns null for an instance id not in the facility index.
	/// </summary>
	public FacilityInstanceData GetFacilityInstanceData (int instanceId) {
		if (_dictFacilityInstance.ContainsKey(instanceId))
		{
			return _dictFacilityInstance[instanceId];
		}

		return null;
	}

	/// <summary>
	/// Subtracts every requirement from the held amount with no lower bound; each required item is
	/// expected to be held, since the lookup result is used without a null check. Example:
	/// requirement {3: 2} with 5 held leaves 3.
	/// </summary>
	public void ReduceItemByRecipe(RecipeData recipeData)
	{
		foreach(KeyValuePair<int, int> kvp in recipeData.dictRequirement)
		{
			ItemInstanceData instanceData = GetItemInstanceDataByItemId(kvp.Key);
			instanceData.amount -= kvp.Value;
		}
	}

	/// <summary>
	/// Stores the new facility only if its id is unseen, but always returns the freshly parsed
	/// object, so for a repeated id the returned object is not the stored one.
	/// </summary>
	public FacilityInstanceData AddFacilityInstance (JSONNode jsonNode) {
		FacilityInstanceData data = new FacilityInstanceData(jsonNode);

		if (!_dictFacilityInstance.ContainsKey(data.id))
		{
			listFacilityInstance.Add(data);
			_dictFacilityInstance.Add(data.id, data);
		}
		
		return data;
	}

	/// <summary>
	/// Always appends the decoration and increments its per-decorationId count, starting from 0:
	/// the first of decoration 12 sets its count to 1.
	/// </summary>
	public DecorationInstanceData AddDecorationInstance (JSONNode jsonNode) {
		DecorationInstanceData data = new DecorationInstanceData(jsonNode);
		this.listDecorationInstance.Add(data);
		
		if (!this.dictDecorationCount.ContainsKey(data.decorationId))
		{
			this.dictDecorationCount.Add(data.decorationId, 0);
		}

		this.dictDecorationCount[data.decorationId] ++;

		return data;
	}

	/// <summary>
	/// Linear search by definition id; returns the first placed instance of that facility, or null.
	/// </summary>
	public FacilityInstanceData CheckFacilityIsExist(FacilityData facility) {
		foreach (FacilityInstanceData fData in listFacilityInstance)
		{
			if (fData.facilityId == facility.id)
			{
				return fData;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Adds to an existing amount or creates the entry with amount as its starting value. Example:
	/// AddItemAmount(4) with none held creates item 4 with amount 1.
	/// </summary>
	public void AddItemAmount (int itemID, int amount = 1)
	{
		ItemInstanceData item = GetItemInstanceDataByItemId(itemID);
		if (item == null)
		{
			item = new ItemInstanceData ();
			item.id = itemID;
			item.amount = amount;
			listItemInstance.Add (item);
		}
		else
		{
			item.amount += amount;
		}
	}
	
	/// <summary>
	/// Selects held items with at least amount units, star at or above rarity, and type meat,
	/// non-meat or drink; material and other types are never returned.
	/// </summary>
	public List<ItemInstanceData> GetItemInstanceListBySubMissionRequirement(int rarity, int amount)
	{
		List<ItemInstanceData> iInstanceDataList = new List<ItemInstanceData>();

		foreach (ItemInstanceData iInstanceData in listItemInstance)
		{
			if ((iInstanceData.amount >= amount) && (iInstanceData.item.star >= rarity))
			{
				ItemData.ItemType type = iInstanceData.item.type;
				
				if ((type == ItemData.ItemType.kMeat) || (type == ItemData.ItemType.kNonMeat) || (type == ItemData.ItemType.kDrink))
				{
					iInstanceDataList.Add(iInstanceData);
				}
			}
		}

		return iInstanceDataList;
	}

	/// <summary>
	/// A friend mission is identified by its from and to user pair: a match gets item, amount and
	/// status copied in place, otherwise the given object is appended.
	/// </summary>
	public void UpdateFriendMissionData(FriendMissionData fmData)
	{
		FriendMissionData existData = listFriendMission.Find(delegate(FriendMissionData fm) {
			return (fm.fromUserId == fmData.fromUserId) && (fm.toUserId == fmData.toUserId);
		});

		if (existData == null)
		{
			listFriendMission.Add(fmData);
		}
		else
		{
			existData.itemId = fmData.itemId;
			existData.amount = fmData.amount;
			existData.status = fmData.status;
		}
	}

	/// <summary>
	/// True only while a mission to this friend is still in the request status; missions in other
	/// statuses do not count.
	/// </summary>
	public bool CheckFriendMissionExist(FriendData friendData)
	{
		FriendMissionData data = listFriendMission.Find(delegate(FriendMissionData fm) {
			return (fm.toUserId == friendData.id) && (fm.status == FriendMissionData.FriendMissionStatus.kRequest);
		});

		return (data != null);
	}

	/// <summary>
	/// Sums three sources: friend entries in any status other than friend, request-from or accept;
	/// every gift; and missions sent by this user that were rejected. Example: 2 such friends, 3
	/// gifts and 1 rejected mission give 6.
	/// </summary>
	public int GetMailCount()
	{
		int count = 0;

		count += listFriend.FindAll(delegate(FriendData f) {
			return (f.status != FriendData.FriendStatus.kFriend) && (f.status != FriendData.FriendStatus.kRequestFrom) && (f.status != FriendData.FriendStatus.kAccept);
		}).Count;

		count += listGift.Count;

		count += listFriendMission.FindAll(delegate(FriendMissionData fm) {
			return (fm.fromUserId == id) && (fm.status == FriendMissionData.FriendMissionStatus.kReject);
		}).Count;

		return count;
	}

	/// <summary>
	/// Counts unclaimed achievements whose progress equals amount exactly; progress above amount is
	/// not counted.
	/// </summary>
	public int GetCanClaimAchievementCount()
	{
		int count = 0;

		foreach(AchievementData aData in listAchievement)
		{
			if (!aData.isCompleted && (aData.progress == aData.amount))
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Counts unclaimed daily missions whose progress equals amount exactly.
	/// </summary>
	public int GetCanClaimDailyMissionCount()
	{
		int count = 0;

		foreach(DailyMissionData dmData in listDailyMission)
		{
			if (!dmData.isClaimed && (dmData.progress == dmData.amount))
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Sums held amounts rather than entries: two fridge items with 4 and 6 units give 10.
	/// </summary>
	public int GetItemInstanceTotalCount(ItemData.StorageType sType)
	{
		int count = 0;

		foreach(ItemInstanceData instanceData in listItemInstance)
		{
			if (instanceData.item.storageType == sType)
			{
				count += instanceData.amount;
			}
		}

		return count;
	}

	/// <summary>
	/// Fridge size for the fridge type and inventory size for every other type; both objects must
	/// have been loaded from "f_i" and "i_i".
	/// </summary>
	public int GetMaxSizeForStorageType(ItemData.StorageType sType)
	{
		if (sType == ItemData.StorageType.kFridge)
		{
			return fridgeInfo.size;
		}

		return inventoryInfo.size;
	}

	/// <summary>
	/// Overwrites an existing entry; index must already be within listFloorData.
	/// </summary>
	public void UpdateFloor(int index, int id)
	{
		listFloorData[index] = id;
	}

	/// <summary>
	/// Strict comparison: with a limit of 3, a count of 2 allows one more order and a count of 3
	/// does not.
	/// </summary>
	public bool CanOrderFriendMission()
	{
		return (todayFriendMissionCount < friendMissionLimit);
	}

	/// <summary>
	/// Slots are numbered 1 and 2. Two or more active entries give -1; slot 1 taken gives 2;
	/// otherwise 1, which includes the case where only slot 2 is taken.
	/// </summary>
	public int GetAvaiableStaffSlotId()
	{
		if (dictActiveStaff.Count >= 2)
		{
			return -1;
		}

		if (dictActiveStaff.ContainsKey(1))
		{
			return 2;
		}

		return 1;
	}

	/// <summary>
	/// Compares staff ids, not object references; returns the slot number, or -1 when the staff
	/// member is not active.
	/// </summary>
	public int GetStaffSlotId (StaffInstanceData staffInstance)
	{
		foreach (KeyValuePair<int, StaffInstanceData> kvp in dictActiveStaff)
		{
			if (kvp.Value.id == staffInstance.id)
			{
				return kvp.Key;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns null for an unknown staff id.
	/// </summary>
	public StaffInstanceData GetStaffInstanceById (int id)
	{
		if (_dictStaffInstance.ContainsKey(id))
		{
			return _dictStaffInstance[id];
		}

		return null;
	}

	/// <summary>
	/// Gathers unlocked skills of active staff, mapping each unlocked key through the staff
	/// definition's skillDic to a skill id. Skills sharing an iconId are reduced to the one with
	/// the larger value2, and on a tie the first seen stays. Example: two skills with the same
	/// iconId and value2 10 and 20 keep the 20 one.
	/// </summary>
	public Dictionary<int, StaffSkillData> GetStaffActiveSkill ()
	{
		Dictionary<int, StaffSkillData> dictStaffSkill = new Dictionary<int, StaffSkillData>();

		foreach (StaffInstanceData staffInstance in dictActiveStaff.Values)
		{
			foreach (KeyValuePair<int, bool> kvp in staffInstance.unlockSkillDic)
			{
				if (kvp.Value == true)
				{
					StaffSkillData staffSkillData = Singleton<GameDataManager>.Instance.GetStaffSkillDataById (staffInstance.staff.skillDic[kvp.Key]);
					if (dictStaffSkill.ContainsKey(staffSkillData.iconId))
					{
						StaffSkillData sSkillData = dictStaffSkill[staffSkillData.iconId];

						if (staffSkillData.value2 > sSkillData.value2)
						{
							dictStaffSkill[staffSkillData.iconId] = staffSkillData;
						}
					}
					else
					{
						dictStaffSkill.Add(staffSkillData.iconId, staffSkillData);
					}
				}
			}
		}

		return dictStaffSkill;
	}

	/// <summary>
	/// The first facility skill whose value1 equals the recipe's facility cuts the duration by
	/// value2 percent, rounded to a whole number. Example: duration 60 and value2 15 give 60 - 9 =
	/// 51. With no matching skill the base duration is returned.
	/// </summary>
	public int GetAfterSkillRecipeDuration (RecipeData recipeData)
	{
		Dictionary<int, StaffSkillData> dictStaffSkill = GetStaffActiveSkill();

		foreach (StaffSkillData staffSkillData in dictStaffSkill.Values)
		{
			if ((staffSkillData.type == StaffSkillData.StaffSkillType.kFacility) && 
			    (staffSkillData.value1 == recipeData.facilityId))
			{
				int duration = recipeData.duration - Mathf.RoundToInt(recipeData.duration * (staffSkillData.value2 / 100.0f));
				return duration;
			}
		}

		return recipeData.duration;
	}

	/// <summary>
	/// value1 selects the produced material type: 1 meat, 2 non-meat, 3 other. The percent cut
	/// works as for recipes, e.g. duration 200 and value2 10 give 180.
	/// </summary>
	public int GetAfterSkillSupplierDuration (SupplierData supplierData)
	{
		Dictionary<int, StaffSkillData> dictStaffSkill = GetStaffActiveSkill();

		foreach (StaffSkillData staffSkillData in dictStaffSkill.Values)
		{
			if (staffSkillData.type == StaffSkillData.StaffSkillType.kSupplier)
			{
				if (((staffSkillData.value1 == 1) && (supplierData.produceItem.type == ItemData.ItemType.kMaterialMeat)) || 
					((staffSkillData.value1 == 2) && (supplierData.produceItem.type == ItemData.ItemType.kMaterialNonMeat)) ||
					((staffSkillData.value1 == 3) && (supplierData.produceItem.type == ItemData.ItemType.kMaterialOther)))
				{
					int duration = supplierData.duration - Mathf.RoundToInt(supplierData.duration * (staffSkillData.value2 / 100.0f));
					return duration;
				}
			}
		}

		return supplierData.duration;
	}

	/// <summary>
	/// Returns 0 for a decoration never added.
	/// </summary>
	public int GetDecorationCount(int id)
	{
		if (dictDecorationCount.ContainsKey(id))
		{
			return dictDecorationCount[id];
		}

		return 0;
	}

	/// <summary>
	/// True once server time reaches the mission's start; the start time is read through the
	/// GameDataManager's userData, not through this instance's field checked above.
	/// </summary>
	public bool CanGenNpcMission()
	{
		if (npcMissionData != null)
		{
			if (Singleton<GameDataManager>.Instance.serverTime >= Singleton<GameDataManager>.Instance.userData.npcMissionData.startAt)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Schedules reminders with delays counted from currentTime, each call with its own trailing
	/// number from 1 to 7. currentTime rounds server time up, so with serverTime 400.3 and
	/// genRealCoinTime 1000 the first gem delay is 599 and the second 11399.
	/// </summary>
	public void ScheduledLocalNotifications()
	{
		int currentTime = (int)Math.Ceiling(Singleton<GameDataManager>.Instance.serverTime);
		// When the gem time is still ahead, reminders 1 and 2 go at that moment and 10800 later;
		// otherwise only reminder 2 is scheduled, at 10800.
		if (genRealCoinTime > Singleton<GameDataManager>.Instance.serverTime)
		{
			Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblGemNotiTitle"), 
			                                                      SolneNo.Localization.Localization.Get("lblGemNotiContent"), (genRealCoinTime - currentTime), 1);
			Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblGemNotiTitle"), 
			                                                      SolneNo.Localization.Localization.Get("lblGemNotiContent"), (genRealCoinTime - currentTime) + 10800, 2);
		}
		else
		{
			Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblGemNotiTitle"), 
			                                                      SolneNo.Localization.Localization.Get("lblGemNotiContent"), 10800, 2);
		}

		// The NPC reminders follow the same pattern with numbers 3 and 4, and none are scheduled
		// when no NPC mission was loaded.
		if (npcMissionData != null)
		{
			if (npcMissionData.startAt > Singleton<GameDataManager>.Instance.serverTime)
			{
				Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblNpcNotiTitle"), 
				                                                      SolneNo.Localization.Localization.Get("lblNpcNotiContent"), (npcMissionData.startAt - currentTime), 3);
				Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblNpcNotiTitle"), 
				                                                      SolneNo.Localization.Localization.Get("lblNpcNotiContent"), (npcMissionData.startAt - currentTime) + 10800, 4);
			}
			else
			{
				Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblNpcNotiTitle"), 
				                                                      SolneNo.Localization.Localization.Get("lblNpcNotiContent"), 10800, 4);
			}
		}

		// Reminders 5 to 7 are scheduled on every call at the fixed delays 43200, 129600 and
		// 216000, whatever the state.
		Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblComeToPlayNotiTitle"), 
		                                                      SolneNo.Localization.Localization.Get("lblComeToPlayNotiContent"), 43200, 5);
		Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblComeToPlayNotiTitle"), 
		                                                      SolneNo.Localization.Localization.Get("lblComeToPlayNotiContent"), 129600, 6);
		Dorretra.Util.Notification.ScheduledLocalNotifications(SolneNo.Localization.Localization.Get("lblComeToPlayNotiTitle"), 
		                                                      SolneNo.Localization.Localization.Get("lblComeToPlayNotiContent"), 216000, 7);
	}
}
