/*
 * Declares closing a browser by integer id, with a bool result for the normal close and no result
 * for the forced one.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	public interface IBaseWebBrowserAdapter
	{
		Task<bool> CloseWebBrowser(int browserId);
		Task ForceCloseWebBrowser(int browserId);
	}
}
