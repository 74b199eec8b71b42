namespace PrivaNia
{
    /// <summary>
    /// The addressable catalogs; each value is also the catalog's id.
    /// </summary>
    public enum AddressableCatalogType
    {
    }
}
