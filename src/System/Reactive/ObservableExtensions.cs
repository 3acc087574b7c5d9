/*
 * RefCountConnectOnce wraps a connectable observable so that the first subscription also connects
 * it. Publish().RefCount() then shares that single inner subscription among every observer of the
 * returned sequence.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace System.Reactive
{
    internal static class ObservableExtensions
    {
        public static IObservable<T> RefCountConnectOnce<T>(this IConnectableObservable<T> observable)
        {
            // Captured flag shared by all subscriptions to the returned observable, so Connect is
            // called at most once even if RefCount later resubscribes.
            var isConnected = false;

            return Observable.Create<T>(observer =>
            {
                var disposable = observable.Subscribe(observer);
                if (!isConnected)
                {
                    isConnected = true;
                    // Connect runs after Subscribe so the observer is attached before values start
                    // flowing, and disposing the composite ends both.
                    disposable = new CompositeDisposable(disposable, observable.Connect());
                }
                return disposable;
            }).Publish().RefCount();
        }
    }
}
