namespace BrariVan.Synapse.Client
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;

    using Common.Logging;

    using JetBrains.Annotations;

    /// <summary>
    /// Exception extensions
    /// </summary>
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The preserve internal exception
        /// </summary>
        private static readonly Action<Exception> PreserveInternalException;

        /// <summary>
        /// Initializes static members of the <see cref="ExceptionExtensions"/> class.
        /// </summary>
        static ExceptionExtensions()
        {
            // Any failure to bind the non-public method is only logged, so the type initializer
            // never throws and PreserveInternalException stays null.
            try
            {
                var methodInfo = typeof(Exception).GetMethod(
                    "InternalPreserveStackTrace",
                    BindingFlags.Instance | BindingFlags.NonPublic);

                // Binding the instance method to an open delegate lets it be called on any
                // exception passed as the argument.
                PreserveInternalException = (Action<Exception>)Delegate.CreateDelegate(typeof(Action<Exception>), methodInfo);
            }
            catch (Exception exception)
            {
                Log.ErrorFormat("Cannot resolve InternalPreserveStackTrace method", exception);
            }
        }

        /// <summary>
        /// Preserves the stack trace.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>
        /// The exception
        /// </returns>
        /// <exception cref="System.ArgumentNullException">exception</exception>
        [NotNull]
        public static Exception PreserveStackTrace([NotNull] this Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            try
            {
                // When the method could not be bound, the exception is returned unchanged and only
                // its current stack trace is kept.
                if (PreserveInternalException != null)
                {
                    // This must run before the exception is rethrown, so the rethrow appends to
                    // the original trace instead of replacing it.
                    PreserveInternalException(exception);
                }
            }
            catch (Exception internalException)
            {
                // Failures here are logged and swallowed so that preserving the trace never hides
                // the exception being reported.
                Log.ErrorFormat("Exception while preserving stack trace", internalException);
            }

            return exception;
        }

        /// <summary>
        /// Creates the content of a log message.
        /// </summary>
        /// <param name="exception">The exception that will be logged (not <c>null</c>).</param>
        /// <param name="indentCount">The initial indent count.</param>
        /// <returns>The string representing the log message</returns>
        /// <exception cref="System.ArgumentNullException">exception</exception>
        [NotNull]
        public static string CreateLogMessage([NotNull] this Exception exception, int indentCount = 0)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            StringWriter writer = null;
            StringBuilder builder = null;
            try
            {
                // The invariant culture keeps the text of the log message the same whatever
                // culture the thread uses.
                writer = new StringWriter(CultureInfo.InvariantCulture);
                var formatter = new TextExceptionFormatter(writer, exception, indentCount);

                foreach (DictionaryEntry entry in exception.Data)
                {
                    // Only entries with string keys are copied into the formatter; entries with
                    // other key types are skipped.
                    if (entry.Key is string)
                    {
                        // A null value in Data is recorded as an empty string.
                        formatter.AdditionalInfo.Add(entry.Key as string, entry.Value != null ? entry.Value.ToString() : string.Empty);
                    }
                }

                formatter.Format();
                // The builder is taken before the writer is closed, so the text can still be read
                // after the finally block.
                builder = writer.GetStringBuilder();
            }
            finally
            {
                if (writer != null)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    writer.Close();
                }
            }

            return builder.ToString();
        }
    }
}
