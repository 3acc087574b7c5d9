/*
 * An address to probe: its URL, probe method and ports.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.ClientDiagnostics
{
    public interface IConnectivityAddressDto : IConnectivityItemDto
    {
        string Url { get; }

        CheckConnectivityMethod Method { get; }

        IEnumerable<int> Ports { get; }
    }
}
