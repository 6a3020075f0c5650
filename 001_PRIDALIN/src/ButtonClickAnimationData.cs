/*
 * Pairs a MonoBehaviour with the name of a method on it, so both travel as one value.
 */
using UnityEngine;

namespace PRIDALIN
{
    public struct ButtonClickAnimationData
    {
        public MonoBehaviour Caller;
        public string MethodToCall;

        public ButtonClickAnimationData(MonoBehaviour caller,string methodToCall)
        {
            this.Caller = caller;
            this.MethodToCall = methodToCall;
        }
    }
}
