/*
 * Extends IRunningApplication for web apps with refresh, reauthentication and session lifecycle
 * notifications. Every member except Refresh is asynchronous.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	public interface IRunningWebApplication: IRunningApplication
	{
		void Refresh();
		Task Reauthenticate();
		Task OnSessionExpired();
		Task OnSessionRestoring();
		Task OnSessionRestored();
	}
}
