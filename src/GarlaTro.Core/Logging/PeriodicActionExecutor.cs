/*
 * Runs the most recently registered callback once, from a timer tick. Register replaces any
 * pending Invoker. OnTimer reads the Invoker and, after its callback has run, clears the slot
 * unless a newer registration has taken it.
 */
using System;
using System.Threading;
using BrariVan.Common;

namespace GarlaTro.Core.Logging
{
    internal sealed class PeriodicActionExecutor : IPeriodicActionExecutor, IDisposable
    {
        private readonly Timer _timer;
        private Invoker _invoker;

        public PeriodicActionExecutor(TimeSpan period)
        {
            _timer = new Timer(OnTimer, null, period, period);
        }

        public void Register(Action callback)
        {
            Guard.ArgumentIsNotNull(callback, "callback");

            var invoker = new Invoker(callback);
            Interlocked.Exchange(ref _invoker, invoker);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void OnTimer(object state)
        {
            var invoker = Interlocked.CompareExchange(ref _invoker, null, null);
            if (invoker != null && invoker.Execute())
            {
                // CompareExchange clears the slot only if it still holds this invoker, so a
                // callback registered during Execute is kept.
                Interlocked.CompareExchange(ref _invoker, null, invoker);
            }
        }

        private sealed class Invoker
        {
            private readonly Action _callback;
            private int _count;

            public Invoker(Action callback)
            {
                _callback = callback;
            }

            public bool Execute()
            {
                // The first tick after registration only counts, so the callback runs on the
                // second tick. For example, with a 5 s period and registration at 7 s, the tick at
                // 10 s is skipped and the tick at 15 s runs the callback.
                if (Interlocked.Increment(ref _count) == 1)
                {
                    return false;
                }
                
                _callback();

                return true;
            }
        }
    }
}
