/*
 * Contract that asynchronously tests connectivity to a URL and reports the connection result.
 */
using BrariVan.Toolbar.DataAccess.TestConnection;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.WebSocket
{
	public interface IWebSocketChecker
	{
		Task< ConnectionResult > CheckConnectivity( string url );
	}
}
