namespace PrivaNia.Presentation
{
    /// <summary>
    /// Which buttons the error screen shows.
    /// </summary>
    public enum ErrorOptions
    {
        PositiveOnly,
        NegativeOnly,
        Both
    }
}
