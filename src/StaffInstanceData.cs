/*
 * An owned staff member: which StaffData it refers to, its equipped cloth and exp, which of the
 * three skill slots are unlocked, and its pending drop-item timers. level and GetDropItemData
 * derive their results from these fields plus GameDataManager lookups.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 員工實例資料
/// </summary>
public class StaffInstanceData : BaseData
{
    public StaffInstanceData()
    {
    }

    public StaffInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
        staffId = jsonNode["si"].AsInt;
        equippedClothId = jsonNode["ci"].AsInt;
        exp = jsonNode["e"].AsInt;

        {
            // Any nonzero us value counts as unlocked.
            unlockSkillDic.Add(1, jsonNode["us1"].AsInt == 0 ? false : true);
            unlockSkillDic.Add(2, jsonNode["us2"].AsInt == 0 ? false : true);
            unlockSkillDic.Add(3, jsonNode["us3"].AsInt == 0 ? false : true);
        }

        // Drop item data
        {
            JSONClass jsonNodeClass = jsonNode["d"].AsObject;
            if (jsonNodeClass != null)
            {
                foreach (string key in jsonNodeClass.GetKeys())
                { 
                    // Each key of d is a skill slot and its ft value is a finish time. Both are
                    // parsed with int.Parse, so a non-numeric key or ft value throws.
                    dropItemDic.Add(int.Parse(key), int.Parse((string)jsonNodeClass[key]["ft"]));
                }
            }
        }
    }

    public StaffData staff
    {
        get
        {
            return GameDataManager.Instance.GetStaffDataById(staffId);
        }
    }

    /// <summary>
    /// Starts at 1 and adds one for each unlocked slot, so the result ranges from 1 to 4; for
    /// example, two unlocked skills give level 3.
    /// </summary>
    public int level
    {
        get
        {
            int level = 1;

            foreach (bool unlock in this.unlockSkillDic.Values)
            {
                if (unlock)
                {
                    ++level;
                }
            }

            return level;
        }
    }

    /// <summary>
    /// Returns the item for the first slot, in dictionary enumeration order, whose finish time has
    /// passed, reading value1 of that slot's skill as the item id, and returns null when none is
    /// due. The slot must exist in the staff's skillDic, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public ItemData GetDropItemData()
    {
        foreach (KeyValuePair<int, int> pair in this.dropItemDic)
        {
            int skillIndex = pair.Key;
            int finishTime = pair.Value;

            if (GameDataManager.Instance.serverTime >= finishTime)
            {
                StaffSkillData skillData = GameDataManager.Instance.GetStaffSkillDataById(this.staff.skillDic[skillIndex]);

                ItemData itemData = GameDataManager.Instance.GetItemDataById(skillData.value1);
                return itemData;
            }
        }
        return null;
    }

    public int staffId;
    public int equippedClothId;
    public int exp;
    public Dictionary<int, bool> unlockSkillDic = new Dictionary<int, bool>();
    public Dictionary<int, int> dropItemDic = new Dictionary<int, int>();
}
