using System;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Application.Core.Logging
{
    /// <summary>
    ///     Class <see cref="LogContextProviderStub" /> is a stub implementation of <see cref="ILogContextProvider" />
    ///     which is not outputting anything.
    /// </summary>
    public class LogContextProviderStub : ILogContextProvider
    {
        /// <summary>
        ///     Instance of <see cref="DisposableStub" /> class. This instance is returned always.
        /// </summary>
        private static IDisposable DisposableResponse = new DisposableStub();

        /// <summary>
        /// Static field <see cref="EmptyPropertiesResponse"/> holds value returned in method <see cref="ExtractLogContextProperty"/>.
        /// </summary>
        private static IEnumerable<string> EmptyPropertiesResponse = Enumerable.Empty<string>();

        /// <summary>
        ///     Method WrapWithCorrelationIdPropagation takes per parameter action which is
        ///     supposed to be executed asynchronously.
        /// </summary>
        /// <param name="originalAction">Action which needs to be executed.</param>
        /// <returns>
        ///     Returns the original action unchanged.
        /// </returns>
        public Action WrapWithCorrelationIdPropagation(Action originalAction)
        {
            // The action is returned unchanged, so no correlation id flows to the asynchronous
            // continuation; a null argument comes back as null.
            return originalAction;
        }

        /// <summary>
        ///     Method WrapWithCorrelationIdPropagation takes per parameter function which is
        ///     supposed to be executed asynchronously.
        /// </summary>
        /// <typeparam name="T">Generic type that defines return value of original function.</typeparam>
        /// <param name="originalFunc">Function which needs to be executed.</param>
        /// <returns>
        ///     Returns the original function unchanged.
        /// </returns>
        public Func<T> WrapWithCorrelationIdPropagation<T>(Func<T> originalFunc)
        {
            // The function is returned as is with no wrapping, matching the action overload.
            return originalFunc;
        }

        /// <summary>
        ///     Creates a new correlation id context. Needs to be wrapped in using statement, so that disposal is executed. The
        ///     stub class returns an empty disposable.
        /// </summary>
        /// <param name="initiator">Defines initiator of correlation id context.</param>
        /// <param name="correlationId">Defines correlation id.</param>
        /// <param name="override">
        ///     Flag which defines whether existing correlation id should be ignored
        ///     and generated new one.
        /// </param>
        /// <returns>Instance of <see cref="IDisposable" /> type.</returns>
        public IDisposable CreateCorrelationIdContext(string initiator, string correlationId = null, bool @override = false)
        {
            // All arguments are ignored and the same shared no-op disposable is returned, so
            // callers' using blocks need no allocation and disposing it more than once is
            // harmless.
            return DisposableResponse;
        }

        /// <summary>
        ///     Method ExtractLogContextProperty returns an empty collection of log context properties.
        /// </summary>
        /// <param name="propertyName">The key string value used for correlation id.</param>
        /// <returns>Empty collection of strings.</returns>
        public IEnumerable<string> ExtractLogContextProperty(string propertyName)
        {
            // Always an empty sequence, whatever property name is asked for, so callers must treat
            // a missing correlation id as normal.
            return EmptyPropertiesResponse;
        }

        /// <summary>
        ///     Method PropagateCorrelationIdContext returns an empty disposable.
        /// </summary>
        /// <param name="initiatorStack">The array of initiator strings.</param>
        /// <param name="correlationIds">The array of correlation id's strings.</param>
        /// <returns>Instance of <see cref="IDisposable" /> type.</returns>
        public IDisposable PropagateCorrelationIdContext(string[] initiatorStack, string[] correlationIds)
        {
            // The arrays are ignored, including null or mismatched lengths, and the shared no-op
            // disposable is returned.
            return DisposableResponse;
        }

        /// <summary>
        ///     Class <see cref="DisposableStub" /> implements <see cref="IDisposable" /> interface, and does nothing on Dispose
        ///     method.
        /// </summary>
        internal class DisposableStub : IDisposable
        {
            /// <summary>
            ///     Perform void operation, since no operation is implemented.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
