using System;
using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides get layout request messages.
    /// </summary>
    public sealed class GetLayoutRequestMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "GetLayoutRequestMessage";

        #region GetLayoutRequestMessage

        /// <summary>
        /// Private so that instances come only from Create or TryParseMessage.
        /// </summary>
        private GetLayoutRequestMessage(string messageId)
        {
            this.MessageId = messageId;
        }

        /// <summary>
        /// Gets a message id which is intended to provide requests/results correlation.
        /// </summary>
        public string MessageId { get; }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        /// <param name="messageId">Message id.</param>
        public static GetLayoutRequestMessage Create(string messageId)
        {
            // Create matches the Func<string, T> that MessageConverter.TryParse expects, so it can
            // be passed as a method group.
            return new GetLayoutRequestMessage(messageId);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out GetLayoutRequestMessage value)
        {
            // Reads the message id from slot 0; an unrelated message name yields false and a null
            // value.
            return MessageConverter.TryParse(message, Name, Create, out value);
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts GetLayoutRequestMessage to CefProcessMessage
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            // Writes only the message id in slot 0, the layout MessageConverter.TryParse reads.
            return MessageConverter.ToMessage(Name, this.MessageId);
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"{Name}(MessageId: {this.MessageId})";
        }
    }
}
