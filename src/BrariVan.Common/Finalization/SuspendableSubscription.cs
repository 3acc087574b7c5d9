/*
 * Wraps a disposable so that disposing this object disposes it once, and counts nested suspensions
 * with tokens from Suspend. Two Suspend calls set the count to 2; disposing one token leaves
 * IsSuspended true until the other is disposed too.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;

namespace BrariVan.Common.Finalization
{
    class SuspendableSubscription : ISuspendableSubscription, IDisposable
    {
        private IDisposable _disposeAction;
        private long _suspendCount;

        public SuspendableSubscription(IDisposable disposeAction)
        {
            Guard.ArgumentIsNotNull(disposeAction, nameof(disposeAction));
            _disposeAction = disposeAction;
        }

        public void Dispose()
        {
            // Clearing the field makes a second Dispose a no-op.
            if (_disposeAction != null)
            {
                _disposeAction.Dispose();
                _disposeAction = null;
            }
        }

        public IDisposable Suspend()
        {
            Interlocked.Increment(ref _suspendCount);
            // An Rx Disposable.Create action runs at most once, so disposing a token twice
            // decrements only once.
            return Disposable.Create(() => Interlocked.Decrement(ref _suspendCount));
        }

        public bool IsSuspended()
        {
            return Interlocked.Read(ref _suspendCount) != 0L;
        }
    }
}
