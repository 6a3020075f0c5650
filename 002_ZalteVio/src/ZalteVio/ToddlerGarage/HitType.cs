/*
 * An enum of two values, Bounds and Circle, numbered 0 and 1.
 */
namespace ZalteVio.ToddlerGarage
{
    public enum HitType
    {
        Bounds,
        Circle,
    }
}
