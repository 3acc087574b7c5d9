/*
 * Five connectivity states, including Testing and PartiallyConnected, for client diagnostics
 * dialogs.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
	public enum AggregatedConnectivityStatus { Unknown, Testing, Connected, NotConnected, PartiallyConnected }
}
