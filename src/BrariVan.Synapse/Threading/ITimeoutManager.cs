using System;

namespace BrariVan.Synapse.Threading
{
    /// <summary>
    /// Calls back once when a timeout elapses, unless the watch is disposed first.
    /// </summary>
    public interface ITimeoutManager : IDisposable
    {
        IDisposable StartWatch<T>(TimeSpan timeout, Action<T> onTimeout, T state);
    }
}
