/*
 * Read-only snapshot of machine details: memory, processor, OS and session, culture, default
 * browser, installed runtimes and plugins, video adapter and theme. The autostart state is a
 * nullable bool, so it can be reported as unknown.
 */
namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec;

public interface ISystemSpecification
{
	long AvailableMemoryMB { get; }
	string Processor { get; }
	string OSVersion { get; }
	string Culture { get; }
	string DefaultBrowser { get; }
	string FlashVersion { get; }
	string DotNetVersion { get; }
	string AvailableJWSVersion { get; }
	string AvailablePlugins { get; }
	string OSSession { get; }
	bool? AutostartEnabled { get; }
	string[] AdobeReaderVersions { get; }
	string[] DotNetUpdates { get; }
	VideoAdapterInfo VideoAdapterInfo { get; }
	string WindowsTheme { get; }
}
