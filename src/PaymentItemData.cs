/*
 * Decodes a purchasable product from server JSON: its product id, its description, a display tag,
 * the contents it grants and an optional time window. PaymentContent turns each entry of the it
 * array into a gift type, an id and an amount, and PaymentItemData collects these in array order.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public struct PaymentContent
{
    public GiftData.GiftType type;
    public int id;
    public int amount;
    public PaymentContent(JSONNode jsonNode)
    {
        // GiftData.GetGiftTypeFromString maps the type string, while the id and the amount are
        // read as integers from ii and a.
        type = GiftData.GetGiftTypeFromString((string)jsonNode["t"]);
        id = jsonNode["ii"].AsInt;
        amount = jsonNode["a"].AsInt;
    }
}

[System.Serializable]
public class PaymentItemData
{
    public enum TagType
    {
        None = 0,
        Event = 1,
        Hot = 2,
        New = 3,
    }
    public PaymentItemData(JSONNode jsonNode)
    {
        // Set Product id
        productID = (string)jsonNode["pi"];
        desc = (string)jsonNode["d"];
        tagType = GetTagType((string)jsonNode["ts"]);

        // Decode payment content
        {
            contentList = new List<PaymentContent>();
            foreach (JSONNode jsonContentNode in jsonNode["it"].AsArray)
            {
                contentList.Add(new PaymentContent(jsonContentNode));
            }
        }

        // Set time
        {
            // An absent sa or ea key is stored as -1, so -1 stands for a missing bound.
            if (jsonNode["sa"] != null)
            {
                startAt = jsonNode["sa"].AsInt;
            }
            else
            {
                startAt = -1;
            }

            if (jsonNode["ea"] != null)
            {
                endAt = jsonNode["ea"].AsInt;
            }
            else
            {
                endAt = -1;
            }
        }
    }

    /// <summary>
    /// Only the exact lowercase strings event, hot_sale and new map to tags, so null or any other
    /// string, such as hot or Hot, yields TagType.None.
    /// </summary>
    public TagType GetTagType(string s)
    {
        switch (s)
        {
            case "event":
                return TagType.Event;
            case "hot_sale":
                return TagType.Hot;
            case "new":
                return TagType.New;
        }

        return TagType.None;
    }

    public string productID;
    public string desc;
    public TagType tagType;
    public List<PaymentContent> contentList;
    public int startAt = -1;
    public int endAt = -1;
}
