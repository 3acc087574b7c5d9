/*
 * Holds exception helpers. One keeps an exception's stack trace across a rethrow by calling the
 * runtime's non-public InternalPreserveStackTrace through a delegate that the static constructor
 * binds once. The other renders an exception and its string-keyed Data entries to
 * invariant-culture text with TextExceptionFormatter, for logging.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

using Common.Logging;

using JetBrains.Annotations;

namespace BrariVan.Synapse.Client {
    internal static class ExceptionExtensions {
        static readonly ILog Log;
        static readonly Action<Exception> PreserveInternalException;

        static ExceptionExtensions() {
            Log = LogManager.GetCurrentClassLogger();

            try {
                // Where the runtime lacks this method, GetMethod returns null and CreateDelegate
                // throws. That exception is caught below and leaves the delegate null.
                var preserveMethod = typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);
                PreserveInternalException = (Action<Exception>)Delegate.CreateDelegate(typeof(Action<Exception>), preserveMethod);
            } catch (Exception e) {
                Log.ErrorFormat("Cannot resolve InternalPreserveStackTrace method", e);
            }
        }


        public static Exception PreserveStackTrace([NotNull] this Exception exception) {
            if (exception == null) {
                throw new ArgumentNullException("exception");
            }
            try {
                // A null delegate makes this a no-op. The same exception is returned either way,
                // so a caller can write throw e.PreserveStackTrace().
                if (PreserveInternalException != null) {
                    PreserveInternalException(exception);
                }
            } catch (Exception e) {
                Log.ErrorFormat("Exception while preserving stack trace", e);
            }
            return exception;
        }


        public static string CreateLogMessage([NotNull] this Exception exception, int indentCount = 0) {
            if (exception == null) {
                throw new ArgumentNullException("exception");
            }
            StringWriter stringWriter = null;
            System.Text.StringBuilder text;
            try {
                stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                var formatter = new TextExceptionFormatter(stringWriter, exception, indentCount);

                // Only entries with string keys reach the formatter. A null value is passed as an
                // empty string.
                foreach (System.Collections.DictionaryEntry item in exception.Data) {
                    if (item.Key is string) {
                        formatter.AdditionalInfo.Add(item.Key as string, item.Value != null ? item.Value.ToString() : string.Empty);
                    }
                }

                formatter.Format();

#pragma warning disable 618
                text = stringWriter.GetStringBuilder();
#pragma warning restore 618
            } finally {
                // Closing in finally releases the writer even when formatting throws. The builder
                // taken before closing still holds the text.
                if (stringWriter != null) {
                    stringWriter.Close();
                }
            }
            return text.ToString();
        }
    }
}
