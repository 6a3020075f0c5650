/*
 * Left or Right; Grid2.ShiftLoopContentsX rotates columns toward +x on Right.
 */
namespace Rapid
{
    public enum TurnDirection
    {
        Left,
        Right
    }
}
