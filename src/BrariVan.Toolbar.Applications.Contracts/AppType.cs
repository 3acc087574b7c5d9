/*
 * Enumerates the application kinds this contracts assembly distinguishes, including an Undefined
 * value.
 */
namespace BrariVan.Toolbar.Applications.Contracts
{
	public enum AppType
	{
		Web,
		DotNet,
		Java,
		PackagedJava,
		Exe,
		DesktopShellBundle,
		DesktopShellEntryPoint,
		Electron,
		Undefined,
		MultiConfigJava,
		MultiConfigNet,
		MultiConfigDesktopShell,
		Online,
		Offline
	}
}
