using System;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Adapts the background thread timer to be used by view models.
    /// </summary>
    internal class BackgroundThreadDispatcherTimerAdapter : BaseBackgroundThreadDispatcherTimerAdapter
    {
        private readonly System.Threading.ReaderWriterLockSlim _dispatcherDisposingLock;
        private readonly Func<Boolean> _isDispatcherDisposedCheck;

        /// <summary>
        /// Creates the instance of adapter.
        /// </summary>
        /// <param name="dispatcherDisposingLock">
        /// The lock should be taken in write mode when the dispatcher is being disposed.
        /// </param>
        /// <param name="isDispatcherDisposedCheck">
        /// The delegate that checks whether the dispatcher is disposed or not.
        /// </param>
        public BackgroundThreadDispatcherTimerAdapter(
            System.Threading.ReaderWriterLockSlim dispatcherDisposingLock,
            Func<Boolean> isDispatcherDisposedCheck)
        {
            Guard.IsNotNull(dispatcherDisposingLock, () => "dispatcherDisposingLock cannot be null");
            Guard.IsNotNull(isDispatcherDisposedCheck, () => "isDispatcherDisposedCheck cannot be null");
            _dispatcherDisposingLock = dispatcherDisposingLock;
            _isDispatcherDisposedCheck = isDispatcherDisposedCheck;
        }

        protected override void TimerTick(Object state)
        {
            // A zero timeout means a tick arriving while Dispose holds the write lock is dropped,
            // and the timer thread does not block.
            if (!_dispatcherDisposingLock.TryEnterReadLock(0))
            {
                return;
            }
            try
            {
                // Dispose sets the flag while it holds the write lock, so a tick that gets the
                // read lock afterwards sees true and raises nothing.
                if (_isDispatcherDisposedCheck.Invoke())
                {
                    return;
                }
                base.TimerTick(state);
            }
            finally
            {
                _dispatcherDisposingLock.ExitReadLock();
            }
        }
    }
}
