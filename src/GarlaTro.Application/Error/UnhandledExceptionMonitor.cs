/*
 * Subscribes to the AppDomain's unhandled exception event for the lifetime of the object and
 * passes each exception that event reports to the given strategy; Dispose removes the
 * subscription.
 */
using System;
using GarlaTro.Contracts;

namespace GarlaTro.Application.Error
{
    internal class UnhandledExceptionMonitor : IDisposable
    {        
        private readonly IExceptionHandlingStrategy _handlingStrategy;

        private bool _disposed;

        public UnhandledExceptionMonitor(IExceptionHandlingStrategy handlingStrategy)
        {
            _handlingStrategy = handlingStrategy;
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
        }

        ~UnhandledExceptionMonitor()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject can be any object, and values that are not an Exception are
                // ignored.
                var exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    try
                    {
                        // The handler is detached while the strategy runs, so an unhandled
                        // exception raised during handling does not re-enter it, and the finally
                        // block reattaches it afterwards.
                        AppDomain.CurrentDomain.UnhandledException -= UnhandledException;
                        _handlingStrategy.HandleError(exception);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.UnhandledException += UnhandledException;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only an explicit Dispose unsubscribes; the finalizer path just marks the object
        /// disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if(disposing)
                {
                    AppDomain.CurrentDomain.UnhandledException -= UnhandledException;
                    GC.SuppressFinalize(this);
                }
            }

            _disposed = true;
        }
    }
}
