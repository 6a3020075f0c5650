/*
 * Pooled car part tagged with its kind, drop permission and source prefab.
 */
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
    public class CarPart : BasePart
    {
        public CarPartId Id;
        public bool CanDrop = true;

        public CarPart Prefab { get; set; }
    }
}
