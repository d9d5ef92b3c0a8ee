/*
 * Holds an NPC's head and cloth ids, read from JSON or left at 0 by the empty constructor.
 */
using SimpleJSON;

public class NPCData
{
	public int headId;
	public int clothId;

	public NPCData ()
	{
		
	}

	public NPCData (JSONNode jsonNode)
	{
		this.headId = jsonNode ["head_id"].AsInt;
		this.clothId = jsonNode ["cloth_id"].AsInt;
	}
}
