namespace Rapid.Unity
{
    /// <summary>
    /// Maps string ids to values.
    /// </summary>
    public interface IStringLookup<T>
    {
        /// <summary>
        /// Throws when the id is not found.
        /// </summary>
        T Find(string id);
        bool TryFind(string id, out T value);
    }
}
