using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// A resource that is released asynchronously (connections, channels, topics); Disposer awaits it.
    /// </summary>
    public interface IAsyncDisposable
    {
        Task DisposeAsync();
    }
}
