/*
 * Turns one ranking reward tier from JSON into a flat list of RewardData. The constructor walks
 * every key of the node. Currency names become currency rewards, and the item, staff and cloth
 * keys hold nested objects whose keys are numeric ids and whose values are amounts. Rewards are
 * appended in the order the keys are visited, with one RewardData per currency key or nested
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;


public class RankingRewardData : BaseData
{
    public RankingRewardData(JSONNode jsonNode)
        : base(jsonNode)
    {
        to = jsonNode["to"].AsInt;

        JSONClass jsonRewardClass = jsonNode.AsObject;

        // AsObject yields null when the node is not a JSON object, and in that case no rewards are
        // read.
        if (jsonRewardClass != null)
        {
            // Keys not listed below, including to itself, fall to the default branch and are
            // ignored.
            foreach (string key in jsonRewardClass.GetKeys())
            {

                switch (key)
                {
                    case "coin":
                    case "real_coin":
                    case "friend_point":
                    case "coupon_1":
                    case "coupon_2":
                    case "coupon_3":
                    case "exp":
                        // The key string is converted to a CurrencyData.Type, and that type's
                        // integer value is stored as the reward id.
                        AddRewardData(RewardData.RewardType.kCurrency, (int)CurrencyData.GetTypeByString(key), jsonRewardClass[key].AsInt);
                        break;

                    case "item":
                        JSONClass jsonItemClass = jsonNode["item"].AsObject;

                        if(jsonItemClass != null)
                        {
                            foreach(string itemKey in jsonItemClass.GetKeys())
                            {
                                // Each nested key is parsed as an item id. For example,
                                // {"item":{"12":3}} adds an item reward with id 12 and amount 3. A
                                // non-numeric key makes int.Parse throw FormatException, and the
                                // same holds for the staff and cloth branches.
                                AddRewardData(RewardData.RewardType.kItem, int.Parse(itemKey), jsonItemClass[itemKey].AsInt);
                            }
                        }
                        break;

                    case "staff":
                        JSONClass jsonStaffClass = jsonNode["staff"].AsObject;

                        if(jsonStaffClass != null)
                        {
                            foreach(string staffKey in jsonStaffClass.GetKeys())
                            {
                                AddRewardData(RewardData.RewardType.kStaff, int.Parse(staffKey), jsonStaffClass[staffKey].AsInt);
                            }
                        }
                        break;

                    case "cloth":
                        JSONClass jsonClothClass = jsonNode["cloth"].AsObject;

                        if(jsonClothClass != null)
                        {
                            foreach(string clothKey in jsonClothClass.GetKeys())
                            {
                                AddRewardData(RewardData.RewardType.kCloth, int.Parse(clothKey), jsonClothClass[clothKey].AsInt);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

        }
    }

    void AddRewardData(RewardData.RewardType type, int id, int amount)
    {
        RewardData rewardData = new RewardData(type, id, amount);
        listRewardData.Add(rewardData);
    }

    public int to;
    public List<RewardData> listRewardData = new List<RewardData>();
}
