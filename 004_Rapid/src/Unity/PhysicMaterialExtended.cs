using System.IO;
using System;
using Rapid.IO;
using UnityEngine;

namespace Rapid.Unity
{
    /// <summary>
    /// Controls reacting collisions with objects that belongs to this physics material.
    /// </summary>
    [Serializable]
    public class PhysicMaterialExtended : ScriptableObject, Collections.IResource, IBinarySerializable
    {
        /// <summary>
        /// Written first so a reader can tell the layout apart.
        /// </summary>
        const int PhysicMaterialExtendedBinVersion = 1;


        /// <summary>
        /// The material reference (hopefully shared with the collider/rigidbody).
        /// </summary>
        public PhysicMaterial Material;
        /// <summary>
        /// Descending decibel/volume values indicating the soundValue will not be played 
        /// (and instead the next soundValue will) if the collision volume/decibel is under 
        /// that value.
        /// </summary>
        public float[] CollisionImpactThresholds;
        /// <summary>
        /// Collision soundValue effects to play upon a collision with sliding/scraping disabled.
        /// </summary>
        public MultiEffect[] CollisionEffects;

        /// <summary>
        /// Descending decibel/volume values indicating the scrapeValue will not be played 
        /// (and instead the next scrapeValue will) if the scrapeValue/slide volume/decibel 
        /// is under that value.
        /// </summary>
        public float[] CollisionDragThresholds;
        /// <summary>
        /// Collision scrape to play upon a collision with sliding/scraping enabled.
        /// </summary>
        public MultiEffect[] CollisionDragEffects;


        /// <summary>
        /// Look-up table (extended) for projectile impacts. Mapped by code.
        /// </summary>
        public MultiEffect[] ProjectileHitEffects;
        /// <summary>
        /// Indexed by projectile code and holds an index into ProjectileHitEffects.
        /// </summary>
        int[] projectileHitLookup;
        public bool ProjectilesBounce = true;





        [SerializeIgnore]
        public int[] ProjectileHitLookup
        {
            get { return projectileHitLookup; }
            set { projectileHitLookup = value; }
        }

        /// <summary>
        /// An empty array becomes null so that null alone means no effects.
        /// </summary>
        internal static bool TryInitializeEffects(ref MultiEffect[] effects, object sender)
        {
            if (effects == null ||
                effects.Length == 0)
            {
                effects = null;
                return false;
            }

            for (var i = 0; i < effects.Length; i++)
            {
                effects[i].TryInitialize(sender);
            }

            return true;
        }


        /// <summary>
        /// Gets or sets the Asset Name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            // Name and Id both read the PhysicMaterial's name, so Material must be assigned.
            get { return Material.name; }
            set { Material.name = value; }
        }

        /// <summary>
        /// Gets the Asset Id.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id
        {
            get { return Material.name; }
        }


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public virtual void Initialize()
        {
            // Without effects the thresholds are dropped too, keeping the two arrays' null state
            // in step.
            if (!TryInitializeEffects(ref CollisionEffects, null))
            {
                CollisionImpactThresholds = null;
            }


            if (!TryInitializeEffects(ref CollisionDragEffects, null))
            {
                CollisionDragThresholds = null;
            }

            // An empty ProjectileHitEffects becomes null, which InitializeProjectileLookup
            // allows for.
            TryInitializeEffects(ref ProjectileHitEffects, null);
        }

        /// <summary>
        /// Initializes the physics metal projectile look-up.
        /// </summary>
        /// <param name="codeLookup">The code lookup.</param>
        public void InitializeProjectileLookup(IStringLookup<int> codeLookup)
        {
            if (ProjectileHitEffects == null)
            {
                ProjectileHitLookup = new int[0];
                return;
            }

            // Sized by the largest code so every mapped code fits. Unlisted codes keep 0, the
            // first effect.
            var size = 0;
            for (var i = 0; i < ProjectileHitEffects.Length; i++)
            {
                size = Math.Max(size, codeLookup.Find(ProjectileHitEffects[i].Id) + 1);
            }
            ProjectileHitLookup = new int[size];
            for (var i = 0; i < ProjectileHitEffects.Length; i++)
            {
                // Each effect's Id must resolve to a code; Find throws otherwise.
                ProjectileHitLookup[codeLookup.Find(ProjectileHitEffects[i].Id)] = i;
            }
        }





        #region Effect triggers ================================

