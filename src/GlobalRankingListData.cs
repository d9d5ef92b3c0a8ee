/*
 * Builds the global leaderboard from a server JSON node: the remaining time, the player's rank,
 * and one GlobalRankingUserData per ranking_array element in server order.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class GlobalRankingListData
{
    public GlobalRankingListData(JSONNode jsonNode)
    {
        remainTime = jsonNode["remain_time"].AsDouble;
        myRank = jsonNode["my_ranking"].AsInt;

        // Because of this exact-type check, a missing or non-array ranking_array leaves the list
        // empty instead of being iterated.
        if(jsonNode["ranking_array"].GetType() == typeof(JSONArray))
        {
            foreach (JSONNode jsonRankingNode in jsonNode["ranking_array"].AsArray)
            {
                GlobalRankingUserData data = new GlobalRankingUserData(jsonRankingNode);
                listRankingUserData.Add(data);
            }
        }
    }

    public int myRank;
    public double remainTime = -1;
    public List<GlobalRankingUserData> listRankingUserData = new List<GlobalRankingUserData>();
}
