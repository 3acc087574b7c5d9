using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    /// <summary>
    /// Provides zoom changed messages.
    /// </summary>
    public class ZoomChangedMessage
    {
        /// <summary>
        /// Defines a message id.
        /// </summary>
        private const string Name = "ZoomChangedMessage";

        /// <summary>
        /// Scale is sent unchanged as an int in slot 0; this type does not define its unit or
        /// range.
        /// </summary>
        public int Scale { get; }

        #region ZoomChangedMessage

        private ZoomChangedMessage(int scale)
        {
            this.Scale = scale;
        }

        /// <summary>
        /// Creates the message instance.
        /// </summary>
        public static ZoomChangedMessage Create(int scale)
        {
            return new ZoomChangedMessage(scale);
        }

        /// <summary>
        /// Converts ZoomChangedMessage to CefProcessMessage
        /// </summary>
        public CefProcessMessage ToMessage()
        {
            var result = CefProcessMessage.Create(Name);
            result.Arguments.SetInt(0, Scale);

            return result;
        }

        /// <summary>
        /// Tries parse message.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="value">Message content.</param>
        public static bool TryParseMessage(CefProcessMessage message, out ZoomChangedMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // Slot 0 must match SetInt(0, ...) in ToMessage.
            int scale = message.Arguments.GetInt(0);

            value = Create(scale);

            return true;
        }

        #endregion
    }
}
