using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides session lock state subscribing message.
    /// </summary>
    public sealed class SessionLockStateSubscribeMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        public const string Name = "SessionLockStateSubscribeMessage";

        #region SessionLockStateSubscribeMessage

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static SessionLockStateSubscribeMessage Create()
        {
            // The message carries no arguments, so the name alone identifies it.
            return new SessionLockStateSubscribeMessage();
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out SessionLockStateSubscribeMessage value)
        {
            // Any message with this name parses successfully, whatever its arguments.
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            value = Create();

            return true;
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts SessionLockStateSubscribeMessage to CefProcessMessage
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            // Sent with an empty argument list, since TryParseMessage reads nothing from it.
            return CefProcessMessage.Create(Name);
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
