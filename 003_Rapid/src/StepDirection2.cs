namespace Rapid
{
    /// <summary>
    /// The eight grid step directions; north is +y and east is +x (see StepDirectionHelper).
    /// </summary>
    public enum StepDirection2
    {
        NoDirection,
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
