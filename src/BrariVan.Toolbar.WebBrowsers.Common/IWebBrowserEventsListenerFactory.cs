using System;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Framework independent client ui event listener.
    /// </summary>
    public interface IWebBrowserEventsListenerFactory
    {
        /// <summary>
        /// Creates listener.
        /// </summary>
        /// <param name="clickEventObservable">Observable.</param>
        /// <returns>Disposable listener.</returns>
        IDisposable CreateListener(IObservable<WebBrowserUiEvent> clickEventObservable);
    }
}
