/*
 * Wraps a Windows event hook as an observable. Each subscription installs its own hook, whose
 * callback pushes a WinEventInfo to that subscriber. Disposing the subscription removes the hook.
 * Disposal is checked against the subscribing thread, so subscribe and dispose must happen on the
 * same thread.
 */
using System;
using System.Threading;
using System.Reactive.Linq;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class WinEventHookSubscriber : IWinEventHookSubscriber
    {
        public IObservable<WinEventInfo> SetWinEventHook(WinEvents eventMin, WinEvents eventMax, IntPtr targetHandle,
            uint processId, uint threadId, SetWinEventHookFlags flags)
        {
            // Observable.Create runs this body once per subscriber, so two subscribers install two
            // separate hooks.
            return Observable.Create<WinEventInfo>(observer =>
            {
                WinEventDelegate eventDelegate = (winEventHookHandle, eventType, windowHandle, idObject, idChild, eventThreadId, eventTimeInMilliseconds) =>
                {
                    observer.OnNext(new WinEventInfo(winEventHookHandle, eventType, windowHandle, idObject, idChild, eventThreadId, eventTimeInMilliseconds));
                };

                IntPtr hookHandle = WinApi.SetWinEventHook(eventMin, eventMax, targetHandle, eventDelegate, processId, threadId, flags);
                // The subscription keeps a reference to the delegate so it stays reachable while
                // native code may still call it.
                return new WinEventSubscription(eventDelegate, hookHandle);
            });
        }

        private class WinEventSubscription : IDisposable
        {
            private readonly WinEventDelegate _eventDelegate;
            private readonly IntPtr _hookHandle;
            /// <summary>
            /// Recorded in the constructor, which runs on the subscribing thread inside the Create
            /// body.
            /// </summary>
            private readonly int _subscriberThreadId;

            public WinEventSubscription(WinEventDelegate eventDelegate, IntPtr hookHandle)
            {
                _eventDelegate = eventDelegate;
                _hookHandle = hookHandle;
                _subscriberThreadId = Thread.CurrentThread.ManagedThreadId;
            }

            public void Dispose()
            {
                // On any other thread this throws before unhooking, so the hook stays installed.
                if (Thread.CurrentThread.ManagedThreadId != _subscriberThreadId)
                {
                    throw new InvalidOperationException("Hook should be released on the same thread on which it was created.");
                }

                WinApi.UnhookWinEvent(_hookHandle);
            }
        }
    }
}
