namespace PrivaNia.Common
{
    /// <summary>
    /// How a conditionally drawn field compares the other property with the given values.
    /// </summary>
    public enum ComparisonType
    {
        Equals
    }
}
