/*
 * Builds a friend leaderboard from a server JSON node: the player's own rank plus one
 * FriendRankingUserData per element of ranking_array, kept in the array's order.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class FriendRankingListData
{
    public FriendRankingListData(JSONNode jsonNode)
    {
        myRank = jsonNode["my_ranking"].AsInt;

        foreach (JSONNode jsonRankingNode in jsonNode["ranking_array"].AsArray)
        {
            FriendRankingUserData data = new FriendRankingUserData(jsonRankingNode);
            listRankingUserData.Add(data);
        }
    }

    public int myRank;
    public List<FriendRankingUserData> listRankingUserData = new List<FriendRankingUserData>();
}
