/*
 * Contract for starting a launch from a desktop-shell launch message. StartLaunch returns a task
 * yielding a launch-state object rather than a plain completion.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.AppLaunch.DesktopShell
{
	public interface IDesktopShellAppLauncher
	{
		/// <summary>
		/// The message is annotated NotNull, so callers must not pass null.
		/// </summary>
		Task<IDesktopShellAppLaunchState> StartLaunch([NotNull] IDesktopShellAppLaunchMessage desktopShellAppLaunchMessage);
	}
}
