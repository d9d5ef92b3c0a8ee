/*
 * Pairs an item id with an owned amount and looks up the catalog item each time it is read.
 */
using SimpleJSON;

public class ItemInstanceData : BaseData
{
	public int amount;

	public ItemInstanceData ()
	{
		
	}

	public ItemInstanceData (JSONNode jsonNode) : base (jsonNode)
	{
		this.amount = jsonNode ["a"].AsInt;
	}

	/// <summary>
	/// Returns null when the id is not in GameDataManager's item catalog.
	/// </summary>
	public ItemData item
	{
		get
		{
			return Singleton<GameDataManager>.Instance.GetItemDataById (this.id);
		}
	}
}