        /// <summary>
        /// Collides the specified impact force.
        /// </summary>
        /// <param name="collision">The collision.</param>
        public virtual void Collide(Collision collision)
        {
            if (CollisionEffects == null)
                return;

            var collisionVelocity = collision.relativeVelocity;
            // With no thresholds every contact spawns the first effect whatever the force.
            if (CollisionImpactThresholds == null)
            {
                for (var i = 0; i < collision.contacts.Length; i++)
                {
                    var normal = collision.contacts[i].normal;
                    CollisionEffects[0].Spawn(collision.contacts[i].point, Quaternion.FromToRotation(Vector3.up, normal));
                }
                return;
            }

            for (var i = 0; i < collision.contacts.Length; i++)
            {
                var normal = collision.contacts[i].normal;

                // Component of the relative velocity along the contact normal.
                var collisionImpactForce = collisionVelocity.Dot(normal);
                var collisionDragForce = VMath.GetDrag(collisionVelocity, normal);
                var effectRotation = Quaternion.FromToRotation(Vector3.up, normal);

                // Tangential motion stronger than normal motion is treated as a slide.
                // CollisionDragThresholds may be null here even when impact thresholds exist.
                if (collisionDragForce > collisionImpactForce)
                {
                    OnDrag(collision.contacts[i].point, normal, collisionDragForce);
                }
                else
                {
                    var impactIndex = GetImpactIndex(collisionImpactForce);
                    if (impactIndex >= 0)
                        CollisionEffects[impactIndex].Spawn(collision.contacts[i].point, effectRotation);
                }
            }
        }



        /// <summary>
        /// Called when an impact occurs on a physics material with a specific point, normal and force.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="normal">The normal.</param>
        /// <param name="impactForce">The impact force.</param>
        public void OnImpact(Vector3 point, Vector3 normal, float impactForce)
        {
            if (CollisionEffects == null)
                return;

            if (CollisionImpactThresholds == null)
            {
                CollisionEffects[0].Spawn(point, Quaternion.FromToRotation(Vector3.up, normal));
                return;
            }

            // -1 means the force fell below every threshold, and nothing spawns.
            var impactIndex = GetImpactIndex(impactForce);
            if (impactIndex >= 0)
                CollisionEffects[impactIndex].Spawn(point, Quaternion.FromToRotation(Vector3.up, normal));
        }

        /// <summary>
        /// Called when a drag occurs on a physics material with a specific point, normal and force.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="normal">The normal.</param>
        /// <param name="dragForce">The drag force.</param>
        public void OnDrag(Vector3 point, Vector3 normal, float dragForce)
        {
            if (CollisionDragEffects == null)
                return;

            if (CollisionDragThresholds == null)
            {
                CollisionDragEffects[0].Spawn(point, Quaternion.FromToRotation(Vector3.up, normal));
                return;
            }

            var dragIndex = GetDragIndex(dragForce);
            if (dragIndex >= 0)
                CollisionDragEffects[dragIndex].Spawn(point, Quaternion.FromToRotation(Vector3.up, normal));
        }

        #endregion


        #region Effect Index queries =========================

        /// <summary>
        /// Gets the impact <see cref="MultiEffect"/> for a certain force (based on thresholds).
        /// </summary>
        /// <param name="impactForce">The impact force.</param>
        /// <returns></returns>
        public MultiEffect GetImpactEffect(float impactForce)
        {
            if (CollisionEffects == null)
                return null;

            if (CollisionImpactThresholds == null)
                return CollisionEffects[0];

            var index = GetImpactIndex(impactForce);
            return index < 0 ? null : CollisionEffects[index];
        }

        /// <summary>
        /// Gets the slide <see cref="MultiEffect"/> for a certain force (based on thresholds).
        /// </summary>
        /// <param name="dragForce">The drag force.</param>
        /// <returns></returns>
        public MultiEffect GetSlideEffect(float dragForce)
        {
            // Null thresholds return null, though OnDrag would spawn the first drag effect in that
            // case.
            if (CollisionDragThresholds == null)
                return null;

            var index = GetDragIndex(dragForce);
            return index < 0 ? null : CollisionDragEffects[index];
        }


