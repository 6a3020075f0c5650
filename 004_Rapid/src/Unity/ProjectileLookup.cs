using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Unity
{
    /// <summary>
    /// A lookup for <see cref="Projectile"/>'s.
    /// They have read-only indices on each so you can have them index 
    /// a reference list.
    /// </summary>
    [Serializable]
    public class ProjectileLookup : IStringLookup<int>
    {
        /// <summary>
        /// Ids of the projectiles. Supplied on first init. Don't alter after that 
        /// or modification changes will be ignored since a look-up is already baked!
        /// </summary>
        public List<string> Ids;
        /// <summary>
        /// Codes of the projectiles. Supplied on first init. Don't alter after that 
        /// or modification changes will be ignored since a look-up is already baked!
        /// </summary>
        public List<int> Codes;

        /// <summary>
        /// RicochetEffects is indexed by the same position as Codes, through CodeToIndex.
        /// </summary>
        public List<MultiEffect> RicochetEffects;
        List<int> codeToIndex;




        /// <summary>
        /// Maps a projectile code to its position in Codes. Unused codes map to 0, which is the
        /// first entry.
        /// </summary>
        public List<int> CodeToIndex
        {
            get { return codeToIndex; }
            protected set { codeToIndex = value; }
        }

        public int Count
        {
            get { return Codes.Count; }
        }

        /// <summary>
        /// An empty list is replaced with null, so callers must null-check RicochetEffects after
        /// Initialize.
        /// </summary>
        internal static bool TryInitializeEffects(ref List<MultiEffect> effects, object sender)
        {
            if (effects == null ||
                effects.Count == 0)
            {
                effects = null;
                return false;
            }

            for (var i = 0; i < effects.Count; i++)
            {
                effects[i].TryInitialize(sender);
            }

            return true;
        }


        /// <summary>
        /// Initializes this instance for use.
        /// </summary>
        public void Initialize()
        {
            // An existing table is reused, so a second call only grows it and overwrites entries.
            CodeToIndex = CodeToIndex ?? new List<int>(Mathr.NextPowerOfTwo(Codes.Count));

            for (var i = 0; i < Codes.Count; i++)
            {
                var code = Codes[i];
                // This limit bounds the dense table size, since its length is max code + 1.
                // Negative codes are not rejected and would fail when indexing.
                if (code > 10000)
                    throw new Exception("To high code indices is not allowed (>10000): " + code);

                // Pads the table with zeros until the code is a valid index.
                while (!(CodeToIndex.Count > code))
                    CodeToIndex.Add(0);
            }

            // With duplicate codes, the last index wins.
            for (var i = 0; i < Codes.Count; i++)
                CodeToIndex[Codes[i]] = i;


            TryInitializeEffects(ref RicochetEffects, null);
        }

        /// <summary>
        /// Tries to find the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="code">If it finds the id, it will out the code.</param>
        /// <returns></returns>
        public bool TryFind(string id, out int code)
        {
            // Linear search with an exact, case-sensitive match. The first duplicate id wins.
            for (var i = 0; i < Ids.Count; i++)
            {
                if (Ids[i] == id)
                {
                    code = Codes[i];
                    return true;
                }
            }
            // Failure returns -1.
            code = -1;
            return false;
        }

        /// <summary>
        /// Tries to find the specified identifier ignoring character case.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="code">If it find the id, it will out the code.</param>
        /// <returns></returns>
        public bool TryFindIgnoreCase(string id, out int code)
        {
            for (var i = 0; i < Ids.Count; i++)
            {
                if (StringTools.EqualsAnyCase(Ids[i], id))
                {
                    code = Codes[i];
                    return true;
                }
            }
            code = -1;
            return false;
        }

        /// <summary>
        /// Finds the code by specified ID.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        /// <exception cref="Exception">Could not find projectile code \" + id + \"</exception>
        public int Find(string id)
        {
            for (var i = 0; i < Ids.Count; i++)
            {
                if (Ids[i] == id)
                    return Codes[i];
            }
            throw new Exception("Could not find projectile code \"" + id + "\"");
        }

        /// <summary>
        /// Adds the specified id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="code">Add.</param>
        public void Add(string id, int code)
        {
            // Ids and Codes must stay parallel. Added entries are not in CodeToIndex until
            // Initialize runs again.
            Ids.Add(id);
            Codes.Add(code);
        }

        /// <summary>
        /// Finds the identifier by the specified code.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="Exception">Could not find projectile id \" + id + \"</exception>
        public string FindByValue(int code)
        {
            for (var i = 0; i < Ids.Count; i++)
            {
                if (Codes[i] == code)
                    return Ids[i];
            }

            throw new Exception("Could not find projectile id \"" + code + "\"");
        }


        /// <summary>
        /// Called when a projectile is ricocheting.
        /// </summary>
        /// <param name="projectileCode">The projectile code.</param>
        /// <param name="hit">The hit.</param>
        public void OnRicochet(int projectileCode, ref RaycastHit hit)
        {
            OnRicochet(projectileCode, hit.point, hit.normal);
        }

        /// <summary>
        /// Called when a projectile is ricocheting.
        /// </summary>
        /// <param name="projectileCode">The projectile code.</param>
        /// <param name="point">The  point.</param>
        /// <param name="normal">The normal.</param>
        public void OnRicochet(int projectileCode, Vector3 point, Vector3 normal)
        {
            // Out-of-range codes are ignored without error. Codes absent from Codes but below
            // Count still map to index 0.
            if (RicochetEffects == null ||
                projectileCode < 0 ||
                projectileCode >= CodeToIndex.Count)
                return;


            var projectileEffect = RicochetEffects[CodeToIndex[projectileCode]];
            // Rotates the effect's up axis onto the surface normal.
            projectileEffect.Spawn(point, Quaternion.FromToRotation(Vector3.up, normal));
        }

        /// <summary>
        /// Called when a projectile is ricocheting.
        /// </summary>
        /// <param name="projectileCode">The projectile code.</param>
        /// <param name="point">The  point.</param>
        /// <param name="rotation">The rotation.</param>
        public void OnRicochet(int projectileCode, Vector3 point, Quaternion rotation)
        {
            if (RicochetEffects == null ||
                projectileCode < 0 ||
                projectileCode >= CodeToIndex.Count)
                return;


            // RicochetEffects is null after Initialize if it was empty, so nothing is spawned then.
            var projectileEffect = RicochetEffects[CodeToIndex[projectileCode]];
            projectileEffect.Spawn(point, rotation);
        }
    }
}
