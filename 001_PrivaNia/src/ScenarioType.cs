namespace PrivaNia
{
    /// <summary>
    /// The two backdrop types, in the order of the type buttons.
    /// </summary>
    public enum ScenarioType
    {
        Day,
        Night
    }
}
