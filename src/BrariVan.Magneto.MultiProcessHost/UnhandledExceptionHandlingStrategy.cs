/*
 * Decides the outcome of unhandled exceptions. MutedException, and InvalidOperationException
 * thrown from HwndHost.BuildWindow, are logged as warnings and marked handled. Any other exception
 * is logged as fatal, log4net is flushed, and the process exits with code 1.
 */
using System;
using Common.Logging;
using GarlaTro.Application.Error;

namespace BrariVan.Magneto.MultiProcessHost
{
    using System;

    public sealed class UnhandledExceptionHandlingStrategy : BaseExceptionHandlingStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger<UnhandledExceptionHandlingStrategy>();

        private const string InvalidOperationExceptionTraceToFilter = @"System.Windows.Interop.HwndHost.BuildWindow(HandleRef hwndParent)";
        private const uint MaxFilteredOutInvalidOperationExceptionCount = 1000;

        /// <summary>
        /// Static, so the filter limit covers the whole process, shared across all instances.
        /// </summary>
        private static uint _filteredOutInvalidOperationExceptionCount;

        protected override bool ProcessException(Exception exception)
        {
            if (exception is MutedException)
            {
                Logger.Warn("MutedException is caught", exception);
                return true;
            }

            // Only the first 1000 matching exceptions are filtered. For example, once the count
            // reaches 1000, the next one fails the check and takes the shutdown path.
            if (exception is InvalidOperationException
                && exception.StackTrace.Contains(InvalidOperationExceptionTraceToFilter)
                && _filteredOutInvalidOperationExceptionCount < MaxFilteredOutInvalidOperationExceptionCount)
            {
                ++_filteredOutInvalidOperationExceptionCount;
                Logger.Warn("InvalidOperationException is filtered out", exception);
                return true;
            }

            Logger.Fatal("Application is going to shutdown due to unexpected exception", exception);
            log4net.LogManager.Shutdown();
            Environment.Exit(1);
            return true;
        }
    }
}
