namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// Whether a piece on the stage is a character, which gets limb controls, or an object.
    /// </summary>
    public enum StageObjectType
    {
        Character,
        Object
    }
}
