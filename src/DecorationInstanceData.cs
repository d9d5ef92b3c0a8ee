/*
 * Holds one placed or stored decoration: grid position, direction, decoration id and inventory
 * flag, with its decoration data looked up by id from GameDataManager on each read.
 */
using SimpleJSON;

public class DecorationInstanceData : BaseData
{
    public int x;
    public int y;
    public DecorationDirection direction;
    public int decorationId;
    public bool isInventory;

    public DecorationInstanceData() : base() { }

    public DecorationInstanceData(JSONNode jsonNode) : base(jsonNode)
    {
        decorationId = jsonNode["di"].AsInt;
        x = jsonNode["x"].AsInt;
        y = jsonNode["y"].AsInt;
        direction = (DecorationDirection)jsonNode["r"].AsInt;
        isInventory = jsonNode["ii"].AsInt != 0 ? true : false;
    }

    public DecorationData decoration
    {
        get { return Singleton<GameDataManager>.Instance.GetDecorationDataById(decorationId); }
    }
}
