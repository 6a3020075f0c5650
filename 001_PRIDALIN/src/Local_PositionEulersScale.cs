/*
 * Serializable holder for a local position, Euler rotation and scale.
 */
using System;
using UnityEngine;

namespace PRIDALIN
{
    [System.Serializable]
    public class Local_PositionEulersScale
    {
        public Vector3 LocalPosition;
        public Vector3 LocalEulers;
        public Vector3 LocalScale;
    }
}
