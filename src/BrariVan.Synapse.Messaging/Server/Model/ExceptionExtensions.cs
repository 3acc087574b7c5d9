/*
 * Converts an exception into a fault Response for the given connection and request id, carrying
 * the exception's message, stack trace and a fault type that defaults to InternalError.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal static class ExceptionExtensions
    {
        public static Response HandleException(this System.Exception ex, Guid id,
            IApplicationConnection applicationConnection, FaultType faultType = FaultType.InternalError)
        {
            AggregateException aex = ex as AggregateException;
            if (aex != null)
            {
                // Flattening unwraps nested aggregates. For example, an AggregateException
                // wrapping another that wraps a TimeoutException reports the TimeoutException.
                ex = aex.Flatten().InnerException ?? ex;
            }

            string message = ex.Message;
            string stackTrace = ex.StackTrace;
            FaultMessage fault = new FaultMessage(id, message, stackTrace, faultType);
            return new Response(applicationConnection, fault);
        }
    }
}
