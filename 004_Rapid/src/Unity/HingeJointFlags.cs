/*
 * Byte flags for hinge motor, limits and spring; Default is 6 and All is 7.
 */
using System;

namespace Rapid.Unity
{
    [Flags]
    public enum HingeJointFlags : byte
    {
        UseMotor = 1, 
        UseLimits = 1 << 1,
        UseSpring = 1 << 2,

        Default = UseLimits | UseSpring,
        All = UseMotor | UseLimits | UseSpring
    }
}
