/*
 * Observable that emits a tick every period per subscriber and restarts the countdown whenever the
 * reset sequence produces a value.
 */
using Common.Logging;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    internal class ResetableTimerObservable : IObservable<Unit>
    {
        private static readonly ILog Log = LogManager.GetLogger<ReaderWriterLock>();
        public ResetableTimerObservable(TimeSpan period, IObservable<Unit> reset)
        {
            _period = period;
            _reset = reset;
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            var disposable = new CompositeDisposable();

            // Each subscription owns its own timer; ticks arrive on a timer thread, not the
            // subscriber's thread.
            var timer = new Timer(_ => observer.OnNext(Unit.Default));
            disposable.Add(timer);

            timer.Change(_period, _period);

            // Changing the timer restarts the wait, so the next tick comes one full period after
            // the latest reset.
            var resetDisposable = _reset.Subscribe(_ => timer.Change(_period, _period));
            disposable.Add(resetDisposable);

            // Disposing this stops both the timer and the reset subscription.
            return disposable;
        }

        private readonly TimeSpan _period;
        private readonly IObservable<Unit> _reset;
    }
}
