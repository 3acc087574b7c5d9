/*
 * Declares asynchronous cookie setting from a System.Net.Cookie, and deletion by URL and cookie
 * name.
 */
using System.Net;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	public interface IBrowserCookieReceiver
	{
		Task SetCookie(Cookie cookie);
		Task DeleteCookie(string url, string name);
	}
}
