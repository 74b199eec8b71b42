namespace PrivaNia
{
    /// <summary>
    /// The element categories, 0 to 11, in the order of the category buttons.
    /// </summary>
    public enum ElementCategory
    {
    }
}
