namespace PrivaNia
{
    /// <summary>
    /// None is -1, for characters without expressions; the expressions run from Happy at 0 up
    /// to COUNT, one per expression button and in the order of the expression item list.
    /// </summary>
    public enum CharacterExpression
    {
        None = -1,

        Happy,

        COUNT = 6
    }
}
