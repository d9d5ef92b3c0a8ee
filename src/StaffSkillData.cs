/*
 * Defines a staff skill read from JSON: its icon, a type decoded from a string, and three generic
 * integer values whose meaning depends on the type. GetSkillDesc turns the type and values into a
 * display string, looking up facility or item names through GameDataManager where value1 is an id.
 */
using SimpleJSON;

/// <summary>
/// 技能資料
/// </summary>
public class StaffSkillData : IconData
{
    public enum StaffSkillType
    {
        kUnknown = 0,
        kSupplier = 1,
        kFacility = 2,
        kDropItem = 3,
        kDropItemLong = 4,
        kRandomCoin = 5,
        kRandomExp = 6
    }

    public StaffSkillData(JSONNode jsonNode) : base(jsonNode)
    {
        iconId = jsonNode["ii"].AsInt;
        type = GetTypeFromString((string)jsonNode["t"]);
        value1 = jsonNode["v1"].AsInt;
        value2 = jsonNode["v2"].AsInt;
        value3 = jsonNode["v3"].AsInt;
    }

    public int iconId;
    public StaffSkillType type;
    /// <summary>
    /// Holds an item id for the two drop types, and StaffInstanceData.GetDropItemData also reads it
    /// as an item id.
    /// </summary>
    public int value1;
    public int value2;
    public int value3;

    public override string fileName
    {
        get
        {
            // Uses iconId rather than the skill id, so iconId 12 gives skillicon_012.
            return this.prefix + this.iconId.ToString("000");
        }
    }
    public override string prefix
    {
        get
        {
            return "skillicon_";
        }
    }
    public override string iconPath
    {
        get
        {
            return "Texture/Icon/Skill/";
        }
    }

    /// <summary>
    /// The strings must match exactly, and anything else, or null, yields kUnknown.
    /// </summary>
    StaffSkillType GetTypeFromString(string str)
    {
        switch (str)
        {
            case "dec-suppiler":
                return StaffSkillType.kSupplier;

            case "dec-facility":
                return StaffSkillType.kFacility;

            case "drop-item":
                return StaffSkillType.kDropItem;

            case "drop-item-long":
                return StaffSkillType.kDropItemLong;

            case "random-coin":
                return StaffSkillType.kRandomCoin;

            case "random-exp":
                return StaffSkillType.kRandomExp;
        }

        return StaffSkillType.kUnknown;
    }

    public string GetSkillDesc()
    {
        string desc = string.Empty;

        // For supplier skills, value1 selects one of three fixed category labels (for 1, 2 or 3;
        // otherwise the label is empty), and value2 is the percentage inserted into the text. For
        // example, value1 2 with value2 10 puts the second label and 10 into the format.
        if (type == StaffSkillType.kSupplier)
        {
            string name = string.Empty;

            if (value1 == 1)
            {
                name = "肉類";
            }
            else if (value1 == 2)
            {
                name = "非肉類";
            }
            else if (value1 == 3)
            {
                name = "雜項";
            }

            desc = string.Format("{0}運送時間減少{1}%", name, value2);
        }
        else if (type == StaffSkillType.kFacility)
        {
            string name = string.Empty;

            FacilityData facilityData = GameDataManager.Instance.GetFacilityDataById(value1);
            if (facilityData != null)
            {
                name = facilityData.name;
            }

            desc = string.Format("{0}烹調時間減少{1}%", name, value2);
        }
        else if (type == StaffSkillType.kDropItem)
        {
            string name = string.Empty;

            ItemData itemData = GameDataManager.Instance.GetItemDataById(value1);
            if (itemData != null)
            {
                name = itemData.name;
            }

            desc = string.Format("一段時間後獲得{0}", name);
        }
        else if (type == StaffSkillType.kDropItemLong)
        {
            string name = string.Empty;

            ItemData itemData = GameDataManager.Instance.GetItemDataById(value1);
            if (itemData != null)
            {
                name = itemData.name;
            }

            desc = string.Format("長時間後獲得{0}", name);
        }
        else if (type == StaffSkillType.kRandomCoin)
        {
            desc = "4小時後獲得金幣";
        }
        else if (type == StaffSkillType.kRandomExp)
        {
            desc = "4小時後獲得經驗值";
        }


        return desc;
    }
}
