/*
 * Base for JSON-backed records: it reads the integer "id" key (the parameterless constructor keeps
 * -1) and writes back a JSON object that holds only that id.
 */
using SimpleJSON;

[System.Serializable]
public class BaseData 
{
	public int id = -1;

    public BaseData()
    {

    }

    public BaseData(JSONNode jsonNode)
    {
        id = jsonNode["id"].AsInt;
    }

    public virtual SimpleJSON.JSONNode GetJSONNode()
    {
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse("{}");
        jsonNode["id"].AsInt = id;
        return jsonNode;
    }
}
