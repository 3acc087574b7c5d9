using System.Collections.Generic;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Windows message classifier.
    /// </summary>
    public static class WindowsMessageClassifier
    {
        /// <summary>
        /// Only button-down and double-click messages for the left, right, middle and X buttons
        /// count as clicks. Button-up messages and mouse moves never match.
        /// </summary>
        private static readonly HashSet<WindowsMessage> ClickMessages = new HashSet<WindowsMessage>(new[]
        {
            WindowsMessage.WM_LBUTTONDBLCLK,
            WindowsMessage.WM_LBUTTONDOWN,
            WindowsMessage.WM_XBUTTONDBLCLK,
            WindowsMessage.WM_XBUTTONDOWN,
            WindowsMessage.WM_RBUTTONDBLCLK,
            WindowsMessage.WM_RBUTTONDOWN,
            WindowsMessage.WM_MBUTTONDBLCLK,
            WindowsMessage.WM_MBUTTONDOWN
        });

        /// <summary>
        /// Returns true if message is a click message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>The result of executing.</returns>
        public static bool IsClickMessage(WindowsMessage message)
        {
            // This is a hash lookup in a set that is never changed after static initialisation.
            return ClickMessages.Contains(message);
        }
    }
}
