/*
 * Callback a game raises when it quits, taking no arguments.
 */
namespace ZalteVio
{
    public delegate void GameQuit();
}
