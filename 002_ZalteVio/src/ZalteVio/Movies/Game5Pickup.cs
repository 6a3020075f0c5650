/*
 * Pooled pickup whose type tells the game what collecting it does.
 */
using Rapid.Unity;

namespace ZalteVio.Movies
{
    public class Game5Pickup : PooledObject
    {
        public PickupType Pickup;

        public enum PickupType
        {
            Normal,
            Triple,
            Super,
            Life
        }
    }
}
