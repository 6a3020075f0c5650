/*
 * Pooled scene object with a hit shape: either an axis-aligned box kept as offsets from the
 * object's position, or a circle whose radius is BoundsMax.x. DistanceFromBounds measures a point
 * against that shape, and the debug draw methods show it. The editor context commands fill the box
 * offsets from the renderer bounds of the object and its children. Spawn activates the object, and
 * DeSpawn detaches it from its parent before handing it back to the pool.
 */
using UnityEngine;
using Rapid.Unity;
using Rapid.Sprites;

namespace ZalteVio.ToddlerGarage
{
    public class BasePart : PooledObject
    {
        public int CarIndex { get; set; }
        public int PositionIndex { get; set; }

        /// <summary>
        /// Selects the shape used by DistanceFromBounds and the debug draws. Any value other than
        /// Bounds or Circle makes DistanceFromBounds return float.MaxValue on both axes and makes
        /// the debug draws draw nothing.
        /// </summary>
        public HitType BoundsType;

        /// <summary>
        /// These are offsets from Position2, not world coordinates. HitBounds adds the current
        /// position each time it is read, so the box moves with the object.
        /// </summary>
        public Vector2 BoundsMin;
        public Vector2 BoundsMax;

        public bool IsSprite { get; set; }

        public Aabb2 HitBounds
        {
            get
            {
                var p = Position2;
                return new Aabb2(p + BoundsMin, p + BoundsMax);
            }
        }

        public float Radius
        {
            get
            {
                // BoundsMax.x is always returned as the radius, so in circle mode BoundsMin has no
                // effect.
                return this.BoundsMax.x;
            }
        }

        public Vector2 DistanceFromBounds(Vector2 point)
        {
            if (BoundsType == HitType.Bounds)
            {
                // Returns the vector from the nearest point of the box to the point, which is zero
                // when the point is inside. Example: box (0,0)-(2,2) and point (3,1) give nearest
                // (2,1) and a result of (1,0).
                var nearestPoint = HitBounds.Clamp(point);
                return point - nearestPoint;
            }
            if (BoundsType == HitType.Circle)
            {
                var d = point - Position2;
                var m = d.Magnitude();
                // Shortens the center offset to the part that lies outside the radius. Example:
                // radius 1 and a point 3 units away gives d scaled by 1/3*2, so the length is 2.
                // Inside the circle Max clamps to 0, so the result is the zero vector.
                return d * (1.0f / m * Rapid.Mathr.Max(m - this.Radius, 0.0f));
            }
            return new Vector2(float.MaxValue, float.MaxValue);
        }

        public override void Spawn()
        {
            SetActive(true);
        }

        public override void DeSpawn()
        {
            // Detaching first means the pooled copy is no longer moved, or destroyed, with the
            // hierarchy that GetPart placed it under.
            transform.parent = null;
            base.DeSpawn();
        }

        protected virtual void OnDrawGizmosSelected()
        {
            if (enabled == false) return;

            DebugDrawBounds(Color.red);
        }

        [ContextMenu("Auto adjust")]
        public void AutoAdjust()
        {
            if(BoundsType != HitType.Circle)
            {
                var spriteComp = GetComponent<Rapid.Sprites.Sprite>();
                if(spriteComp != null)
                {
                    // For box shapes only, the sprite pivot is centered before measuring, so the
                    // bounds generated next reflect the moved sprite.
                    spriteComp.CenterPivot(Vector2.zero);
                }
            }
            AutoGenerateBounds();
        }
        [ContextMenu("Auto Generate Bounds")]
        public void AutoGenerateBounds()
        {
            var b = gameObject.GetRendererBoundsInChildren(true);
            var p = gameObject.GetComponent<Transform>().position;
            // Turns world-space renderer bounds into offsets from the transform position, which
            // matches how HitBounds adds Position2 back. The z component is dropped when assigning
            // to Vector2.
            BoundsMin = b.min - p;
            BoundsMax = b.max - p;
        }

        public void DebugDrawBounds(Color c)
        {
            switch (BoundsType)
            {
                case HitType.Bounds:
                    var b = HitBounds;
                    // The box is drawn at the object's own z. This overload passes no duration,
                    // while the circle call passes 0.0f in the place where the other overload
                    // passes its duration.
                    Drawing.DebugDrawBox2(b.Min, b.Max, c, Position3.z);
                    break;
                case HitType.Circle:
                    Drawing.DebugDrawCircle2(Position2, Radius, c, 0.0f, 12);
                    break;
            }
        }

        public void DebugDrawBounds(Color c, float duration)
        {
            switch (BoundsType)
            {
                case HitType.Bounds:
                    var b = HitBounds;
                    Drawing.DebugDrawBox2(b.Min, b.Max, c, Position3.z, duration);
                    break;
                case HitType.Circle:
                    Drawing.DebugDrawCircle2(Position2, Radius, c, duration, 12);
                    break;
            }
        }
    }
}
