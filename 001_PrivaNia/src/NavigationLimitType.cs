namespace PrivaNia
{
    /// <summary>
    /// How a menu's navigation button shows that it cannot go further.
    /// </summary>
    public enum NavigationLimitType
    {
        GrayOut,
        Deactivate
    }
}