        /// <summary>
        /// Gets the impact <see cref="MultiEffect"/> index for a certain force (based on thresholds).
        /// </summary>
        /// <param name="impactForce">The impact force.</param>
        /// <returns>The index or -1 if no match was found.</returns>
        public int GetImpactIndex(float impactForce)
        {
            // The first threshold at or below the force wins. With descending thresholds such as
            // [10,5,1], a force of 3 gives index 2. Thresholds must not be null here.
            for (var i = 0; i < CollisionImpactThresholds.Length; i++)
            {
                var threshold = CollisionImpactThresholds[i];
                if (impactForce >= threshold)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Gets the slide <see cref="MultiEffect"/> index for a certain force (based on thresholds).
        /// </summary>
        /// <param name="dragForce">The drag force.</param>
        /// <returns>The index or -1 if no match was found.</returns>
        public int GetDragIndex(float dragForce)
        {
            // Same first-match rule as GetImpactIndex, over the drag thresholds.
            for (var i = 0; i < CollisionDragThresholds.Length; i++)
            {
                var threshold = CollisionDragThresholds[i];
                if (dragForce >= threshold)
                    return i;
            }

            return -1;
        }

        #endregion


        #region Projectiles =============================

        /// <summary>
        /// Called when a projectile has hit this material and the surface type is enabled.
        /// Will play a sound thru the spawner that is supposed to be around the hit location.
        /// </summary>
        /// <param name="projectileCode">The projectile code.</param>
        /// <param name="point"> point.</param>
        /// <param name="rotation">The rotation.</param>
        public void OnProjectileHit(int projectileCode, Vector3 point, Quaternion rotation)
        {
            if (ProjectileHitEffects == null)
                return;

            // A negative code selects the default first effect.
            if (projectileCode < 0)
            {
                ProjectileHitEffects[0].Spawn(point, rotation);
                return;
            }

            // Codes past ProjectileHitLookup.Length are unlisted and keep 0, the first effect.
            var index = projectileCode < ProjectileHitLookup.Length ? ProjectileHitLookup[projectileCode] : 0;
            if (index >= 0 &&
                index < ProjectileHitEffects.Length)
                ProjectileHitEffects[index].Spawn(point, rotation);
        }

        #endregion




        public void WriteBytes(BinaryWriter writer)
        {
            // The field order below defines the binary layout; readers must follow it exactly.
            writer.Write(PhysicMaterialExtendedBinVersion);

            writer.Write(Id);
            {
                var material = Material;
                writer.Write((int)material.bounceCombine);
                writer.Write(material.bounciness);
                writer.Write(material.dynamicFriction);
                writer.Write(material.dynamicFriction2);
                writer.Write((int)material.frictionCombine);
                UnityBinarySerialization.Write(writer, material.frictionDirection2);
                writer.Write(material.staticFriction);
                writer.Write(material.staticFriction2);
            }

            // Each array is written as its length, -1 for null (Initialize turns an empty array
            // into null), then its items.
            WriteEffects(writer, ProjectileHitEffects);

            writer.Write(ProjectilesBounce);

            WriteEffects(writer, CollisionEffects);
            WriteThresholds(writer, CollisionImpactThresholds);
            WriteEffects(writer, CollisionDragEffects);
            WriteThresholds(writer, CollisionDragThresholds);
        }

        /// <summary>
        /// Reads what WriteBytes wrote, into a new PhysicMaterial; an unknown version reads nothing
        /// more.
        /// </summary>
        public void ReadBytes(BinaryReader reader)
        {
            if (reader.ReadInt32() != PhysicMaterialExtendedBinVersion) return;

            Material = new PhysicMaterial(reader.ReadString());
            {
                var material = Material;
                material.bounceCombine = (PhysicMaterialCombine)reader.ReadInt32();
                material.bounciness = reader.ReadSingle();
                material.dynamicFriction = reader.ReadSingle();
                material.dynamicFriction2 = reader.ReadSingle();
                material.frictionCombine = (PhysicMaterialCombine)reader.ReadInt32();
                material.frictionDirection2 = UnityBinarySerialization.ReadVector3(reader);
                material.staticFriction = reader.ReadSingle();
                material.staticFriction2 = reader.ReadSingle();
            }

            ProjectileHitEffects = ReadEffects(reader);

            ProjectilesBounce = reader.ReadBoolean();

            CollisionEffects = ReadEffects(reader);
            CollisionImpactThresholds = ReadThresholds(reader);
            CollisionDragEffects = ReadEffects(reader);
            CollisionDragThresholds = ReadThresholds(reader);
        }

        static void WriteEffects(BinaryWriter writer, MultiEffect[] effects)
        {
            writer.Write(effects != null ? effects.Length : -1);
            for (var i = 0; effects != null && i < effects.Length; i++)
            {
                effects[i].WriteBytes(writer);
            }
        }

        static MultiEffect[] ReadEffects(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            if (length < 0) return null;
            var effects = new MultiEffect[length];
            for (var i = 0; i < length; i++)
            {
                effects[i] = new MultiEffect();
                effects[i].ReadBytes(reader);
            }
            return effects;
        }

        static void WriteThresholds(BinaryWriter writer, float[] thresholds)
        {
            writer.Write(thresholds != null ? thresholds.Length : -1);
            for (var i = 0; thresholds != null && i < thresholds.Length; i++)
            {
                writer.Write(thresholds[i]);
            }
        }

        static float[] ReadThresholds(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            if (length < 0) return null;
            var thresholds = new float[length];
            for (var i = 0; i < length; i++)
            {
                thresholds[i] = reader.ReadSingle();
            }
            return thresholds;
        }
    }
}
