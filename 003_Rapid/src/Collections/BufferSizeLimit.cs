namespace Rapid.Collections
{
    /// <summary>
    /// The smallest integer width that can index a buffer of a given size.
    /// </summary>
    public enum BufferSizeLimit
    {
        Byte,
        Short,
        Int
    }
}
