// Stand-in for the game's prefabs: which component a placeholder prefab, loaded by name, carries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PrefabTable
    {
        // An entry lists what the placeholder carries, parts separated by ';': "Comp1,Comp2" on the root, "path:Comp,..."
        // on a child (slash paths, made as blank children; "path:" alone makes the child), "Comp{prop=v}" sets a property (vectors as "x y z").
        // Types by simple name: game or engine/plug-in. "" = a plain GameObject with nothing.
        // Decorations register one IsoObject child per facing (Decoration.Init: names containing LeftTop, RightTop,
        // LeftBottom, RightBottom; WallDecoration.Init: Left, Right) and IsoGameObject.Init needs one IsoObject at least.
        // Each facing has its box collider, which taps hit (MapController.SetDecorationColliderActive).
        const string Dec = "LeftTop:IsoObject,IsoBoxCollider;RightTop:IsoObject,IsoBoxCollider;LeftBottom:IsoObject,IsoBoxCollider;RightBottom:IsoObject,IsoBoxCollider";
        const string WallDec = "Left:IsoObject,IsoBoxCollider;Right:IsoObject,IsoBoxCollider";
        // A table and chair 2 cells long: cell 0,0 holds "Chair_<facing>" (the seat), cell 1,0 the "Table" with the
        // "Recipe_0,0" renderer for the dish (TableAndChairs.SetTableChairList).
        static string TableChair(string d) { return d + ":IsoObject{size=2 1 1},IsoBoxCollider;" + d + "/0,0/Chair_" + d + ":SpriteRenderer;" + d + "/1,0/Table/Recipe_0,0:SpriteRenderer"; }
        // The supplier's counter: 2 cells long with a "Staff_<facing>" spot in each, for the two staff on duty
        // (SupplierDecoration.SetStaffPositionList).
        static string Supplier(string d) { return d + ":IsoObject{size=2 1 1},IsoBoxCollider;" + d + "/0,0/Staff_" + d + ":;" + d + "/1,0/Staff_" + d + ":"; }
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
            // SettingsPage.color: the on/off labels' colours, [0] the active one, [1] the other.
            { "SettingsPage", "SettingsPage{color=0.45 0.3 0.2 1 0.6 0.6 0.6 1}" },
            // Three skill rows (StaffSkillItem) where the hire popup and the staff page look for them.
            { "PopupHireStaff", "PopupHireStaff;" + Skills("staffSkillContent/staffSkillContent") },
            { "StaffPage", "StaffPage;" + Skills("ImageStaffDetailBg/VLayoutStaffDetail") },
            // Confirm buttons that the prefab has not interactable until an item is picked (the code only enables them).
            { "PopupSubMissionStar", "PopupSubMissionStar;ButtonConfirm:Button{interactable=0}" },
            { "PopupTransactionSetItem", "PopupTransactionSetItem;ButtonSetItem:Button{interactable=0}" },
        };

        // Name prefixes, checked in order: "Facility_12" -> FacilityDecoration.
        public static readonly List<KeyValuePair<string, string>> prefixes = new List<KeyValuePair<string, string>>
        {
            P("Facility_", "FacilityDecoration;" + Dec),
            P("TableChair_", "TableAndChairs;" + string.Join(";", Array.ConvertAll(Facings, TableChair))),
            P("WallDec_", "WallDecoration;" + WallDec),
            P("FDec_", "Decoration;" + Dec),
            P("Dec_", "Decoration;" + Dec),
            P("Pet_", "PetDecoration;" + Dec + ";Pet:IsoObject,IsoBoxCollider"),   // the pet's own iso object (PetDecoration.SetupPet)
            P("Wallpaper_", "Wallpaper;" + WallDec),
            P("Floor_", "IsoObject,FloorTile"),
            P("Banner_", "NameDecoration;" + WallDec),
            P("Carpet_", "Decoration;" + Dec),
            P("EmojiItem_", "EmojiItem"),
        };

        static KeyValuePair<string, string> P(string a, string b) { return new KeyValuePair<string, string>(a, b); }

        // Serialized fields the scene or prefab had set although the code also assigns them (so they are not left for the
        // code): "Type.field" -> a child path of the object ("Text"; "" the object itself), or "@path" = Resources.Load(path, field type); a list
        // or array field's entry has one such part per element, separated by '|' (a colour as "r g b a").
        public static readonly Dictionary<string, string> fields = new Dictionary<string, string>
        {
            // MailPage fills each row (MailItem's data setters) before the row's Start finds its parts.
            { "MailItem.imageFrame", "ImageIconFrame" }, { "MailItem.imageBg", "" }, { "MailItem.imageIcon", "ImageIconFrame/ImageIcon" },
            { "MailItem.buttonReject", "ButtonReject" }, { "MailItem.textTitle", "ImageTitleBg/TextTitle" }, { "MailItem.textReason", "TextReason" },
            { "MailItem.textAmount", "ImageIconFrame/TextAmount" }, { "MailItem.textButtonAcceptChinese", "ButtonAccept/TextChinese" },
            { "MailItem.textButtonAcceptEnglish", "ButtonAccept/TextEnglish" },
            // FriendMissionPage fills each card (MissionItem.friendMissionData) before the card's Start; the row's buttons.
            { "MissionItem.textName", "TopContent/VLayout/TextName" }, { "MissionItem.textReward", "RewardContent/TextReward" },
            { "MissionItem.textExp", "RewardContent/TextExp" }, { "MissionItem.textNextMissionTime", "TextNextMissionTime" },
            { "MissionItem.requirementContent", "RequirementContent" }, { "MissionItem.buttonServe", "ButtonContent/ButtonServe" },
            { "MissionItem.buttonCancel", "ButtonContent/ButtonCancel" },
            // RankingPage fills each row (RankingItem's data setters) before the row's Start; its visit button.
            { "RankingItem.imageBg", "" }, { "RankingItem.imageRanking", "Ranking/ImageRanking" }, { "RankingItem.textRanking", "Ranking/TextRanking" },
            { "RankingItem.rawImageProfilePic", "RawImageProfilePic" }, { "RankingItem.textName", "VLayoutGroup/TextName" },
            { "RankingItem.textScore", "VLayoutGroup/TextScore" }, { "RankingItem.buttonVisit", "ButtonVisit" },
            { "RankingItem.spriteDefaultProfilePic", "@Texture/DefaultProfilePic" },
            // The reward page's three fixed slots for ranks 1 to 3.
            { "RankingPage.listNo1To3RankingRewardItem", "ImageRewardBg/No1|ImageRewardBg/No2|ImageRewardBg/No3" },
            // A recipe row gets its recipe (FacilityItem.recipeData) before its Start runs.
            { "FacilityItem.iconBase", "@Prefabs/Other/IconBase" }, { "FacilityItem.lockContent", "LockContent" }, { "FacilityItem.textName", "TextName" },
            { "FacilityItem.iconBasePlaceHolder", "IconGroup/IconBasePlaceHolder" }, { "FacilityItem.textQuantity", "TextQuantity" },
            { "FacilityItem.textStockQuantity", "TextStockQuantity" }, { "FacilityItem.textDuration", "DurationContent/TextDuration" },
            { "FacilityItem.textUnlockLv", "LockContent/Text" }, { "FacilityItem.requirementContent", "RequirementContent" },
            // The kitchen page's three slots, in order (FacilityPage.UpdateProductionContent); a list has one path per element, '|' between.
            { "FacilityPage._listProductionSlot", "ProductionGroup/Slot1|ProductionGroup/Slot2|ProductionGroup/Slot3" },
            // A supplier row gets its supplier (SupplierItem.supplierData) before its Start runs; the page has three slots.
            { "SupplierItem.lockContent", "LockContent" }, { "SupplierItem.textQuantity", "TextQuantity" }, { "SupplierItem.textName", "TextName" },
            { "SupplierItem.textStockQuantity", "TextStockQuantity" }, { "SupplierItem.textDeliveryTime", "TextDeliveryTime" },
            { "SupplierItem.textCost", "TextCost" }, { "SupplierItem.imageIcon", "ImageIcon" }, { "SupplierItem.textUnlockLv", "LockContent/Text" },
            { "SupplierPage._listProductionSlot", "ProductionGroup/Slot1|ProductionGroup/Slot2|ProductionGroup/Slot3" },
            // NameDecoration.SetName runs before its Start assigns textMeshName (MapController.SpawnNameDecoration).
            { "NameDecoration.textMeshName", "Text" },
            // NamePage's confirm button (the code enables it by the name typed) is the one named "ButtonComfirm".
            { "NamePage.buttonConfirm", "ButtonComfirm" },
            // LoadingScene.Start needs tips (a LanguageData whose keys are tip texts).
            { "LoadingScene.tipData", "@Localization/TipLanguageData" },
            // DailyLoginPage fills each day's cell (DailyLoginItem.UpdateContent) before the cell's Start runs.
            { "DailyLoginItem.textDay", "TextDay" }, { "DailyLoginItem.rewardContent", "RewardContent" },
            { "DailyLoginItem.imageDim", "ImageDim" }, { "DailyLoginItem.imageFinish", "ImageFinish" },
            // A daily mission row gets its mission (DailyMissionItem.dailyMissionData) before its Start runs.
            { "DailyMissionItem.imageBg", "" }, { "DailyMissionItem.imageLine", "ImageLine" }, { "DailyMissionItem.imageRequirementBg", "ImageRequirementBg" },
            { "DailyMissionItem.imageProgressBg", "ImageProgressBg" }, { "DailyMissionItem.rewardContent", "RewardContent" },
            { "DailyMissionItem.sliderProgressBar", "SliderProgressBarBg" }, { "DailyMissionItem.textTitle", "TextTitle" },
            { "DailyMissionItem.textRequirement", "ImageRequirementBg/TextRequirement" }, { "DailyMissionItem.textProgress", "ImageProgressBg/TextProgress" },
            { "DailyMissionItem.buttonClaim", "ButtonCliam" },
            // An achievement row gets its achievement (AchievementItem.achievementData) before its Start runs; three level stars.
            { "AchievementItem.rewardContent", "RewardContent" }, { "AchievementItem.sliderProgressBar", "SliderProgressBarBg" },
            { "AchievementItem.textTitle", "TextTitle" }, { "AchievementItem.textRequirement", "ImageRequirementBg/TextRequirement" },
            { "AchievementItem.textProgress", "ImageProgressBg/TextProgress" }, { "AchievementItem.buttonClaim", "ButtonCliam" },
            { "AchievementItem.listImageLevel", "Levels/1|Levels/2|Levels/3" },
            { "LuckyDrawPage.luckyDrawItemGO", "@Prefabs/Pages/LuckyDrawItem" },
            // A lucky draw's result card gets its prize (LuckyDrawItem.SetReward) before its Start runs.
            { "LuckyDrawItem.animator", "LuckyDrawMachine" }, { "LuckyDrawItem.animationCallback", "LuckyDrawMachine" },
            { "LuckyDrawItem.uiCharacter", "LuckyDrawMachine/Ball/WhatYouGet/UICharacter" }, { "LuckyDrawItem.itemIcon", "LuckyDrawMachine/Ball/WhatYouGet/IconBase" },
            { "LuckyDrawItem.noticeContent", "NoticeContent" }, { "LuckyDrawItem.noticeGetRewardContent", "NoticeContent/TextGetReward" },
            { "LuckyDrawItem.noticeDuplicatedContent", "NoticeContent/HLayoutGroup" }, { "LuckyDrawItem.textGetReward", "NoticeContent/TextGetReward" },
            { "LuckyDrawItem.textDuplicated", "NoticeContent/HLayoutGroup/TextDuplicated" },
            { "LuckyDrawItem.imageClothCoin", "NoticeContent/HLayoutGroup/RewardContent/ImageReward" },
            { "LuckyDrawItem.textClothCoinAmount", "NoticeContent/HLayoutGroup/RewardContent/TextRewardAmount" },
            // The daily wheel's ten slots.
            { "DailyLuckyDrawPage.listItemIcon", string.Join("|", Array.ConvertAll(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, i => "WheelContent/ImageWheel/Slot" + i)) },
            // The settings' label colours: the chosen state's, the other's.
            { "SettingsPage.color", "0.45 0.27 0.1 1|0.6 0.6 0.6 1" },
            // Reward icons get their reward (RewardItem.rewardData) before their Start runs.
            // The card machine's Animator sits on the object whose AnimationCallback receives its events.
            { "DailyMissionPage.animator", "DailyMissionMachine" },
            // Its six cards (by mission id): the flying card's title and the card at rest.
            { "DailyMissionPage.listAnimCardTitle", "DailyMissionMachine/Card1/Text|DailyMissionMachine/Card2/Text|DailyMissionMachine/Card3/Text|DailyMissionMachine/Card4/Text|DailyMissionMachine/Card5/Text|DailyMissionMachine/Card6/Text" },
            { "DailyMissionPage.listIdleCardTrans", "IdleCards/Card1|IdleCards/Card2|IdleCards/Card3|IdleCards/Card4|IdleCards/Card5|IdleCards/Card6" },
            { "RewardItem.imageReward", "Image" }, { "RewardItem.textAmount", "Text" }, { "RewardItem.layoutElement", "Image" },
            // FurniturePage sets FurnitureItem.data, which fills the tile, right after Instantiate and before its Start.
            { "FurnitureItem.buttonItem", "" }, { "FurnitureItem.textName", "TextName" }, { "FurnitureItem.imageItem", "ImageItem" },
            { "FurnitureItem.imageLimitTime", "ImageLimitTime" }, { "FurnitureItem.imagePriceType", "PriceContent/ImagePrice" },
            { "FurnitureItem.skeletonGraphic", "SkeletonGraphicPet" }, { "FurnitureItem.priceContent", "PriceContent" },
            { "FurnitureItem.unlockLvContent", "UnlockLvContent" }, { "FurnitureItem.textReason", "TextReason" },
            { "FurnitureItem.stockContent", "StockContent" }, { "FurnitureItem.textPrice", "PriceContent/TextPrice" },
            { "FurnitureItem.textUnlockLv", "UnlockLvContent/TextUnlockLv" }, { "FurnitureItem.textStockQuantity", "StockContent/TextStockQuantity" },
            // The storage pages' tab setter rebuilds the list before their Start looks the list up (Fridge/InventoryDecoration.OnClick).
            { "FridgePage.content", "ImageBg/Content/ScrollView/Viewport/Content" },
            { "InventoryPage.content", "ImageBg/Content/ScrollView/Viewport/Content" },
            // The invite popup's buttons are the ones its handler names; the code enables them (FbInviteFriendPopup.Start).
            { "FbInviteFriendPopup.inviteButton", "InviteButton" }, { "FbInviteFriendPopup.moreFriendBtn", "MoreFriendButton" },
            { "FbInviteFriendPopup.moreFriendBtnText", "MoreFriendButton/Text" },
            // Buttons (or their holders) that the code hides or disables are the ones their handler names, as in the prefab.
            // PopupLevelUp: MainScene.OnPopupButtonClick; the car mission, book, friend restaurant, lucky draw and mail pages: PageBtnClick.
            { "PopupLevelUp.btnShare", "ButtonShare" }, { "CarMissionPage.buttonOrder", "ButtonOrder" }, { "CarMissionPage.buttonFinalClaim", "ButtonFinalClaim" },
            { "BookPage.buttonOrder", "ButtonOrder" }, { "FriendMainScene.buttonAddFriend", "ButtonAddFriend" },
            { "LuckyDrawPage.buttonNext", "ButtonNext" }, { "LuckyDrawPage.buttonPrevious", "ButtonPrevious" }, { "MailPage.buttonClaimAll", "ButtonClaimAll" },
            // SettingsPage.PageBtnClick; the game-center button's holder, which Start hides.
            { "SettingsPage.ButtonSoundOn", "ButtonSfxOn" }, { "SettingsPage.ButtonSoundOff", "ButtonSfxOff" }, { "SettingsPage.buttonFB", "ButtonFb" },
            { "SettingsPage.ButtonBgmOn", "ButtonBgmOn" }, { "SettingsPage.ButtonBgmOff", "ButtonBgmOff" },
            { "SettingsPage.gameCenterContent", "ButtonGameCenter" },
            // The friends and market pages (PageBtnClick): the sign-in button until the account is bound, the invite button after.
            { "FriendPage.facebookObject", "FacebookBtn" }, { "FriendPage.inviteFdObject", "ButtonInviteFriend" },
            { "TransactionPage.facebookObject", "FacebookBtn" }, { "TransactionPage.inviteFdObject", "ButtonInviteFriend" },
            // Popup confirms (CarMissionPage.PopupButtonClick, TransactionPage.OnPopupButtonClick); MainScene.PageBtnClick; ItemDataTooltip.OnButtonClick.
            { "PopupSubMissionStar.btnConfirm", "ButtonConfirm" }, { "PopupTransactionSetItem.buttonSetItem", "ButtonSetItem" },
            { "MainScene.buttonAdsObj", "ButtonAds" }, { "ItemDataTooltip.infoBtn", "InfoBtn" },
        };

        // The animator states' clip events: state name -> "time function parameter" in time order, sent to the animator's object.
        public static readonly Dictionary<string, string[]> clipEvents = new Dictionary<string, string[]>
        {
            // A daily mission card flies to its place (DailyMissionPage.OnAnimationEvent).
            { "OrangeCard", new[] { "1 OnAnimationEvent FinishDailyMission" } }, { "YellowCard", new[] { "1 OnAnimationEvent FinishDailyMission" } },
            { "RedCard", new[] { "1 OnAnimationEvent FinishDailyMission" } }, { "GreenCard", new[] { "1 OnAnimationEvent FinishDailyMission" } },
            { "BlueCard", new[] { "1 OnAnimationEvent FinishDailyMission" } }, { "PurpleCard", new[] { "1 OnAnimationEvent FinishDailyMission" } },
            // The lucky draw machine drops the ball and shows what was won (LuckyDrawItem.OnAnimationEvent).
            { "gold", new[] { "1.5 OnAnimationEvent GetReward" } }, { "silver", new[] { "1.5 OnAnimationEvent GetReward" } },
            { "normal", new[] { "1.5 OnAnimationEvent GetReward" } },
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
