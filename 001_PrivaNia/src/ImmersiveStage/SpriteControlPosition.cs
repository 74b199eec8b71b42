namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// The corner of a selected piece's frame where a resize control sits.
    /// </summary>
    public enum SpriteControlPosition
    {
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft
    }
}
