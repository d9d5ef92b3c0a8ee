/*
 * Reads one level's experience range and requirement, plus its rewards keyed by resource name.
 */
using System.Collections.Generic;
using SimpleJSON;

public class LevelUpData : BaseData
{	
	public int expFrom;
	public int expTo;
	public int expReq;
	public int level;
	public Dictionary<string, int> dicReward = new Dictionary<string, int> ();

	public LevelUpData ()
	{
		
	}

	public LevelUpData (JSONNode jsonNode) : base (jsonNode)
	{
		this.expFrom = jsonNode ["exp_from"].AsInt;
		this.expTo = jsonNode ["exp_to"].AsInt;
		this.expReq = jsonNode ["exp_req"].AsInt;
		this.level = jsonNode ["lv"].AsInt;
        // Reward values are read with int.Parse, which throws on non-numeric text. A null reward
        // object leaves the map empty.
        JSONClass jsonClass = jsonNode ["reward"].AsObject;

        if (jsonClass != null)
        {
            foreach (string resource in jsonClass.GetKeys())
            {
                this.dicReward.Add(resource, int.Parse(jsonClass[resource]));
            }
        }
	}
}
