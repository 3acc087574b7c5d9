/*
 * Read-only proxy values from which LiteProxySettingsRepository derives the proxy type, address
 * and credentials.
 */
namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	public interface ICommandLineProxySettings
	{
		string ProxyAddress { get; }
		string ProxyUserName { get; }
		string ProxyPassword { get; }
		string Domain { get; }
		string ProxyType { get; }
	}
}
