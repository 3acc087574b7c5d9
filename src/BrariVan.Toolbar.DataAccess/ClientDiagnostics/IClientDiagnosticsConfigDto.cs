/*
 * Defines the base connectivity item (title, script, description, id) and the diagnostics config,
 * which lists app-level items.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.ClientDiagnostics
{
    public interface IConnectivityItemDto
    {
        string Title { get; }
        string Script { get; }
        string Description { get; }
        int Id { get; }
    }

    public interface IClientDiagnosticsConfigDto
    {
        IEnumerable<IConnectivityAppDto> ConnectivityDiagnosticItems { get; }
    }
}
