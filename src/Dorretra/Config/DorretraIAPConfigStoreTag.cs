namespace Dorretra.Config
{
    /// <summary>
    /// The store a store-specific product id belongs to.
    /// </summary>
    public enum DorretraIAPConfigStoreTag
    {
        IOS,
        GooglePlay
    }
}
