/*
 * Holds a mission's rewards at three levels, its good and excellent times, the items it asks for
 * and its start time. The data is either parsed from JSON or built in code for the tutorial.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class MissionData : BaseData
{
	public int unlockLv;

	public int rewardCoin;
	public int rewardExp;
	public int rewardCoinGood;
	public int rewardExpGood;
	public int rewardCoinExcellent;
	public int rewardExpExcellent;

	public int timeGood;
	public int timeExcellent;

	public Dictionary<int, int> missionItemsDic = new Dictionary<int, int> ();
	public double startAt;

	public MissionData (JSONNode jsonNode) : base (jsonNode)
	{
		this.rewardCoin = jsonNode ["rc"].AsInt;
		this.rewardExp = jsonNode ["re"].AsInt;

		this.rewardCoinGood = jsonNode ["rcg"].AsInt;
		this.rewardExpGood = jsonNode ["reg"].AsInt;
		this.rewardCoinExcellent = jsonNode ["rce"].AsInt;
		this.rewardExpExcellent = jsonNode ["ree"].AsInt;

		this.timeGood = jsonNode ["tg"].AsInt;
		this.timeExcellent = jsonNode ["te"].AsInt;

		// Reads the item and amount pairs ii1/a1 through ii6/a6. A slot is skipped when its item
		// node equals "null" or its amount is 0. The same item id in two slots makes
		// Dictionary.Add throw.
		for (int i = 1; i <= 6; i++) {
			if (jsonNode ["ii" + i.ToString ()] != "null" && jsonNode ["a" + i.ToString ()].AsInt != 0) {
				this.missionItemsDic.Add (jsonNode ["ii" + i.ToString ()].AsInt, jsonNode ["a" + i.ToString ()].AsInt);
			}
		}
		this.startAt = jsonNode ["sa"].AsDouble;
	}

    public MissionData()
    {

    }

	/// <summary>
	/// The rewards are fixed and step chooses the times. Step 1 sets timeGood to 1 and
	/// timeExcellent to the current server time cut to an int. Step 2 swaps those two values. Step
	/// 3 or any other step leaves both at 0.
	/// </summary>
	public static MissionData CreateTutorialMissionData(int step)
    {
        MissionData missionData = new MissionData();
        missionData.unlockLv = 1;
        missionData.rewardCoin = 60;
        missionData.rewardExp = 49;
        missionData.rewardCoinGood = 63;
        missionData.rewardExpGood = 51;
        missionData.rewardCoinExcellent = 66;
        missionData.rewardExpExcellent = 54;
        if (step == 1)
        {
            missionData.timeGood = 1;
            missionData.timeExcellent = (int)Singleton<GameDataManager>.Instance.serverTime;
        }
        else if (step == 2)
        {
            missionData.timeExcellent = 1;
            missionData.timeGood = (int)Singleton<GameDataManager>.Instance.serverTime;
        }
        else if (step == 3)
        {
            missionData.timeExcellent = 0;
            missionData.timeGood = 0;
        }
        missionData.missionItemsDic.Add(20001, 3);
        // Sets the start one second before the current server time.
        missionData.startAt = Singleton<GameDataManager>.Instance.serverTime - 1;
        return missionData;
    }
}
