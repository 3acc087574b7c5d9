using System;
using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides set layout request messages.
    /// </summary>
    public sealed class SetLayoutMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "SetLayoutMessage";

        #region SetLayoutMessage

        /// <summary>
        /// Private so that instances come only from Create or TryParseMessage.
        /// </summary>
        private SetLayoutMessage(string contentState)
        {
            this.ContentState = contentState;
        }

        /// <summary>
        /// Gets ContentState.
        /// </summary>
        public string ContentState { get; }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static SetLayoutMessage Create(string contentState)
        {
            return new SetLayoutMessage(contentState);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out SetLayoutMessage value)
        {
            // Slot 0 carries the content state, which is read through the converter's id slot.
            return MessageConverter.TryParse(message, Name, Create, out value);
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts SetLayoutMessage to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            // A null ContentState is written as a null string in slot 0.
            return MessageConverter.ToMessage(Name, this.ContentState);
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return string.Format("{0}(ContentState: {1})", Name, ContentState);
        }
    }
}
