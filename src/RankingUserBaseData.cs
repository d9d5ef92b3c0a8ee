/*
 * Shared base for ranking entries, which reads the score s and the rank r on top of the BaseData
 * fields.
 */
using UnityEngine;
using SimpleJSON;

public class RankingUserBaseData : BaseData
{
    public RankingUserBaseData(JSONNode jsonNode)
        : base(jsonNode)
    {
        score = jsonNode["s"].AsInt;
        rank = jsonNode["r"].AsInt;
    }

    /// <summary>
    /// Comparison for ascending rank, so rank 1 sorts before rank 3.
    /// </summary>
    static int SortByRank(RankingUserBaseData p1, RankingUserBaseData p2)
    {
        return p1.rank.CompareTo(p2.rank);
    }

    public int score;
    public int rank;
}
