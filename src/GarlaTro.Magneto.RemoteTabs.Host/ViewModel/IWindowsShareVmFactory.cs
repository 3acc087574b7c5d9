/*
 * Creates a window-sharing flyout for a parent window from windows and an email, and fills its
 * lists from windows.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
	using System.Collections.Generic;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

	internal interface IWindowsShareVmFactory
	{
		IWindowsShareFlyout CreateWindowsShareFlyout(
			UiKey parentWindowKey,
			IEnumerable<WindowDto> windowsToShare,
			string email);

		/// <summary>
		/// closedWindowKey is nullable, so the lists can be filled with no closed window given.
		/// </summary>
		void FillWindowsShareFlyoutLists(
			IWindowsShareFlyout windowsShareFlyout, 
			IEnumerable<WindowDto> windows, 
			UiKey? closedWindowKey);
	}
}
