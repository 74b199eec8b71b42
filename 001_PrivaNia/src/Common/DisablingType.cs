namespace PrivaNia.Common
{
    /// <summary>
    /// What a conditionally drawn field does when its condition fails: it is shown read-only, or
    /// not drawn.
    /// </summary>
    public enum DisablingType
    {
        ReadOnly,
        DontDraw
    }
}
