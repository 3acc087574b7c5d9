/*
 * Keeps live browsers by id, each with its event consumer and properties, and raises events when a
 * browser is added or removed.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal interface IWebBrowserCache
    {
        void AddBrowser(int id, IWebBrowserEventsConsumer webBrowser, WebBrowserProperties webBrowserProperties);

        event Action<int, IWebBrowserEventsConsumer> BrowserAdded;

        event Action<int> BrowserRemoved;

        bool TryGetValue(int browserId, out IWebBrowserEventsConsumer webBrowser);

        bool TryGetProperties(int browserId, out WebBrowserProperties webBrowserProperties);
    }
}
