/*
 * Describes a catalog item read from JSON. From the item's type it derives the icon folder, the
 * file name and whether a facility or a supplier produces it. Server string codes are mapped to
 * enums with fallback values instead of errors.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class ItemData : IconData
{
	public enum ItemType
	{
        kNone,
		kResource,
		kMeat,
		kNonMeat,
		kDrink,
		kMaterialMeat,
		kMaterialNonMeat,
		kMaterialOther,
	}

    public enum ProduceByType
    {
        kUnknow,
        kFacility,
        kSupplier
    }

	public enum StorageType
	{
        kNone,
		kInventory,
		kFridge
	}

	public int price;
	public ItemType type;
	public string name;
	public StorageType storageType;
	public int star;

	public ItemData (JSONNode jsonNode) : base (jsonNode)
	{
		this.price = jsonNode ["p"].AsInt;
		this.name = (string)jsonNode ["n"];
		this.type = GetItemTypeFromString ((string)jsonNode ["t"]);
		this.storageType = GetStorageTypeFromString ((string)jsonNode ["st"]);
		this.star = jsonNode ["s"].AsInt;
	}

	public override string fileName
	{
		get
		{
			// Example: an item of type kMeat with id 20001 gives "Product_20001".
			return this.prefix + this.id.ToString();
		}
	}

	public override string prefix
	{
		get
		{
			return GetPrefix ();
		}
	}

	public override string iconPath
	{
		get
		{
			// Example: a kDrink item gives "Texture/Icon/Product/".
			return "Texture/Icon/" + GetTypePath ();
		}
	}

	/// <summary>
	/// Unknown strings become kResource; this method never returns kNone.
	/// </summary>
	public static ItemType GetItemTypeFromString (string _type)
	{
		switch (_type) {
		case "resource":
			return ItemType.kResource;
		case "meat":
			return ItemType.kMeat;
		case "nonmeat":
			return ItemType.kNonMeat;
		case "drink":
			return ItemType.kDrink;
		case "material-meat":
			return ItemType.kMaterialMeat;
		case "material-nonmeat":
			return ItemType.kMaterialNonMeat;
		case "material-other":
			return ItemType.kMaterialOther;
		default:
			return ItemType.kResource;
		}
	}

	/// <summary>
	/// Any value other than "fridge" becomes kInventory.
	/// </summary>
	public static StorageType GetStorageTypeFromString (string _type)
	{
		switch (_type) {
		case "fridge":
			return StorageType.kFridge;
		case "inventory":
			return StorageType.kInventory;
		default:
			return StorageType.kInventory;
		}
	}

	/// <summary>
	/// GetTypePath and GetPrefix group the types the same way. Keep the two in step when adding a
	/// type, or file names and folders will disagree.
	/// </summary>
	private string GetTypePath ()
	{
		switch (this.type) {
		case ItemType.kResource:
			return "Resource/";
		case ItemType.kMeat:
		case ItemType.kNonMeat:
		case ItemType.kDrink:
			return "Product/";
		case ItemType.kMaterialMeat:
		case ItemType.kMaterialNonMeat:
		case ItemType.kMaterialOther:
			return "Material/";
		default:
			return "Resource/";
		}
	}

	private string GetPrefix ()
	{
		switch (this.type) {
		case ItemType.kResource:
			return "Resource_";
		case ItemType.kMeat:
		case ItemType.kNonMeat:
		case ItemType.kDrink:
			return "Product_";
		case ItemType.kMaterialMeat:
		case ItemType.kMaterialNonMeat:
		case ItemType.kMaterialOther:
			return "Material_";
		default:
			return "Resource_";
		}
	}

	/// <summary>
	/// kResource and kNone both give kUnknow.
	/// </summary>
	public ProduceByType GetProduceByType()
	{
		switch (this.type)
		{
		case ItemType.kMeat:
		case ItemType.kNonMeat:
		case ItemType.kDrink:
			return ProduceByType.kFacility;
		case ItemType.kMaterialMeat:
		case ItemType.kMaterialNonMeat:
		case ItemType.kMaterialOther:
			return ProduceByType.kSupplier;
		default:
			return ProduceByType.kUnknow;
		}
    }
}
