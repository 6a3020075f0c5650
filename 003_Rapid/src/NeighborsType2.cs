namespace Rapid
{
    /// <summary>
    /// Which grid neighbours count: the four parallel ones, the four diagonal ones, or all eight.
    /// </summary>
    public enum NeighborsType2
    {
        None = 0,
        Parallel = 1,
        Diagonal = 2,
        All = Parallel | Diagonal
    }
}
