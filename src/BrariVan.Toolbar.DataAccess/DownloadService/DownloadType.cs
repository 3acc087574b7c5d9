using System;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    /// <summary>
    /// ConcurrentOrSequential has the same value as Concurrent, so the two cannot be told apart
    /// once assigned. Flag checks must not depend on the difference.
    /// </summary>
    [Flags]
    public enum DownloadType
    {
        Sequential = 0x00,
        Concurrent = 0x01,
        ConcurrentOrSequential = 0x01 // Indicates to queue the request to the host's sequential or concurrent queue as appropriate
    }
}
