// Stand-in for the game's prefabs: which component a placeholder prefab, loaded by name, carries (notes/jobs.md §1).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PrefabTable
    {
        // An entry lists what the placeholder carries, parts separated by ';': "Comp1,Comp2" on the root, "path:Comp,..."
        // on a child (slash paths, made as blank children; "path:" alone makes the child), "Comp{prop=v}" sets a property (vectors as "x y z").
        // Types by simple name: game or engine/plug-in. "" = a plain GameObject with nothing.
        // Decorations register one IsoObject child per facing (Decoration.Init: names containing LeftTop, RightTop,
        // LeftBottom, RightBottom; WallDecoration.Init: Left, Right) and IsoGameObject.Init needs one IsoObject at least.
        const string Dec = "LeftTop:IsoObject;RightTop:IsoObject;LeftBottom:IsoObject;RightBottom:IsoObject";
        const string WallDec = "Left:IsoObject;Right:IsoObject";
        // A table and chair 2 cells long: cell 0,0 holds "Chair_<facing>" (the seat), cell 1,0 the "Table" with the
        // "Recipe_0,0" renderer for the dish (TableAndChairs.SetTableChairList).
        static string TableChair(string d) { return d + ":IsoObject{size=2 1 1};" + d + "/0,0/Chair_" + d + ":SpriteRenderer;" + d + "/1,0/Table/Recipe_0,0:SpriteRenderer"; }
        // The supplier's counter: 2 cells long with a "Staff_<facing>" spot in each, for the two staff on duty
        // (SupplierDecoration.SetStaffPositionList).
        static string Supplier(string d) { return d + ":IsoObject{size=2 1 1};" + d + "/0,0/Staff_" + d + ":;" + d + "/1,0/Staff_" + d + ":"; }
        static string Skills(string at) { return at + "/Skill1:StaffSkillItem;" + at + "/Skill2:StaffSkillItem;" + at + "/Skill3:StaffSkillItem"; }
        static readonly string[] Facings = { "LeftTop", "RightTop", "LeftBottom", "RightBottom" };

        // Exact prefab names. The Unit prefab carries only its IsoObject: the code AddComponent's Staff, Customer, ... to it.
        public static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "Floor", "IsoObject,Floor" },
            { "WallLeft", "IsoObject,Wall" }, { "WallRight", "IsoObject,Wall" },
            { "Fridge", "FridgeDecoration;" + Dec },
            { "Inventory", "InventoryDecoration;" + Dec },
            { "Supplier", "SupplierDecoration;" + string.Join(";", Array.ConvertAll(Facings, Supplier)) },
            { "Menu", "MenuDecoration;" + WallDec },
            { "CarMission", "CarMissionDecoration;" + Dec },
            { "Unit", "IsoObject" }, { "UnitMale", "IsoObject" }, { "UnitFemale", "IsoObject" },
            { "Smoke", "" },
            // The staff level-up popup is a plain message popup.
            { "PopupStaffLevelUp", "ConfirmMessagePopupPage" },
            { "EffectCamera", "Camera" },
            { "EffectRenderTexture", "RenderTexture" },
            // Three skill rows (StaffSkillItem) where the hire popup and the staff page look for them.
            { "PopupHireStaff", "PopupHireStaff;" + Skills("staffSkillContent/staffSkillContent") },
            { "StaffPage", "StaffPage;" + Skills("ImageStaffDetailBg/VLayoutStaffDetail") },
        };

        // Name prefixes, checked in order: "Facility_12" -> FacilityDecoration.
        public static readonly List<KeyValuePair<string, string>> prefixes = new List<KeyValuePair<string, string>>
        {
            P("Facility_", "FacilityDecoration;" + Dec),
            P("TableChair_", "TableAndChairs;" + string.Join(";", Array.ConvertAll(Facings, TableChair))),
            P("WallDec_", "WallDecoration;" + WallDec),
            P("FDec_", "Decoration;" + Dec),
            P("Dec_", "Decoration;" + Dec),
            P("Pet_", "PetDecoration;" + Dec),
            P("Wallpaper_", "Wallpaper;" + WallDec),
            P("Floor_", "IsoObject,FloorTile"),
            P("Banner_", "NameDecoration;" + WallDec),
            P("Carpet_", "Decoration;" + Dec),
            P("EmojiItem_", "EmojiItem"),
        };

        static KeyValuePair<string, string> P(string a, string b) { return new KeyValuePair<string, string>(a, b); }

        // Serialized fields the scene or prefab had set although the code also assigns them (so they are not left for the
        // code): "Type.field" -> a child path of the object ("Text"), or "@path" = Resources.Load(path, field type).
        public static readonly Dictionary<string, string> fields = new Dictionary<string, string>
        {
            // NameDecoration.SetName runs before its Start assigns textMeshName (MapController.SpawnNameDecoration).
            { "NameDecoration.textMeshName", "Text" },
            // LoadingScene.Start needs tips (a LanguageData whose keys are tip texts).
            { "LoadingScene.tipData", "@Localization/TipLanguageData" },
            // MissionPage sets a card's missionData before the card's Start; its buttons carry the names MissionPage checks.
            { "MissionItem.textName", "TopContent/VLayout/TextName" }, { "MissionItem.textReward", "RewardContent/TextReward" },
            { "MissionItem.textExp", "RewardContent/TextExp" }, { "MissionItem.textNextMissionTime", "TextNextMissionTime" },
            { "MissionItem.requirementContent", "RequirementContent" },
            { "MissionItem.buttonServe", "ButtonContent/ButtonServe" }, { "MissionItem.buttonCancel", "ButtonContent/ButtonCancel" },
        };

        // The entry for a prefab name, or null when the table does not know it.
        public static string Lookup(string prefabName)
        {
            string r;
            if (names.TryGetValue(prefabName, out r)) return r;
            foreach (KeyValuePair<string, string> p in prefixes)
                if (prefabName.StartsWith(p.Key, StringComparison.Ordinal)) return p.Value;
            return null;
        }
    }
}
