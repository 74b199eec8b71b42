namespace PrivaNia
{
    /// <summary>
    /// Content of one character part, looked up by its id.
    /// </summary>
    public interface ICharacterContent
    {
        int Id { get; }
    }
}
