using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides session lock state messages.
    /// </summary>
    public sealed class SessionLockStateMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "SessionLockStateMessage";

        /// <summary>
        /// Gets IsLocked.
        /// </summary>
        public bool IsLocked { get; }

        #region SessionLockStateMessage

        /// <summary>
        /// Private so that instances come only from Create or TryParseMessage, which keeps the wire
        /// format in one place.
        /// </summary>
        private SessionLockStateMessage(bool isLocked)
        {
            this.IsLocked = isLocked;
        }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static SessionLockStateMessage Create(bool isLocked)
        {
            return new SessionLockStateMessage(isLocked);
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out SessionLockStateMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // Argument slot 0 holds the lock flag and must stay in step with ToMessage; a message
            // with the right name but no bool in slot 0 is still accepted.
            bool isLocked = message.Arguments.GetBool(0);

            value = Create(isLocked);

            return true;
        }

        #endregion

        #region ICefMessageTransportable

        /// <summary>
        /// Converts SessionLockStateMessage to CefProcessMessage
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            // Name is the only thing TryParseMessage checks, so both sides must use this exact
            // string.
            var result = CefProcessMessage.Create(Name);
            // Slot 0 carries the flag; the receiver reads it back with GetBool(0).
            result.Arguments.SetBool(0, this.IsLocked);

            return result;
        }

        #endregion

        /// <summary>
        /// Converts the type instance to the string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"{Name}({nameof(this.IsLocked)}={this.IsLocked})";
        }
    }
}
