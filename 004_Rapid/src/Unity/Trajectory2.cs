using UnityEngine;

namespace Rapid.Unity
{
    /// <summary>
    /// Class for working with trajectory math (arc based calculation).
    /// </summary>
    public static class Trajectory2
    {
        /// <summary>
        /// Gets a Distance value based on a constant velocity and time.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static float GetDistance(float velocity, float time)
        {
            // Uniform motion: 10 units/s for 2 s gives 20.
            return velocity*time;
        }

        /// <summary>
        /// Gets a Distance value based on velocity, a constant force (ie. gravity) and time.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="constantForce"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static float GetDistance(float velocity, float constantForce, float time)
        {
            // This is v*t - g*t*t/2, the distance travelled after time t under constant acceleration. For v=10,
            // g=9.8 and t=1 it gives 5.1.
            return velocity*time - 0.5f*constantForce*time*time;
        }

        /// <summary>
        /// Gets a Velocity value based on a distance and traveling time.
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static float GetVelocity(float distance, float time)
        {
            // time 0 divides by zero (infinity or NaN).
            return distance/time;
        }

        /// <summary>
        /// Gets a Time value based on a constant velocity and a distance.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static float GetTime(float velocity, float distance)
        {
            // Zero velocity yields infinity or NaN.
            return distance/velocity;
        }


        /// <summary>
        /// Gets a Distance value based on a constant velocity and time.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static Vector2 GetDistance(Vector2 velocity, float time)
        {
            return velocity*time;
        }

        /// <summary>
        /// Gets a Distance value based on velocity, a constant force (ie. gravity) and time.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="gravity"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static Vector2 GetDistance(Vector2 velocity, Vector2 gravity, float time)
        {
            // Component-wise v*t - g*t*t/2, the position at time t.
            return velocity*time - gravity*(0.5f*time*time);
        }

        /// <summary>
        /// Gets a Velocity value based on a distance and traveling time.
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static Vector2 GetVelocity(Vector2 distance, float time)
        {
            return distance/time;
        }

        /// <summary>
        /// Gets a Time value based on a constant velocity and a distance.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static float GetTime(Vector2 velocity, float distance)
        {
            // Uses speed, so direction is ignored; a zero vector divides by zero.
            return distance/velocity.Magnitude();
        }


        /// <summary>
        /// Calculating the required force to reach a certain distance.
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="gravity"></param>
        /// <returns></returns>
        public static float GetRequiredForce(float distance, float gravity)
        {
            // Scales distance by the negated gravity. For distance 5 and gravity -9.8 the result
            // is 49.
            return distance*-gravity;
        }

        /// <summary>
        /// Calculating the required force to reach a certain distance.
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="gravity"></param>
        /// <returns></returns>
        public static Vector2 GetRequiredForce(Vector2 distance, Vector2 gravity)
        {
            // Component-wise product with the negated gravity vector.
            return VMath.Multiply(distance, -gravity);
        }
    }
}
