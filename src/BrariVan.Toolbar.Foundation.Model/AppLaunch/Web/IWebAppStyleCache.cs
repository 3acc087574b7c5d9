/*
 * Declares an asynchronously initialized lookup from application key to web entry point key, using
 * the try pattern with an out parameter.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	public interface IWebAppStyleCache
	{
		bool TryGetWebApplicationEntryPointKey(string applicationKey, out string webAppEntryPointKey);
		Task InitializeAsync();
	}
}
