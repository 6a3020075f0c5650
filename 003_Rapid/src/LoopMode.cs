namespace Rapid
{
    /// <summary>
    /// How an animation or timer continues at its end. Once, Off, Looping and Circular are the names some
    /// callers use for None and Loop.
    /// </summary>
    public enum LoopMode
    {
        None,
        Once = None,
        Loop,
        Reverse,
        PingPong,
        LoopInverse,
        Off = None,
        Looping = Loop,
        Circular = Loop
    }
}
