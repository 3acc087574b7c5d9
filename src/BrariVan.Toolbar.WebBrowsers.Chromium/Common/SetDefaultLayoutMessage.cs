using System;
using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides set layout request messages.
    /// </summary>
    public sealed class SetDefaultLayoutMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "SetDefaultLayoutMessage";

        /// <summary>
        /// Public constructor, unlike the sibling messages, so the parse lambda can build it
        /// directly.
        /// </summary>
        public SetDefaultLayoutMessage(bool skipIfAlreadyExists)
        {
            this.SkipIfAlreadyExists = skipIfAlreadyExists;
        }

        /// <summary>
        /// bool flag indicating shoud skip set default layout if layout has already been changed.
        /// </summary>
        public bool SkipIfAlreadyExists { get; }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        ///
        public static bool TryParseMessage(CefProcessMessage message, out SetDefaultLayoutMessage value)
        {
            return MessageConverter.TryParse<SetDefaultLayoutMessage>(
                message, 
                Name, 
                (messageId) =>
                {
                    // The string in slot 0 is the flag, not an id. Boolean.Parse accepts "True" or
                    // "False" in any case and throws FormatException on anything else, so a bad
                    // payload throws instead of returning false.
                    return new SetDefaultLayoutMessage(Boolean.Parse(messageId));
                }, 
                out value);
        }

        /// <summary>
        /// Converts SetDefaultLayoutMessage to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            // bool.ToString gives "True" or "False", which Boolean.Parse reads back.
            return MessageConverter.ToMessage(Name, this.SkipIfAlreadyExists.ToString());
        }
    }
}
