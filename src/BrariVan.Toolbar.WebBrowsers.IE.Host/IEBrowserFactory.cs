/*
 * Builds IEBrowser instances, giving every browser the same callback adaptor, timed-task factory
 * and events-listener factory that the constructor received once. The container registers this
 * factory as a single instance, so all browsers created through it share these collaborators.
 */
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.WebBrowsers.Common;
using System;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal class IEBrowserFactory : IIEBrowserFactory
    {
        private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;
        private readonly IWebBrowserEventsListenerFactory _webBrowserEventsListenerFactory;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly Lazy<WebBrowserHostSettings> _webBrowserHostSettings;

        public IEBrowserFactory(IWebBrowserHostCallbackAdaptor callbackAdaptor, 
                                IWebBrowserEventsListenerFactory webBrowserEventsListenerFactory, 
                                ITimedTaskFactory timedTaskFactory, 
                                Lazy<WebBrowserHostSettings> webBrowserHostSettings)
        {
            _callbackAdaptor = callbackAdaptor;
            _webBrowserEventsListenerFactory = webBrowserEventsListenerFactory;
            _timedTaskFactory = timedTaskFactory;
            _webBrowserHostSettings = webBrowserHostSettings;
        }

        /// <summary>
        /// Makes an ordinary browser. The id is passed on unchecked, so keeping ids unique is up to
        /// the caller.
        /// </summary>
        public IEBrowser Create(Int32 id)
        {
           return new IEBrowser(id, _callbackAdaptor, _timedTaskFactory,
                                _webBrowserEventsListenerFactory,IEBrowserType.Ordinary,true);
        }

        /// <summary>
        /// Differs from Create only in passing IEBrowserType.Authentication. Every other argument,
        /// including the final true, is the same.
        /// </summary>
        public IEBrowser CreateAuthenticationBrowser(Int32 id)
        {
            return new IEBrowser(id, _callbackAdaptor, _timedTaskFactory,
                                            _webBrowserEventsListenerFactory, IEBrowserType.Authentication, true);
        }
    }
}
