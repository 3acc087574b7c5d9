/*
 * Updates a common cookie store from an array of new cookies.
 */
using System.Net;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface ICommonCookieUpdater
    {
        void UpdateCookies(Cookie[] newCookies);
    }
}
