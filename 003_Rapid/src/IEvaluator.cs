namespace Rapid
{
    /// <summary>
    /// Tests a value, e.g. whether a flood fill may enter a cell holding it.
    /// </summary>
    public interface IEvaluator<T>
    {
        bool Evaluate(T value);
    }
}
