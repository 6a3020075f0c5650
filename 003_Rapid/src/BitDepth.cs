namespace Rapid
{
    /// <summary>
    /// Native integer depths; the byte values grow with the width, so Mask compares depths by them.
    /// </summary>
    public enum BitDepth : byte
    {
        Unsigned8 = 8,
        Signed8 = 9,
        Unsigned16 = 16,
        Signed16 = 17,
        Unsigned32 = 32,
        Signed32 = 33,
        Unsigned64 = 64,
        Signed64 = 65
    }
}
