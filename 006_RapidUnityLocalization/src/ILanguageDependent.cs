namespace Rapid.Unity.Localization
{
    /// <summary>
    /// Receives a notification whenever the current language changes
    /// </summary>
    public interface ILanguageDependent
    {
        /// <summary>
        /// Called after the database has already reloaded its text for the new language.
        /// </summary>
        void OnLanguageChanged(SystemLanguageExtended language);
    }
}
