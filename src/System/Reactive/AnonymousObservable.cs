/*
 * Observable defined by a subscribe delegate: ObservableBase calls SubscribeCore for each
 * subscription, which hands the observer to the delegate and returns whatever it gives back.
 */
using System;
using System.Reactive.Disposables;

namespace System.Reactive
{
    sealed class AnonymousObservable<T> : ObservableBase<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            if (subscribe == null)
                throw new ArgumentNullException("subscribe");

            _subscribe = subscribe;
        }

        protected override IDisposable SubscribeCore(IObserver<T> observer)
        {
            // A delegate that returns null gets Disposable.Empty instead, so callers of Subscribe
            // always receive a disposable they can call.
            return _subscribe(observer)
                 ?? Disposable.Empty;
        }
    }
}
