/*
 * Turns an exception into log text. A TextExceptionFormatter writes into an invariant-culture
 * StringWriter, with the string-keyed entries of Exception.Data added as extra information, and
 * the text collected by the writer is returned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

using JetBrains.Annotations;

namespace BrariVan.Scaffolding
{
    [PublicAPI]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public static class ExceptionExtensions
    {

        [UsedImplicitly]
        [NotNull]
        public static string CreateLogMessage([NotNull] this Exception exception)
        {
            Common.Guard.ArgumentIsNotNull(exception, nameof(exception));
            StringWriter stringWriter = null;
            System.Text.StringBuilder stringBuilder = null;

            try
            {
                stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                var formatter = new BrariVan.Synapse.Client.TextExceptionFormatter(stringWriter, exception, 0);

                foreach (System.Collections.DictionaryEntry entry in exception.Data)
                {
                    // Entries with non-string keys are skipped. A value is added as its ToString
                    // text, or as null when the value is null.
                    if (entry.Key is string)
                    {
                        formatter.AdditionalInfo.Add(entry.Key as string, entry.Value?.ToString());
                    }
                }

                formatter.Format();

                // The builder is taken inside the try block, so its text can still be read after
                // the writer is closed in finally. If Format throws, the exception propagates and
                // nothing is returned.
                stringBuilder = stringWriter.GetStringBuilder();
            }
            finally
            {
                if (stringWriter != null) stringWriter.Close();
            }


            return stringBuilder.ToString();
        }
    }
}
