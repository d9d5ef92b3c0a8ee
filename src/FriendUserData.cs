/*
 * Extends the base user data with the friend's active staff, filling the inherited dictActiveStaff
 * from the saia array, keyed by slot id.
 */
using UnityEngine;
using SimpleJSON;

public class FriendUserData : UserBaseData
{
    public FriendUserData()
    {
    }

    public FriendUserData(JSONNode jsonNode)
        : base(jsonNode)
    {
        foreach (JSONNode jsonActiveNode in jsonNode["saia"].AsArray)
        {
            // Elements that lack a slot id or a staff instance are skipped, and a repeated slot id
            // makes Dictionary.Add throw.
            if (jsonActiveNode["slot_id"] != null && jsonActiveNode["staff_instance"] != null)
            {
                StaffInstanceData instanceData = new StaffInstanceData(jsonActiveNode["staff_instance"]);
                dictActiveStaff.Add(jsonActiveNode["slot_id"].AsInt, instanceData);
            }
        }
    }
}
