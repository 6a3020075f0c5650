namespace Rapid.Collections
{
    /// <summary>
    /// The members BinaryHeap and StackList share: Push and Pop, with Front the next element out.
    /// </summary>
    public interface IHeap<T>
    {
        int Count { get; }
        bool IsEmpty { get; }
        T Front { get; }

        void Clear();
        void Add(T item);
        void Push(T element);
        T Pop();
        bool Remove(T item);
        bool Contains(T item);
        int IndexOf(T item);
    }
}
