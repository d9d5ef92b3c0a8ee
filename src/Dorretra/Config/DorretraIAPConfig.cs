/*
 * Serializable in-app purchase item settings: an id, a list of per-store ids, an item type,
 * default title, description, currency code and price, and a game product with an amount.
 * StoreSpecificData pairs one store's product id with that store's tag. GetStoreSpecificData scans
 * an item's list for the id that belongs to a given store.
 */
using System.Collections.Generic;

namespace Dorretra.Config
{
    [System.Serializable]
    public class DorretraIAPConfigItem
    {
        public string id;
        public List<StoreSpecificData> storeSpecificData;
        public DorretraIAPConfigItemType type;

        public string defualtTitle;
        public string defualtDescription;
        public string defaultCurrencyCode;
        public double defualtPrice;

        public string gameProduct;
        public int amount;

        /// <summary>
        /// Placeholder values for a new item. The store list starts with one IOS entry, so an item
        /// built this way never has an empty list.
        /// </summary>
        public DorretraIAPConfigItem()
        {
            id = "Unity_IAP_Item_ID";
            storeSpecificData = new List<StoreSpecificData> { new StoreSpecificData("com.ios.id", DorretraIAPConfigStoreTag.IOS) };
            type = DorretraIAPConfigItemType.Consumable;
            defualtTitle = "Title";
            defualtDescription = "Description";
            defaultCurrencyCode = "CurrencyCode";
            defualtPrice = 0;
            gameProduct = "Product";
            amount = 1;
        }

        /// <summary>
        /// Each argument is stored as given, with no checks. The list is kept by reference, so
        /// later changes to the caller's list show up here.
        /// </summary>
        public DorretraIAPConfigItem(string id, List<StoreSpecificData> storeSpecificData, DorretraIAPConfigItemType type, string defualtTitle, string defualtDescription, string defaultCurrencyCode, double defualtPrice, string gameProduct, int amount)
        {
            this.id = id;
            this.storeSpecificData = storeSpecificData;
            this.type = type;
            this.defualtTitle = defualtTitle;
            this.defualtDescription = defualtDescription;
            this.defaultCurrencyCode = defaultCurrencyCode;
            this.defualtPrice = defualtPrice;
            this.gameProduct = gameProduct;
            this.amount = amount;
        }

        /// <summary>
        /// Returns the first entry whose tag matches. If two entries share a tag, the later one is
        /// never returned. Returns null when the list is null, empty or has no match.
        /// </summary>
        public StoreSpecificData GetStoreSpecificData(DorretraIAPConfigStoreTag store)
        {
            if (storeSpecificData != null && storeSpecificData.Count > 0)
            {
                for (int i = 0; i < storeSpecificData.Count; i++)
                {
                    if (storeSpecificData[i].store == store)
                    {
                        return storeSpecificData[i];
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One store's product id together with the tag of the store it belongs to.
    /// </summary>
    [System.Serializable]
    public class StoreSpecificData
    {
        public string storeSpecificId;
        public DorretraIAPConfigStoreTag store;

        public StoreSpecificData(string storeSpecificId, DorretraIAPConfigStoreTag store)
        {
            this.storeSpecificId = storeSpecificId;
            this.store = store;
        }
    }
}
