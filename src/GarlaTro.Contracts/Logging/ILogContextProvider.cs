namespace GarlaTro.Contracts.Logging
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Log context provider interface.
    /// </summary>
    public interface ILogContextProvider
    {
        /// <summary>
        /// Creates a correlation identifier context with the specified initiator and correlation ID.
        /// </summary>
        /// <param name="initiator">The initiator.</param>
        /// <param name="correlationId">The correlation identifier.</param>
        /// <param name="override">
        /// Set the new correlation ID for the scope of the operation, overriding the initial one.
        /// </param>
        /// <returns>an <see cref="IDisposable"/> to remove the logger context.</returns>
        IDisposable CreateCorrelationIdContext(string initiator, string correlationId = null, bool @override = false);

        /// <summary>
        /// Puts the initiatorStack and correlationIds into the <see cref="LogicalThreadContext"/>
        /// which is always propagated between threads.
        /// </summary>
        /// <param name="initiatorStack">The initiator stack.</param>
        /// <param name="correlationIds">The correlation ids.</param>
        /// <returns>an <see cref="IDisposable"/> to remove the logger context.</returns>
        IDisposable PropagateCorrelationIdContext(string[] initiatorStack, string[] correlationIds);

        /// <summary>
        /// Retrieves the specified thread level log property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Thread level log properties.</returns>
        IEnumerable<string> ExtractLogContextProperty(string propertyName);

        /// <summary>
        /// Wraps the delegate to ensure log correlation identifier context is correctly propagated.
        /// </summary>
        /// <param name="originalAction">The action to wrap.</param>
        /// <returns>Wrapped delegate.</returns>
        Action WrapWithCorrelationIdPropagation(Action originalAction);

        /// <summary>
        /// Wraps the delegate to ensure log correlation identifier context is correctly propagated.
        /// </summary>
        /// <typeparam name="T">The function return type.</typeparam>
        /// <param name="originalAction">The action to wrap.</param>
        /// <returns>Wrapped delegate.</returns>
        Func<T> WrapWithCorrelationIdPropagation<T>(Func<T> originalAction);
    }
}
