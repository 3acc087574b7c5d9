/*
 * Builds and parses CefProcessMessage objects by name, either with no arguments or with one string
 * argument at index 0.
 */
using System;
using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    internal static class MessageConverter
    {
        /// <summary>
        /// Matches on the name only and returns a fresh T; any arguments on the message are
        /// ignored.
        /// </summary>
        public static bool TryParse<T>(CefProcessMessage message, string messageName, out T value)
            where T : class, new()
        {
            if (message.Name != messageName)
            {
                value = null;
                return false;
            }

            value = new T();

            return true;
        }

        public static CefProcessMessage ToMessage(string name)
        {
            return CefProcessMessage.Create(name);
        }

        /// <summary>
        /// Reads the string at index 0 and hands it to create; a name mismatch yields default(T)
        /// and false.
        /// </summary>
        public static bool TryParse<T>(CefProcessMessage message, string messageName, Func<string, T> create, out T value)
        {
            if (message.Name != messageName)
            {
                value = default(T);
                return false;
            }

            // The text goes to the factory as is, so a factory that parses it may throw on bad
            // input.
            string messageId = message.Arguments.GetString(0);

            value = create(messageId);

            return true;
        }

        /// <summary>
        /// Writes arg at index 0, where the four-argument TryParse reads it.
        /// </summary>
        public static CefProcessMessage ToMessage(string name, string arg)
        {
            var result = CefProcessMessage.Create(name);
            result.Arguments.SetString(0, arg);

            return result;
        }
    }
}
