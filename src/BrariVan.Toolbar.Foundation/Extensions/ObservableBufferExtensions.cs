using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class ObservableBufferExtensions
    {
        /// <summary>
        /// Collects the source's items and hands them on as one batch when flushPeriod has passed
        /// on the scheduler since the last batch, when maximumLength items have come in, or when
        /// flush fires. The last two are forced flushes: flushActionOnForce is told "threshold"
        /// or "flush" before the batch goes out. Each batch restarts the period and the count.
        /// Empty batches are not handed on.
        /// </summary>
        public static IObservable<IList<T>> BufferWithAutoFlush<T>(this IObservable<T> source, IScheduler scheduler, IObservable<Unit> flush,
            TimeSpan flushPeriod, int maximumLength, Action<string> flushActionOnForce = null)
        {
            return Observable.Create<IList<T>>(observer =>
            {
                var gate = new object();
                var buffer = new List<T>();
                var emitted = new Subject<Unit>();
                var shared = source.Publish();

                void Emit(string forcedBy)
                {
                    lock (gate)
                    {
                        var batch = buffer;
                        buffer = new List<T>();
                        if (forcedBy != null) flushActionOnForce?.Invoke(forcedBy);
                        emitted.OnNext(Unit.Default);
                        if (batch.Count > 0) observer.OnNext(batch);
                    }
                }

                // The buffer subscribes first, so the item that reaches the threshold is in the
                // batch it closes.
                var items = shared.Subscribe(
                    item => { lock (gate) buffer.Add(item); },
                    error => { lock (gate) observer.OnError(error); },
                    () => { Emit(null); lock (gate) observer.OnCompleted(); });
                var threshold = new ThresholdObservable<T>(shared, maximumLength, emitted).Subscribe(_ => Emit("threshold"));
                var timer = emitted.StartWith(Unit.Default)
                    .Select(_ => Observable.Timer(flushPeriod, flushPeriod, scheduler))
                    .Switch()
                    .Subscribe(_ => Emit(null));
                var forced = flush.Subscribe(_ => Emit("flush"));

                return new CompositeDisposable(forced, timer, threshold, items, shared.Connect(), emitted);
            });
        }
    }
}
