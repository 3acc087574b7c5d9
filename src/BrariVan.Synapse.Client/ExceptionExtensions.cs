/*
 * Exception helpers. One calls the runtime's non-public Exception.InternalPreserveStackTrace,
 * which the static constructor finds once by reflection. The other renders an exception and its
 * Data entries as text through TextExceptionFormatter.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;

using Common.Logging;

namespace BrariVan.Synapse.Client
{
    public static class ExceptionExtensions
    {
        private static readonly ILog Log;
        private static readonly Action<Exception> PreserveInternalException;

        static ExceptionExtensions()
        {
            Log = LogManager.GetLogger(typeof (ExceptionExtensions));

            // If the method is missing or the delegate cannot be built, the error is logged and
            // PreserveInternalException stays null, which makes PreserveStackTrace a no-op.
            try
            {
                MethodInfo preserverStackTrace = typeof (Exception).GetMethod("InternalPreserveStackTrace",
                                                                              BindingFlags.NonPublic | BindingFlags.Instance);
                PreserveInternalException = (Action<Exception>) Delegate.CreateDelegate(typeof (Action<Exception>),
                                                                                        preserverStackTrace);
            }
            catch (Exception exception)
            {
                Log.ErrorFormat("Cannot resolve InternalPreserveStackTrace method", exception);
            }
        }

        /// <summary>
        /// Always returns the same instance, so it can be used inline as throw
        /// ex.PreserveStackTrace(); a failure inside the preserving call is logged and swallowed.
        /// </summary>
        public static Exception PreserveStackTrace(this Exception exception)
        {
            try
            {
                if (PreserveInternalException != null)
                {
                    PreserveInternalException(exception);
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while preserving stack trace", e);
            }
            return exception;
        }

        public static string CreateLogMessage(this Exception exception, int indentCount = 0)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            StringWriter stringWriter = null;
            string logString;
            try
            {
                // Invariant culture keeps formatted numbers and dates independent of the current
                // thread's culture.
                stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                var formatter = new TextExceptionFormatter(stringWriter, exception, indentCount);

                // Only entries with string keys are added; a null value is recorded as an empty string.
                foreach (DictionaryEntry dataEntry in exception.Data)
                {
                    if (dataEntry.Key is string)
                    {
                        formatter.AdditionalInfo.Add(dataEntry.Key as string,
                                                     dataEntry.Value != null ? dataEntry.Value.ToString() : string.Empty);
                    }
                }

                formatter.Format();
                logString = stringWriter.GetStringBuilder().ToString();
            }
            finally
            {
                // Closing in finally releases the writer even when formatting throws; the text has
                // already been read while it was open.
                if (stringWriter != null)
                {
                    stringWriter.Close();
                }
            }
            return logString;
        }
    }
}
