/*
 * Reads an inventory tier from JSON: its size, level, coin value and the items it requires.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class InventoryInfoData : BaseData
{
	public int size;
	public int lv;
	public int coin;
	public Dictionary<int, int> requireItems = new Dictionary<int, int> ();

	public InventoryInfoData ()
	{
		
	}

	public InventoryInfoData (JSONNode jsonNode) : base (jsonNode)
	{
		this.size = jsonNode ["size"].AsInt;
		this.lv = jsonNode ["lv"].AsInt;
		this.coin = jsonNode ["coin"].AsInt;

        // The keys of require_item_ids are item ids and the values are amounts, both read with
        // int.Parse, which throws on non-numeric text. A null object leaves the map empty.
        JSONClass jsonClass = jsonNode ["require_item_ids"].AsObject;

        if (jsonClass != null)
        {
            foreach (string itemId in jsonClass.GetKeys())
            {
                this.requireItems.Add(int.Parse(itemId), int.Parse(jsonClass[itemId]));
            }
        }
	}
}
