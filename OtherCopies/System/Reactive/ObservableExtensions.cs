/*
 * Makes a connectable observable connect itself on the first subscription. Publish().RefCount()
 * then shares one subscription to the source among all current subscribers.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace System.Reactive
{
    public static class ObservableExtensions
    {
        public static IObservable<T> RefCountConnectOnce<T>(this IConnectableObservable<T> observable)
        {
            var isConnected = false;
            return Observable.Create<T>(observer =>
                                        {
                                            IDisposable disposable = observable.Subscribe(observer);
                                            // isConnected is captured once per call, so Connect
                                            // runs only for the first inner subscription. Once
                                            // RefCount drops to zero and disposes that connection,
                                            // later subscribers are not connected again.
                                            if (!isConnected)
                                            {
                                                isConnected = true;
                                                disposable = new CompositeDisposable(disposable, observable.Connect());
                                            }
                                            return disposable;
                                        })
                             .Publish()
                             .RefCount();
        }
    }
}
