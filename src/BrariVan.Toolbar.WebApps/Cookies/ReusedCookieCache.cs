/*
 * Holds the cookies that browsers share and pushes them to registered browser receivers. SetCookie
 * stores a cookie and forwards it to every current receiver. A new receiver gets a snapshot of all
 * stored cookies when it registers. The container is read and written only under a lock on itself,
 * and each push is started without waiting for it to finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps.Cookies
{
	internal class ReusedCookieCache : IReusedCookieCache
	{
		private static readonly ILog Log = LogManager.GetLogger<ReusedCookieCache>();
		private readonly CookieContainer _reusedCookieContainer = CookieExtensions.CreateContainer();
		private readonly ConcurrentSet<IBrowserCookieReceiver> _cookiesRecievers = new ConcurrentSet<IBrowserCookieReceiver>();

		/// <summary>
		/// The container's non-public domain table, looked up once by name through reflection;
		/// GetAllCookies walks it to list every stored cookie.
		/// </summary>
		private static readonly FieldInfo DomainTableField = typeof(CookieContainer).GetField("m_domainTable", BindingFlags.Instance | BindingFlags.NonPublic);

		public void SetCookie(Cookie cookie)
		{
			lock (_reusedCookieContainer)
			{
				// CookieContainer replaces a cookie with the same name, domain and path, so
				// repeated changes keep a single entry.
				_reusedCookieContainer.Add(cookie);
			}

			// Forwarding happens outside the lock. A receiver that registers concurrently may get
			// this cookie both here and in its snapshot.
			foreach (var webBrowserEventSink in _cookiesRecievers)
			{
				TrySetCookie(webBrowserEventSink, cookie);
			}
		}

		public void AddCookieReceiver(IBrowserCookieReceiver cookieReceiver)
		{
			Argument.RequireNotNull(cookieReceiver, nameof(cookieReceiver));

			Log.InfoFormat("Setting common cookies to Chrome/IE apps");

			List<Cookie> uniqueCookies;

			lock (_reusedCookieContainer)
			{
				// ToList forces the lazy GetAllCookies to run inside the lock. Sharing that lock
				// with SetCookie's add means a stored cookie is either in this snapshot or
				// forwarded to the receiver afterwards.
				uniqueCookies = GetAllCookies(_reusedCookieContainer).ToList();
				_cookiesRecievers.Add(cookieReceiver);
			}

			foreach (var cookie in uniqueCookies)
			{
				TrySetCookie(cookieReceiver, cookie);
			}
		}

		public void RemoveCookieReceiver(IBrowserCookieReceiver cookieReceiver)
		{
			_cookiesRecievers.Remove(cookieReceiver);
		}

		private static void TrySetCookie(IBrowserCookieReceiver cookieReceiver, Cookie cookie)
		{
			cookieReceiver.SetCookie(cookie).IgnoreAwait(Log, "Cannot set cookie {0}", cookie);
		}
		
		private static IEnumerable<Cookie> GetAllCookies(CookieContainer container)
		{
			var domains = (IDictionary)DomainTableField.GetValue(container);
			foreach (var pathList in domains.Values)
			{
				// Each domain entry holds its own non-public m_list, whose values are the
				// CookieCollections yielded below.
				var lst = (IDictionary)pathList.GetType().GetField("m_list", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pathList);
				foreach (CookieCollection cookies in lst.Values)
				{
					foreach (Cookie cookie in cookies)
					{
						yield return cookie;
					}
				}
			}
		}
	}
}
