using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf
{
    public static class WcfCorrelationIdExtensions
    {
        public static string[] ExtractCorrelationId()
        {
            return ExtractInternalHeader("CorrelationId");
        }

        public static string[] ExtractInitiator()
        {
            return ExtractInternalHeader("Initiator");
        }

        private static string[] ExtractInternalHeader(string headerName)
        {
            // These readers need a current operation context, so they only work while a service
            // operation is being dispatched.
            var incomeHeaders = OperationContext.Current;
            var headerIndex = incomeHeaders.IncomingMessageHeaders.FindHeader(headerName, "tbng://internal");
            // FindHeader returns -1 when the header is absent, which yields null rather than an
            // empty array.
            if (headerIndex != -1)
                return incomeHeaders.IncomingMessageHeaders.GetHeader<string[]>(headerIndex);

            return null;
        }

        public static void WrapDoWithCorrelationID(this IContextChannel contextChannel, Action action, ILogContextProvider logContextProvider)
        {
            var correlationId = logContextProvider.ExtractLogContextProperty("correlationid");
            if (correlationId != null && correlationId.Any())
            {
                // The scope makes the channel's context current, so the headers added below attach
                // to the message sent by the call inside action. Disposing the scope restores the
                // previous context.
                using (new OperationContextScope(contextChannel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(CreateInternalMessageHeader("CorrelationId", correlationId.ToArray()));
                    OperationContext.Current.OutgoingMessageHeaders.Add(CreateInternalMessageHeader("Initiator", logContextProvider.ExtractLogContextProperty("initiator").ToArray()));
                    action();
                }
            }
            else
            {
                action();
            }
        }

        public static TResult WrapGetWithCorrelationID<TResult>(this IContextChannel contextChannel, Func<TResult> func, ILogContextProvider logContextProvider)
        {
            var correlationId = logContextProvider.ExtractLogContextProperty("correlationid");
            TResult resultGet;
            if (correlationId != null && correlationId.Any())
            {
                using (new OperationContextScope(contextChannel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(CreateInternalMessageHeader("CorrelationId", correlationId.ToArray()));
                    OperationContext.Current.OutgoingMessageHeaders.Add(CreateInternalMessageHeader("Initiator", logContextProvider.ExtractLogContextProperty("initiator").ToArray()));
                    // The result is taken inside the scope so the headers are still current when
                    // func sends its message.
                    resultGet = func();
                }
            }
            else
            {
                return func();
            }
            return resultGet;
        }

        public static System.Threading.Tasks.Task<TResult> WrapAsyncGetWithCorrelationID<TResult>(this IContextChannel contextChannel, Func<System.Threading.Tasks.Task<TResult>> func,
            ILogContextProvider logContextProvider)
        {
            var correlationId = logContextProvider.ExtractLogContextProperty("correlationid");
            System.Threading.Tasks.Task<TResult> resultGet;
            if (correlationId != null && correlationId.Any())
            {
                using (new OperationContextScope(contextChannel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(CreateInternalMessageHeader("CorrelationId", correlationId.ToArray()));
                    OperationContext.Current.OutgoingMessageHeaders.Add(CreateInternalMessageHeader("Initiator", logContextProvider.ExtractLogContextProperty("initiator").ToArray()));
                    // Only the synchronous start of func runs inside the scope; the returned task
                    // may complete after the scope is disposed.
                    resultGet = func();
                }
            }
            else
            {
                return func();
            }

            return resultGet;
        }

        private static MessageHeader CreateInternalMessageHeader(string key, string[] value)
        {
            // The header is serialized as a string array under the given name and the shared
            // namespace, matching what ExtractInternalHeader reads back.
            var header = new MessageHeader<string[]>(value);
            return header.GetUntypedHeader(key, "tbng://internal");
        }
    }
}
