/*
 * Observable that emits one Unit for every threshold-th source item and restarts the count
 * whenever the reset sequence produces a value.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    internal class ThresholdObservable<T> : IObservable<Unit>
    {
        public ThresholdObservable(IObservable<T> observableToThreshold, int threshold, IObservable<Unit> reset)
        {
            _observableToThreshold = observableToThreshold;
            _reset = reset;
            _threshold = threshold;
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            var disposable = new CompositeDisposable();

            var subscription = _observableToThreshold.Subscribe(_ =>
            {
                // The count only rises between resets, so with threshold 3 items 3, 6 and 9 emit;
                // Interlocked keeps the count exact when items arrive on several threads.
                if (Interlocked.Increment(ref _counter) % _threshold == 0)
                {
                    observer.OnNext(Unit.Default);
                }
            });
            disposable.Add(subscription);

            // The count lives in one field of this object, so every subscription both adds to it
            // and is affected by this reset.
            var resetSubscription = _reset.Subscribe(_ => Interlocked.Exchange(ref _counter, 0));
            disposable.Add(resetSubscription);

            return disposable;
        }

        private readonly IObservable<T> _observableToThreshold;
        private readonly IObservable<Unit> _reset;
        private readonly int _threshold;
        private int _counter = 0;
    }
}
