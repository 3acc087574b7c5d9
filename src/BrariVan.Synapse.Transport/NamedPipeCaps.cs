/*
 * Fixed limits for the named pipe transport; the server uses IoBufferSize for both buffers of
 * every pipe it creates.
 */
namespace BrariVan.Synapse.Transport
{
    internal static class NamedPipeCaps
    {
        public const int IoBufferSize = 128 * 1024;
        public const int MaxLiveConnections = 254;
        public const int ConnectionsCheckIntervalMs = 300;
    }
}
