namespace BrariVan.Common.Finalization
{
    /// <summary>
    /// A weak reference to a target of type <typeparamref name="T"/>, made by a factory and set with
    /// <see cref="Initialize"/>.
    /// </summary>
    public interface IWeakReference<T>
    {
        T Target { get; }

        bool IsAlive { get; }

        IWeakReference<T> Initialize(T target);
    }
}
