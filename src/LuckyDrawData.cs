/*
 * Reads a lucky-draw entry: its name, its price and the currency type CurrencyData resolves for
 * that price, and its banner and detail URLs.
 */
using SimpleJSON;

public class LuckyDrawData : BaseData
{
	public string name;
	public CurrencyData.Type priceType;
	public int price;
	public string bannerUrl;
	public string detailUrl;

    public LuckyDrawData(JSONNode jsonNode) : base(jsonNode)
    {
		this.name = (string)jsonNode ["n"];
		this.priceType = CurrencyData.GetTypeByString((string)jsonNode["pt"]);
		this.price = jsonNode ["p"].AsInt;
		this.bannerUrl = (string)jsonNode ["bu"];
		this.detailUrl = (string)jsonNode ["du"];
    }
}
