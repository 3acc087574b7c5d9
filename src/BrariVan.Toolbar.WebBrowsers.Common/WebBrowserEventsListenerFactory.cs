using System;
using System.Reactive.Disposables;
using Common.Logging;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Hands the browser's click events on to the toolbar while the toolbar wants them.
    /// </summary>
    internal class WebBrowserEventsListenerFactory : IWebBrowserEventsListenerFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserEventsListenerFactory>();
        private readonly IToolbarAdaptor _toolbarAdaptor;

        public WebBrowserEventsListenerFactory(IToolbarAdaptor toolbarAdaptor)
        {
            _toolbarAdaptor = toolbarAdaptor;
        }

        /// <summary>
        /// The toolbar is asked once whether it propagates browser UI events; events are forwarded
        /// only once it says yes, and never after the listener is disposed.
        /// </summary>
        public IDisposable CreateListener(IObservable<WebBrowserUiEvent> clickEventObservable)
        {
            var subscription = new SingleAssignmentDisposable();
            _toolbarAdaptor.IsBrowserUiEventPropagationEnabled().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Log.Warn("Could not learn whether browser UI events are propagated", task.Exception);
                    return;
                }

                if (task.Result && !subscription.IsDisposed)
                {
                    subscription.Disposable = clickEventObservable.Subscribe(_toolbarAdaptor.OnClientClicked);
                }
            });
            return subscription;
        }
    }
}
