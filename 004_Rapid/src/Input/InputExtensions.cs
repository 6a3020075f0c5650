using UnityEngine;

namespace Rapid.Input
{
    public static class InputExtensions
    {
        public static bool ToBool(this ButtonState state)
        {
            // Relies on the ButtonState declaration order: every state declared up to Down
            // counts as pressed.
            return state <= ButtonState.Down;
        }
    }
}
