/*
 * A connectivity item that holds child items and can be hidden.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.ClientDiagnostics
{
    public interface IConnectivityGroupDto : IConnectivityItemDto
    {
        IEnumerable<IConnectivityItemDto> ConnectivityItems { get; }

        bool Hidden { get; }
    }
}
