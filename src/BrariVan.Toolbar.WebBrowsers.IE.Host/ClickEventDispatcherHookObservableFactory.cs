/*
 * Turns click messages on the subscribing thread's message loop into an observable stream. Each
 * subscription hooks ComponentDispatcher's per-thread preprocess event, forwards click-classified
 * messages as WebBrowserUiEvent values, and unhooks when disposed.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Windows.Interop;

using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.WebBrowsers.Common;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
   internal static class ClickEventDispatcherHookObservableFactory
   {
      public static IObservable<WebBrowserUiEvent> CreateClickEventObservable()
      {
         return Observable.Create<WebBrowserUiEvent>(
            observer =>
            {
               // The holder is the subscription's disposable, so unsubscribing runs its Dispose.
               return new ObserverHolder(observer);
            });
      }

      private class ObserverHolder : IDisposable
      {
         private readonly IObserver<WebBrowserUiEvent> _observer;

         public ObserverHolder(IObserver<WebBrowserUiEvent> observer)
         {
            _observer = observer;
            ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessage;
         }

         private void ThreadPreprocessMessage(ref MSG msg, ref bool handled)
         {
            // Read before classifying, so the stamp, in Stopwatch ticks, marks when the message
            // arrived.
            var timestamp = Stopwatch.GetTimestamp();
            var windowsMessage = (WindowsMessage)msg.message;
            // handled is never set, so clicks still reach normal processing.
            if (WindowsMessageClassifier.IsClickMessage(windowsMessage))
            {
               _observer.OnNext(
                  new WebBrowserUiEvent
                  {
                     Target = msg.hwnd,
                     Timestamp = timestamp,
                     WindowsMessage = windowsMessage
                  });
            }
         }

         public void Dispose()
         {
            // Must run on the subscribing thread, since the event list is per-thread.
            ComponentDispatcher.ThreadPreprocessMessage -= ThreadPreprocessMessage;
         }
      }
   }
}
