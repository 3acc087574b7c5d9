/*
 * Helpers shared by the state classes: downcasts of a request model or machine context, a check of
 * who sent a request, and builders for fault responses. Cast is the common core and throws
 * ServerModelException on a type mismatch. ToModel lets that exception escape, while
 * ToInvocationContext logs it and returns false.
 */
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    internal static class MachineContextExtensions
    {
        public static T ToModel<T>(this Request.Request model) where T : class, ITransit
        {
            return Cast<ITransit, T>(model.Model);
        }

        public static bool ToInvocationContext(this IMachineContext machineContext, ILog logger, out IInvocationMachineContext context)
        {
            try
            {
                // Any exception, not only a failed cast, is logged and turned into false with a
                // null context.
                context = machineContext.Cast<IMachineContext, IInvocationMachineContext>();
                return true;
            }
            catch (System.Exception exception)
            {
                logger.Error(exception);
                context = null;
                return false;
            }
        }

        public static bool CheckOrigin(this Request.Request request, IApplicationConnection connection, ILog logger)
        {
            // Compares the request's raw source with the connection's underlying messaging
            // connection using object.Equals. A mismatch is logged as a protocol violation and
            // returns false without throwing.
            if (Equals(request.Source, connection.Connection))
            {
                return true;
            }

            logger.WarnFormat("Protocol violation. Unexpected request {0} from {1}", request.Model, connection);
            return false;
        }

        public static bool CheckFault(this IInvocationMachineContext context, ILog logger, bool toSource)
        {
            // Only fault messages count, and the fault is forwarded unchanged. With toSource true
            // it goes back to the invocation's source; with false it goes on to the target.
            var fault = context.Request.Model as IFaultMessage;
            if (fault != null)
            {
                logger.DebugFormat("Host failed to process invocation id={0}", context.Id);
                var destination = toSource ? context.Source : context.Target;
                context.Response = new Request.Response(destination, fault);
                return true;
            }

            return false;
        }
        
        public static Transition FaultBrokenFlow(this IInvocationMachineContext context, ILog logger, Transition responeError)
        {
            // Returns the transition the caller passed in, unchanged, after setting Response.
            return context.FaultToSource(logger, "Broken message flow, terminating.", responeError);
        }

        /// <summary>
        /// Only the source receives the fault response.
        /// </summary>
        private static Transition FaultToSource(this IInvocationMachineContext context, ILog logger, string message, Transition responeError)
        {
            logger.Warn(message);
            // The fault carries the invocation id and defaults to FaultType.InternalError with an
            // empty stack trace.
            IFaultMessage fault = new FaultMessage(context.Id, message);
            context.Response = new Request.Response(context.Source, fault);
            return responeError;
        }

        private static TV Cast<T, TV>(this T source) where T : class where TV : class, T
        {
            // Both type parameters are classes so that "as" can be used. A null source also fails
            // here.
            var value = source as TV;
            if (value == null)
            {
                throw new ServerModelException(string.Format("Failed to execute. Context is of type {0}, while type {1} is expected", typeof (T), typeof (TV)));
            }
            return value;
        }
    }
}
