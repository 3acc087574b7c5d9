using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using GarlaTro.Contracts.Logging;

namespace BrariVan.Toolbar.Foundation.Logging
{
    /// <summary>
    /// Keeps the correlation id and initiator stacks of the current logical call (they flow with
    /// async calls) and mirrors them into log4net's logical thread context, so log lines carry
    /// them as the "correlationid" and "initiator" properties.
    /// </summary>
    public class LogContextProvider : ILogContextProvider
    {
        private static readonly AsyncLocal<ImmutableList<string>> CorrelationIds = new AsyncLocal<ImmutableList<string>>();
        private static readonly AsyncLocal<ImmutableList<string>> Initiators = new AsyncLocal<ImmutableList<string>>();

        /// <summary>
        /// Starts a new correlation id unless one is already set and override is false; the
        /// initiator is always pushed. Disposing restores the previous context.
        /// </summary>
        public IDisposable CreateCorrelationIdContext(string initiator, string correlationId = null, bool @override = false)
        {
            var current = Get(CorrelationIds);
            var correlationIds = current.IsEmpty || @override
                ? current.Add(correlationId ?? Guid.NewGuid().ToString())
                : current;
            return Replace(Get(Initiators).Add(initiator), correlationIds);
        }

        public IDisposable PropagateCorrelationIdContext(string[] initiatorStack, string[] correlationIds)
        {
            return Replace(
                Get(Initiators).AddRange(initiatorStack ?? new string[0]),
                Get(CorrelationIds).AddRange(correlationIds ?? new string[0]));
        }

        public IEnumerable<string> ExtractLogContextProperty(string propertyName)
        {
            switch (propertyName)
            {
                case LogContextProperties.CorrelationId:
                    return Get(CorrelationIds);
                case LogContextProperties.Initiator:
                    return Get(Initiators);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        public Action WrapWithCorrelationIdPropagation(Action originalAction)
        {
            var initiators = Get(Initiators).ToArray();
            var correlationIds = Get(CorrelationIds).ToArray();
            return () =>
            {
                using (PropagateCorrelationIdContext(initiators, correlationIds))
                {
                    originalAction();
                }
            };
        }

        public Func<T> WrapWithCorrelationIdPropagation<T>(Func<T> originalAction)
        {
            var initiators = Get(Initiators).ToArray();
            var correlationIds = Get(CorrelationIds).ToArray();
            return () =>
            {
                using (PropagateCorrelationIdContext(initiators, correlationIds))
                {
                    return originalAction();
                }
            };
        }

        private static ImmutableList<string> Get(AsyncLocal<ImmutableList<string>> local)
        {
            return local.Value ?? ImmutableList<string>.Empty;
        }

        private static IDisposable Replace(ImmutableList<string> initiators, ImmutableList<string> correlationIds)
        {
            var previousInitiators = Get(Initiators);
            var previousCorrelationIds = Get(CorrelationIds);
            Set(initiators, correlationIds);
            return new ActionDisposable(() => Set(previousInitiators, previousCorrelationIds));
        }

        private static void Set(ImmutableList<string> initiators, ImmutableList<string> correlationIds)
        {
            Initiators.Value = initiators;
            CorrelationIds.Value = correlationIds;
            log4net.LogicalThreadContext.Properties[LogContextProperties.Initiator] = string.Join(" ", initiators);
            log4net.LogicalThreadContext.Properties[LogContextProperties.CorrelationId] = string.Join(" ", correlationIds);
        }
    }
}
