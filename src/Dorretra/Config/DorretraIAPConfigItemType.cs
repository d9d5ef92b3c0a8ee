namespace Dorretra.Config
{
    /// <summary>
    /// Kind of a purchasable item, as the store's product types.
    /// </summary>
    public enum DorretraIAPConfigItemType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
