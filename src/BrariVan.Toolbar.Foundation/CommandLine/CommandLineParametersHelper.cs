/*
 * Builds a command line from name/value pairs, writing each as prefix, name, = and a quoted value,
 * joined by single spaces, with any extra text appended as is. The escaping follows the rules of
 * CommandLineArgsEncoder.Decode. So /user="a\"b" decodes to /user=a"b, and
 * CommandLineArgumentParser then returns a"b for key user.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrariVan.Toolbar.Foundation.CommandLine
{
    public static class CommandLineParametersHelper
    {
        public static string ToCommandLineWithPrefix(this IEnumerable<KeyValuePair<string, string>> parameters, string prefix)
        {
            return parameters.ToCommandLine(prefix: prefix);
        }

        public static string ToCommandLine(this IEnumerable<KeyValuePair<string, string>> parameters, string additionalParameters = null, string prefix = null)
        {
            var stringBuilder = new StringBuilder();

            foreach (var kvp in parameters)
            {
                // A null prefix or null value is formatted as empty text, giving name="" for a
                // null value.
                stringBuilder.AppendFormat("{0}{1}=\"{2}\" ", prefix, kvp.Key, EscapeQuotedValue(kvp.Value));
            }

            var len = stringBuilder.Length;

            if (len > 0)
            {
                // Drops the space left after the last pair.
                stringBuilder.Remove(len - 1, 1);
            }

            if (!string.IsNullOrEmpty(additionalParameters))
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(' ');

                }

                stringBuilder.Append(additionalParameters);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Escapes a value for use inside quotes. Backslashes before a quote are doubled and the
        /// quote gets one more. A trailing run is doubled so it cannot escape the closing quote,
        /// e.g. C:\dir\ becomes C:\dir\\.
        /// </summary>
        private static string EscapeQuotedValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            var backslashCount = 0;
            foreach (var c in value)
            {
                if (c == '\\')
                {
                    backslashCount++;
                    continue;
                }

                builder.Append('\\', c == '\"' ? backslashCount * 2 + 1 : backslashCount);
                backslashCount = 0;
                builder.Append(c);
            }

            builder.Append('\\', backslashCount * 2);
            return builder.ToString();
        }
    }
}
