namespace ZalteVio.ToddlerGarage
{
    /// <summary>
    /// Car part slots; saved as ints, so the order stays.
    /// </summary>
    public enum CarPartId
    {
        NoPart,
        Front,
        Back,
        Wheels,
        COUNT,
    }
}
