/*
 * Three unlock kinds the app tells apart: InAppUnlock, Light and Full.
 */
namespace ZalteVio
{
    public enum AppUnlockType
    {
        InAppUnlock,
        Light,
        Full,
    }
}
