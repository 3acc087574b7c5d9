/*
 * Masks the values of named fields in log lines: passwords, session cookies, and sensitive URL
 * parameters on lines with https links. Each public method picks the names, the replacement text
 * and the characters that end a value. A shared scanner then walks each = in the line and replaces
 * the value when the text right before it is one of the names. Everything else is copied through.
 */
using System;
using System.Linq;
using Common.Logging;
using System.Text;

namespace BrariVan.Toolbar.Foundation.CommandLine
{
    public static class LogObfuscator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LogObfuscator));
        private const string HiddenDataStub = "<hidden>";
        /// <summary>
        /// Characters that end a cookie value, e.g. the ; between cookies or a closing brace or
        /// quote.
        /// </summary>
        private static readonly char[] CookieSeparators = { ' ', ';', '}', '\n', '\t', '\'' };
        private static readonly char[] UrlParamSeparators = { '&', ' ', '\n', '\t', '\'' };
        private static readonly string[] SensitiveUrlParams = new[] { "payload" };

        public static string ObfuscatePasswords(this string logLine)
        {
            return logLine.ObfuscateNamedValues(new[] { "password" }, "******", ' ');
        }

        /// <summary>
        /// Removes values from SSO-session log cookies.
        /// </summary>
        public static string ObfuscateSensitiveCookies(this string logLine)
        {
            return logLine.ObfuscateNamedValues(new[] {"websso-session", "CTSESSION", "saml"}, HiddenDataStub, CookieSeparators)
                .ObfuscateNamedValues(new[] { "JSESSIONID" }, HiddenDataStub, CookieSeparators.Concat(new[] { '.' }).ToArray()); // more special JSESSIONID handling, because domain is put in there too
        }

        /// <summary>
        /// Removes values of sensitive URL parameters from log lines containing https links.
        /// </summary>
        public static string ObfuscateSensitiveUriParameters(this string logLine)
        {
            if (logLine?.Contains("https://") != true)
            {
                return logLine;
            }
            return logLine.ObfuscateNamedValues(SensitiveUrlParams, HiddenDataStub, UrlParamSeparators);
        }

        private static string ObfuscateNamedValues(this string logLine, string[] names, string replaceWith, params char[] separators)
        {
            if (logLine == null)
                return null;

            try
            {
                var sb = new StringBuilder();

                var index = 0;
                var prevSeparatorIndex = 0;
                // Each search starts at the later of the end of the last masked value and the
                // position after the last =, so replaced text is never scanned again.
                while ((index = logLine.IndexOf('=', Math.Max(prevSeparatorIndex, index))) >= 0)
                {
                    // Names match case-insensitively and only the characters right before = are
                    // compared, so "mypassword=" also counts as "password=".
                    var name = names.FirstOrDefault(x => index >= x.Length && logLine.Substring(index - x.Length, x.Length).Equals(x, StringComparison.InvariantCultureIgnoreCase));
                    if (name != null)
                    {
                        // In "user=bob password=x1 mode=a", "user=bob password=" is copied and
                        // "******" appended. Copying resumes at the space before mode, giving
                        // "user=bob password=****** mode=a".
                        sb.Append(logLine.Substring(prevSeparatorIndex, index + 1 - prevSeparatorIndex));
                        // A value that opens with a double quote gets its replacement wrapped in
                        // quotes.
                        var replacement = logLine[++index] == '"' ? '"' + replaceWith + '"' : replaceWith;
                        sb.Append(replacement);
                        prevSeparatorIndex = logLine.IndexOfAny(separators, index);

                        // With no separator after the value, the value runs to the end of the
                        // line, so nothing more is copied.
                        if (prevSeparatorIndex < 0)
                            break;
                    }
                    index++;
                }

                if (prevSeparatorIndex >= 0)
                    sb.Append(logLine.Substring(prevSeparatorIndex, logLine.Length - prevSeparatorIndex));

                return sb.ToString();
            }
            catch (Exception e)
            {
                Log.Warn("Cannot properly obfuscate command line for logging", e);
                return "<obfuscated>";
            }
        }
    }
}
