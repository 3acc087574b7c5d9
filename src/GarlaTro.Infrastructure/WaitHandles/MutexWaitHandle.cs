/*
 * Adapts a Mutex to the lock interface. BeginLock blocks until the mutex is owned and returns a
 * token whose Dispose releases it, so a using block bounds the critical section. Disposing the
 * handle itself disposes the mutex.
 */
namespace GarlaTro.Infrastructure.WaitHandles
{
    using GarlaTro.Infrastructure.Contracts.WaitHandles;

    using BrariVan.Common;

    using System;
    using System.Threading;

    internal sealed class MutexWaitHandle : IWaitHandle, IDisposable
    {
        private readonly Mutex _mutex;

        public MutexWaitHandle( Mutex mutex )
        {
            Guard.ArgumentIsNotNull( mutex, "mutex" );
            _mutex = mutex;
        }

        public void Dispose()
        {
            _mutex.Dispose();
        }

        public IDisposable BeginLock()
        {
            // Waits with no timeout; if the mutex was abandoned by another owner, WaitOne throws
            // AbandonedMutexException.
            _mutex.WaitOne();
            return new MutexLock( _mutex );
        }

        private sealed class MutexLock : IDisposable
        {
            private Mutex _mutex;

            public MutexLock( Mutex mutex )
            {
                _mutex = mutex;
            }

            public void Dispose()
            {
                // Exchange clears the field atomically, so repeated Dispose calls release the
                // mutex at most once; ReleaseMutex must run on the thread that acquired it.
                var mutex = Interlocked.Exchange( ref _mutex, null );
                if ( mutex != null )
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
