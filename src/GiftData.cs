/*
 * Parses a gift record from short JSON keys into typed fields and turns its numeric reason code
 * into a display label.
 */
using SimpleJSON;

public class GiftData : BaseData
{
	public enum GiftType
	{
		kCurrency,
		kItem,
		kStaff,
		kCloth,
	}

	public int giftId;
	public GiftType giftType;
	public int amount;
	public int reason;
	public int senderGameUserId;

	public GiftData ()
	{

	}

	public GiftData (JSONNode jsonNode) : base (jsonNode)
	{
		this.giftId = jsonNode ["gi"].AsInt;
		this.giftType = GetGiftTypeFromString ((string)jsonNode ["t"]);
		this.amount = jsonNode ["a"].AsInt;
		this.reason = jsonNode ["r"].AsInt;
		// A gift without a sender field gets -1 as senderGameUserId.
		if (jsonNode ["sui"] != null) {
			this.senderGameUserId = jsonNode ["sui"].AsInt;
		} else {
			this.senderGameUserId = -1;
		}
	}

	/// <summary>
	/// An unknown or missing type string falls back to kItem.
	/// </summary>
	public static GiftType GetGiftTypeFromString (string s)
	{
		switch (s) {
		case "currency":
			return GiftType.kCurrency;
		case "item":
			return GiftType.kItem;
		case "staff":
			return GiftType.kStaff;
		case "cloth":
			return GiftType.kCloth;
		default:
			return GiftType.kItem;
		}
	}

	public string GetReasonString()
	{
		// Codes 6, 18 and 19 return the same label as the default branch, so unlisted codes such
		// as 8 to 10 show that label too.
		switch (this.reason) {
	    case 1:
		    return "成就獎勵";
	    case 2:
		    return "每日任務獎勵";
	    case 3:
		    return "好友邀請";
	    case 4:
		    return "全服排行獎勵";
	    case 5:
		    return "好友排行獎勵";
	    case 6:
		    return "系統獎勵";
		case 7:
			return "五星評論獎勵";
		case 11:
		    return "好友任務";
	    case 12:
		    return "扭蛋獎勵";
	    case 13:
		    return "幸運輪獎勵";
	    case 14:
		    return "升級獎勵";
	    case 15:
		    return "儲值物品";
	    case 16:
		    return "觀看影片獎勵";
	    case 17:
		    return "每日登入活動獎勵";
	    case 18:
		    return "系統獎勵";
	    case 19:
		    return "系統獎勵";
	    default:
		    return "系統獎勵";
		}
	}
}
