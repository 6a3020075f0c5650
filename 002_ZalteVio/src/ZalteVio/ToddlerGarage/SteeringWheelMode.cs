/*
 * An enum of two modes, Circle and Stick, numbered 0 and 1.
 */
namespace ZalteVio.ToddlerGarage
{
    public enum SteeringWheelMode
    {
        Circle,
        Stick,
    }
}
