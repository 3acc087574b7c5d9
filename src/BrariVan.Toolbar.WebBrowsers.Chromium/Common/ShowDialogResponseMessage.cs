using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides show dialog response messages.
    /// </summary>
    public sealed class ShowDialogResponseMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "ShowDialogResponseMessage";

        #region ShowDialogResponseMessage

        /// <summary>
        /// DialogResult is nullable here only to mark the failed case; the public Create always
        /// supplies a value.
        /// </summary>
        private ShowDialogResponseMessage(string messageId, DialogResult? dialogResult)
        {
            this.MessageId = messageId;
            this.DialogResult = dialogResult;
        }

        /// <summary>
        /// Gets MessageId.
        /// </summary>
        public string MessageId { get; }

        /// <summary>
        /// Gets DialogResult.
        /// </summary>
        public DialogResult? DialogResult { get; }

        /// <summary>
        /// Gets a value indicating whether the operation has failed.
        /// </summary>
        public bool Failed => this.DialogResult == null;

        /// <summary>
        /// Creates the successful message instance.
        /// </summary>
        public static ShowDialogResponseMessage Create(string messageId, DialogResult dialogResult)
        {
            return new ShowDialogResponseMessage(messageId, dialogResult);
        }

        /// <summary>
        /// Creates the failed message instance.
        /// </summary>
        public static ShowDialogResponseMessage CreateFailed(string messageId)
        {
            // A failed response has a null DialogResult, which is what Failed reports.
            return new ShowDialogResponseMessage(messageId, null);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out ShowDialogResponseMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            string messageId = message.Arguments.GetString(0);
            if (message.Arguments.GetValueType(1) == CefValueType.Null)
            {
                value = CreateFailed(messageId);
                return true;
            }

            // The int is cast directly, so a number outside the defined DialogResult values still
            // produces a value rather than an error; only a null argument yields a failed response.
            DialogResult dialogResult = (DialogResult)message.Arguments.GetInt(1);

            value = Create(messageId, dialogResult);

            return true;
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts ShowDialogResponseMessage to CefProcessMessage.
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            var result = CefProcessMessage.Create(Name);
            result.Arguments.SetString(0, this.MessageId);
            // A message built with CreateFailed carries a null argument in place of the DialogResult.
            if (this.DialogResult == null)
            {
                result.Arguments.SetNull(1);
            }
            else
            {
                result.Arguments.SetInt(1, (int)this.DialogResult.Value);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"ShowDialogResponseMessage(MessageId: {this.MessageId})";
        }
    }
}
