namespace ZalteVio.ToddlerGarage
{
    /// <summary>
    /// Interior part slots; saved as ints, so the order stays.
    /// </summary>
    public enum InteriorPartId
    {
        NoPart,
        Radio,
        SpecialButton,
        Levers,
        SteeringWheel,
        Panel,
        Board,
    }
}
