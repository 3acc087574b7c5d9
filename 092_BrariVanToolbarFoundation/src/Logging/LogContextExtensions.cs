using System;
using GarlaTro.Contracts.Logging;

namespace BrariVan.Toolbar.Foundation.Logging
{
    /// <summary>
    /// Shortcuts over the process-wide LogContextProvider, for code that has no provider injected.
    /// </summary>
    public static class LogContextExtensions
    {
        public static ILogContextProvider DefaultLogContextProvider { get; } = new LogContextProvider();

        public static IDisposable CreateCorrelationIdContext(string initiator, string correlationId = null, bool @override = false)
        {
            return DefaultLogContextProvider.CreateCorrelationIdContext(initiator, correlationId, @override);
        }

        /// <summary>
        /// Captures the current correlation context so the action, run later on another thread,
        /// logs under it.
        /// </summary>
        public static Action WrapWithCorrelationIdPropagation(this Action action)
        {
            return DefaultLogContextProvider.WrapWithCorrelationIdPropagation(action);
        }

        public static Func<T> WrapWithCorrelationIdPropagation<T>(this Func<T> func)
        {
            return DefaultLogContextProvider.WrapWithCorrelationIdPropagation(func);
        }
    }
}
