/*
 * Looks up browser apps by id and reports ids of removed apps.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public interface IWebBrowserAppCache
    {
        IWebBrowserApp GetSafe(int id);

        event Action<int> AppRemoved;
    }
}
