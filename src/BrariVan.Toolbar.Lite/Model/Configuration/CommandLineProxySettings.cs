/*
 * Mutable holder of proxy settings; consumers see it through the read-only
 * ICommandLineProxySettings interface.
 */
namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	internal class CommandLineProxySettings : ICommandLineProxySettings
	{
		public string ProxyAddress { get; set; }
		public string ProxyUserName { get; set; }
		public string ProxyPassword { get; set; }
		public string Domain { get; set; }
		public string ProxyType { get; set; }
	}
}
