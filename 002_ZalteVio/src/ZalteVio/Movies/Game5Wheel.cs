/*
 * Spins a wheel each frame at an angular rate derived from the linear speed it is given.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class Game5Wheel : MonoExtended
    {
        public float Radius = 50.0f;

        float _rotSpeed;

        public float Speed
        {
            // Sets the rate in degrees per second as -(value / Radius) radians, for example 360 /
            // 50 = 7.2 rad, about -412.5° per second.
            set { _rotSpeed = -(value * Mathf.Rad2Deg / Radius); }
        }

        void Update()
        {
            // spin the wheel
            transform.Rotate(0f, 0f, _rotSpeed * RTime.SmoothDelta);
        }
    }
}
