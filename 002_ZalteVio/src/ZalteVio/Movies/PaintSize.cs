namespace ZalteVio.Movies
{
    /// <summary>
    /// Brush sizes, as indices into the colouring game's brush textures.
    /// </summary>
    public enum PaintSize
    {
        s16,
        s32,
    }
}
