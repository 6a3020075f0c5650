/*
 * Up or Down; Grid2.ShiftLoopContentsY rotates rows toward +y on Up.
 */
namespace Rapid
{
    public enum HeadDirection
    {
        Up,
        Down
    }
}
