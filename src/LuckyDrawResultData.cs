/*
 * Reads one lucky-draw result and maps its type string and numeric grade to enums.
 */
using SimpleJSON;
using UnityEngine;

public class LuckyDrawResultData : BaseData
{
	public enum Type
	{
		Staff,
		Currency,
		Item,
		Cloth
	}

	public enum Grad
	{
		Gold,
		Silver,
		Normal
	}

	public Type resultType;
	public int id;
	public int amount;
	public int clothCoin;
	public Grad grad;

    public LuckyDrawResultData(JSONNode jsonNode) : base(jsonNode)
    {
		this.resultType = GetTypeByString((string)jsonNode["t"]);
		this.id = jsonNode ["i"].AsInt;
		this.amount = jsonNode ["a"].AsInt;
		this.clothCoin = jsonNode ["reward_cloth_coin"].AsInt;
		this.grad = GetGradById (jsonNode ["g"].AsInt);
    }

	/// <summary>
	/// 1 gives Gold, 2 gives Silver and any other value gives Normal.
	/// </summary>
	private Grad GetGradById(int g)
	{
		if (g == 1) {
			return Grad.Gold;
		} else if (g == 2) {
			return Grad.Silver;
		} else {
			return Grad.Normal;
		}
	}

	private Type GetTypeByString (string s)
	{
		// The match ignores case because of ToLower. An unknown type logs an error and is treated
		// as Staff.
		switch (s.ToLower ()) {
		case "staff":
			return Type.Staff;
		case "currency":
			return Type.Currency;
		case "item":
			return Type.Item;
		case "cloth":
			return Type.Cloth;
		default:
			Debug.LogError ("Error Occur!!!");
			return Type.Staff;
		}
	}
}
