using Newtonsoft.Json;
using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides show dialog request message.
    /// </summary>
    public sealed class ShowDialogRequestMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "ShowDialogRequestMessage";

        #region ShowDialogRequestMessage

        /// <summary>
        /// Private so that instances come only from Create or TryParseMessage.
        /// </summary>
        private ShowDialogRequestMessage(string messageId, ChromiumDialogDescriptor dialogDescriptor)
        {
            this.MessageId = messageId;
            this.DialogDescriptor = dialogDescriptor;
        }

        /// <summary>
        /// Gets MessageId.
        /// </summary>
        public string MessageId { get; }

        /// <summary>
        /// Gets DialogDescriptor.
        /// </summary>
        public ChromiumDialogDescriptor DialogDescriptor { get; }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static ShowDialogRequestMessage Create(string messageId, ChromiumDialogDescriptor dialogParameters)
        {
            return new ShowDialogRequestMessage(messageId, dialogParameters);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out ShowDialogRequestMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            string messageId = message.Arguments.GetString(0);

            // Slot 1 carries the descriptor as a JSON string. Invalid JSON throws here instead of
            // returning false, because there is no catch around this call.
            var dialogDescriptor = JsonConvert.DeserializeObject<ChromiumDialogDescriptor>(message.Arguments.GetString(1));
            value = Create(messageId, dialogDescriptor);

            return true;
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts ShowDialogRequestMessage to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            var result = CefProcessMessage.Create(Name);

            result.Arguments.SetString(0, this.MessageId);
            // Formatting.None keeps the JSON on one line, which keeps the payload small; the
            // receiver parses it with the same serializer.
            string dialogDescriptorJson = JsonConvert.SerializeObject(this.DialogDescriptor, Formatting.None);
            result.Arguments.SetString(1, dialogDescriptorJson);
            return result;
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"{Name}({nameof(MessageId)}: {this.MessageId}, {nameof(DialogDescriptor)}: {this.DialogDescriptor})";
        }
    }
}
