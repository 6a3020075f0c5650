namespace Rapid
{
    /// <summary>
    /// The nine anchor points of a rectangle, plus None; helpers are in AnchorHelper.
    /// </summary>
    public enum RectangleAnchor2
    {
        None,
        Center,
        Left,
        Right,
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
