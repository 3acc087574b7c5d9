/*
 * Turns click messages seen by the WPF ComponentDispatcher into an observable stream of
 * WebBrowserUiEvent values. Each subscription creates an ObserverHolder that attaches a
 * ThreadPreprocessMessage handler. Every message pumped on that thread is timestamped and
 * classified, and it is pushed to the observer when WindowsMessageClassifier reports a click.
 * Disposing the subscription detaches the handler, so each subscriber gets its own hook.
 */
using System;
using System.Diagnostics;
using System.Windows.Interop;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.WebBrowsers.Common;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal static class ClickEventDispatcherHookObservableFactory
    {
        public static IObservable<WebBrowserUiEvent> CreateClickEventObservable()
        {
            return System.Reactive.Linq.Observable.Create<WebBrowserUiEvent>(observer =>
                                                                          new ObserverHolder(observer));
        }

        private class ObserverHolder : IDisposable
        {
            private readonly IObserver<WebBrowserUiEvent> _observer;

            public ObserverHolder(IObserver<WebBrowserUiEvent> observer)
            {
                _observer = observer;
                // ComponentDispatcher events belong to the calling thread, so the subscription
                // must be made on the thread whose message loop should be watched.
                ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessage;
            }

            private void ThreadPreprocessMessage(ref MSG msg, ref bool handled)
            {
                // The timestamp is taken in Stopwatch ticks before classification, so it records
                // when the message was pre-processed.
                var timestamp = Stopwatch.GetTimestamp();
                var message = (WindowsMessage) msg.message;
                // The handled flag is never set, so clicks still reach their target window after
                // being reported.
                if (WindowsMessageClassifier.IsClickMessage(message))
                {
                    _observer.OnNext(new WebBrowserUiEvent
                                     {
                                         Target = msg.hwnd,
                                         Timestamp = timestamp,
                                         WindowsMessage = message
                                     });
                }
            }

            public void Dispose()
            {
                ComponentDispatcher.ThreadPreprocessMessage -= ThreadPreprocessMessage;
            }
        }
    }
}
