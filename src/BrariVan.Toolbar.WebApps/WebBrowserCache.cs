/*
 * Tracks open browsers by id, storing each browser's event consumer together with the properties
 * it was created from. AddBrowser stores an entry, raises BrowserAdded and subscribes to the
 * consumer's Closed, so the entry is removed and BrowserRemoved raised once the browser closes.
 * The lookups return false and a null out value for unknown ids.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using System;
using System.Collections.Concurrent;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System.Collections.Generic;
using BrariVan.Toolbar.WebApps.BrowsersCache;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

#pragma warning disable CS4014

namespace BrariVan.Toolbar.WebApps
{
	[ManualRegistration]
	class WebBrowserCache : IWebBrowserCache
	{
		private readonly ConcurrentDictionary<int, Tuple<IWebBrowserEventsConsumer, WebBrowserProperties>> _webBrowsers = new ConcurrentDictionary<int, Tuple<IWebBrowserEventsConsumer, WebBrowserProperties>>();

		public event Action<int, IWebBrowserEventsConsumer> BrowserAdded = (i, consumer) => { };

		public event Action<int> BrowserRemoved = i => { };

		public void AddBrowser(int id, IWebBrowserEventsConsumer webBrowser, WebBrowserProperties webBrowserProperties)
		{
			// A duplicate id keeps the first entry and returns without raising BrowserAdded or
			// subscribing to Closed.
			var added = _webBrowsers.TryAdd(id, new Tuple<IWebBrowserEventsConsumer, WebBrowserProperties>(webBrowser, webBrowserProperties));
			if (!added)
				return;

			BrowserAdded(id, webBrowser);

			Action onClose = null;
			// The handler detaches itself before removing, so it runs at most once for this
			// consumer.
			onClose = () =>
				{
					webBrowser.Closed -= onClose;
					RemoveBrowser(id);
				};

			webBrowser.Closed += onClose;
		}

		private void RemoveBrowser(int id)
		{
			var removed = _webBrowsers.TryRemove(id, out _);
			// BrowserRemoved fires only when this call actually removed the entry.
			if (removed)
			{
				BrowserRemoved(id);
			}
		}

		public bool TryGetValue(int browserId, out IWebBrowserEventsConsumer webBrowser)
		{
			var result = _webBrowsers.TryGetValue(browserId, out var tuple);

			webBrowser = tuple?.Item1;

			return result;
		}

		public bool TryGetProperties(int browserId, out WebBrowserProperties webBrowserProperties)
		{
			var result = _webBrowsers.TryGetValue(browserId, out var tuple);

			webBrowserProperties = tuple?.Item2;

			return result;
		}
	}
}
