using System;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace BrariVan.Common
{
    /// <summary>
    /// Routes exceptions through Enterprise Library handling policies and logs failures of the
    /// handling itself.
    /// </summary>
    public static class ExceptionExtensions
    {
        private static readonly global::Common.Logging.ILog Logger;
        private static readonly Action<Exception> InternalPreserveStackTrace;
        private static volatile bool appDomainIsBeingUnloaded;
        
        static ExceptionExtensions()
        {
            Logger = global::Common.Logging.LogManager.GetLogger("BrariVan.Common");

            // Binds the non-public Exception.InternalPreserveStackTrace once. If it cannot be
            // found, CreateDelegate throws and the type initializer fails.
            var preserveStackTrace = typeof(Exception).GetMethod("InternalPreserveStackTrace",
                BindingFlags.Instance | BindingFlags.NonPublic);
            InternalPreserveStackTrace =
                (Action<Exception>) Delegate.CreateDelegate(typeof (Action<Exception>), preserveStackTrace);
            
            AppDomain.CurrentDomain.DomainUnload += (a,b) => appDomainIsBeingUnloaded = true; // we have to use highly unreliable method for avoid exceptions thrown by ExceptionManager during the AppDomain unloading 
        }

        /// <summary>
        /// Uses "SuppressedPolicy" as the default policy.
        /// </summary>
        public static void HandleException(this Task task)
        {
            Guard.ArgumentIsNotNull(task, "task");
            task.HandleException("SuppressedPolicy");
        }

        public static void HandleException(this Task task, string policy)
        {
            Guard.ArgumentIsNotNull(task, "task");
            Guard.ArgumentIsNotEmpty(policy, "policy");

            // Runs only for faulted tasks, synchronously where possible, on the default scheduler.
            // Each flattened inner exception goes through the policy separately.
            task.ContinueWith(parentTask =>
            {
                if (parentTask.Exception != null)
                {
                    foreach (var exception in parentTask.Exception.Flatten().InnerExceptions)
                    {
                        Handle(exception, policy);
                    }
                }
            }, System.Threading.CancellationToken.None,
               TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled |
               TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// When the policy asks for a rethrow, the original exception is thrown, not the policy's
        /// replacement. A null exception is ignored.
        /// </summary>
        public static void HandleOrRethrow(this Exception exceptionToHandle, string policyName)
        {
            Guard.ArgumentIsNotEmpty(policyName, "policyName");

            Exception exceptionToRethrow;
            if (exceptionToHandle != null && Handle(exceptionToHandle, policyName, out exceptionToRethrow))
                throw exceptionToHandle;
        }

        /// <summary>
        /// Returns the policy's rethrow recommendation, but throws instead whenever the policy
        /// supplied a replacement exception.
        /// </summary>
        public static bool Handle(this Exception exceptionToHandle, string policyName)
        {
            Exception innerExceptionToThrow;
            var result = Handle(exceptionToHandle, policyName, out innerExceptionToThrow);
            if (result && innerExceptionToThrow != null)
                throw innerExceptionToThrow;

            return result;
        }

        /// <summary>
        /// A null exception, or a call made while the AppDomain is unloading, returns false without
        /// consulting ExceptionManager.
        /// </summary>
        public static bool Handle(this Exception exceptionToHandle, string policyName, out Exception exceptionToThrow)
        {
            Guard.IsTrue(!string.IsNullOrEmpty(policyName));

            if (exceptionToHandle == null)
            {
                exceptionToThrow = null;
                return false;
            }

            ExceptionManager exceptionManager = null;
            try
            {
                if (appDomainIsBeingUnloaded)
                {
                    exceptionToThrow = null;
                    return false;
                }

                exceptionManager = EnterpriseLibraryContainer.Current.GetInstance<ExceptionManager>();

                // A FatalException of exactly that type anywhere in the inner chain overrides the
                // requested policy.
                var fatalException = exceptionToHandle.GetRequiredException<FatalException>();
                if (fatalException != null)
                {
                    // The inner FatalException itself is handled, not the outer wrapper.
                    return exceptionManager.HandleException(fatalException, "UnhandledPolicy", out exceptionToThrow);
                }

                return exceptionManager.HandleException(exceptionToHandle, policyName, out exceptionToThrow);
            }
            catch (Exception additionalException)
            {
                try
                {
                    // there was an exception while we are in an exception handling procedure
                    // and we can't loose the data about it.
                    // that's why we log IT and rethrow INITIAL exception here

                    if (exceptionManager != null)
                    {
                        // The handling failure goes through SuppressedPolicy, and that policy's
                        // own rethrow output is discarded.
                        Exception exceptionToRethrow;
                        exceptionManager.HandleException(new ApplicationException("ExceptionManager was not able to handle an exception. An error occurred during handling", additionalException), "SuppressedPolicy", out exceptionToRethrow);
                        Logger.InfoFormat("ExceptionManager was not able to handle exception of type [{0}] since exception of type [{1}] occurred during handling. Exception was logged using suppressed policy.", exceptionToHandle.GetType(), additionalException.GetType());
                    }
                }
                catch (Exception)
                {
                    Logger.ErrorFormat("Failed to handle exception of type [{0}]. An error of type [{1}] occurred during handling", exceptionToHandle.GetType(), additionalException.GetType());
                    // The exception handler is unable to handle it.
                    // We ignore BOTH exceptions here
                }

                // Whatever happened above, the caller gets true plus a wrapper around the original
                // exception, so Handle(string) throws it.
                exceptionToThrow = new ApplicationException("Failed to handle the exception", exceptionToHandle);
            }
            return true;
        }

        /// <summary>
        /// Keeps the current stack trace when the same exception object is thrown again.
        /// </summary>
        public static void PreserveStackTrace(this Exception e)
        {
            InternalPreserveStackTrace(e);
        }

        /// <summary>
        /// Undesirable method which can damage your stack trace if you do not know what you doing.
        /// Use <see cref="PreserveStackTrace"/>
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="stackTrace"></param>
        public static void ModifyStackTrace(this Exception ex, string stackTrace)
        {
            // Writes the private _remoteStackTraceString field, and does nothing if that field
            // does not exist.
            var stackTraceField = typeof(Exception).GetField(
              "_remoteStackTraceString",
              BindingFlags.Instance | BindingFlags.NonPublic);
            if (stackTraceField != null)
            {
                stackTraceField.SetValue(ex, stackTrace);
            }
        }

        /// <summary>
        /// Walking up the through pile of inner exceptions and finding required type
        /// </summary>
        /// <typeparam name="T">Type of exception to find</typeparam>
        /// <param name="exception">exception which inner exceptions we are going to find</param>
        /// <param name="explicitType">indicates whether it must be an EXACT type specified
        ///                            or assignable</param>
        /// <returns>null if any exception doesn't meet a criteria or a required exception
        ///          otherwise</returns>
        [SecuritySafeCritical]
        public static T GetRequiredException<T>(this Exception exception, bool explicitType = true) where T: Exception
        {
            var requiredType = typeof (T);

            // Walks only the InnerException chain, starting with the exception itself, and returns
            // the first match. With explicitType true and T = Exception, a ArgumentException never
            // matches.
            while (exception != null)
            {
                var exceptionType = exception.GetType();

                if (requiredType == exceptionType || (!explicitType && requiredType.IsAssignableFrom(exceptionType)))
                    return (T)exception;

                exception = exception.InnerException;
            }

            return null;
        }
    }
}
