namespace ZalteVio.ToddlerGarage
{
    /// <summary>
    /// Animation indices of the garage's pop-up tools and tabs.
    /// </summary>
    public enum ToolState
    {
        StartPopup,
        EndPopup,
    }
}
