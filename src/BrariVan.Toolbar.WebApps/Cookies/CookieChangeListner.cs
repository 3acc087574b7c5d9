/*
 * Reacts to changes of the JSESSIONID cookie on the root or /appmarket path by copying it to every
 * place that needs the same session. A change on /appmarket is first copied into the toolbar
 * cookie cache for the /tbws and /server paths on the same domain. Every qualifying change is then
 * stored in the reused cookie cache for its own domain. Depending on the current location, it is
 * also stored for the host of each related remote location, and each of those copies is added to
 * the toolbar cookie cache too.
 */
using System;
using System.Linq;
using System.Net;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.WebApps.Cookies
{
	internal class CookieChangeListner : ICookieChangeListener
	{
		private static readonly ILog Log = LogManager.GetLogger<CookieChangeListner>();

		private readonly IReusedCookieCache _reusedCookieCache;
		private readonly ICookieCache _cookieCache;
		private readonly ILocationProvider _locationProvider;
		private readonly Foundation.ToolbarContext.IToolbarContext _toolbarContext;

		private const string JSessionIdCookieName = "JSESSIONID";
		private const string AppMarketServicePath = "/appmarket";

		public CookieChangeListner(IReusedCookieCache reusedCookieCache, ICookieCache cookieCache, ILocationProvider locationProvider,
			Foundation.ToolbarContext.IToolbarContext toolbarContext)
		{
			_reusedCookieCache = reusedCookieCache;
			_cookieCache = cookieCache;
			_locationProvider = locationProvider;
			_toolbarContext = toolbarContext;
		}

		public void CookieChanged(Cookie newCookie)
		{
			// Name and path comparisons are exact and case-sensitive, so "jsessionid" or
			// "/AppMarket" is ignored.
			var isJsessionId = string.Equals(newCookie.Name, JSessionIdCookieName, StringComparison.InvariantCulture);
			var isRootPath = string.Equals(newCookie.Path, "/", StringComparison.InvariantCulture);
			var isAppMarketPath = string.Equals(newCookie.Path, AppMarketServicePath, StringComparison.InvariantCulture);

			if (isJsessionId && (isRootPath || isAppMarketPath))
			{
				Log.InfoFormat(
					$"{JSessionIdCookieName} cookie changed on path '{newCookie.Path}'. Notifying all the interested sides.");

				if (isAppMarketPath)
				{
					DuplicateCookieForOtherServices(newCookie);
				}
				
				SetCookieInReusedContainer(newCookie);
			}			
		}

		private void DuplicateCookieForOtherServices(Cookie cookie)
		{
			DuplicateCookieInToolbar(new Uri($"https://{cookie.Domain}/tbws"), cookie);
			DuplicateCookieInToolbar(new Uri($"https://{cookie.Domain}/server"), cookie);
		}

		private void DuplicateCookieInToolbar(Uri newUri, Cookie cookie)
		{
			Log.Debug($"Duplicate {cookie.Name} for {newUri}");

			// Only the name, the value and the HttpOnly and Secure flags are copied. Domain, path
			// and expiry are left unset, so the URI passed to the cache is the only place a target
			// is given.
			var duplicateCookie = new Cookie
			{
				Name = cookie.Name,
				Value = cookie.Value,
				HttpOnly = cookie.HttpOnly,
				Secure = cookie.Secure
			};

			_cookieCache.Add(newUri, duplicateCookie);
		}

		private void SetCookieInReusedContainer(Cookie newCookie)
		{
			// local SSO cookie
			AppendCookie(newCookie);

			var location = _toolbarContext.Location;

			// Example: with no environment and a production-like location, all leaf production
			// locations are used. With no environment and a location that is not production-like,
			// the list is null and only the local cookie is set. With an environment, that
			// environment's locations are used.
			var remoteLocations = location.Environment == null
				? (location.IsProductionLike ? _locationProvider.GetLeafProdLocations().ToList() : null)
				: _locationProvider.GetLocations(location.Environment.Name).ToList();

			// Set cookie in gslb domain as well.
			if (remoteLocations != null)
			{
				var gslbLocationName = location.GslbLocationName;
				if (gslbLocationName != null)
				{
					// The gslb location is appended to whichever list was built, so the loop below
					// copies the cookie there as well.
					remoteLocations.Add(_locationProvider.GetLocation(gslbLocationName));
				}

				foreach (var remoteLocation in remoteLocations)
				{
					// Only the host of each location's server URI is compared and used; scheme,
					// port and path are dropped.
					var rSsoUri = remoteLocation.ToolbarServerUri.Host;

					// local SSO - don't duplicate
					if (rSsoUri == newCookie.Domain)
					{
						continue;
					}

					// remote SSO cookie
					var duplicatedCookie = CopyCookie(newCookie);

					// The copy keeps the original path, so a change on /appmarket also yields
					// /appmarket copies for each remote host.
					duplicatedCookie.Domain = rSsoUri;

					AppendCookie(duplicatedCookie);

					// We should duplicate it to toolbar cache, so outgoing website call will have this cookie and authentication will succeed
					DuplicateCookieInToolbar(new Uri($"https://{duplicatedCookie.Domain}{duplicatedCookie.Path}"),
						duplicatedCookie);
				}
			}
		}

		private void AppendCookie(Cookie cookie)
		{
			Log.InfoFormat($"Appending cookie {JSessionIdCookieName} to domain: " + cookie.Domain);
			_reusedCookieCache.SetCookie(cookie);
		}

		private static Cookie CopyCookie(Cookie cookie)
		{
			// A separate copy, so setting Domain on it leaves the incoming cookie unchanged.
			return new Cookie
			{
				Domain = cookie.Domain,
				Path = cookie.Path,
				Port = cookie.Port,
				Name = cookie.Name,
				Value = cookie.Value,
				Expires = cookie.Expires,
				Expired = cookie.Expired,
				HttpOnly = cookie.HttpOnly,
				Secure = cookie.Secure,
				Comment = cookie.Comment,
				CommentUri = cookie.CommentUri,
				Version = cookie.Version,
				Discard = cookie.Discard
			};
		}
	}
}
