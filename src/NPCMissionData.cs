/*
 * Reads an NPC mission: its start and end times as ints, unlock level, coin and experience
 * rewards, and the item id and amount it involves.
 */
using SimpleJSON;
using UnityEngine;

public class NPCMissionData : BaseData
{
	public int startAt;
	public int endAt;
	public int unlockLv;
	public int rewardCoin;
	public int rewardExp;
	public int itemId;
	public int amount;

	public NPCMissionData (JSONNode jsonNode) : base (jsonNode)
	{
		startAt = jsonNode ["sa"].AsInt;
		endAt = jsonNode ["ea"].AsInt;
		unlockLv = jsonNode ["ul"].AsInt;
		rewardCoin = jsonNode ["rc"].AsInt;
		rewardExp = jsonNode ["re"].AsInt;
		itemId = jsonNode ["ii"].AsInt;
		amount = jsonNode ["a"].AsInt;
	}
}
