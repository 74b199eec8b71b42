namespace PrivaNia
{
    /// <summary>
    /// Abstract is the object character; the values after it, up to COUNT, are the humanoid body
    /// types, each with its own heads, faces and bodies. COUNT also stands for no body type
    /// chosen.
    /// </summary>
    public enum BodyType
    {
        Abstract,

        COUNT = 4
    }
}
