using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// A resource that is released asynchronously (connections, channels, topics); Disposer awaits it.
    /// Each one can also be disposed synchronously.
    /// </summary>
    public interface IAsyncDisposable : IDisposable
    {
        Task DisposeAsync();
    }
}
