/*
 * Exposes broker endpoints, two websocket URIs and a pipe address, both as plain values and as
 * tasks, plus the toolbar's Plexus instance id.
 */
using Plexus;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropConnectionSettingsProvider
{
    Uri WebSocketServerAddress          { get; }
    Uri WebSocketSecureServerAddress    { get; }
    string PipeServerAddress            { get; }
    Task<Uri> WebSocketServerAddressTask { get; }
    Task<Uri> WebSocketSecureServerAddressTask { get; }
    Task<string> PipeServerAddressTask { get; }
    UniqueId ToolbarPlexusInstanceId    { get; }
}
