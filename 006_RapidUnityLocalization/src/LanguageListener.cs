using UnityEngine;

namespace Rapid.Unity.Localization
{
    /// <summary>
    /// Base class for listeners
    /// </summary>
    public abstract class LanguageListener : MonoBehaviour, ILanguageDependent
    {
        /// <summary>
        /// Your occasion to cache references to components
        /// </summary>
        public virtual void CacheComponents()
        { }

        /// <summary>
        /// Registration requires LanguageDatabase.Awake to have run first, since it reads
        /// Current.Listeners.
        /// </summary>
        protected virtual void Awake()
        {
            CacheComponents();
            LanguageDatabase.Current.Listeners.Add(this);
        }

        public abstract void OnLanguageChanged(SystemLanguageExtended language);
    }
}
