using System.Collections.Generic;
using System.Net;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// Puts the cookies a server sent into the shared cookie store and tells every cookie change
    /// listener about each of them.
    /// </summary>
    internal class CommonCookieUpdater : ICommonCookieUpdater
    {
        private readonly ICookieCache _cookieCache;
        private readonly IEnumerable<ICookieChangeListener> _cookieChangeListeners;

        public CommonCookieUpdater(ICookieCache cookieCache, IEnumerable<ICookieChangeListener> cookieChangeListeners)
        {
            _cookieCache = cookieCache;
            _cookieChangeListeners = cookieChangeListeners;
        }

        public void UpdateCookies(Cookie[] newCookies)
        {
            foreach (var cookie in newCookies)
            {
                _cookieCache.CookieContainer.Add(cookie);
                foreach (var listener in _cookieChangeListeners)
                {
                    listener.CookieChanged(cookie);
                }
            }
        }
    }
}
