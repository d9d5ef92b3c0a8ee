/*
 * Reads a news entry's banner URL and redirect URL from JSON.
 */
using SimpleJSON;

[System.Serializable]
public class NewsData : BaseData
{
	public string bannerUrl;
	public string redirectUrl;

    public NewsData(JSONNode jsonNode) : base(jsonNode)
    {
		this.bannerUrl = (string)jsonNode ["bu"];
		this.redirectUrl = (string)jsonNode ["ru"];
    }
}
