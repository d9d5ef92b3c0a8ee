/*
 * Unlike the friend variant, a global ranking entry carries its own name, level and fb_id in the
 * JSON, and fbId is set to an empty string when fb_id is absent.
 */
using UnityEngine;
using SimpleJSON;

public class GlobalRankingUserData : RankingUserBaseData
{
    public GlobalRankingUserData(JSONNode jsonNode) : base(jsonNode)
    {
        name = (string)jsonNode["n"];
        level = jsonNode["l"].AsInt;
        if (jsonNode["fb_id"] != null)
        {
            fbId = (string)jsonNode["fb_id"];
        }
        else
        {
            fbId = string.Empty;
        }
    }

    public string name;
    public int level;
    public string fbId;
}
