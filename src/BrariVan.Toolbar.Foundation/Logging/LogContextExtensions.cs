using System;
using System.Linq;
using System.Threading.Tasks;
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
        /// A fresh correlation context for a background routine, named after the method that opens it.
        /// </summary>
        public static IDisposable CreateRoutineScope([System.Runtime.CompilerServices.CallerMemberName] string routine = null)
        {
            return DefaultLogContextProvider.CreateCorrelationIdContext(routine, Guid.NewGuid().ToString(), true);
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

        public static CorrelationContext ExtractCorrelationContext()
        {
            return new CorrelationContext(
                DefaultLogContextProvider.ExtractLogContextProperty(LogContextProperties.Initiator).ToArray(),
                DefaultLogContextProvider.ExtractLogContextProperty(LogContextProperties.CorrelationId).ToArray());
        }

        /// <summary>
        /// Runs the action under the captured context; a null context runs it under the current one.
        /// </summary>
        public static void ExecuteWithCorrelationId(Action action, CorrelationContext correlationContext)
        {
            using (DefaultLogContextProvider.PropagateCorrelationIdContext(correlationContext?.Initiators, correlationContext?.CorrelationIds))
            {
                action();
            }
        }

        public static async Task ExecuteWithCorrelationIdAsync(Func<Task> action, CorrelationContext correlationContext)
        {
            using (DefaultLogContextProvider.PropagateCorrelationIdContext(correlationContext?.Initiators, correlationContext?.CorrelationIds))
            {
                await action().ConfigureAwait(false);
            }
        }
    }
}
