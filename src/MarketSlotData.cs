/*
 * Reads a market slot's state from JSON and lets a later snapshot overwrite it in place.
 */
using UnityEngine;
using SimpleJSON;

public class MarketSlotData : BaseData
{
    public enum SlotStatus
    {
        kEmpty,
        kOnSale,
        kSoldOut
    }

	public int index;
	public SlotStatus status;
	public int itemId = -1;
	public int amount;
	public int price;

	public MarketSlotData ()
	{
		
	}

	public MarketSlotData (JSONNode jsonNode) : base (jsonNode)
	{
        this.index = jsonNode["i"].AsInt;
		this.status = GetSlotStatusFromString ((string)jsonNode ["s"]);
		// Empty slots skip the item fields, so itemId stays -1 and amount and price stay 0.
		if (this.status != SlotStatus.kEmpty)
        {
			this.itemId = jsonNode ["ii"].AsInt;
			this.amount = jsonNode ["a"].AsInt;
			this.price = jsonNode ["p"].AsInt;
		}
	}

	/// <summary>
	/// Unknown strings count as empty.
	/// </summary>
	public SlotStatus GetSlotStatusFromString(string s)
	{
		switch (s) {
		case "empty":
			return SlotStatus.kEmpty;
		case "on_sale":
			return SlotStatus.kOnSale;
		case "sold_out":
			return SlotStatus.kSoldOut;
		default:
			return SlotStatus.kEmpty;
		}
	}

	/// <summary>
	/// Copies every field except index, so the slot keeps its position.
	/// </summary>
	public void UpdateMarketSlot (MarketSlotData marketSlot)
	{
		this.status = marketSlot.status;
		this.itemId = marketSlot.itemId;
		this.amount = marketSlot.amount;
		this.price = marketSlot.price;
	}
}
