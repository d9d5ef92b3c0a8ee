/*
 * A record with an icon. Its sprite is loaded lazily from the "icon" asset bundle, using a file
 * name made of prefix plus the id padded to three digits; for example, prefix "Npc" with id 12
 * gives "Npc012".
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class IconData : BaseData{
    private Sprite _spriteIcon;
    public Sprite spriteIcon
    {
        get{
            // The sprite is cached after the first non-null load; a null result is tried again on
            // the next access.
            if(_spriteIcon == null){
                _spriteIcon = Singleton<AssetManager>.Instance.LoadFromAssetBundle("icon", fileName, typeof(Sprite)) as Sprite;
            }
            return _spriteIcon;
        }
    }

    public IconData(JSONNode jsonNode)
        :base(jsonNode)
    {

    }

    public virtual string fileName{
        get{
            return prefix + id.ToString("000");
        }
    }
    //ex: Npc001.png   prefix =>"Npc"  id => id
    //ex: xxx-001.png  prefix =>"xxx-" id =>  id
    public virtual string prefix{
        get{
            return string.Empty;
        }
    }
    public virtual string iconPath{
        get{
            return "Texture/Icon/";
        }
    }

}
