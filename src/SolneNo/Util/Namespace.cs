// GameDataManager imports SolneNo.Util; nothing in it is used any more (UnityPurchasingManager is in Stores).
namespace SolneNo.Util { }
