using System;
using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides get layout response messages.
    /// </summary>
    public sealed class GetLayoutResponseMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "GetLayoutResponseMessage";

        #region GetLayoutResponseMessage

        /// <summary>
        /// Private so that instances come only from Create or TryParseMessage.
        /// </summary>
        private GetLayoutResponseMessage(string messageId, bool success, string layout)
        {
            this.MessageId = messageId;
            this.Success = success;
            this.Layout = layout;
        }

        /// <summary>
        /// Gets a message id which is intended to provide requests/results correlation.
        /// </summary>
        public string MessageId { get; }

        /// <summary>
        /// Gets a value indicating whether the operation has succeeded.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Gets the layout or a descriptive error message if Success is false
        /// </summary>
        public string Layout { get; }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        /// <param name="messageId">Message id.</param>
        /// <param name="success">Success indicator.</param>
        /// <param name="layout">Layout data.</param>
        public static GetLayoutResponseMessage Create(string messageId, bool success, string layout)
        {
            return new GetLayoutResponseMessage(messageId, success, layout);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out GetLayoutResponseMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // Slots are 0 id, 1 success flag, 2 layout text; ToMessage writes them in the same
            // order.
            string messageId = message.Arguments.GetString(0);
            bool success = message.Arguments.GetBool(1);
            // When success is false this slot holds an error description instead of a layout.
            string layout = message.Arguments.GetString(2);
            

            value = Create(messageId, success, layout);

            return true;
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts GetLayoutResponseMessage to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            var result = CefProcessMessage.Create(Name);

            result.Arguments.SetString(0, this.MessageId);
            result.Arguments.SetBool(1, this.Success);
            // Layout is sent as an unparsed string; its format is left to the sender and receiver.
            result.Arguments.SetString(2, this.Layout);

            return result;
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
